namespace Oblarel.Triangle.General.UI
{
    /// <summary>
    /// 首頁之上開啟的子畫面 (Home.Redirect)。
    /// </summary>
    public enum Subsite
    {
        Title,
        TimeAttack,
        PuzzleMania,
        PuzzleMania_LevelSelection,
        Trials,
        BulletinBoard,
        Traits,
        Boosters,
        Gallery,
        Customize,
        TopPlayers,
        VisualHitChart,
        AuditoryHitChart,
        About,
        Settings,
        Tutorial,
        Premium
    }
}
