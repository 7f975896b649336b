// Stand-in for Unity's colliders (box, sphere, capsule, mesh as a box, flat terrain) and PhysicMaterial:
// each gives the physics stand-in its shape in world space from its transform and its own settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool colliderEnabled = true;
        bool trigger;
        PhysicMaterial physicMaterial;

        // Bookkeeping of the physics stand-in (not copied by Instantiate).
        [NonSerialized] internal bool engineActive;
        [NonSerialized] internal bool registered;
        [NonSerialized] internal bool dirty;
        [NonSerialized] internal Shape shape;
        [NonSerialized] internal Rigidbody body;
        [NonSerialized] internal List<Collider> ignoredWith;

        public bool enabled
        {
            get { return colliderEnabled; }
            set
            {
                if (value == colliderEnabled) return;
                colliderEnabled = value;
                PhysicsWorld.UpdateRegistration(this);
            }
        }

        public bool isTrigger
        {
            get { return trigger; }
            set { trigger = value; }
        }

        // Kept for the scripts; every surface here has the same friction (0.6) and no bounce.
        public PhysicMaterial material
        {
            get { return physicMaterial; }
            set { physicMaterial = value; }
        }

        /// <summary>The rigidbody this collider moves with, or null for a static collider.</summary>
        internal Rigidbody attachedRigidbody
        {
            get
            {
                if (registered) PhysicsWorld.Refresh(this);
                return body;
            }
        }

        internal override void EngineEnable()
        {
            engineActive = true;
            PhysicsWorld.UpdateRegistration(this);
        }

        internal override void EngineDisable()
        {
            engineActive = false;
            PhysicsWorld.UpdateRegistration(this);
        }

        internal override void EngineDestroy()
        {
            engineActive = false;
            PhysicsWorld.UpdateRegistration(this);
            PhysicsWorld.ForgetIgnores(this);
        }

        /// <summary>Marks the shape for recomputation after a setting changed.</summary>
        internal void ShapeChanged()
        {
            PhysicsWorld.MarkDirty(this);
        }

        /// <summary>The shape in world space from the transform's world position, rotation and scale.</summary>
        internal virtual Shape BuildShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            return Shape.Capsule(position, position, 0f);
        }

        internal static Vector3 LocalToWorld(Vector3 position, Quaternion rotation, Vector3 scale, Vector3 local)
        {
            if (local.x == 0f && local.y == 0f && local.z == 0f) return position;
            Vector3 r = PhysicsMath.Rotate(rotation, new Vector3(scale.x * local.x, scale.y * local.y, scale.z * local.z));
            return new Vector3(position.x + r.x, position.y + r.y, position.z + r.z);
        }

        internal static Vector3 AbsScaled(Vector3 size, Vector3 scale, float factor)
        {
            return new Vector3(MathF.Abs(size.x * scale.x) * factor, MathF.Abs(size.y * scale.y) * factor, MathF.Abs(size.z * scale.z) * factor);
        }
    }

    public class BoxCollider : Collider
    {
        Vector3 boxCenter = Vector3.zero;
        Vector3 boxSize = Vector3.one;

        /// <summary>Host: the box's centre in the object's local space.</summary>
        public Vector3 center
        {
            get { return boxCenter; }
            set
            {
                boxCenter = value;
                ShapeChanged();
            }
        }

        /// <summary>Host: the box's size in the object's local space.</summary>
        public Vector3 size
        {
            get { return boxSize; }
            set
            {
                boxSize = value;
                ShapeChanged();
            }
        }

        internal override Shape BuildShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 half = AbsScaled(boxSize, scale, 0.5f);
            return Shape.Box(LocalToWorld(position, rotation, scale, boxCenter), rotation, half);
        }
    }

    public class SphereCollider : Collider
    {
        Vector3 sphereCenter = Vector3.zero;
        float sphereRadius = 0.5f;

        public float radius
        {
            get { return sphereRadius; }
            set
            {
                sphereRadius = value;
                ShapeChanged();
            }
        }

        /// <summary>Host: the sphere's centre in the object's local space.</summary>
        public Vector3 center
        {
            get { return sphereCenter; }
            set
            {
                sphereCenter = value;
                ShapeChanged();
            }
        }

        internal override Shape BuildShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 centre = LocalToWorld(position, rotation, scale, sphereCenter);
            float r = MathF.Abs(sphereRadius) * MathF.Max(MathF.Abs(scale.x), MathF.Max(MathF.Abs(scale.y), MathF.Abs(scale.z)));
            return Shape.Capsule(centre, centre, r);
        }
    }

    public class CapsuleCollider : Collider
    {
        Vector3 capsuleCenter = Vector3.zero;
        float capsuleRadius = 0.5f;
        float capsuleHeight = 2f;
        int capsuleDirection = 1;

        /// <summary>Total height from end to end, along the capsule's direction (host sets it).</summary>
        public float height
        {
            get { return capsuleHeight; }
            set
            {
                capsuleHeight = value;
                ShapeChanged();
            }
        }

        /// <summary>Host: the radius.</summary>
        public float radius
        {
            get { return capsuleRadius; }
            set
            {
                capsuleRadius = value;
                ShapeChanged();
            }
        }

        /// <summary>Host: the capsule's centre in the object's local space.</summary>
        public Vector3 center
        {
            get { return capsuleCenter; }
            set
            {
                capsuleCenter = value;
                ShapeChanged();
            }
        }

        /// <summary>Host: the local axis the capsule lies along: 0 = X, 1 = Y (the default), 2 = Z.</summary>
        public int direction
        {
            get { return capsuleDirection; }
            set
            {
                capsuleDirection = value;
                ShapeChanged();
            }
        }

        internal override Shape BuildShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            float sx = MathF.Abs(scale.x), sy = MathF.Abs(scale.y), sz = MathF.Abs(scale.z);
            PhysicsMath.Axes(rotation, out Vector3 ax, out Vector3 ay, out Vector3 az);
            Vector3 worldAxis;
            float along, across;
            if (capsuleDirection == 0)
            {
                worldAxis = ax;
                along = sx;
                across = MathF.Max(sy, sz);
            }
            else if (capsuleDirection == 2)
            {
                worldAxis = az;
                along = sz;
                across = MathF.Max(sx, sy);
            }
            else
            {
                worldAxis = ay;
                along = sy;
                across = MathF.Max(sx, sz);
            }
            float r = MathF.Abs(capsuleRadius) * across;
            float halfCore = MathF.Max(0f, MathF.Abs(capsuleHeight) * along * 0.5f - r);
            Vector3 centre = LocalToWorld(position, rotation, scale, capsuleCenter);
            Vector3 offset = new Vector3(worldAxis.x * halfCore, worldAxis.y * halfCore, worldAxis.z * halfCore);
            return Shape.Capsule(new Vector3(centre.x - offset.x, centre.y - offset.y, centre.z - offset.z), new Vector3(centre.x + offset.x, centre.y + offset.y, centre.z + offset.z), r);
        }
    }

    /// <summary>
    /// Without meshes, a mesh collider is the box that the host gives it (center and size in the
    /// object's local space, a unit cube by default), whether or not it is convex.
    /// </summary>
    public class MeshCollider : BoxCollider
    {
        public bool convex { get; set; }
    }

    /// <summary>
    /// Host: the ground of a terrain. Terrains here are flat, so this is the solid half-space below
    /// the height of its transform, endless in x and z.
    /// </summary>
    public class TerrainCollider : Collider
    {
        internal override Shape BuildShape(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            return Shape.Plane(position.y);
        }
    }

    /// <summary>A surface material. Only kept: every contact uses friction 0.6 and no bounce.</summary>
    public class PhysicMaterial : Object
    {
    }
}
