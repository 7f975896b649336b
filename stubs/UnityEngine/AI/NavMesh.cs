// Stand-in for Unity's NavMesh queries: the walkable area is the union of the enabled NavMeshSurface
// components on active objects. Each surface is a flat horizontal rectangle (see NavMeshSurface);
// navigation areas are not modelled, so every area mask accepts every surface.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        internal Vector3 hitPosition;

        public Vector3 position
        {
            get { return hitPosition; }
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>Kept as set; paths are straight lines here, so there is nothing to spread over frames.</summary>
        public static int pathfindingIterationsPerFrame { get; set; } = 100;

        /// <summary>The nearest walkable point to sourcePosition, if one lies within maxDistance.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            if (NavMeshWorld.Nearest(sourcePosition, out Vector3 nearest) && Vector3.Distance(sourcePosition, nearest) <= maxDistance)
            {
                hit.hitPosition = nearest;
                return true;
            }
            float inf = Mathf.Infinity;
            hit.hitPosition = new Vector3(inf, inf, inf);
            return false;
        }
    }

    /// <summary>The walkable rectangles of the enabled surfaces, and the geometry on them.</summary>
    internal static class NavMeshWorld
    {
        static readonly List<NavMeshSurface> surfaces = new List<NavMeshSurface>();

        public static void Add(NavMeshSurface surface)
        {
            if (!surfaces.Contains(surface)) surfaces.Add(surface);
        }

        public static void Remove(NavMeshSurface surface)
        {
            surfaces.Remove(surface);
        }

        /// <summary>The walkable point nearest to p (in 3D), or false when nothing is walkable.</summary>
        public static bool Nearest(Vector3 p, out Vector3 nearest)
        {
            nearest = p;
            float best = float.PositiveInfinity;
            foreach (NavMeshSurface s in Live())
            {
                Vector3 q = s.Clamp(p);
                float d = (q - p).sqrMagnitude;
                if (d < best)
                {
                    best = d;
                    nearest = q;
                }
            }
            return best < float.PositiveInfinity;
        }

        /// <summary>
        /// Puts the horizontal position (x, z) of p onto the walkable area: onto the surface under it
        /// whose plane is nearest to p.y, or else to the nearest edge of any surface.
        /// </summary>
        public static bool Project(Vector3 p, out Vector3 projected)
        {
            projected = p;
            float best = float.PositiveInfinity;
            foreach (NavMeshSurface s in Live())
            {
                if (!s.Contains(p)) continue;
                float d = Mathf.Abs(s.Height - p.y);
                if (d < best)
                {
                    best = d;
                    projected = new Vector3(p.x, s.Height, p.z);
                }
            }
            if (best < float.PositiveInfinity) return true;
            return Nearest(p, out projected);
        }

        /// <summary>The enabled surfaces (a destroyed one is dropped); the list is not copied, as nothing changes it while it is read.</summary>
        static List<NavMeshSurface> Live()
        {
            for (int i = surfaces.Count - 1; i >= 0; i--)
            {
                if (surfaces[i] == null) surfaces.RemoveAt(i);
            }
            return surfaces;
        }
    }
}
