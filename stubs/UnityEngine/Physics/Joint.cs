// Stand-in for Unity's joints: they keep their settings only; jointed bodies (ragdoll parts) move as
// separate rigidbodies, except that a joint's two bodies do not collide with each other, as in Unity.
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
}
