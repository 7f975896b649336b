// Stand-in for Unity's Collision and ContactPoint: what OnCollisionEnter/Stay/Exit receive about the
// other collider of a contact.
namespace UnityEngine
{
    public struct ContactPoint
    {
        readonly Vector3 contactPoint;
        readonly Vector3 contactNormal;

        internal ContactPoint(Vector3 point, Vector3 normal)
        {
            contactPoint = point;
            contactNormal = normal;
        }

        /// <summary>Where the two colliders touch, in world space.</summary>
        public Vector3 point
        {
            get { return contactPoint; }
        }

        /// <summary>The other collider's surface normal there, pointing towards the receiver.</summary>
        public Vector3 normal
        {
            get { return contactNormal; }
        }
    }

    public class Collision
    {
        readonly Collider otherCollider;
        readonly Rigidbody otherBody;
        readonly ContactPoint[] contactPoints;
        readonly Vector3 relative;
        readonly Vector3 totalImpulse;

        internal Collision(Collider other, Rigidbody otherRigidbody, ContactPoint[] contacts, Vector3 relativeVelocity, Vector3 impulse)
        {
            otherCollider = other;
            otherBody = otherRigidbody;
            contactPoints = contacts;
            relative = relativeVelocity;
            totalImpulse = impulse;
        }

        /// <summary>The other collider.</summary>
        public Collider collider
        {
            get { return otherCollider; }
        }

        /// <summary>The other collider's rigidbody, or null if it is static.</summary>
        public Rigidbody rigidbody
        {
            get { return otherBody; }
        }

        /// <summary>The GameObject of the other collider.</summary>
        public GameObject gameObject
        {
            get { return otherCollider != null ? otherCollider.gameObject : null; }
        }

        /// <summary>One contact (none in OnCollisionExit).</summary>
        public ContactPoint[] contacts
        {
            get { return contactPoints; }
        }

        /// <summary>The other side's velocity minus the receiver's, when they met.</summary>
        public Vector3 relativeVelocity
        {
            get { return relative; }
        }

        /// <summary>The impulse (N·s) that the step's contact solving applied, along the contact normal.</summary>
        public Vector3 impulse
        {
            get { return totalImpulse; }
        }
    }
}
