namespace Oblarel.Triangle
{
    /// <summary>
    /// 操作模式 (Z: 單機版的滑鼠操作)。
    /// </summary>
    public enum ControlMode
    {
        A,
        B,
        Z
    }
}
