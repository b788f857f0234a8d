// Stand-in for the Unity engine: UnityEngine.Gradient and its keys, written for this port (not Unity's source).
using System;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Colour ramp over time 0..1, blended linearly between keys (colour and alpha keyed separately).</summary>
    public class Gradient
    {
        private GradientColorKey[] m_ColorKeys;
        private GradientAlphaKey[] m_AlphaKeys;

        /// <summary>New gradients are opaque white from start to end.</summary>
        public Gradient()
        {
            m_ColorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            m_AlphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        }

        /// <summary>Keys are stored sorted by time (copies in and out, like Unity).</summary>
        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = Sorted(value, k => k.time);
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = Sorted(value, k => k.time);
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_ColorKeys.Length > 0)
            {
                Sample(m_ColorKeys, k => k.time, time, out int i0, out int i1, out float f);
                c = Color.LerpUnclamped(m_ColorKeys[i0].color, m_ColorKeys[i1].color, f);
            }
            float a = 1f;
            if (m_AlphaKeys.Length > 0)
            {
                Sample(m_AlphaKeys, k => k.time, time, out int i0, out int i1, out float f);
                a = Mathf.LerpUnclamped(m_AlphaKeys[i0].alpha, m_AlphaKeys[i1].alpha, f);
            }
            c.a = a;
            return c;
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> timeOf)
        {
            if (keys == null) return new T[0];
            var copy = (T[])keys.Clone();
            // Stable sort by time.
            int[] order = new int[copy.Length];
            for (int i = 0; i < order.Length; i++) order[i] = i;
            Array.Sort(order, (p, q) => { int c = timeOf(keys[p]).CompareTo(timeOf(keys[q])); return c != 0 ? c : p.CompareTo(q); });
            for (int i = 0; i < order.Length; i++) copy[i] = keys[order[i]];
            return copy;
        }

        // Finds the keys bracketing 'time' and the blend factor between them; clamps outside the key range.
        private static void Sample<T>(T[] keys, Func<T, float> timeOf, float time, out int i0, out int i1, out float f)
        {
            int last = keys.Length - 1;
            if (time <= timeOf(keys[0])) { i0 = i1 = 0; f = 0f; return; }
            if (time >= timeOf(keys[last])) { i0 = i1 = last; f = 0f; return; }
            int k = 1;
            while (k < last && timeOf(keys[k]) < time) k++;
            i0 = k - 1; i1 = k;
            float span = timeOf(keys[i1]) - timeOf(keys[i0]);
            f = span > 0f ? (time - timeOf(keys[i0])) / span : 1f;
        }
    }
}
