// Stand-in for Unity's NavMeshAgent and NavMeshPath. Paths are straight lines: the agent heads for
// its destination (clamped onto the walkable area, see NavMesh) at `speed`, reaching that speed and
// slowing down at `acceleration`, stays on the walkable plane, turns at `angularSpeed` towards where
// it moves, and stops within `stoppingDistance`. Obstacles, avoidance and areas are not modelled.
using System;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance = 0,
        HighQualityObstacleAvoidance = 4
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];

        internal NavMeshPath()
        {
        }

        /// <summary>The path's corners, from the agent to the end; empty when there is no path.</summary>
        public Vector3[] corners
        {
            get { return (Vector3[])points.Clone(); }
        }
    }

    public sealed class NavMeshAgent : Behaviour
    {
        /// <summary>How far from the walkable area an agent may be and still be placed on it.</summary>
        const float PlacementRange = 3f;

        [NonSerialized] bool onMesh;
        [NonSerialized] bool placementPending;
        [NonSerialized] bool hasPath;
        [NonSerialized] Vector3 pathEnd;
        [NonSerialized] Vector3 currentVelocity;
        [NonSerialized] bool stopped;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; } = true;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        public bool isOnNavMesh
        {
            get { return isActiveAndEnabled && Placed(); }
        }

        /// <summary>Halts the agent (it slows down at `acceleration`) and keeps its path.</summary>
        public bool isStopped
        {
            get { return stopped; }
            set { stopped = value; }
        }

        /// <summary>The end of the path, on the walkable area; the agent's position when it has no path.</summary>
        public Vector3 destination
        {
            get { return hasPath ? pathEnd : transform.position; }
        }

        public Vector3 velocity
        {
            get { return currentVelocity; }
            set { currentVelocity = value; }
        }

        /// <summary>The velocity the agent is steering for: towards its destination at full speed.</summary>
        public Vector3 desiredVelocity
        {
            get { return Moving() ? (pathEnd - transform.position).normalized * speed : Vector3.zero; }
        }

        /// <summary>The next corner of the path; on a straight path, its end.</summary>
        public Vector3 steeringTarget
        {
            get { return hasPath ? pathEnd : transform.position; }
        }

        /// <summary>Distance to the end of the path, or Infinity while the agent has no path.</summary>
        public float remainingDistance
        {
            get { return hasPath && isOnNavMesh ? Vector3.Distance(transform.position, pathEnd) : Mathf.Infinity; }
        }

        public NavMeshPath path
        {
            get
            {
                NavMeshPath result = new NavMeshPath();
                if (hasPath && isOnNavMesh) result.points = new[] { transform.position, pathEnd };
                return result;
            }
        }

        /// <summary>Plans a straight path to target; false (nothing logged) when the agent is not on the NavMesh.</summary>
        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh || !NavMeshWorld.Nearest(target, out Vector3 end)) return false;
            pathEnd = end;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
        }

        /// <summary>Moves the agent to the walkable point nearest newPosition; its path is dropped.</summary>
        public bool Warp(Vector3 newPosition)
        {
            if (!isActiveAndEnabled) return false;
            placementPending = false;
            if (!NavMeshWorld.Nearest(newPosition, out Vector3 placed) || Vector3.Distance(placed, newPosition) > PlacementRange)
            {
                onMesh = false;
                return false;
            }
            transform.position = placed;
            onMesh = true;
            hasPath = false;
            currentVelocity = Vector3.zero;
            return true;
        }

        bool Moving()
        {
            if (!hasPath || stopped || !isOnNavMesh) return false;
            return Horizontal(pathEnd - transform.position).magnitude > Math.Max(stoppingDistance, 1e-3f);
        }

        static Vector3 Horizontal(Vector3 v)
        {
            return new Vector3(v.x, 0f, v.z);
        }

        /// <summary>
        /// Places the agent on the walkable point nearest its transform. An agent that finds no
        /// ground when it is enabled tries again until its first update (surfaces of the same scene
        /// may be enabled after it), then stays off the NavMesh until it is warped or re-enabled.
        /// </summary>
        bool Placed()
        {
            if (!placementPending) return onMesh;
            Vector3 position = transform.position;
            if (NavMeshWorld.Nearest(position, out Vector3 placed) && Vector3.Distance(placed, position) <= PlacementRange)
            {
                transform.position = placed;
                onMesh = true;
                placementPending = false;
            }
            return onMesh;
        }

        internal override void EngineEnable()
        {
            onMesh = false;
            placementPending = true;
            Placed();
        }

        internal override void EngineDisable()
        {
            onMesh = false;
            placementPending = false;
            hasPath = false;
            currentVelocity = Vector3.zero;
        }

        internal override void EngineUpdate()
        {
            if (placementPending && !Placed())
            {
                placementPending = false;
                Debug.LogWarning("Failed to create agent because it is not close enough to the NavMesh (" + name + ")");
            }
            if (!onMesh) return;
            float dt = Time.deltaTime;
            Vector3 position = transform.position;

            // Whoever moved the transform since the last frame moved the agent: put it back on the ground.
            if (!NavMeshWorld.Project(position, out Vector3 onGround) || Vector3.Distance(onGround, position) > PlacementRange)
            {
                onMesh = false;
                hasPath = false;
                currentVelocity = Vector3.zero;
                return;
            }
            position = onGround;

            Vector3 toEnd = hasPath ? Horizontal(pathEnd - position) : Vector3.zero;
            float ahead = Math.Max(toEnd.magnitude - stoppingDistance, 0f);
            Vector3 wanted = Moving() ? toEnd.normalized * speed : Vector3.zero;
            currentVelocity = MoveTowards(Horizontal(currentVelocity), wanted, Math.Max(acceleration, 0f) * dt);

            Vector3 step = currentVelocity * dt;
            if (hasPath && step.magnitude > ahead)
            {
                // Arrives this frame: stop just inside the stopping distance instead of overshooting.
                step = toEnd.normalized * Math.Min(toEnd.magnitude, ahead + 1e-3f);
                currentVelocity = Vector3.zero;
            }
            if (step != Vector3.zero && NavMeshWorld.Project(position + step, out Vector3 next))
            {
                position = next;
            }
            transform.position = position;

            Vector3 facing = Horizontal(currentVelocity);
            if (updateRotation && facing.sqrMagnitude > 1e-6f)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(facing), angularSpeed * dt);
            }
        }

        static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta)
        {
            Vector3 delta = target - current;
            float length = delta.magnitude;
            if (length <= maxDelta || length < 1e-6f) return target;
            return current + delta * (maxDelta / length);
        }
    }
}
