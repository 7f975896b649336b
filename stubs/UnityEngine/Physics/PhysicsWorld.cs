// The physics stand-in's world: the colliders and rigidbodies of the scene, the fixed step (motion,
// hinges, sweeps of fast bodies, contacts, triggers and their messages) and the scene queries.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // Colliders closer than this count as touching (Unity's default contact offset).
        const float Skin = 0.01f;
        // Every surface's friction; there is no bounce.
        const float Friction = 0.6f;
        const byte Enter = 0;
        const byte Stay = 1;
        const byte Exit = 2;

        internal static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal static bool queriesHitTriggers = true;

        // Registered colliders (enabled, on active objects); entries whose collider left stay until Compact.
        static readonly List<Collider> colliders = new List<Collider>();
        static readonly HashSet<Collider> listed = new HashSet<Collider>();
        static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        static readonly List<Collider> dirtyColliders = new List<Collider>();
        static bool needsCompact;
        static bool syncedOnce;
        static readonly uint[] ignoredLayers = new uint[32];
        static readonly HashSet<long> ignoredPairs = new HashSet<long>();
        static readonly Dictionary<long, PairState> pairs = new Dictionary<long, PairState>();
        static readonly List<long> endedPairs = new List<long>();
        static readonly List<ContactEvent> events = new List<ContactEvent>();
        static readonly List<ContactEvent> dispatching = new List<ContactEvent>();
        static readonly List<SweptTouch> swept = new List<SweptTouch>();
        static readonly List<SolidContact> solids = new List<SolidContact>();
        static readonly List<HingeJoint> hinges = new List<HingeJoint>();
        static readonly List<Rigidbody> tied = new List<Rigidbody>();
        // Passes over the step's contacts after the first, so that stacks hold.
        const int ExtraIterations = 4;
        static readonly List<RaycastHit> hitBuffer = new List<RaycastHit>();
        static readonly List<Collider> overlapBuffer = new List<Collider>();
        static readonly Comparison<RaycastHit> byDistance = (x, y) => x.distance.CompareTo(y.distance);
        static readonly ContactPoint[] noContacts = new ContactPoint[0];
        static int stepIndex;

        struct PairState
        {
            public Collider a;
            public Collider b;
            public bool trigger;
            public int step;
        }

        struct ContactEvent
        {
            public byte kind;
            public bool trigger;
            public Collider a;
            public Collider b;
            public Vector3 point;
            // Points from b towards a.
            public Vector3 normal;
            // b's velocity minus a's.
            public Vector3 relative;
            public float impulse;
        }

        struct SolidContact
        {
            public Collider a;
            public Collider b;
            public bool dynamicA;
            public bool dynamicB;
            public int eventIndex;
        }

        struct SweptTouch
        {
            public Collider a;
            public Collider b;
        }

        // ---------------------------------------------------------------- registry

        internal static void UpdateRegistration(Collider c)
        {
            bool want = c.engineActive && c.enabled && !c.destroyed && c.gameObject != null && !c.gameObject.isAsset;
            if (want == c.registered) return;
            c.registered = want;
            if (want)
            {
                if (listed.Add(c)) colliders.Add(c);
                unsorted = true;
                c.dirty = false;
                MarkDirty(c);
            }
            else
            {
                needsCompact = true;
                ForgetPairs(c);
            }
        }

        internal static void UpdateRegistration(Rigidbody rb)
        {
            bool want = rb.engineActive && !rb.destroyed && rb.gameObject != null && !rb.gameObject.isAsset;
            if (want == rb.registered) return;
            rb.registered = want;
            if (want) bodies.Add(rb);
            else
            {
                bodies.Remove(rb);
                rb.colliders.Clear();
            }
            // The colliders below it now belong to another body.
            MarkSubtreeDirty(rb.transform);
        }

        internal static void Hinge(HingeJoint joint, bool active)
        {
            if (!active) hinges.Remove(joint);
            else if (!hinges.Contains(joint)) hinges.Add(joint);
        }

        static void MarkSubtreeDirty(Transform t)
        {
            foreach (Component c in t.gameObject.components)
            {
                if (c is Collider collider) MarkDirty(collider);
            }
            foreach (Transform child in t.children) MarkSubtreeDirty(child);
        }

        internal static void MarkDirty(Collider c)
        {
            if (!c.registered || c.dirty) return;
            c.dirty = true;
            dirtyColliders.Add(c);
        }

        static void Compact()
        {
            if (!needsCompact) return;
            needsCompact = false;
            int write = 0;
            for (int read = 0; read < colliders.Count; read++)
            {
                Collider c = colliders[read];
                if (c.registered) colliders[write++] = c;
                else listed.Remove(c);
            }
            colliders.RemoveRange(write, colliders.Count - write);
        }

        static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID();
            int y = b.GetInstanceID();
            if (x > y)
            {
                int swap = x;
                x = y;
                y = swap;
            }
            return ((long)x << 32) | (uint)y;
        }

        /// <summary>A collider that leaves (disabled, deactivated, destroyed) ends its contacts without Exit messages.</summary>
        static void ForgetPairs(Collider c)
        {
            foreach (KeyValuePair<long, PairState> pair in pairs)
            {
                if (pair.Value.a == c || pair.Value.b == c) endedPairs.Add(pair.Key);
            }
            foreach (long key in endedPairs) pairs.Remove(key);
            endedPairs.Clear();
        }

        internal static void ForgetIgnores(Collider c)
        {
            if (c.ignoredWith == null) return;
            foreach (Collider other in c.ignoredWith)
            {
                ignoredPairs.Remove(PairKey(c, other));
                if (other.ignoredWith != null) other.ignoredWith.Remove(c);
            }
            c.ignoredWith = null;
        }

        internal static void Reset()
        {
            foreach (Collider c in colliders)
            {
                c.registered = false;
                c.dirty = false;
            }
            foreach (Rigidbody rb in bodies)
            {
                rb.registered = false;
                rb.colliders.Clear();
            }
            colliders.Clear();
            listed.Clear();
            bodies.Clear();
            dirtyColliders.Clear();
            needsCompact = false;
            syncedOnce = false;
            unsorted = true;
            Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            ignoredPairs.Clear();
            pairs.Clear();
            endedPairs.Clear();
            events.Clear();
            swept.Clear();
            hinges.Clear();
            tied.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
            stepIndex = 0;
        }

        // ---------------------------------------------------------------- settings

        internal static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
            {
                Debug.LogError("IgnoreLayerCollision: layer numbers must be between 0 and 31.");
                return;
            }
            if (ignore)
            {
                ignoredLayers[layer1] |= 1u << layer2;
                ignoredLayers[layer2] |= 1u << layer1;
            }
            else
            {
                ignoredLayers[layer1] &= ~(1u << layer2);
                ignoredLayers[layer2] &= ~(1u << layer1);
            }
        }

        internal static void IgnoreCollision(Collider a, Collider b)
        {
            if (a == null || b == null) return;
            if (!ignoredPairs.Add(PairKey(a, b))) return;
            if (a.ignoredWith == null) a.ignoredWith = new List<Collider>();
            if (b.ignoredWith == null) b.ignoredWith = new List<Collider>();
            a.ignoredWith.Add(b);
            b.ignoredWith.Add(a);
        }

        static bool LayersCollide(Collider a, Collider b)
        {
            return (ignoredLayers[a.gameObject.layer & 31] & (1u << (b.gameObject.layer & 31))) == 0;
        }

        /// <summary>Layers, Physics.IgnoreCollision and joints between the two bodies.</summary>
        static bool MayTouch(Collider a, Collider b, bool solid)
        {
            if (!LayersCollide(a, b)) return false;
            if (ignoredPairs.Count > 0 && ignoredPairs.Contains(PairKey(a, b))) return false;
            return !solid || !Jointed(a.body, b.body);
        }

        static bool Jointed(Rigidbody a, Rigidbody b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return JointTo(a.gameObject, b) || JointTo(b.gameObject, a);
        }

        static bool JointTo(GameObject go, Rigidbody other)
        {
            foreach (Component c in go.components)
            {
                if (c is Joint joint && !joint.destroyed && ReferenceEquals(joint.connectedBody, other)) return true;
            }
            return false;
        }

        static bool Participates(Collider c)
        {
            return c.registered && (ReferenceEquals(c.body, null) || c.body.detectCollisions);
        }

        // ---------------------------------------------------------------- poses

        static void WorldPose(Transform t, out Vector3 position, out Quaternion rotation, out Vector3 scale)
        {
            Transform parent = t.parent;
            if (parent == null)
            {
                position = t.localPosition;
                rotation = t.localRotation;
                scale = t.localScale;
                return;
            }
            WorldPose(parent, out Vector3 parentPosition, out Quaternion parentRotation, out Vector3 parentScale);
            position = parentPosition + parentRotation * Vector3.Scale(parentScale, t.localPosition);
            rotation = parentRotation * t.localRotation;
            scale = Vector3.Scale(parentScale, t.localScale);
        }

        struct Pose
        {
            public Vector3 position;
            public Quaternion rotation;
            public Vector3 scale;
            public int depth;
        }

        // World poses of the transforms met during one FullSync, so a chain is composed only once.
        static readonly Dictionary<Transform, Pose> poses = new Dictionary<Transform, Pose>(ReferenceEqualityComparer.Instance);

        static Pose CachedPose(Transform t)
        {
            if (poses.TryGetValue(t, out Pose pose)) return pose;
            Transform parent = t.parent;
            if (parent == null)
            {
                pose.position = t.localPosition;
                pose.rotation = t.localRotation;
                pose.scale = t.localScale;
                pose.depth = 0;
            }
            else
            {
                Pose up = CachedPose(parent);
                Vector3 lp = t.localPosition;
                Vector3 ls = t.localScale;
                Vector3 offset = PhysicsMath.Rotate(up.rotation, new Vector3(up.scale.x * lp.x, up.scale.y * lp.y, up.scale.z * lp.z));
                pose.position = new Vector3(up.position.x + offset.x, up.position.y + offset.y, up.position.z + offset.z);
                pose.rotation = PhysicsMath.Multiply(up.rotation, t.localRotation);
                pose.scale = new Vector3(up.scale.x * ls.x, up.scale.y * ls.y, up.scale.z * ls.z);
                pose.depth = up.depth + 1;
            }
            poses[t] = pose;
            return pose;
        }

        static Rigidbody FindBody(Transform t)
        {
            for (Transform x = t; x != null; x = x.parent)
            {
                foreach (Component c in x.gameObject.components)
                {
                    if (c is Rigidbody rb && rb.registered) return rb;
                }
            }
            return null;
        }

        static void SyncCollider(Collider c)
        {
            WorldPose(c.transform, out Vector3 position, out Quaternion rotation, out Vector3 scale);
            c.shape = c.BuildShape(position, rotation, scale);
            c.body = FindBody(c.transform);
            c.dirty = false;
        }

        /// <summary>Brings a collider's shape up to date if a setting or its registration changed.</summary>
        internal static void Refresh(Collider c)
        {
            if (c.dirty || !syncedOnce) SyncCollider(c);
        }

        /// <summary>Before a query: colliders that were enabled or changed since the last step get their shapes.</summary>
        static void SyncForQuery()
        {
            Compact();
            if (!syncedOnce)
            {
                FullSync();
                return;
            }
            if (dirtyColliders.Count == 0) return;
            foreach (Collider c in dirtyColliders)
            {
                if (c.registered && c.dirty) SyncCollider(c);
                c.dirty = false;
            }
            dirtyColliders.Clear();
            unsorted = true;
        }

        /// <summary>Reads every collider's and body's pose from the transforms (the start of each step).</summary>
        static void FullSync()
        {
            Compact();
            syncedOnce = true;
            unsorted = true;
            poses.Clear();
            foreach (Rigidbody rb in bodies)
            {
                rb.colliders.Clear();
                Pose pose = CachedPose(rb.transform);
                rb.worldPosition = pose.position;
                rb.worldRotation = pose.rotation;
                rb.depth = pose.depth;
                rb.thickness = Shape.Far;
            }
            foreach (Collider c in colliders)
            {
                Transform t = c.transform;
                Pose pose = CachedPose(t);
                c.shape = c.BuildShape(pose.position, pose.rotation, pose.scale);
                c.body = FindBody(t);
                c.dirty = false;
                if (!ReferenceEquals(c.body, null))
                {
                    c.body.colliders.Add(c);
                    if (!c.isTrigger) c.body.thickness = MathF.Min(c.body.thickness, c.shape.Thickness);
                }
            }
            foreach (Collider c in dirtyColliders) c.dirty = false;
            dirtyColliders.Clear();
            poses.Clear();
        }

        internal static Vector3 CentreOfMass(Rigidbody rb)
        {
            if (!rb.registered || !syncedOnce) return rb.transform.position;
            // The centre is a plain average of the collider centres, not weighted by their size,
            // and no centre set on the body is read here. Unity weights the colliders by volume
            // unless the Rigidbody's centerOfMass is set.
            Vector3 sum = Vector3.zero;
            int count = 0;
            foreach (Collider c in rb.colliders)
            {
                if (c.shape.kind == ShapeKind.Plane) continue;
                sum += c.shape.Centre;
                count++;
            }
            return count > 0 ? sum * (1f / count) : rb.worldPosition;
        }

        /// <summary>Inertia about world axes of a solid box the size of the body's collider bounds.</summary>
        static Vector3 Inertia(Rigidbody rb)
        {
            Vector3 min = new Vector3(Shape.Far, Shape.Far, Shape.Far);
            Vector3 max = -min;
            foreach (Collider c in rb.colliders)
            {
                if (c.shape.kind == ShapeKind.Plane) continue;
                min = PhysicsMath.Min(min, c.shape.min);
                max = PhysicsMath.Max(max, c.shape.max);
            }
            // The body's own inertia tensor is never read, and a body with only plane colliders
            // gets a unit box. Unity derives the tensor from the collider shapes unless
            // inertiaTensor is set.
            Vector3 e = max.x >= min.x ? max - min : Vector3.one;
            float m = rb.mass / 12f;
            float floor = rb.mass * 1e-4f;
            return new Vector3(
                MathF.Max(floor, m * (e.y * e.y + e.z * e.z)),
                MathF.Max(floor, m * (e.x * e.x + e.z * e.z)),
                MathF.Max(floor, m * (e.x * e.x + e.y * e.y)));
        }

        static Vector3 Divide(Vector3 v, Vector3 by)
        {
            return new Vector3(v.x / by.x, v.y / by.y, v.z / by.z);
        }

        static Vector3 FreePosition(Vector3 v, RigidbodyConstraints c)
        {
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & Rigidbody.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            return v;
        }

        static Vector3 FreeRotation(Vector3 v, RigidbodyConstraints c)
        {
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) v.y = 0f;
            if ((c & Rigidbody.FreezeRotationZ) != 0) v.z = 0f;
            return v;
        }

        // ---------------------------------------------------------------- the step

        /// <summary>One fixed step of the simulation: motion, contacts, triggers, then their messages.</summary>
        internal static void Step(float dt)
        {
            if (dt <= 0f) return;
            stepIndex++;
            FullSync();
            SortBodiesByDepth();
            swept.Clear();
            bool hinged = hinges.Count > 0 || tied.Count > 0;
            if (hinged) Tie();
            for (int i = 0; i < bodies.Count; i++) Integrate(bodies[i], dt);
            if (hinged) Carry();
            Detect(dt);
            Relax(dt);
            if (hinged) Carry();
            foreach (SweptTouch touch in swept)
            {
                if (touch.a.registered && touch.b.registered) Touch(touch.a, touch.b, true, Vector3.zero, Vector3.up, Vector3.zero, 0f);
            }
            swept.Clear();
            foreach (KeyValuePair<long, PairState> pair in pairs)
            {
                if (pair.Value.step == stepIndex) continue;
                endedPairs.Add(pair.Key);
                ContactEvent e = new ContactEvent();
                e.kind = Exit;
                e.trigger = pair.Value.trigger;
                e.a = pair.Value.a;
                e.b = pair.Value.b;
                events.Add(e);
            }
            foreach (long key in endedPairs) pairs.Remove(key);
            endedPairs.Clear();
            unsorted = true;
            WritePoses();
            Dispatch();
        }

        /// <summary>Parents before children (stable, so the order of registration stays among equals).</summary>
        static void SortBodiesByDepth()
        {
            for (int i = 1; i < bodies.Count; i++)
            {
                Rigidbody rb = bodies[i];
                int j = i - 1;
                while (j >= 0 && bodies[j].depth > rb.depth)
                {
                    bodies[j + 1] = bodies[j];
                    j--;
                }
                bodies[j + 1] = rb;
            }
        }

        static void Integrate(Rigidbody rb, float dt)
        {
            rb.moved = false;
            rb.turned = false;
            rb.contactVelocity = default(Vector3);
            if (rb.isKinematic)
            {
                if (rb.hasMovePosition || rb.hasMoveRotation)
                {
                    Vector3 target = rb.hasMovePosition ? rb.movePosition : rb.worldPosition;
                    rb.contactVelocity = (target - rb.worldPosition) * (1f / dt);
                    SetPose(rb, target, rb.hasMoveRotation ? rb.moveRotation : rb.worldRotation, rb.hasMoveRotation);
                }
                if (rb.hasPending) rb.ClearPending();
                return;
            }
            if (rb.sleepSteps > 0)
            {
                rb.sleepSteps--;
                if (rb.hasPending) rb.ClearPending();
                return;
            }
            if (rb.hasMovePosition || rb.hasMoveRotation)
            {
                SetPose(rb, rb.hasMovePosition ? rb.movePosition : rb.worldPosition, rb.hasMoveRotation ? rb.moveRotation : rb.worldRotation, rb.hasMoveRotation);
            }
            float inverseMass = 1f / rb.mass;
            Vector3 v = rb.linearVelocity;
            if (rb.useGravity) v += gravity * dt;
            Vector3 w = rb.spin;
            if (rb.hasPending)
            {
                v += (rb.pendingForce * inverseMass + rb.pendingAcceleration) * dt + rb.pendingImpulse * inverseMass + rb.pendingVelocityChange;
                if (rb.pendingTorque != Vector3.zero || rb.pendingAngularImpulse != Vector3.zero)
                {
                    Vector3 inertia = Inertia(rb);
                    w += Divide(rb.pendingTorque, inertia) * dt + Divide(rb.pendingAngularImpulse, inertia);
                }
                w += rb.pendingAngularAcceleration * dt + rb.pendingSpinChange;
                rb.ClearPending();
            }
            if (rb.drag > 0f) v *= 1f / (1f + rb.drag * dt);
            if (w.x != 0f || w.y != 0f || w.z != 0f)
            {
                w *= 1f / (1f + rb.angularDrag * dt);
                float spinSpeed = w.magnitude;
                if (spinSpeed > rb.maxAngularVelocity) w *= rb.maxAngularVelocity / spinSpeed;
            }
            if (rb.constraints != 0)
            {
                v = FreePosition(v, rb.constraints);
                w = FreeRotation(w, rb.constraints);
            }
            rb.linearVelocity = v;
            rb.spin = w;

            Vector3 move = v * dt;
            bool turning = w.sqrMagnitude > 1e-12f;
            if (move.sqrMagnitude < 1e-14f && !turning) return;
            if (move.sqrMagnitude > 0f && rb.colliders.Count > 0) move = SweepBody(rb, move);
            if (!turning)
            {
                SetPose(rb, rb.worldPosition + move, rb.worldRotation, false);
                return;
            }
            Quaternion turn = PhysicsMath.Turn(w, dt);
            Vector3 centre = CentreOfMass(rb);
            Vector3 position = centre + move + turn * (rb.worldPosition - centre);
            SetPose(rb, position, PhysicsMath.Normalize(turn * rb.worldRotation), true);
        }

        /// <summary>Moves a body and its colliders' shapes; the transform is written at the end of the step.</summary>
        static void SetPose(Rigidbody rb, Vector3 position, Quaternion rotation, bool rotate)
        {
            Vector3 oldPosition = rb.worldPosition;
            if (rotate)
            {
                Quaternion turn = rotation * Quaternion.Inverse(rb.worldRotation);
                foreach (Collider c in rb.colliders) MoveShape(ref c.shape, oldPosition, turn, position);
                rb.worldRotation = rotation;
                rb.turned = true;
            }
            else
            {
                Vector3 offset = position - oldPosition;
                foreach (Collider c in rb.colliders) c.shape.Translate(offset);
            }
            rb.worldPosition = position;
            rb.moved = true;
        }

        static void MoveShape(ref Shape s, Vector3 oldOrigin, Quaternion turn, Vector3 newOrigin)
        {
            if (s.kind == ShapeKind.Plane) return;
            s.a = newOrigin + turn * (s.a - oldOrigin);
            s.b = newOrigin + turn * (s.b - oldOrigin);
            if (s.kind == ShapeKind.Box)
            {
                s.axisX = (turn * s.axisX).normalized;
                s.axisY = (turn * s.axisY).normalized;
                s.axisZ = (turn * s.axisZ).normalized;
            }
            s.UpdateBounds();
        }

        static void Translate(Rigidbody rb, Vector3 offset)
        {
            if (rb == null || offset.sqrMagnitude < 1e-16f) return;
            foreach (Collider c in rb.colliders) c.shape.Translate(offset);
            rb.worldPosition += offset;
            rb.moved = true;
            if (rb.riders == 0) return;
            foreach (HingeJoint h in hinges)
            {
                if (!ReferenceEquals(h.body, null) && ReferenceEquals(h.body.hinge, h) && ReferenceEquals(h.connectedBody, rb)) Translate(h.body, offset);
            }
        }

        /// <summary>The hinged bodies of this step, each held by its joint, the first time where it is now.</summary>
        static void Tie()
        {
            foreach (Rigidbody rb in tied)
            {
                rb.hinge = null;
                rb.riders = 0;
            }
            tied.Clear();
            foreach (HingeJoint h in hinges)
            {
                Rigidbody rb = h.body = h.GetComponent<Rigidbody>();
                Rigidbody c = h.connectedBody;
                // A hinge is skipped when either body is kinematic, so a body hinged to a
                // kinematic one moves freely here. Unity joints do hold to kinematic connected
                // bodies.
                if (rb == null || c == null || !rb.registered || !c.registered || rb.isKinematic || c.isKinematic || !ReferenceEquals(rb.hinge, null)) continue;
                if (!h.held)
                {
                    h.held = true;
                    Quaternion inverse = Quaternion.Inverse(c.worldRotation);
                    // The pivot is the hinged body's own origin where it stands at the first hold.
                    // connectedAnchor is overwritten from that pose, and the joint's anchor is not
                    // read here. Unity pivots about the joint's anchor point, and keeps a
                    // connectedAnchor that is set by hand when automatic configuration is off.
                    h.connectedAnchor = inverse * (rb.worldPosition - c.worldPosition);
                    h.restRotation = inverse * rb.worldRotation;
                }
                rb.hinge = h;
                c.riders++;
                tied.Add(rb);
                tied.Add(c);
            }
        }

        /// <summary>Puts each hinged body back on its anchor with its connected body's motion, keeping its own turn about the axis.</summary>
        static void Carry()
        {
            foreach (HingeJoint h in hinges)
            {
                Rigidbody rb = h.body;
                if (ReferenceEquals(rb, null) || !ReferenceEquals(rb.hinge, h)) continue;
                Rigidbody c = h.connectedBody;
                Vector3 axis = h.axis.normalized;
                Quaternion relative = Quaternion.Inverse(c.worldRotation * h.restRotation) * rb.worldRotation;
                float along = relative.x * axis.x + relative.y * axis.y + relative.z * axis.z;
                Quaternion twist = PhysicsMath.Normalize(new Quaternion(axis.x * along, axis.y * along, axis.z * along, relative.w));
                Quaternion rotation = PhysicsMath.Normalize(c.worldRotation * h.restRotation * twist);
                Vector3 anchor = c.worldPosition + c.worldRotation * h.connectedAnchor;
                float spin = Vector3.Dot(rb.spin - c.spin, rb.worldRotation * axis);
                SetPose(rb, anchor, rotation, true);
                rb.spin = c.spin + rotation * axis * spin;
                rb.linearVelocity = c.linearVelocity + Vector3.Cross(c.spin, anchor - CentreOfMass(c));
            }
        }

        /// <summary>The body that a contact of this one moves: the body that a hinge holds it to, or itself.</summary>
        static Rigidbody Mover(Rigidbody rb)
        {
            return ReferenceEquals(rb.hinge, null) ? rb : rb.hinge.connectedBody;
        }

        static bool Spinning(Rigidbody rb)
        {
            return rb.spin.x != 0f || rb.spin.y != 0f || rb.spin.z != 0f;
        }

        /// <summary>A contact point's velocity (v + w x r): of a body, or of a hinged body with the body it is held to.</summary>
        static Vector3 PointVelocity(Rigidbody rb, Vector3 point)
        {
            if (ReferenceEquals(rb, null)) return Vector3.zero;
            if (rb.isKinematic) return rb.contactVelocity;
            Rigidbody m = Mover(rb);
            Vector3 v = m.linearVelocity;
            if (Spinning(m)) v += Vector3.Cross(m.spin, point - CentreOfMass(m));
            if (!ReferenceEquals(m, rb)) v += Vector3.Cross(rb.spin - m.spin, point - rb.worldPosition);
            return v;
        }

        /// <summary>
        /// How a push at the point turns bodies: a hinged body about its axis, a body holding others about
        /// the vertical, any other spinning body about all its axes. Returns the inverse inertia that a unit
        /// push meets; applies the push's turn if asked.
        /// </summary>
        static float Spin(Rigidbody rb, Vector3 point, Vector3 push, bool apply)
        {
            Rigidbody m = Mover(rb);
            float k = 0f;
            if (!ReferenceEquals(m, rb))
            {
                Vector3 axis = rb.worldRotation * rb.hinge.axis.normalized;
                float arm = Vector3.Dot(Vector3.Cross(point - rb.worldPosition, push), axis);
                float turn = arm / Vector3.Dot(Vector3.Scale(axis, axis), Inertia(rb));
                k += arm * turn;
                if (apply) rb.spin += axis * turn;
            }
            if (m.riders > 0)
            {
                if ((m.constraints & RigidbodyConstraints.FreezeRotationY) != 0) return k;
                float arm = Vector3.Cross(point - CentreOfMass(m), push).y;
                float turn = arm / Inertia(m).y;
                k += arm * turn;
                if (apply) m.spin.y += turn;
            }
            else if (Spinning(m))
            {
                Vector3 arm = FreeRotation(Vector3.Cross(point - CentreOfMass(m), push), m.constraints);
                Vector3 turn = Divide(arm, Inertia(m));
                k += Vector3.Dot(arm, turn);
                if (apply) m.spin += turn;
            }
            return k;
        }

        /// <summary>
        /// A hinged body's contact tips the body it is held to as well: the arm of a unit push along the
        /// normal about that body's centre and the turn it gives (zero for other bodies). Returns the
        /// contact point's speed along the normal from that body's turning.
        /// </summary>
        static float Tip(Rigidbody rb, Rigidbody m, Vector3 point, Vector3 normal, out Vector3 arm, out Vector3 turn)
        {
            arm = turn = Vector3.zero;
            if (ReferenceEquals(m, rb)) return 0f;
            arm = FreeRotation(Vector3.Cross(point - CentreOfMass(m), normal), m.constraints);
            turn = Divide(arm, Inertia(m));
            return Vector3.Dot(m.spin, arm);
        }

        /// <summary>
        /// Sweeps a body that moves far in this step (or asks for continuous detection) along its move:
        /// it stops where it first touches a solid collider, and triggers it passes through are noted.
        /// </summary>
        static Vector3 SweepBody(Rigidbody rb, Vector3 move)
        {
            float distance = move.magnitude;
            bool continuous = rb.collisionDetectionMode != 0;
            // A body in the default discrete mode is still swept here once its move exceeds half
            // its thinnest solid collider. Unity's discrete mode tests only the end poses and can
            // pass through thin colliders.
            if (!continuous && distance <= rb.thickness * 0.5f) return move;
            if (!rb.detectCollisions) return move;
            Vector3 direction = move * (1f / distance);
            float allowed = distance;
            foreach (Collider own in rb.colliders)
            {
                if (own.isTrigger || own.shape.kind == ShapeKind.Plane) continue;
                Vector3 sweptMin = PhysicsMath.Min(own.shape.min, own.shape.min + move);
                Vector3 sweptMax = PhysicsMath.Max(own.shape.max, own.shape.max + move);
                for (int i = 0; i < colliders.Count; i++)
                {
                    Collider other = colliders[i];
                    if (other.shape.min.x > sweptMax.x + Skin || other.shape.max.x < sweptMin.x - Skin
                        || other.shape.min.y > sweptMax.y + Skin || other.shape.max.y < sweptMin.y - Skin
                        || other.shape.min.z > sweptMax.z + Skin || other.shape.max.z < sweptMin.z - Skin) continue;
                    if (other.isTrigger || ReferenceEquals(other.body, rb) || !Participates(other)) continue;
                    if (!MayTouch(own, other, true)) continue;
                    if (!Geometry.Sweep(own.shape, direction, allowed, other.shape, out float t, out Vector3 n, out Vector3 p, out float gap)) continue;
                    // What it already touches is left to the contacts, unless it moves mostly into it.
                    if (gap < Skin && Vector3.Dot(n, direction) > -0.5f) continue;
                    allowed = MathF.Min(allowed, MathF.Max(0f, t));
                }
            }
            foreach (Collider own in rb.colliders)
            {
                if (own.shape.kind == ShapeKind.Plane) continue;
                Vector3 sweptMin = PhysicsMath.Min(own.shape.min, own.shape.min + direction * allowed);
                Vector3 sweptMax = PhysicsMath.Max(own.shape.max, own.shape.max + direction * allowed);
                for (int i = 0; i < colliders.Count; i++)
                {
                    Collider other = colliders[i];
                    if (other.shape.min.x > sweptMax.x || other.shape.max.x < sweptMin.x
                        || other.shape.min.y > sweptMax.y || other.shape.max.y < sweptMin.y
                        || other.shape.min.z > sweptMax.z || other.shape.max.z < sweptMin.z) continue;
                    if (!(own.isTrigger || other.isTrigger) || ReferenceEquals(other.body, rb) || !Participates(other)) continue;
                    if (!MayTouch(own, other, false)) continue;
                    if (Geometry.Sweep(own.shape, direction, allowed, other.shape, out float t, out Vector3 n, out Vector3 p, out float gap))
                    {
                        SweptTouch touch = new SweptTouch();
                        touch.a = own;
                        touch.b = other;
                        swept.Add(touch);
                    }
                }
            }
            return direction * allowed;
        }

        /// <summary>Sort and sweep along x over the colliders' bounds, then the exact test of each candidate pair.</summary>
        static void Detect(float dt)
        {
            SortByMinX();
            int count = colliders.Count;
            for (int i = 0; i < count; i++)
            {
                Collider a = colliders[i];
                if (!Participates(a)) continue;
                float reach = a.shape.max.x + Skin;
                for (int j = i + 1; j < count; j++)
                {
                    Collider b = colliders[j];
                    if (b.shape.min.x > reach) break;
                    if (ReferenceEquals(a.body, b.body) || !Participates(b)) continue;
                    if (a.shape.min.y > b.shape.max.y + Skin || b.shape.min.y > a.shape.max.y + Skin
                        || a.shape.min.z > b.shape.max.z + Skin || b.shape.min.z > a.shape.max.z + Skin) continue;
                    Consider(a, b, dt);
                }
            }
        }

        static void Consider(Collider a, Collider b, float dt)
        {
            if (a.isTrigger || b.isTrigger)
            {
                // Trigger contacts here are reported even when neither collider has a Rigidbody,
                // since only layers and ignored pairs are checked. In Unity, trigger messages need
                // a Rigidbody on at least one of the two colliders.
                if (!MayTouch(a, b, false)) return;
                if (Geometry.Separation(a.shape, b.shape, out Vector3 tn, out Vector3 tp) < 0f) Touch(a, b, true, tp, tn, Vector3.zero, 0f);
                return;
            }
            bool dynamicA = !ReferenceEquals(a.body, null) && !a.body.isKinematic;
            bool dynamicB = !ReferenceEquals(b.body, null) && !b.body.isKinematic;
            if (!dynamicA && !dynamicB) return;
            if (!MayTouch(a, b, true)) return;
            float separation = Geometry.Separation(a.shape, b.shape, out Vector3 normal, out Vector3 point);
            // Every pair closer than the fixed Skin counts as touching. In Unity, each collider's
            // contactOffset sets that distance.
            if (separation >= Skin) return;
            Vector3 velocityA = ContactVelocity(a.body);
            Vector3 velocityB = ContactVelocity(b.body);
            float impulse = Resolve(a.body, b.body, dynamicA, dynamicB, separation, normal, point, dt);
            int before = events.Count;
            Touch(a, b, false, point, normal, velocityB - velocityA, impulse);
            SolidContact contact = new SolidContact();
            contact.a = a;
            contact.b = b;
            contact.dynamicA = dynamicA;
            contact.dynamicB = dynamicB;
            contact.eventIndex = events.Count > before ? events.Count - 1 : -1;
            solids.Add(contact);
        }

        /// <summary>More passes over the step's contacts (alternating direction) so that pushes settle.</summary>
        static void Relax(float dt)
        {
            for (int pass = 0; pass < ExtraIterations; pass++)
            {
                bool any = false;
                for (int k = 0; k < solids.Count; k++)
                {
                    SolidContact c = solids[(pass & 1) == 0 ? solids.Count - 1 - k : k];
                    float separation = Geometry.Separation(c.a.shape, c.b.shape, out Vector3 normal, out Vector3 point);
                    if (separation >= Skin) continue;
                    float impulse = Resolve(c.a.body, c.b.body, c.dynamicA, c.dynamicB, separation, normal, point, dt);
                    if (impulse <= 0f && separation >= 0f) continue;
                    any = true;
                    if (c.eventIndex >= 0 && impulse > 0f)
                    {
                        ContactEvent e = events[c.eventIndex];
                        e.impulse += impulse;
                        events[c.eventIndex] = e;
                    }
                }
                if (!any) break;
            }
            solids.Clear();
        }

        static Vector3 ContactVelocity(Rigidbody rb)
        {
            if (ReferenceEquals(rb, null)) return Vector3.zero;
            return rb.isKinematic ? rb.contactVelocity : rb.linearVelocity;
        }

        static float FreeShare(Vector3 n, RigidbodyConstraints c)
        {
            Vector3 free = FreePosition(n, c);
            return free.sqrMagnitude;
        }

        /// <summary>
        /// Friction holds a dynamic body that gravity keeps down against a sideways push (overlap and
        /// approach in a step) that would move it less than friction stops in a step (μ·g·dt²).
        /// </summary>
        static bool Held(Rigidbody rb, Vector3 normal, float push, float dt)
        {
            return !rb.isKinematic && rb.useGravity && normal.y * normal.y < 0.5f && push <= Friction * gravity.magnitude * dt * dt;
        }

        /// <summary>
        /// Pushes the dynamic side(s) out along the normal (shared by inverse mass), removes the speed
        /// into the surface (more than what closes the gap) and applies friction against the contact
        /// point's slide, which turns spinning and hinged bodies too. A hinged body's contact moves the
        /// body it is held to, as one of its riders (sharing out its weight). A kinematic body that no
        /// MovePosition drives (a character its transform walks) weighs its mass in the sharing and is
        /// pushed out by its share of the overlap. A side that friction holds leaves the push to the
        /// other. Returns the impulse.
        /// </summary>
        static float Resolve(Rigidbody a, Rigidbody b, bool dynamicA, bool dynamicB, float separation, Vector3 normal, Vector3 point, float dt)
        {
            Rigidbody ma = dynamicA ? Mover(a) : a;
            Rigidbody mb = dynamicB ? Mover(b) : b;
            RigidbodyConstraints ca = dynamicA ? ma.constraints : 0;
            RigidbodyConstraints cb = dynamicB ? mb.constraints : 0;
            // A kinematic body that no MovePosition drives this step takes a share of the push
            // here and is translated out of the overlap below. In Unity, contacts never move a
            // kinematic Rigidbody; only its own script or MovePosition does.
            float wa = dynamicA || (!ReferenceEquals(a, null) && a.contactVelocity == Vector3.zero) ? 1f / ma.mass : 0f;
            float wb = dynamicB || (!ReferenceEquals(b, null) && b.contactVelocity == Vector3.zero) ? 1f / mb.mass : 0f;
            if (wa > 0f && wb > 0f)
            {
                float push = MathF.Max(0f, -separation) + MathF.Max(0f, Vector3.Dot(ContactVelocity(mb) - ContactVelocity(ma), normal)) * dt;
                if (Held(ma, normal, push * wa / (wa + wb), dt)) wa = 0f;
                else if (Held(mb, normal, push * wb / (wa + wb), dt)) wb = 0f;
            }
            float sa = ReferenceEquals(ma, a) ? wa : wa * ma.riders;
            float sb = ReferenceEquals(mb, b) ? wb : wb * mb.riders;
            float ea = sa * FreeShare(normal, ca);
            float eb = sb * FreeShare(normal, cb);
            float total = ea + eb;
            if (total <= 0f) return 0f;
            if (separation < 0f)
            {
                float depth = -separation;
                if (wa > 0f) Translate(ma, FreePosition(normal * (depth * ea / total), ca));
                if (wb > 0f) Translate(mb, FreePosition(normal * (-depth * eb / total), cb));
            }
            Vector3 va = ContactVelocity(ma);
            Vector3 vb = ContactVelocity(mb);
            float closing = Vector3.Dot(va - vb, normal) + Tip(a, ma, point, normal, out Vector3 armA, out Vector3 turnA) + Tip(b, mb, point, -normal, out Vector3 armB, out Vector3 turnB);
            float allowedClosing = separation > 0f ? -separation / dt : 0f;
            if (closing >= allowedClosing) return 0f;
            float impulse = (allowedClosing - closing) / (total + Vector3.Dot(armA, turnA) + Vector3.Dot(armB, turnB));
            if (dynamicA) ma.linearVelocity = va + FreePosition(normal * (impulse * wa), ca);
            if (dynamicB) mb.linearVelocity = vb - FreePosition(normal * (impulse * wb), cb);
            if (dynamicA) ma.spin += turnA * impulse;
            if (dynamicB) mb.spin += turnB * impulse;
            Vector3 relative = PointVelocity(a, point) - PointVelocity(b, point);
            Vector3 tangent = relative - normal * Vector3.Dot(relative, normal);
            float slide = tangent.magnitude;
            if (slide > 1e-6f)
            {
                Vector3 along = tangent * (1f / slide);
                float ka = dynamicA ? sa + Spin(a, point, along, false) : 0f;
                float kb = dynamicB ? sb + Spin(b, point, along, false) : 0f;
                // Friction uses the one fixed coefficient for every pair, and the same limit
                // serves whether the contact sticks or slides. No PhysicMaterial is read. In
                // Unity, each collider's material sets static and dynamic friction, and these are
                // combined per pair.
                float friction = MathF.Min(slide / (ka + kb), Friction * impulse);
                if (dynamicA)
                {
                    ma.linearVelocity -= FreePosition(along * (friction * wa), ca);
                    Spin(a, point, along * -friction, true);
                }
                if (dynamicB)
                {
                    mb.linearVelocity += FreePosition(along * (friction * wb), cb);
                    Spin(b, point, along * friction, true);
                }
            }
            return impulse;
        }

        /// <summary>Records that a pair touches in this step: Enter the first time, Stay after.</summary>
        static void Touch(Collider a, Collider b, bool trigger, Vector3 point, Vector3 normal, Vector3 relative, float impulse)
        {
            long key = PairKey(a, b);
            byte kind;
            if (pairs.TryGetValue(key, out PairState state))
            {
                if (state.step == stepIndex) return;
                if (state.trigger != trigger)
                {
                    ContactEvent ended = new ContactEvent();
                    ended.kind = Exit;
                    ended.trigger = state.trigger;
                    ended.a = state.a;
                    ended.b = state.b;
                    events.Add(ended);
                    state.trigger = trigger;
                    kind = Enter;
                }
                else
                {
                    kind = Stay;
                }
            }
            else
            {
                state = new PairState();
                state.a = a;
                state.b = b;
                state.trigger = trigger;
                kind = Enter;
            }
            state.step = stepIndex;
            pairs[key] = state;
            ContactEvent e = new ContactEvent();
            e.kind = kind;
            e.trigger = trigger;
            e.a = a;
            e.b = b;
            e.point = point;
            e.normal = normal;
            e.relative = relative;
            e.impulse = impulse;
            events.Add(e);
        }

        /// <summary>Writes moved bodies to their transforms, parents first; a dynamic body under another keeps its own world pose.</summary>
        static void WritePoses()
        {
            foreach (Rigidbody rb in bodies)
            {
                if (!rb.registered) continue;
                bool write = rb.moved || (rb.depth > 0 && !rb.isKinematic);
                if (!write) continue;
                Transform t = rb.transform;
                t.position = rb.worldPosition;
                if (rb.turned || rb.depth > 0) t.rotation = rb.worldRotation;
            }
        }

        // ---------------------------------------------------------------- messages

        static void Dispatch()
        {
            if (events.Count == 0) return;
            dispatching.AddRange(events);
            events.Clear();
            foreach (ContactEvent e in dispatching)
            {
                if (!e.a.registered || !e.b.registered) continue;
                string name = e.trigger
                    ? (e.kind == Enter ? "OnTriggerEnter" : e.kind == Stay ? "OnTriggerStay" : "OnTriggerExit")
                    : (e.kind == Enter ? "OnCollisionEnter" : e.kind == Stay ? "OnCollisionStay" : "OnCollisionExit");
                if (e.trigger)
                {
                    SendTrigger(e.a, e.b, name);
                    if (e.a.registered && e.b.registered) SendTrigger(e.b, e.a, name);
                }
                else
                {
                    SendCollision(e.a, e.b, name, e.kind, e.point, e.normal, e.relative, e.impulse);
                    if (e.a.registered && e.b.registered) SendCollision(e.b, e.a, name, e.kind, e.point, -e.normal, -e.relative, e.impulse);
                }
            }
            dispatching.Clear();
        }

        static bool Receives(GameObject go, string name)
        {
            if (go == null || go.destroyed || !go.activeInHierarchy) return false;
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour && !c.destroyed && Messages.Find(c.GetType(), name) != null) return true;
            }
            return false;
        }

        /// <summary>The receiver's GameObject and, if it is another one, its rigidbody's.</summary>
        static GameObject SecondTarget(Collider receiver)
        {
            Rigidbody rb = receiver.body;
            if (rb == null || rb.destroyed || ReferenceEquals(rb.gameObject, receiver.gameObject)) return null;
            return rb.gameObject;
        }

        static void SendTrigger(Collider receiver, Collider other, string name)
        {
            GameObject first = receiver.gameObject;
            GameObject second = SecondTarget(receiver);
            if (Receives(first, name)) Messages.Send(first, name, other, SendMessageOptions.DontRequireReceiver);
            if (second != null && Receives(second, name)) Messages.Send(second, name, other, SendMessageOptions.DontRequireReceiver);
        }

        static void SendCollision(Collider receiver, Collider other, string name, byte kind, Vector3 point, Vector3 normal, Vector3 relative, float impulse)
        {
            GameObject first = receiver.gameObject;
            GameObject second = SecondTarget(receiver);
            bool toFirst = Receives(first, name);
            bool toSecond = second != null && Receives(second, name);
            if (!toFirst && !toSecond) return;
            Rigidbody otherBody = other.body != null && other.body.registered ? other.body : null;
            // A collision carries at most one contact point. Unity's Collision can list several
            // points for one pair.
            ContactPoint[] contacts = kind == Exit ? noContacts : new[] { new ContactPoint(point, normal) };
            Collision collision = new Collision(other, otherBody, contacts, relative, normal * impulse);
            if (toFirst) Messages.Send(first, name, collision, SendMessageOptions.DontRequireReceiver);
            if (toSecond && Receives(second, name)) Messages.Send(second, name, collision, SendMessageOptions.DontRequireReceiver);
        }

        // ---------------------------------------------------------------- queries

        // For queries the colliders are kept sorted by the low x of their bounds: endless ones (the
        // terrain) first, then a query looks only at those whose x-range can meet its own.
        static bool unsorted = true;
        static int unboundedCount;
        static float widestX;

        static void SortByMinX()
        {
            int count = colliders.Count;
            for (int i = 1; i < count; i++)
            {
                Collider c = colliders[i];
                float key = c.shape.min.x;
                int j = i - 1;
                while (j >= 0 && colliders[j].shape.min.x > key)
                {
                    colliders[j + 1] = colliders[j];
                    j--;
                }
                colliders[j + 1] = c;
            }
        }

        static void EnsureSorted()
        {
            if (!unsorted) return;
            unsorted = false;
            SortByMinX();
            unboundedCount = 0;
            widestX = 0f;
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider c = colliders[i];
                if (c.shape.min.x <= -Shape.Far * 0.5f) unboundedCount = i + 1;
                else widestX = MathF.Max(widestX, c.shape.max.x - c.shape.min.x);
            }
        }

        /// <summary>The first bounded collider whose bounds may reach x = minX.</summary>
        static int FirstCandidate(float minX)
        {
            float from = minX - widestX;
            int lo = unboundedCount;
            int hi = colliders.Count;
            while (lo < hi)
            {
                int mid = (lo + hi) >> 1;
                if (colliders[mid].shape.min.x < from) lo = mid + 1;
                else hi = mid;
            }
            return lo;
        }

        static readonly List<Collider> candidateBuffer = new List<Collider>();

        /// <summary>
        /// The colliders that a query of those layers and that trigger interaction accepts and whose
        /// bounds meet the box qmin..qmax, in the order of the sorted list.
        /// </summary>
        static List<Collider> Candidates(Vector3 qmin, Vector3 qmax, int layerMask, QueryTriggerInteraction query)
        {
            candidateBuffer.Clear();
            int count = colliders.Count;
            int start = FirstCandidate(qmin.x);
            for (int i = 0; i < count; i++)
            {
                if (i == unboundedCount && start > i) i = start;
                if (i >= count) break;
                Collider c = colliders[i];
                if (c.shape.min.x > qmax.x)
                {
                    if (i >= unboundedCount) break;
                    continue;
                }
                if (c.shape.max.x < qmin.x || c.shape.min.y > qmax.y || c.shape.max.y < qmin.y || c.shape.min.z > qmax.z || c.shape.max.z < qmin.z) continue;
                if (Accepts(c, layerMask, query)) candidateBuffer.Add(c);
            }
            return candidateBuffer;
        }

        static bool Accepts(Collider c, int layerMask, QueryTriggerInteraction query)
        {
            if (!c.registered) return false;
            if ((layerMask & (1 << (c.gameObject.layer & 31))) == 0) return false;
            if (c.isTrigger)
            {
                if (query == Physics.Ignore) return false;
                if (query == Physics.UseGlobal && !queriesHitTriggers) return false;
            }
            return true;
        }

        static RaycastHit Hit(Collider c, Vector3 point, Vector3 normal, float distance)
        {
            return new RaycastHit(c, c.body != null && c.body.registered ? c.body : null, point, normal, distance);
        }

        /// <summary>Bounds of a segment from origin along a unit direction (lengths capped to stay finite).</summary>
        static void SegmentBounds(Vector3 origin, Vector3 direction, float length, out Vector3 min, out Vector3 max)
        {
            // A query longer than 1e7, such as one with an infinite maxDistance, misses colliders
            // whose bounds lie wholly past that reach along the ray. Unity's infinite queries
            // would still hit them.
            float reach = MathF.Min(length, 1e7f);
            Vector3 end = new Vector3(
                direction.x == 0f ? origin.x : origin.x + direction.x * reach,
                direction.y == 0f ? origin.y : origin.y + direction.y * reach,
                direction.z == 0f ? origin.z : origin.z + direction.z * reach);
            min = PhysicsMath.Min(origin, end);
            max = PhysicsMath.Max(origin, end);
        }

        internal static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query, out RaycastHit hitInfo)
        {
            hitInfo = default(RaycastHit);
            float length = direction.magnitude;
            if (length < 1e-12f || !(maxDistance > 0f)) return false;
            Vector3 d = direction * (1f / length);
            SyncForQuery();
            EnsureSorted();
            SegmentBounds(origin, d, maxDistance, out Vector3 qmin, out Vector3 qmax);
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Candidates(qmin, qmax, layerMask, query))
            {
                if (!PhysicsMath.RayHitsBounds(origin, d, best, c.shape.min, c.shape.max)) continue;
                if (!Geometry.Raycast(c.shape, origin, d, best, out float t, out Vector3 normal)) continue;
                if (found && t >= best) continue;
                best = t;
                hitInfo = Hit(c, origin + d * t, normal, t);
                found = true;
            }
            return found;
        }

        /// <summary>
        /// Sweeps a shape along a direction and lists what it meets, nearest first. Colliders that it
        /// overlaps at the start are listed at distance 0 with point zero and the normal against the
        /// sweep (as Unity's cast-all queries do) when includeStart is set, and left out otherwise.
        /// </summary>
        internal static List<RaycastHit> Cast(Shape moving, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query, bool includeStart)
        {
            hitBuffer.Clear();
            float length = direction.magnitude;
            if (length < 1e-12f || maxDistance < 0f || float.IsNaN(maxDistance)) return hitBuffer;
            Vector3 d = direction * (1f / length);
            SyncForQuery();
            EnsureSorted();
            SegmentBounds(Vector3.zero, d, maxDistance, out Vector3 travelMin, out Vector3 travelMax);
            Vector3 qmin = moving.min + travelMin;
            Vector3 qmax = moving.max + travelMax;
            foreach (Collider c in Candidates(qmin, qmax, layerMask, query))
            {
                if (!Geometry.Sweep(moving, d, maxDistance, c.shape, out float t, out Vector3 normal, out Vector3 point, out float gap)) continue;
                if (gap < 0f)
                {
                    if (includeStart) hitBuffer.Add(Hit(c, Vector3.zero, -d, 0f));
                    continue;
                }
                hitBuffer.Add(Hit(c, point, normal, t));
            }
            hitBuffer.Sort(byDistance);
            return hitBuffer;
        }

        internal static List<Collider> OverlapSphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction query)
        {
            overlapBuffer.Clear();
            SyncForQuery();
            EnsureSorted();
            Shape sphere = Shape.Capsule(position, position, MathF.Max(0f, radius));
            Vector3 qmin = sphere.min;
            Vector3 qmax = sphere.max;
            foreach (Collider c in Candidates(qmin, qmax, layerMask, query))
            {
                if (Geometry.Separation(sphere, c.shape, out Vector3 normal, out Vector3 point) <= 0f) overlapBuffer.Add(c);
            }
            return overlapBuffer;
        }
    }
}
