namespace Oblarel.Triangle
{
    /// <summary>
    /// 會隨時間回復的玩家參數。
    /// </summary>
    public enum Parameter
    {
        Stamina
    }
}
