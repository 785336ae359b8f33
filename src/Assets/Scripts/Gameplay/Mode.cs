/*
 * The game modes: Time, Puzzle, and None (-1) for neither.
 */
namespace Oblarel.Triangle.Gameplay
{
	public enum Mode
	{
		None = -1,
		Time,
		Puzzle
	}
}
