/*
 * Picks a Sync call's direction: upload local data or download the server's.
 */
namespace Oblarel.Triangle.Net
{
	public enum SyncDirection
	{
		UploadOnly,
		DownloadOnly
	}
}
