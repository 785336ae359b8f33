namespace Oblarel.Triangle.Gameplay
{
	/// <summary>
	/// 遊戲模式 (PlayerPrefs "Gameplay.Mode" 與關卡資料的 mode)。
	/// </summary>
	public enum Mode
	{
		None = -1,
		Time,
		Puzzle
	}
}
