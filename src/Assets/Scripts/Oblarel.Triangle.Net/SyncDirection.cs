namespace Oblarel.Triangle.Net
{
	/// <summary>
	/// 與伺服器同步的方向。
	/// </summary>
	public enum SyncDirection
	{
		UploadOnly,
		DownloadOnly
	}
}
