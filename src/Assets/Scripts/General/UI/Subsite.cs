/*
 * Seventeen screens, numbered 0 to 16 in the order declared, so inserting a member shifts the
 * numbers of those after it.
 */
namespace Oblarel.Triangle.General.UI
{
    // The screens opened over the hub (Home.Redirect)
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
