namespace Oblarel.Triangle.Gameplay
{
	// A lesson's level and guide, with no step limit; cleared or left, back to the tutorial menu
	public class TutorialArena : PuzzleArena
	{
		protected override int DefaultStepLimit
		{
			get { return -1; }
		}

		protected override string Menu
		{
			get { return "Tutorial"; }
		}

		// a lesson pays nothing and shows no result box
		protected override void Settlement()
		{
			Quit();
		}
	}
}
