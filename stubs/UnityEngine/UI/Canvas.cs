// Stand-in for the Unity engine: Canvas, CanvasGroup and the text anchor enum. Nothing is drawn; values are kept.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public sealed class Canvas : Behaviour
    {
        private static Material defaultMaterial;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;

        public int sortingOrder { get; set; }

        public Camera worldCamera { get; set; }

        public float scaleFactor { get; set; } = 1f;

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

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }
    }
}
