// Stand-in for Unity's Mathf (engine maths, written for this build; Unity itself is not available here).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = MathF.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI * 2f / 360f;
        public const float Rad2Deg = 1f / Deg2Rad;

        public static float Sin(float f)
        {
            return MathF.Sin(f);
        }

        public static float Cos(float f)
        {
            return MathF.Cos(f);
        }

        public static float Acos(float f)
        {
            return MathF.Acos(f);
        }

        public static float Sqrt(float f)
        {
            return MathF.Sqrt(f);
        }

        public static float Log10(float f)
        {
            return MathF.Log10(f);
        }

        public static float Abs(float f)
        {
            return MathF.Abs(f);
        }

        // Unity returns 1 for zero (and for +0/-0 alike).
        public static float Sign(float f)
        {
            return f >= 0f ? 1f : -1f;
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        // Like Lerp, but takes the short way round when the angles wrap at 360 degrees.
        public static float LerpAngle(float a, float b, float t)
        {
            return a + DeltaAngle(a, b) * Clamp01(t);
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (MathF.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Sign(target - current) * maxDelta;
        }

        public static float MoveTowardsAngle(float current, float target, float maxDelta)
        {
            float delta = DeltaAngle(current, target);
            if (-maxDelta < delta && delta < maxDelta)
            {
                return target;
            }
            return MoveTowards(current, current + delta, maxDelta);
        }

        // Shortest signed difference from current to target, in (-180, 180].
        public static float DeltaAngle(float current, float target)
        {
            float delta = Repeat(target - current, 360f);
            if (delta > 180f)
            {
                delta -= 360f;
            }
            return delta;
        }

        // Not used by the scripts; for the rest of the engine stand-in.
        internal static int CeilToInt(float f)
        {
            return (int)MathF.Ceiling(f);
        }

        /// <summary>
        /// Unlike Unity, where Mathf.Clamp01 is public, scripts cannot call it in this stub; its
        /// result is the same.
        /// </summary>
        internal static float Clamp01(float value)
        {
            if (value < 0f)
            {
                return 0f;
            }
            return value > 1f ? 1f : value;
        }

        // Wraps t into [0, length].
        private static float Repeat(float t, float length)
        {
            // Unlike Unity, where Mathf.Repeat is public, scripts cannot call it in this stub; it
            // uses Unity's formula, so DeltaAngle and LerpAngle wrap as Unity's do.
            return Clamp(t - MathF.Floor(t / length) * length, 0f, length);
        }
    }
}
