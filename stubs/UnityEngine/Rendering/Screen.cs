// Stand-in for the Unity engine: the screen, quality settings and the URP asset, as plain stored values.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps screen size, fullscreen flag, vsync count and URP settings as static values the host
    /// sets, with no display behind them.
    /// </summary>
    public static class Screen
    {
        private static readonly (int width, int height)[] commonSizes = { (1024, 576), (1280, 720), (1366, 768), (1600, 900), (1920, 1080) };

        // Host-settable.
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static bool fullScreen { get; set; } = true;

        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        // The common 16:9 sizes up to 1920x1080 and the current size, smallest first.
        public static Resolution[] resolutions
        {
            get
            {
                List<(int width, int height)> sizes = new List<(int, int)>(commonSizes);
                if (!sizes.Contains((width, height)))
                {
                    sizes.Add((width, height));
                }
                sizes.Sort();
                return sizes.ConvertAll(s => new Resolution { width = s.width, height = s.height, refreshRate = 60 }).ToArray();
            }
        }

        public static Rect safeArea => new Rect(0f, 0f, width, height);

        /// <summary>
        /// Takes effect at once here, whereas Unity switches resolution only after the current
        /// frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipeline
    {
        public static UniversalRenderPipelineAsset asset { get; } = new UniversalRenderPipelineAsset();
    }

    public class UniversalRenderPipelineAsset : Object
    {
        private int msaa = 4;
        private float scale = 1f;

        internal UniversalRenderPipelineAsset()
        {
        }

        // Only 1, 2, 4 or 8; other values go down to the nearest of those (below 1 gives 1).
        public int msaaSampleCount
        {
            get => msaa;
            set => msaa = value >= 8 ? 8 : value >= 4 ? 4 : value >= 2 ? 2 : 1;
        }

        public float renderScale
        {
            get => scale;
            set => scale = Mathf.Clamp(value, 0.1f, 2f);
        }
    }
}
