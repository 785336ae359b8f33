/*
 * Plain holders for how an image or a text is drawn, each keeping its color as a Color32 and
 * giving it back as a Color through the implicit conversion.
 */
using UnityEngine;

namespace Oblarel.Triangle
{
  public class GraphicalData {
    public Texture texture = null;
    public Color32 color32;
    public Color color {
      get { return color32; }
    }
  }
  // Setting the sprite sets its texture too
  public class ImageData : GraphicalData {
    private Sprite _sprite = null;
    public Sprite sprite {
      get { return _sprite; }
      set {
        _sprite = value;
        // A null sprite clears the texture instead of reading from it.
        texture = (value == null) ? null : value.texture;
      }
    }
  }
  public class TextualData {
    public Font font = null;
    public FontStyle fontStyle;
    public Color32 color32;
    public Color color {
      get { return color32; }
    }
  }
}
