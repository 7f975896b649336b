// Stand-in for Unity's Random (engine maths, written for this build; Unity itself is not available here).
using System;

namespace UnityEngine
{
    // Unity's global random generator, here backed by one System.Random seeded at start-up.
    public static class Random
    {
        private static System.Random generator = new System.Random();

        // Host: the same seed gives the same sequence (Engine.SeedRandom).
        internal static void Seed(int seed)
        {
            generator = new System.Random(seed);
        }

        // Any float in [minInclusive, maxInclusive], both ends included.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float result = minInclusive + (maxInclusive - minInclusive) * Value();
            float low = MathF.Min(minInclusive, maxInclusive);
            float high = MathF.Max(minInclusive, maxInclusive);
            return Mathf.Clamp(result, low, high);
        }

        // An int in [minInclusive, maxExclusive); minInclusive if the two are equal.
        // If minInclusive is the larger, the range is taken the other way round: (maxExclusive, minInclusive].
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                return generator.Next(minInclusive, maxExclusive);
            }
            if (minInclusive > maxExclusive)
            {
                return (int)(minInclusive - generator.NextInt64(0, (long)minInclusive - maxExclusive));
            }
            return minInclusive;
        }

        [Obsolete("Use Random.Range instead")]
        public static int RandomRange(int min, int max)
        {
            return Range(min, max);
        }

        // Uniformly distributed point inside (or on) the sphere of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Value() * 2f - 1f, Value() * 2f - 1f, Value() * 2f - 1f);
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        // A float in [0, 1], both ends included.
        private static float Value()
        {
            return (float)(generator.Next() / (double)(int.MaxValue - 1));
        }
    }
}
