// Geometry of the physics stand-in: world-space shapes of colliders (capsules, of which a sphere is
// one with no length; oriented boxes; the flat terrain as the half-space below a height) and the
// distance, ray and sweep tests between them.
using System;

namespace UnityEngine
{
    internal enum ShapeKind
    {
        Capsule,
        Box,
        Plane
    }

    /// <summary>A collider's shape in world space, with its axis-aligned bounds.</summary>
    internal struct Shape
    {
        // Bounds far enough to cover any scene but small enough to add margins to.
        internal const float Far = 1e30f;

        public ShapeKind kind;
        // Capsule: the two ends of the core segment (equal for a sphere). Box: a is the centre.
        public Vector3 a;
        public Vector3 b;
        // Capsule: radius. Plane: the height of the surface.
        public float radius;
        // Box: unit axes and half extents along them.
        public Vector3 axisX;
        public Vector3 axisY;
        public Vector3 axisZ;
        public Vector3 half;
        public Vector3 min;
        public Vector3 max;

        public static Shape Capsule(Vector3 a, Vector3 b, float radius)
        {
            Shape s = new Shape();
            s.kind = ShapeKind.Capsule;
            s.a = a;
            s.b = b;
            s.radius = radius;
            s.UpdateBounds();
            return s;
        }

        public static Shape Box(Vector3 centre, Quaternion rotation, Vector3 half)
        {
            Shape s = new Shape();
            s.kind = ShapeKind.Box;
            s.a = centre;
            s.b = centre;
            PhysicsMath.Axes(rotation, out s.axisX, out s.axisY, out s.axisZ);
            s.half = half;
            s.UpdateBounds();
            return s;
        }

        /// <summary>
        /// The ground here has one height everywhere, unlike Unity's TerrainCollider, which follows
        /// the terrain's heightmap, so slopes and hills are not modelled. The height is kept in
        /// radius, and a and b are set to the surface point above the world origin so that Centre
        /// has a value.
        /// </summary>
        public static Shape Plane(float height)
        {
            Shape s = new Shape();
            s.kind = ShapeKind.Plane;
            s.radius = height;
            s.a = new Vector3(0f, height, 0f);
            s.b = s.a;
            s.UpdateBounds();
            return s;
        }

        public Vector3 Centre
        {
            get { return kind == ShapeKind.Capsule ? (a + b) * 0.5f : a; }
        }

        /// <summary>Half the thickness of the shape's thinnest part.</summary>
        public float Thickness
        {
            get
            {
                if (kind == ShapeKind.Capsule) return radius;
                if (kind == ShapeKind.Box) return MathF.Min(half.x, MathF.Min(half.y, half.z));
                return Far;
            }
        }

        public void UpdateBounds()
        {
            if (kind == ShapeKind.Capsule)
            {
                min.x = (a.x < b.x ? a.x : b.x) - radius;
                min.y = (a.y < b.y ? a.y : b.y) - radius;
                min.z = (a.z < b.z ? a.z : b.z) - radius;
                max.x = (a.x > b.x ? a.x : b.x) + radius;
                max.y = (a.y > b.y ? a.y : b.y) + radius;
                max.z = (a.z > b.z ? a.z : b.z) + radius;
            }
            else if (kind == ShapeKind.Box)
            {
                float ex = MathF.Abs(axisX.x) * half.x + MathF.Abs(axisY.x) * half.y + MathF.Abs(axisZ.x) * half.z;
                float ey = MathF.Abs(axisX.y) * half.x + MathF.Abs(axisY.y) * half.y + MathF.Abs(axisZ.y) * half.z;
                float ez = MathF.Abs(axisX.z) * half.x + MathF.Abs(axisY.z) * half.y + MathF.Abs(axisZ.z) * half.z;
                min.x = a.x - ex;
                min.y = a.y - ey;
                min.z = a.z - ez;
                max.x = a.x + ex;
                max.y = a.y + ey;
                max.z = a.z + ez;
            }
            else
            {
                min = new Vector3(-Far, -Far, -Far);
                max = new Vector3(Far, radius, Far);
            }
        }

        public void Translate(Vector3 offset)
        {
            if (kind == ShapeKind.Plane) return;
            a.x += offset.x;
            a.y += offset.y;
            a.z += offset.z;
            b.x += offset.x;
            b.y += offset.y;
            b.z += offset.z;
            min.x += offset.x;
            min.y += offset.y;
            min.z += offset.z;
            max.x += offset.x;
            max.y += offset.y;
            max.z += offset.z;
        }

