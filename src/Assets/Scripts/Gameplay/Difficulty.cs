namespace Oblarel.Triangle.Gameplay
{
	// The tutorial's levels are -1
	public enum Difficulty
	{
		/// <summary>
		/// The values are 0, 1 and 2, in this order.
		/// </summary>
		Normal,
		Advance,
		Expert
	}
}
