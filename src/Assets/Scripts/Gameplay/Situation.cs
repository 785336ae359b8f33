namespace Oblarel.Triangle.Gameplay
{
	// Which set of the theme's art the gameplay uses
	public enum Situation
	{
		Default,
		Bonus,
		Slow
	}
}
