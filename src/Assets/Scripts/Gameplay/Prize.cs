namespace Oblarel.Triangle.Gameplay
{
	// The lucky draw's prizes; a name is also the key of its image and text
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
