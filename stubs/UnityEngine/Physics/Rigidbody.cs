// Stand-in for Unity's Rigidbody: a body that the physics stand-in moves each fixed step (gravity,
// forces, drag, velocities, constraints) together with its whole GameObject and the colliders on it
// and on its children; kinematic bodies move only when scripts move them, except that one placed by
// its transform is pushed out of the dynamic bodies it overlaps by its mass's share.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        // Force = 0 (the default of AddForce) is used only inside the stand-in.
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeAll = 126
    }

    public enum CollisionDetectionMode
    {
        // Discrete = 0 is the default.
        Continuous = 1,
        ContinuousDynamic = 2,
        ContinuousSpeculative = 3
    }

    public class Rigidbody : Component
    {
        internal const ForceMode ForceModeForce = 0;
        internal const RigidbodyConstraints FreezePositionY = (RigidbodyConstraints)4;
        internal const RigidbodyConstraints FreezeRotationZ = (RigidbodyConstraints)64;
        internal const RigidbodyConstraints FreezeRotation = (RigidbodyConstraints)112;

        float bodyMass = 1f;
        float linearDrag;
        float rotationalDrag = 0.05f;
        bool gravity = true;
        bool kinematic;
        bool collisions = true;
        RigidbodyConstraints frozen;
        CollisionDetectionMode detection;
        float maxSpin = 7f;
        int iterations = 6;

        // Motion state of the simulation (not copied by Instantiate, as in Unity).
        [NonSerialized] internal Vector3 linearVelocity;
        [NonSerialized] internal Vector3 spin;
        [NonSerialized] internal Vector3 pendingForce;
        [NonSerialized] internal Vector3 pendingAcceleration;
        [NonSerialized] internal Vector3 pendingImpulse;
        [NonSerialized] internal Vector3 pendingVelocityChange;
        [NonSerialized] internal Vector3 pendingTorque;
        [NonSerialized] internal Vector3 pendingAngularAcceleration;
        [NonSerialized] internal Vector3 pendingAngularImpulse;
        [NonSerialized] internal Vector3 pendingSpinChange;
        [NonSerialized] internal bool hasMovePosition;
        [NonSerialized] internal Vector3 movePosition;
        [NonSerialized] internal bool hasMoveRotation;
        [NonSerialized] internal Quaternion moveRotation;
        [NonSerialized] internal int sleepSteps;
        [NonSerialized] internal bool hasPending;
        // Bookkeeping of the physics stand-in.
        [NonSerialized] internal bool engineActive;
        [NonSerialized] internal bool registered;
        [NonSerialized] internal readonly List<Collider> colliders = new List<Collider>();
        [NonSerialized] internal int depth;
        [NonSerialized] internal Vector3 worldPosition;
        [NonSerialized] internal Quaternion worldRotation;
        [NonSerialized] internal Vector3 contactVelocity;
        [NonSerialized] internal float thickness;
        [NonSerialized] internal bool moved;
        [NonSerialized] internal bool turned;
        // A hinge joint that holds this body to another this step, and how many bodies it holds itself.
        [NonSerialized] internal HingeJoint hinge;
        [NonSerialized] internal int riders;

        public float mass
        {
            get { return bodyMass; }
            set { bodyMass = MathF.Max(value, 1e-7f); }
        }

        public float drag
        {
            get { return linearDrag; }
            set { linearDrag = MathF.Max(0f, value); }
        }

        public float angularDrag
        {
            get { return rotationalDrag; }
            set { rotationalDrag = MathF.Max(0f, value); }
        }

        public bool useGravity
        {
            get { return gravity; }
            set { gravity = value; }
        }

        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                if (value == kinematic) return;
                kinematic = value;
                sleepSteps = 0;
            }
        }

        /// <summary>When false, the body's colliders take part in no contact or trigger (queries still see them).</summary>
        public bool detectCollisions
        {
            get { return collisions; }
            set { collisions = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return frozen; }
            set { frozen = value; }
        }

        public bool freezeRotation
        {
            get { return (frozen & FreezeRotation) == FreezeRotation; }
            set { frozen = value ? frozen | FreezeRotation : frozen & ~FreezeRotation; }
        }

        /// <summary>Discrete bodies are swept too when they move more than half their thickness in a step.</summary>
        public CollisionDetectionMode collisionDetectionMode
        {
            get { return detection; }
            set { detection = value; }
        }

        /// <summary>Radians per second; the default is 7.</summary>
        public float maxAngularVelocity
        {
            get { return maxSpin; }
            set { maxSpin = MathF.Max(0f, value); }
        }

        /// <summary>Kept only: contacts are solved in one pass.</summary>
        public int solverIterations
        {
            get { return iterations; }
            set { iterations = value; }
        }

        public Vector3 velocity
        {
            get { return linearVelocity; }
            set
            {
                linearVelocity = value;
                sleepSteps = 0;
            }
        }

        /// <summary>Radians per second, in world space.</summary>
        public Vector3 angularVelocity
        {
            get { return spin; }
            set
            {
                spin = value;
                sleepSteps = 0;
            }
        }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceModeForce);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            sleepSteps = 0;
            hasPending = true;
            switch (mode)
            {
                case ForceMode.Acceleration:
                    pendingAcceleration += force;
                    break;
                case ForceMode.Impulse:
                    pendingImpulse += force;
                    break;
                case ForceMode.VelocityChange:
                    pendingVelocityChange += force;
                    break;
                default:
                    pendingForce += force;
                    break;
            }
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - PhysicsWorld.CentreOfMass(this), force), mode);
        }

        public void AddTorque(Vector3 torque)
        {
            AddTorque(torque, ForceModeForce);
        }

        internal void AddTorque(Vector3 torque, ForceMode mode)
        {
            sleepSteps = 0;
            hasPending = true;
            switch (mode)
            {
                case ForceMode.Acceleration:
                    pendingAngularAcceleration += torque;
                    break;
                case ForceMode.Impulse:
                    pendingAngularImpulse += torque;
                    break;
                case ForceMode.VelocityChange:
                    pendingSpinChange += torque;
                    break;
                default:
                    pendingTorque += torque;
                    break;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        public void AddRelativeTorque(float x, float y, float z)
        {
            AddRelativeTorque(new Vector3(x, y, z), ForceModeForce);
        }

        /// <summary>
        /// A force of explosionForce, falling off linearly to nothing at explosionRadius (0: no fall-off),
        /// pushing the body's centre away from the explosion.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 centre = PhysicsWorld.CentreOfMass(this);
            Vector3 away = centre - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = distance > 1e-5f ? away * (1f / distance) : Vector3.up;
            AddForce(direction * (explosionForce * scale));
        }

        /// <summary>
        /// Puts the body there in the next physics step. A kinematic body moved so pushes the dynamic
        /// bodies it meets with its speed; a dynamic one is simply placed there.
        /// </summary>
        public void MovePosition(Vector3 position)
        {
            hasMovePosition = true;
            hasPending = true;
            movePosition = position;
            sleepSteps = 0;
        }

        public void MoveRotation(Quaternion rot)
        {
            hasMoveRotation = true;
            hasPending = true;
            moveRotation = rot;
            sleepSteps = 0;
        }

        /// <summary>The inertia here always follows the colliders' bounds, so there is nothing to reset.</summary>
        public void ResetInertiaTensor()
        {
        }

        /// <summary>Stops the body and leaves it out of the next physics step.</summary>
        public void Sleep()
        {
            linearVelocity = Vector3.zero;
            spin = Vector3.zero;
            ClearPending();
            sleepSteps = 1;
        }

        public void WakeUp()
        {
            sleepSteps = 0;
        }

        internal void ClearPending()
        {
            pendingForce = pendingAcceleration = pendingImpulse = pendingVelocityChange = Vector3.zero;
            pendingTorque = pendingAngularAcceleration = pendingAngularImpulse = pendingSpinChange = Vector3.zero;
            hasMovePosition = false;
            hasMoveRotation = false;
            hasPending = false;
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
        }
    }
}
