// Stand-in for UnityEngine.UI's drawn elements: Graphic, Image (a sprite), RawImage (a texture) and Text, whose size
// is measured in a font of fixed advance (half its size a character) as the stand-in draws no glyphs.
using System.Linq;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        /// <summary>Sizes the rectangle to the sprite's, in pixels.</summary>
        public void SetNativeSize()
        {
            if (sprite != null)
            {
                rectTransform.sizeDelta = sprite.rect.size;
            }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        private string content = "";

        public string text
        {
            get { return content; }
            set { content = value ?? ""; }
        }

        public int fontSize { get; set; } = 14;

        /// <summary>The width the text needs: its longest line.</summary>
        public float preferredWidth
        {
            get { return text.Split('\n').Max(line => line.Length) * fontSize * 0.5f; }
        }

        public float preferredHeight
        {
            get { return text.Split('\n').Length * fontSize; }
        }
    }
}
