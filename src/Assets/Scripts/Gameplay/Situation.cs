namespace Oblarel.Triangle.Gameplay
{
	/// <summary>
	/// 遊戲中的情境 (一般、獎勵時間、減速)，決定主題要用哪一組素材。
	/// </summary>
	public enum Situation
	{
		Default,
		Bonus,
		Slow
	}
}
