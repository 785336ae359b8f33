/// <summary>
/// 站點：Program.Redirect 切換的場景。
/// </summary>
public enum Site
{
    Home,
    Gameplay_Tutorial,
    Gameplay_TimeAttack,
    Gameplay_PuzzleMania
}
