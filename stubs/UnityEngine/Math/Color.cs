// Stand-in for the Unity engine: UnityEngine.Color / Color32 / ColorUtility, written for this port (not Unity's source).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>RGBA colour with float components, nominally 0..1.</summary>
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

        public static Color black => new Color(0f, 0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);

        /// <summary>Approximate equality (compared as a Vector4, like Unity).</summary>
        public static bool operator ==(Color x, Color y) => (Vector4)x == (Vector4)y;
        public static bool operator !=(Color x, Color y) => !(x == y);

        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);

        public static Color LerpUnclamped(Color x, Color y, float t)
            => new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);

        public bool Equals(Color other) => r.Equals(other.r) && g.Equals(other.g) && b.Equals(other.b) && a.Equals(other.a);
        public override bool Equals(object other) => other is Color c && Equals(c);
        public override int GetHashCode() => ((Vector4)this).GetHashCode();

        public override string ToString()
            => "RGBA(" + r.ToString("F3", CultureInfo.InvariantCulture) + ", " + g.ToString("F3", CultureInfo.InvariantCulture) + ", "
               + b.ToString("F3", CultureInfo.InvariantCulture) + ", " + a.ToString("F3", CultureInfo.InvariantCulture) + ")";
    }

    /// <summary>RGBA colour with byte components 0..255.</summary>
    public struct Color32 : IEquatable<Color32>
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        public bool Equals(Color32 o) => r == o.r && g == o.g && b == o.b && a == o.a;
        public override bool Equals(object other) => other is Color32 c && Equals(c);
        public override int GetHashCode() => (r << 24) | (g << 16) | (b << 8) | a;
        public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
    }

    public static class ColorUtility
    {
        private static readonly Dictionary<string, uint> Named = new Dictionary<string, uint>(StringComparer.OrdinalIgnoreCase)
        {
            { "red", 0xFF0000FF }, { "cyan", 0x00FFFFFF }, { "blue", 0x0000FFFF }, { "darkblue", 0x0000A0FF },
            { "lightblue", 0xADD8E6FF }, { "purple", 0x800080FF }, { "yellow", 0xFFFF00FF }, { "lime", 0x00FF00FF },
            { "fuchsia", 0xFF00FFFF }, { "white", 0xFFFFFFFF }, { "silver", 0xC0C0C0FF }, { "grey", 0x808080FF },
            { "gray", 0x808080FF }, { "black", 0x000000FF }, { "orange", 0xFFA500FF }, { "brown", 0xA52A2AFF },
            { "maroon", 0x800000FF }, { "green", 0x008000FF }, { "olive", 0x808000FF }, { "navy", 0x000080FF },
            { "teal", 0x008080FF }, { "aqua", 0x00FFFFFF }, { "magenta", 0xFF00FFFF },
        };

        /// <summary>Parses "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name; on failure color is (0, 0, 0, 0).</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            if (string.IsNullOrEmpty(htmlString)) return false;
            uint rgba;
            if (htmlString[0] == '#')
            {
                string hex = htmlString.Substring(1);
                foreach (char ch in hex)
                    if (!Uri.IsHexDigit(ch)) return false;
                switch (hex.Length)
                {
                    case 3: case 4:
                    {
                        string expanded = "";
                        foreach (char ch in hex) expanded += new string(ch, 2);
                        if (hex.Length == 3) expanded += "FF";
                        rgba = uint.Parse(expanded, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        break;
                    }
                    case 6:
                        rgba = (uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture) << 8) | 0xFF;
                        break;
                    case 8:
                        rgba = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        break;
                    default:
                        return false;
                }
            }
            else if (!Named.TryGetValue(htmlString, out rgba))
            {
                return false;
            }
            color = new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
            return true;
        }
    }
}
