namespace Oblarel.Triangle
{
    /// <summary>
    /// 語系 (Preferences.language 的值)。
    /// </summary>
    public enum Language
    {
        English,
        Chinese
    }
}
