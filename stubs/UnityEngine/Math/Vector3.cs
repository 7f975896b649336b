// Stand-in for Unity's Vector3 (engine maths, written for this build; Unity itself is not available here).
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3
    {
        // == treats vectors as equal when the squared length of their difference is below (1e-5)^2.
        private const float EqualitySqrDistance = 9.99999944E-11f;
        private const float NormalizeEpsilon = 1e-5f;

        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);

        // Not used by the scripts; for the rest of the engine stand-in (left-handed: +X right, +Y up, +Z forward).
        internal static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);

        public float sqrMagnitude => x * x + y * y + z * z;

        // Unit vector in the same direction, or zero when the vector is too short to normalise.
        public Vector3 normalized
        {
            get
            {
                float length = magnitude;
                if (length > NormalizeEpsilon)
                {
                    return new Vector3(x / length, y / length, z / length);
                }
                return zero;
            }
        }

        public static float Dot(Vector3 a, Vector3 b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z;
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static float SqrMagnitude(Vector3 v)
        {
            return v.sqrMagnitude;
        }

        // Unsigned angle in degrees, 0..180; 0 if either vector is (nearly) zero.
        public static float Angle(Vector3 from, Vector3 to)
        {
            float denominator = MathF.Sqrt(from.sqrMagnitude * to.sqrMagnitude);
            if (denominator < 1e-15f)
            {
                return 0f;
            }
            float cos = Mathf.Clamp(Dot(from, to) / denominator, -1f, 1f);
            return MathF.Acos(cos) * Mathf.Rad2Deg;
        }

        // t is clamped to [0, 1].
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        // Turns the direction by the angle between a and b and interpolates the length; t is clamped to [0, 1].
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            float lengthA = a.magnitude;
            float lengthB = b.magnitude;
            if (lengthA < NormalizeEpsilon || lengthB < NormalizeEpsilon)
            {
                return Lerp(a, b, t);
            }
            Vector3 dirA = a * (1f / lengthA);
            Vector3 dirB = b * (1f / lengthB);
            double cos = Math.Clamp((double)Dot(dirA, dirB), -1.0, 1.0);
            double angle = Math.Acos(cos);
            float length = lengthA + (lengthB - lengthA) * t;
            if (angle < 1e-6)
            {
                return Lerp(dirA, dirB, t).normalized * length;
            }
            Vector3 dir;
            if (Math.PI - angle < 1e-6)
            {
                // Opposite directions: turn about any axis perpendicular to a.
                Vector3 axis = Cross(dirA, right);
                if (axis.sqrMagnitude < 1e-6f)
                {
                    axis = Cross(dirA, up);
                }
                axis = axis.normalized;
                double turn = angle * t;
                dir = dirA * (float)Math.Cos(turn) + Cross(axis, dirA) * (float)Math.Sin(turn);
            }
            else
            {
                double sin = Math.Sin(angle);
                float weightA = (float)(Math.Sin((1.0 - t) * angle) / sin);
                float weightB = (float)(Math.Sin(t * angle) / sin);
                dir = dirA * weightA + dirB * weightB;
            }
            return dir * length;
        }

        /// <summary>
        /// Internal in this stub, while Unity's Vector3.Cross is public, so code outside this
        /// assembly cannot call it.
        /// </summary>
        internal static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        /// <summary>
        /// Internal in this stub, while Unity's Vector3.Scale is public.
        /// </summary>
        internal static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator -(Vector3 a)
        {
            return new Vector3(-a.x, -a.y, -a.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static Vector3 operator *(float d, Vector3 a)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return (a - b).sqrMagnitude < EqualitySqrDistance;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        // Equals is exact, unlike ==.
        public override bool Equals(object other)
        {
            return other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y, z);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
        }
    }
}
