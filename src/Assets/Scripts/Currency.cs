/*
 * The two kinds of money that the bank deposits, withdraws and syncs.
 */
namespace Oblarel.Triangle
{
    public enum Currency
    {
        TrianglePoint,
        Crystal
    }
}
