// Stand-in for the Unity engine: textures that keep their pixels, render textures, sprites and text assets.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5,
        RGBA32 = 4,
        RGBAHalf = 17
    }

    public class Texture : Object
    {
        internal Texture()
        {
        }

        public virtual int width { get; internal set; }

        public virtual int height { get; internal set; }
    }

    public sealed class Texture2D : Texture
    {
        private Color[] pixels;

        // A blank 1x1 texture (for a scene's empty texture field).
        internal Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                pixels[y * width + x] = color;
            }
        }

        public void Apply()
        {
        }

        // Copies a block of RenderTexture.active (what its camera last rendered) into this texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            if (from == null)
            {
                return;
            }
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y;
                    if (sx >= 0 && sy >= 0 && sx < from.width && sy < from.height)
                    {
                        SetPixel(destX + x, destY + y, from.pixels[sy * from.width + sx]);
                    }
                }
            }
        }

        internal override void OnCloned(Func<object, object> remap) => pixels = (Color[])pixels.Clone();
    }

    public class RenderTexture : Texture
    {
        // What a camera rendering into it left there (the stand-in draws only the background colour).
        internal Color[] pixels;

        internal RenderTexture() : this(256, 256, 24)
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public int depth { get; set; }

        public static RenderTexture active { get; set; }

        internal override void OnCloned(Func<object, object> remap) => pixels = (Color[])pixels.Clone();
    }

    public sealed class Sprite : Object
    {
        // A blank sprite (for a scene's empty sprite field or an asset made by the engine).
        internal Sprite()
        {
        }

        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        // In pixels from the rect's corner, as in Unity.
        public Vector2 pivot { get; private set; }

        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            this.text = text ?? "";
        }

        public string text { get; }

        public override string ToString() => text;
    }
}
