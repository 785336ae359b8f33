namespace Oblarel.Triangle.Gameplay
{
	/// <summary>
	/// 幸運抽獎的獎品 (名稱也是圖片與翻譯的鍵)。
	/// </summary>
	public enum Prize
	{
		TP_x2,
		TP_x3,
		TP_x4,
		Booster_Sandglass,
		Booster_Killer,
		Booster_Wild,
		Crystal_x3
	}
}
