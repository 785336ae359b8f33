/// <summary>
/// Advertisement kinds shown through AdMob.
/// </summary>
public class Ad
{
	/// <summary>
	/// Banner is the first member, so an unset Type field means Banner.
	/// </summary>
	public enum Type
	{
		Banner,
		Interstitial,
		RewardBasedVideo
	}
}
