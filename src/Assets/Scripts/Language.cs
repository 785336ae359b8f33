/*
 * Two languages: English (0) and Chinese (1), in declared order.
 */
namespace Oblarel.Triangle
{
    public enum Language
    {
        English,
        Chinese
    }
}