        public Shape Moved(Vector3 offset)
        {
            Shape s = this;
            s.Translate(offset);
            return s;
        }

        public Vector3 ToLocal(Vector3 p)
        {
            Vector3 d = p - a;
            return new Vector3(Vector3.Dot(d, axisX), Vector3.Dot(d, axisY), Vector3.Dot(d, axisZ));
        }

        public Vector3 ToWorld(Vector3 q)
        {
            return a + axisX * q.x + axisY * q.y + axisZ * q.z;
        }

        public Vector3 Corner(int i)
        {
            float sx = (i & 1) == 0 ? -half.x : half.x;
            float sy = (i & 2) == 0 ? -half.y : half.y;
            float sz = (i & 4) == 0 ? -half.z : half.z;
            return a + axisX * sx + axisY * sy + axisZ * sz;
        }

        public Vector3 Axis(int i)
        {
            return i == 0 ? axisX : i == 1 ? axisY : axisZ;
        }

    }

    /// <summary>Vector helpers that the maths stand-ins do not have.</summary>
    internal static class PhysicsMath
    {
        public static Vector3 Min(Vector3 a, Vector3 b)
        {
            return new Vector3(MathF.Min(a.x, b.x), MathF.Min(a.y, b.y), MathF.Min(a.z, b.z));
        }

        public static Vector3 Max(Vector3 a, Vector3 b)
        {
            return new Vector3(MathF.Max(a.x, b.x), MathF.Max(a.y, b.y), MathF.Max(a.z, b.z));
        }

        public static float Component(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float length = ab.sqrMagnitude;
            if (length < 1e-12f) return a;
            float t = Vector3.Dot(p - a, ab) / length;
            t = t < 0f ? 0f : t > 1f ? 1f : t;
            return a + ab * t;
        }

