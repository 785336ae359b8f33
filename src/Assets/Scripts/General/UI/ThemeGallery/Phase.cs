/*
 * The theme gallery's two phases: Overview (0), then Purchase (1).
 */
namespace Oblarel.Triangle.General.UI.ThemeGallery
{
  public enum Phase {
    Overview,
    Purchase
  }
}
