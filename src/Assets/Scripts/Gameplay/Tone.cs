namespace Oblarel.Triangle.Gameplay
{
	// A watermark's shade
	public enum Tone
	{
		None,
		Intense
	}
}
