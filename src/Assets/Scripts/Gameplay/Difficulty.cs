namespace Oblarel.Triangle.Gameplay
{
	/// <summary>
	/// 難度 (PlayerPrefs "Gameplay.Difficulty"；教學為 -1)。
	/// </summary>
	public enum Difficulty
	{
		Normal,
		Advance,
		Expert
	}
}
