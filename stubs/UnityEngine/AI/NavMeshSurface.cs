// Stand-in for the AI Navigation package's NavMeshSurface (in UnityEngine.AI, where src looks for
// it). Nothing is baked: while enabled on an active object, the surface makes the box center/size
// around its transform's position walkable, on the horizontal plane at the transform's height. The
// transform's rotation and scale are not applied.
using System;

namespace UnityEngine.AI
{
    public class NavMeshSurface : MonoBehaviour
    {
        Vector3 boxCenter = new Vector3(0f, 2f, 0f);
        Vector3 boxSize = new Vector3(10f, 10f, 10f);

        /// <summary>Centre of the covered box, relative to the transform's position.</summary>
        public Vector3 center
        {
            get { return boxCenter; }
            set { boxCenter = value; }
        }

        /// <summary>Size of the covered box; only its x and z extents matter for the flat ground.</summary>
        public Vector3 size
        {
            get { return boxSize; }
            set { boxSize = value; }
        }

        internal float Height
        {
            get { return transform.position.y; }
        }

        internal bool Contains(Vector3 p)
        {
            Vector3 min = Min(), max = Max();
            return p.x >= min.x && p.x <= max.x && p.z >= min.z && p.z <= max.z;
        }

        /// <summary>The point of this surface nearest to p.</summary>
        internal Vector3 Clamp(Vector3 p)
        {
            Vector3 min = Min(), max = Max();
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Height, Mathf.Clamp(p.z, min.z, max.z));
        }

        Vector3 Min()
        {
            Vector3 c = transform.position + boxCenter;
            return new Vector3(c.x - Math.Abs(boxSize.x) / 2f, 0f, c.z - Math.Abs(boxSize.z) / 2f);
        }

        Vector3 Max()
        {
            Vector3 c = transform.position + boxCenter;
            return new Vector3(c.x + Math.Abs(boxSize.x) / 2f, 0f, c.z + Math.Abs(boxSize.z) / 2f);
        }

        internal override void EngineEnable()
        {
            NavMeshWorld.Add(this);
        }

        internal override void EngineDisable()
        {
            NavMeshWorld.Remove(this);
        }
    }
}
