namespace Oblarel.Triangle.Net
{
	/// <summary>
	/// 排行榜與熱門榜的統計期間。
	/// </summary>
	public enum Period
	{
		All,
		Daily,
		Weekly,
		Monthly
	}
}