        /// <summary>The closest points between segments p1-q1 and p2-q2.</summary>
        public static void ClosestBetweenSegments(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2, out Vector3 c1, out Vector3 c2)
        {
            const float eps = 1e-12f;
            Vector3 d1 = q1 - p1;
            Vector3 d2 = q2 - p2;
            Vector3 r = p1 - p2;
            float a = Vector3.Dot(d1, d1);
            float e = Vector3.Dot(d2, d2);
            float f = Vector3.Dot(d2, r);
            float s, t;
            if (a <= eps && e <= eps)
            {
                c1 = p1;
                c2 = p2;
                return;
            }
            if (a <= eps)
            {
                s = 0f;
                t = Clamp01(f / e);
            }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps)
                {
                    t = 0f;
                    s = Clamp01(-c / a);
                }
                else
                {
                    float bb = Vector3.Dot(d1, d2);
                    float denominator = a * e - bb * bb;
                    s = denominator > eps * a * e ? Clamp01((bb * f - c * e) / denominator) : 0f;
                    t = (bb * s + f) / e;
                    if (t < 0f)
                    {
                        t = 0f;
                        s = Clamp01(-c / a);
                    }
                    else if (t > 1f)
                    {
                        t = 1f;
                        s = Clamp01((bb - c) / a);
                    }
                }
            }
            c1 = p1 + d1 * s;
            c2 = p2 + d2 * t;
        }

        public static float Clamp01(float v)
        {
            return v < 0f ? 0f : v > 1f ? 1f : v;
        }

        /// <summary>Any unit vector at right angles to v.</summary>
        public static Vector3 Perpendicular(Vector3 v)
        {
            Vector3 p = Vector3.Cross(v, Vector3.up);
            if (p.sqrMagnitude < 1e-8f) p = Vector3.Cross(v, Vector3.right);
            return p.normalized;
        }

        /// <summary>q * v, written out (the hot paths run unoptimised in debug builds).</summary>
        public static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        /// <summary>a * b, written out.</summary>
        public static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        /// <summary>The rotated x, y and z axes of q.</summary>
        public static void Axes(Quaternion q, out Vector3 x, out Vector3 y, out Vector3 z)
        {
            float xx = q.x * q.x, yy = q.y * q.y, zz = q.z * q.z;
            float xy = q.x * q.y, xz = q.x * q.z, yz = q.y * q.z;
            float wx = q.w * q.x, wy = q.w * q.y, wz = q.w * q.z;
            x = new Vector3(1f - 2f * (yy + zz), 2f * (xy + wz), 2f * (xz - wy));
            y = new Vector3(2f * (xy - wz), 1f - 2f * (xx + zz), 2f * (yz + wx));
            z = new Vector3(2f * (xz + wy), 2f * (yz - wx), 1f - 2f * (xx + yy));
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (n < 1e-12f) return Quaternion.identity;
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        /// <summary>The rotation by angular velocity w (radians per second) over dt seconds.</summary>
        public static Quaternion Turn(Vector3 w, float dt)
        {
            float speed = w.magnitude;
            if (speed < 1e-9f) return Quaternion.identity;
            return Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w * (1f / speed));
        }

        /// <summary>Ray against axis-aligned bounds: whether the ray meets them within maxDistance.</summary>
        public static bool RayHitsBounds(Vector3 origin, Vector3 direction, float maxDistance, Vector3 min, Vector3 max)
        {
            float near = 0f;
            float far = maxDistance;
            for (int i = 0; i < 3; i++)
            {
                float o = Component(origin, i);
                float d = Component(direction, i);
                float lo = Component(min, i);
                float hi = Component(max, i);
                if (MathF.Abs(d) < 1e-12f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float inv = 1f / d;
                float t1 = (lo - o) * inv;
                float t2 = (hi - o) * inv;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > near) near = t1;
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            return true;
        }
    }

    /// <summary>Distance, ray and sweep tests between shapes.</summary>
    internal static class Geometry
    {
        const float SweepTolerance = 1e-3f;
        const int SweepIterations = 64;

        /// <summary>
        /// Signed distance between two shapes (negative when they overlap: the depth), the normal that
        /// points from b towards a (the way to push a out of b), and the contact point, midway between
        /// the two surfaces.
        /// </summary>
        public static float Separation(in Shape a, in Shape b, out Vector3 normal, out Vector3 point)
        {
            float d;
            if (a.kind == ShapeKind.Plane)
            {
                if (b.kind == ShapeKind.Plane)
                {
                    normal = Vector3.up;
                    point = a.a;
                    return Shape.Far;
                }
                d = AgainstPlane(b, a.radius, out normal, out point);
                normal = -normal;
                return d;
            }
            if (b.kind == ShapeKind.Plane) return AgainstPlane(a, b.radius, out normal, out point);
            if (a.kind == ShapeKind.Capsule)
            {
                if (b.kind == ShapeKind.Capsule) return CapsuleCapsule(a, b, out normal, out point);
                return CapsuleBox(a, b, out normal, out point);
            }
            if (b.kind == ShapeKind.Capsule)
            {
                d = CapsuleBox(b, a, out normal, out point);
                normal = -normal;
                return d;
            }
            return BoxBox(a, b, out normal, out point);
        }

        static float CapsuleCapsule(in Shape a, in Shape b, out Vector3 normal, out Vector3 point)
        {
            PhysicsMath.ClosestBetweenSegments(a.a, a.b, b.a, b.b, out Vector3 ca, out Vector3 cb);
            Vector3 delta = ca - cb;
            float distance = delta.magnitude;
            if (distance > 1e-6f)
            {
                normal = delta * (1f / distance);
            }
            else
            {
                Vector3 along = a.b - a.a;
                normal = along.sqrMagnitude > 1e-10f ? PhysicsMath.Perpendicular(along) : Vector3.up;
            }
            float separation = distance - a.radius - b.radius;
            point = cb + normal * (b.radius + separation * 0.5f);
            return separation;
        }

        /// <summary>Signed distance from a point to a box in the box's own frame.</summary>
        static float BoxDistanceLocal(Vector3 q, Vector3 half)
        {
            float dx = MathF.Abs(q.x) - half.x;
            float dy = MathF.Abs(q.y) - half.y;
            float dz = MathF.Abs(q.z) - half.z;
            float ox = MathF.Max(dx, 0f), oy = MathF.Max(dy, 0f), oz = MathF.Max(dz, 0f);
            float outside = MathF.Sqrt(ox * ox + oy * oy + oz * oz);
            float inside = MathF.Min(MathF.Max(dx, MathF.Max(dy, dz)), 0f);
            return outside + inside;
        }

        /// <summary>Signed distance from a world point to a box, with the nearest surface point and the outward normal there.</summary>
        static float BoxPoint(in Shape box, Vector3 q, out Vector3 surface, out Vector3 normal)
        {
            Vector3 h = box.half;
            Vector3 clamped = new Vector3(Math.Clamp(q.x, -h.x, h.x), Math.Clamp(q.y, -h.y, h.y), Math.Clamp(q.z, -h.z, h.z));
            Vector3 outside = q - clamped;
            float distance = outside.magnitude;
            if (distance > 1e-7f)
            {
                surface = box.ToWorld(clamped);
                Vector3 n = outside * (1f / distance);
                normal = box.axisX * n.x + box.axisY * n.y + box.axisZ * n.z;
                return distance;
            }
            // Inside: the nearest face.
            int axis = 0;
            float best = h.x - MathF.Abs(q.x);
            float gap = h.y - MathF.Abs(q.y);
            if (gap < best)
            {
                best = gap;
                axis = 1;
            }
            gap = h.z - MathF.Abs(q.z);
            if (gap < best)
            {
                best = gap;
                axis = 2;
            }
            float sign = PhysicsMath.Component(q, axis) >= 0f ? 1f : -1f;
            Vector3 onFace = q;
            if (axis == 0) onFace.x = sign * h.x;
            else if (axis == 1) onFace.y = sign * h.y;
            else onFace.z = sign * h.z;
            surface = box.ToWorld(onFace);
            normal = box.Axis(axis) * sign;
            return -best;
        }

        static float CapsuleBox(in Shape capsule, in Shape box, out Vector3 normal, out Vector3 point)
        {
            Vector3 qa = box.ToLocal(capsule.a);
            Vector3 qb = box.ToLocal(capsule.b);
            Vector3 q = qa;
            if ((qb - qa).sqrMagnitude > 1e-12f)
            {
                // The signed distance to a convex body is convex along a segment: golden-section search.
                const float ratio = 0.618034f;
                float lo = 0f, hi = 1f;
                float x1 = hi - ratio * (hi - lo);
                float x2 = lo + ratio * (hi - lo);
                float f1 = BoxDistanceLocal(qa + (qb - qa) * x1, box.half);
                float f2 = BoxDistanceLocal(qa + (qb - qa) * x2, box.half);
                for (int i = 0; i < 28; i++)
                {
                    if (f1 <= f2)
                    {
                        hi = x2;
                        x2 = x1;
                        f2 = f1;
                        x1 = hi - ratio * (hi - lo);
                        f1 = BoxDistanceLocal(qa + (qb - qa) * x1, box.half);
                    }
                    else
                    {
                        lo = x1;
                        x1 = x2;
                        f1 = f2;
                        x2 = lo + ratio * (hi - lo);
                        f2 = BoxDistanceLocal(qa + (qb - qa) * x2, box.half);
                    }
                }
                float t = (lo + hi) * 0.5f;
                float ft = BoxDistanceLocal(qa + (qb - qa) * t, box.half);
                float fa = BoxDistanceLocal(qa, box.half);
                float fb = BoxDistanceLocal(qb, box.half);
                if (fa <= ft && fa <= fb) t = 0f;
                else if (fb < ft) t = 1f;
                q = qa + (qb - qa) * t;
            }
            float separation = BoxPoint(box, q, out Vector3 surface, out normal) - capsule.radius;
            point = surface + normal * (separation * 0.5f);
            return separation;
        }

        static float BoxBox(in Shape a, in Shape b, out Vector3 normal, out Vector3 point)
        {
            Vector3 between = a.a - b.a;
            float best = -Shape.Far;
            Vector3 bestAxis = Vector3.up;
            for (int k = 0; k < 15; k++)
            {
                Vector3 axis;
                bool edge = k >= 6;
                if (k < 3) axis = a.Axis(k);
                else if (k < 6) axis = b.Axis(k - 3);
                else
                {
                    axis = Vector3.Cross(a.Axis((k - 6) / 3), b.Axis((k - 6) % 3));
                    float length = axis.magnitude;
                    if (length < 1e-4f) continue;
                    axis = axis * (1f / length);
                }
                float ra = a.half.x * MathF.Abs(Vector3.Dot(a.axisX, axis)) + a.half.y * MathF.Abs(Vector3.Dot(a.axisY, axis)) + a.half.z * MathF.Abs(Vector3.Dot(a.axisZ, axis));
                float rb = b.half.x * MathF.Abs(Vector3.Dot(b.axisX, axis)) + b.half.y * MathF.Abs(Vector3.Dot(b.axisY, axis)) + b.half.z * MathF.Abs(Vector3.Dot(b.axisZ, axis));
                float along = Vector3.Dot(between, axis);
                float separation = MathF.Abs(along) - ra - rb;
                // Face axes win ties, so resting boxes get face normals.
                if (separation > best + (edge ? 1e-3f : 0f))
                {
                    best = separation;
                    bestAxis = along >= 0f ? axis : -axis;
                }
            }
            normal = bestAxis;
            // The contact point, midway between the surfaces: the corners of a that lie in b (or
            // within the gap), else the corners of b in a, moved half the gap; else the middle of
            // the two nearest supporting points.
            float margin = MathF.Max(1e-3f, best + 1e-3f);
            Vector3 sum = Vector3.zero;
            int count = 0;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = a.Corner(i);
                if (Inside(b, corner, margin))
                {
                    sum += corner;
                    count++;
                }
            }
            if (count > 0)
            {
                point = sum * (1f / count) - normal * (best * 0.5f);
                return best;
            }
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = b.Corner(i);
                if (Inside(a, corner, margin))
                {
                    sum += corner;
                    count++;
                }
            }
            if (count > 0)
            {
                point = sum * (1f / count) + normal * (best * 0.5f);
                return best;
            }
            point = (Support(a, -normal) + Support(b, normal)) * 0.5f;
            return best;
        }

        static bool Inside(in Shape box, Vector3 p, float margin)
        {
            Vector3 q = box.ToLocal(p);
            return MathF.Abs(q.x) <= box.half.x + margin && MathF.Abs(q.y) <= box.half.y + margin && MathF.Abs(q.z) <= box.half.z + margin;
        }

        static Vector3 Support(in Shape box, Vector3 direction)
        {
            return box.a
                + box.axisX * (Vector3.Dot(box.axisX, direction) >= 0f ? box.half.x : -box.half.x)
                + box.axisY * (Vector3.Dot(box.axisY, direction) >= 0f ? box.half.y : -box.half.y)
                + box.axisZ * (Vector3.Dot(box.axisZ, direction) >= 0f ? box.half.z : -box.half.z);
        }

        /// <summary>A capsule or box against the ground half-space below height.</summary>
        static float AgainstPlane(in Shape s, float height, out Vector3 normal, out Vector3 point)
        {
            normal = Vector3.up;
            if (s.kind == ShapeKind.Capsule)
            {
                Vector3 low;
                if (MathF.Abs(s.a.y - s.b.y) < 1e-3f) low = (s.a + s.b) * 0.5f;
                else low = s.a.y < s.b.y ? s.a : s.b;
                float gap = low.y - s.radius - height;
                point = new Vector3(low.x, height + gap * 0.5f, low.z);
                return gap;
            }
            float lowest = Shape.Far;
            for (int i = 0; i < 8; i++) lowest = MathF.Min(lowest, s.Corner(i).y);
            Vector3 sum = Vector3.zero;
            int count = 0;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = s.Corner(i);
                if (corner.y <= lowest + 0.01f)
                {
                    sum += corner;
                    count++;
                }
            }
            point = sum * (1f / count);
            point.y = (height + lowest) * 0.5f;
            return lowest - height;
        }

        /// <summary>
        /// The first point where a ray from origin (unit direction) enters the shape within maxDistance.
        /// A ray that starts inside the shape does not hit it, as in Unity.
        /// </summary>
        public static bool Raycast(in Shape s, Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.up;
            if (s.kind == ShapeKind.Plane)
            {
                if (origin.y < s.radius || direction.y >= 0f) return false;
                distance = (origin.y - s.radius) / -direction.y;
                return distance <= maxDistance;
            }
            if (s.kind == ShapeKind.Box) return RayBox(s, origin, direction, maxDistance, out distance, out normal);
            return RayCapsule(s, origin, direction, maxDistance, out distance, out normal);
        }

        static bool RayBox(in Shape s, Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.up;
            Vector3 o = s.ToLocal(origin);
            Vector3 d = new Vector3(Vector3.Dot(direction, s.axisX), Vector3.Dot(direction, s.axisY), Vector3.Dot(direction, s.axisZ));
            if (MathF.Abs(o.x) < s.half.x && MathF.Abs(o.y) < s.half.y && MathF.Abs(o.z) < s.half.z) return false;
            float near = -Shape.Far;
            float far = Shape.Far;
            int nearAxis = 0;
            float nearSign = 1f;
            for (int i = 0; i < 3; i++)
            {
                float oi = PhysicsMath.Component(o, i);
                float di = PhysicsMath.Component(d, i);
                float hi = PhysicsMath.Component(s.half, i);
                if (MathF.Abs(di) < 1e-12f)
                {
                    if (oi < -hi || oi > hi) return false;
                    continue;
                }
                float t1 = (-hi - oi) / di;
                float t2 = (hi - oi) / di;
                float sign = -1f;
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                    sign = 1f;
                }
                if (t1 > near)
                {
                    near = t1;
                    nearAxis = i;
                    nearSign = sign;
                }
                if (t2 < far) far = t2;
                if (near > far) return false;
            }
            if (near < 0f || near > maxDistance) return false;
            distance = near;
            normal = s.Axis(nearAxis) * nearSign;
            return true;
        }

        static bool RayCapsule(in Shape s, Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.up;
            float r = s.radius;
            if ((origin - PhysicsMath.ClosestOnSegment(s.a, s.b, origin)).sqrMagnitude < r * r) return false;
            float best = Shape.Far;
            // The side of the cylinder between the ends.
            Vector3 ba = s.b - s.a;
            float baba = Vector3.Dot(ba, ba);
            if (baba > 1e-12f)
            {
                Vector3 oa = origin - s.a;
                float bard = Vector3.Dot(ba, direction);
                float baoa = Vector3.Dot(ba, oa);
                float rdoa = Vector3.Dot(direction, oa);
                float oaoa = Vector3.Dot(oa, oa);
                float qa = baba - bard * bard;
                float qb = baba * rdoa - baoa * bard;
                float qc = baba * oaoa - baoa * baoa - r * r * baba;
                float h = qb * qb - qa * qc;
                if (qa > 1e-12f && h >= 0f)
                {
                    float t = (-qb - MathF.Sqrt(h)) / qa;
                    float y = baoa + t * bard;
                    if (t >= 0f && y > 0f && y < baba) best = t;
                }
            }
            best = MathF.Min(best, RaySphere(s.a, r, origin, direction));
            if (baba > 1e-12f) best = MathF.Min(best, RaySphere(s.b, r, origin, direction));
            if (best > maxDistance) return false;
            distance = best;
            Vector3 hit = origin + direction * best;
            normal = (hit - PhysicsMath.ClosestOnSegment(s.a, s.b, hit)).normalized;
            if (normal.sqrMagnitude < 0.5f) normal = -direction;
            return true;
        }

        static float RaySphere(Vector3 centre, float r, Vector3 origin, Vector3 direction)
        {
            Vector3 oc = origin - centre;
            float b = Vector3.Dot(oc, direction);
            float c = Vector3.Dot(oc, oc) - r * r;
            float h = b * b - c;
            if (h < 0f) return Shape.Far;
            float t = -b - MathF.Sqrt(h);
            return t >= 0f ? t : Shape.Far;
        }

        /// <summary>
        /// Moves shape "moving" along the unit direction until it touches "target" (conservative
        /// advancement). startSeparation is the gap before moving (negative: they overlap, and the
        /// result is true). Touching shapes that move apart do not hit.
        /// </summary>
        public static bool Sweep(in Shape moving, Vector3 direction, float maxDistance, in Shape target, out float distance, out Vector3 normal, out Vector3 point, out float startSeparation)
        {
            distance = 0f;
            Shape m = moving;
            float separation = Separation(m, target, out normal, out point);
            startSeparation = separation;
            if (separation < 0f) return true;
            if (separation <= SweepTolerance && Vector3.Dot(normal, direction) >= 0f) return false;
            for (int i = 0; i < SweepIterations; i++)
            {
                if (separation <= SweepTolerance) return true;
                // Moving away from a plane never meets it.
                if (target.kind == ShapeKind.Plane && direction.y >= 0f) return false;
                if (moving.kind == ShapeKind.Plane) return false;
                distance += separation;
                if (distance > maxDistance) return false;
                m = moving.Moved(direction * distance);
                separation = Separation(m, target, out normal, out point);
            }
            return separation <= SweepTolerance * 10f && distance <= maxDistance;
        }
    }
}
