/*
 * Four periods: All (0), Daily (1), Weekly (2) and Monthly (3).
 */
namespace Oblarel.Triangle.Net
{
	public enum Period
	{
		All,
		Daily,
		Weekly,
		Monthly
	}
}
