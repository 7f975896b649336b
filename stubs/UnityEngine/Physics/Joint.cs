// Stand-in for Unity's joints: a joint's two bodies do not collide with each other, as in Unity.
// Character joints keep their settings only (ragdoll parts move as separate rigidbodies); a hinge
// joint holds its body to the connected body (PhysicsWorld.Tie and Carry).
using System;

namespace UnityEngine
{
    public class Joint : Component
    {
        Rigidbody connected;

        /// <summary>Host: the other body of the joint (null: fixed to the world).</summary>
        public Rigidbody connectedBody
        {
            get { return connected; }
            set { connected = value; }
        }
    }

    public class CharacterJoint : Joint
    {
        bool projection;

        public bool enableProjection
        {
            get { return projection; }
            set { projection = value; }
        }
    }

    /// <summary>
    /// Holds its body, anchored at its origin, where it was on the connected body, turning freely about
    /// the axis (in its own space) only: each physics step carries the body with the connected one, and
    /// the body's contacts push the connected body and spin the body about the axis.
    /// </summary>
    public class HingeJoint : Joint
    {
        Vector3 hingeAxis = Vector3.right;
        [NonSerialized] internal Rigidbody body;
        [NonSerialized] internal bool held;
        [NonSerialized] internal Vector3 connectedAnchor;
        [NonSerialized] internal Quaternion restRotation;

        public Vector3 axis
        {
            get { return hingeAxis; }
            set { hingeAxis = value; }
        }

        internal override void EngineEnable()
        {
            PhysicsWorld.Hinge(this, true);
        }

        internal override void EngineDisable()
        {
            PhysicsWorld.Hinge(this, false);
        }

        internal override void EngineDestroy()
        {
            PhysicsWorld.Hinge(this, false);
        }
    }
}
