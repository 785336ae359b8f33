namespace Oblarel.Triangle.General.UI.ThemeGallery
{
  /// <summary>
  /// 주제 갤러리의 단계
  /// </summary>
  public enum Phase {
    Overview,
    Purchase
  }
}
