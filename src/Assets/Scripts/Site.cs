/// <summary>
/// The top-level sites Program.Redirect builds: the home or an arena.
/// </summary>
public enum Site
{
    Home,
    Gameplay_Tutorial,
    Gameplay_TimeAttack,
    Gameplay_PuzzleMania
}
