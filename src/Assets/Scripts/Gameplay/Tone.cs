namespace Oblarel.Triangle.Gameplay
{
	/// <summary>
	/// 浮水印的濃淡。
	/// </summary>
	public enum Tone
	{
		None,
		Intense
	}
}
