using UnityEngine;

namespace Oblarel.Triangle
{
  /// <summary>
  /// 테마의 그래픽 요소 (텍스처와 색상)
  /// </summary>
  public class GraphicalData {
    public Texture texture = null;
    public Color32 color32;
    public Color color {
      get { return color32; }
    }
  }
  /// <summary>
  /// UI 이미지 요소: 스프라이트를 가지면 그 텍스처도 준비됩니다
  /// </summary>
  public class ImageData : GraphicalData {
    private Sprite _sprite = null;
    public Sprite sprite {
      get { return _sprite; }
      set {
        _sprite = value;
        texture = (value == null) ? null : value.texture;
      }
    }
  }
  /// <summary>
  /// 테마의 텍스트 요소 (폰트, 스타일과 색상)
  /// </summary>
  public class TextualData {
    public Font font = null;
    public FontStyle fontStyle;
    public Color32 color32;
    public Color color {
      get { return color32; }
    }
  }
}
