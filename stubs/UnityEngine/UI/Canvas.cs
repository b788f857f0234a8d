// Stand-in for the Unity engine: Canvas, CanvasGroup and the text anchor enum. Nothing is drawn; values are kept.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        MiddleLeft
    }

    public sealed class Canvas : Behaviour
    {
        private static Material defaultMaterial;

        // One material shared by every UI graphic that has none of its own (made on first use).
        public static Material GetDefaultCanvasMaterial()
        {
            if (defaultMaterial == null)
            {
                defaultMaterial = new Material(Shader.Find("UI/Default"));
                defaultMaterial.name = "Default UI Material";
            }
            return defaultMaterial;
        }

        public static void ForceUpdateCanvases()
        {
        }

        internal static void ResetDefaultMaterial() => defaultMaterial = null;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
