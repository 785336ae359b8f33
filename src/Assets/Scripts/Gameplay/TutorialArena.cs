namespace Oblarel.Triangle.Gameplay
{
	/// <summary>
	/// 教學：一課的關卡與導引，步數不限；過關或離開都回到教學選單。
	/// </summary>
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
