// Stand-in for the Unity engine: UnityEngine.Random, written for this port (not Unity's source).
using System;

namespace UnityEngine
{
    /// <summary>Static pseudo-random source backed by one System.Random, reseedable with InitState.</summary>
    public static class Random
    {
        private static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>Uniform in [0, 1], both ends inclusive.</summary>
        public static float value => (float)(rng.Next() / (double)(int.MaxValue - 1));

        /// <summary>Float in [min, max], both inclusive.</summary>
        public static float Range(float minInclusive, float maxInclusive)
            => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>Int in [min, max); returns min when equal; in (max, min] when min &gt; max.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return (int)(minInclusive + NextLong((long)maxExclusive - minInclusive));
            if (minInclusive > maxExclusive) return (int)(minInclusive - NextLong((long)minInclusive - maxExclusive));
            return minInclusive;
        }

        private static long NextLong(long exclusiveBound) => rng.NextInt64(exclusiveBound);

        /// <summary>Uniform point inside (or on) the unit circle.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(value);
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        /// <summary>Uniform point on the unit sphere surface.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                double zc = 2.0 * rng.NextDouble() - 1.0;
                double angle = rng.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - zc * zc));
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)zc);
            }
        }

        /// <summary>Uniform point inside (or on) the unit sphere.</summary>
        public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Cbrt(value);
    }
}
