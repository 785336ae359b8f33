namespace Oblarel.Triangle.General.UI
{
    /// <summary>
    /// 首頁輪播的頁面 (依 Complex 加入的順序)。
    /// </summary>
    public enum Section
    {
        GameMode,
        Enhance,
        Theme,
        Ranking,
        Other
    }
}
