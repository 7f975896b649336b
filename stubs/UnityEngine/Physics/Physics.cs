// Stand-in for Unity's Physics queries and settings, RaycastHit and QueryTriggerInteraction, over the
// physics stand-in's world (PhysicsWorld.cs).
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        // UseGlobal = 0 (follow Physics.queriesHitTriggers, on by default) and Ignore = 1 are used only inside the stand-in.
        Collide = 2
    }

    public struct RaycastHit
    {
        readonly Collider hitCollider;
        readonly Rigidbody hitBody;
        readonly Vector3 hitPoint;
        readonly Vector3 hitNormal;
        readonly float hitDistance;

        internal RaycastHit(Collider collider, Rigidbody body, Vector3 point, Vector3 normal, float distance)
        {
            hitCollider = collider;
            hitBody = body;
            hitPoint = point;
            hitNormal = normal;
            hitDistance = distance;
        }

        public Collider collider
        {
            get { return hitCollider; }
        }

        /// <summary>The point where the ray or the swept shape met the collider's surface, in world space.</summary>
        public Vector3 point
        {
            get { return hitPoint; }
        }

        /// <summary>The transform of the rigidbody that was hit, or of the collider if it has none.</summary>
        public Transform transform
        {
            get
            {
                if (hitBody != null) return hitBody.transform;
                return hitCollider != null ? hitCollider.transform : null;
            }
        }

        internal Vector3 normal
        {
            get { return hitNormal; }
        }

        internal float distance
        {
            get { return hitDistance; }
        }

        internal Rigidbody rigidbody
        {
            get { return hitBody; }
        }
    }

    /// <summary>
    /// Queries see each collider where it was at the last physics step (or where it was when it was
    /// enabled or changed since), as Unity does without automatic transform syncing.
    /// </summary>
    public static class Physics
    {
        internal const int IgnoreRaycastLayer = 1 << 2;
        internal const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        internal const int AllLayers = ~0;
        internal const QueryTriggerInteraction UseGlobal = 0;
        internal const QueryTriggerInteraction Ignore = (QueryTriggerInteraction)1;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return PhysicsWorld.Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers, UseGlobal, out hitInfo);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return PhysicsWorld.Raycast(origin, direction, maxDistance, DefaultRaycastLayers, UseGlobal, out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return PhysicsWorld.Raycast(ray.origin, ray.direction, maxDistance, layerMask, UseGlobal, out hitInfo);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo)
        {
            return Linecast(start, end, out hitInfo, DefaultRaycastLayers);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
        {
            Vector3 line = end - start;
            return PhysicsWorld.Raycast(start, line, line.magnitude, layerMask, UseGlobal, out hitInfo);
        }

        /// <summary>Whether a sphere swept along the ray meets a collider it does not already overlap.</summary>
        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            Shape sphere = Shape.Capsule(ray.origin, ray.origin, radius);
            return PhysicsWorld.Cast(sphere, ray.direction, maxDistance, layerMask, UseGlobal, false).Count > 0;
        }

        /// <summary>Everything a sphere swept along the ray meets, nearest first (overlaps at the start at distance 0).</summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask)
        {
            Shape sphere = Shape.Capsule(ray.origin, ray.origin, radius);
            return PhysicsWorld.Cast(sphere, ray.direction, maxDistance, layerMask, UseGlobal, true).ToArray();
        }

        /// <summary>Fills results with what the swept capsule meets, nearest first; returns how many.</summary>
        public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results, float maxDistance, int layerMask)
        {
            Shape capsule = Shape.Capsule(point1, point2, radius);
            var hits = PhysicsWorld.Cast(capsule, direction, maxDistance, layerMask, UseGlobal, true);
            int count = System.Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = hits[i];
            return count;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return OverlapSphere(position, radius, AllLayers);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return PhysicsWorld.OverlapSphere(position, radius, layerMask, UseGlobal).ToArray();
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results)
        {
            return OverlapSphereNonAlloc(position, radius, results, AllLayers, UseGlobal);
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            return OverlapSphereNonAlloc(position, radius, results, layerMask, UseGlobal);
        }

        /// <summary>Fills results with the colliders touching the sphere (the rest of the array is left as it was); returns how many.</summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            var found = PhysicsWorld.OverlapSphere(position, radius, layerMask, queryTriggerInteraction);
            int count = System.Math.Min(found.Count, results.Length);
            for (int i = 0; i < count; i++) results[i] = found[i];
            return count;
        }

        /// <summary>The two colliders no longer touch or trigger each other (until one is destroyed).</summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2)
        {
            PhysicsWorld.IgnoreCollision(collider1, collider2);
        }

        /// <summary>Whether colliders on the two layers pass through each other (contacts and triggers).</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            PhysicsWorld.IgnoreLayerCollision(layer1, layer2, ignore);
        }
    }
}
