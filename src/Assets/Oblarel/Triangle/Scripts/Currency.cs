namespace Oblarel.Triangle
{
    /// <summary>
    /// 貨幣：三角點數與水晶。
    /// </summary>
    public enum Currency
    {
        TrianglePoint,
        Crystal
    }
}
