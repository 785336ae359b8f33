namespace Oblarel.Triangle.General.UI
{
    // The hub carousel's pages, in the order Complex adds them
    public enum Section
    {
        /// <summary>
        /// The values count from 0 in this order, so inserting or reordering members shifts the
        /// value of every later page.
        /// </summary>
        GameMode,
        Enhance,
        Theme,
        Ranking,
        Other
    }
}
