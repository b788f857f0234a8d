// Stand-in for the Unity engine: UnityEngine.Random, written for this port (not Unity's source).
namespace UnityEngine
{
    /// <summary>Static pseudo-random source backed by one System.Random.</summary>
    public static class Random
    {
        private static System.Random rng = new System.Random();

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
    }
}
