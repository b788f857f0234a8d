// Stand-in for the Unity engine: the UI graphics (Graphic, Image, RawImage, Text). They draw nothing and keep what is set on them.
using System;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        private Material materialValue;

        public Color color { get; set; } = Color.white;

        public virtual Material material
        {
            get => materialValue != null ? materialValue : defaultMaterial;
            set => materialValue = value;
        }

        public virtual Material defaultMaterial => Canvas.GetDefaultCanvasMaterial();

        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        private float fillAmountValue = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount { get => fillAmountValue; set => fillAmountValue = Math.Clamp(value, 0f, 1f); }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        private string textValue = "";

        public string text { get => textValue; set => textValue = value ?? ""; }

        public int fontSize { get; set; } = 14;

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        // Estimate: half the font size per character of the longest line.
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in Lines())
                {
                    longest = Math.Max(longest, line.Length);
                }
                return 0.5f * fontSize * longest;
            }
        }

        private string[] Lines() => textValue.Length == 0 ? Array.Empty<string>() : textValue.Split('\n');
    }
}
