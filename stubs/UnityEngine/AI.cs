// Stand-in for the engine's navigation (UnityEngine.AI): there is no baked navigation mesh; the
// walkable surface is the top of the colliders on the ground layer (13). An agent walks straight
// toward its destination at its speed and stops at its stopping distance; sampling finds the
// ground under a point; a path is the straight line between two points that both have ground
// under them; an agent's navigation ray is blocked by static colliders off the ground layer.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
        public float distance { get; internal set; }
        public bool hit { get; internal set; }
    }

    public class NavMeshPath
    {
        Vector3[] points = new Vector3[0];

        public Vector3[] corners { get { return (Vector3[])points.Clone(); } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public void ClearCorners()
        {
            points = new Vector3[0];
        }

        internal void SetCorners(Vector3[] value)
        {
            points = value;
        }
    }

    public struct NavMeshTriangulation
    {
        public Vector3[] vertices;
        public int[] indices;
    }

    public static class NavMesh
    {
        internal const int GroundLayer = 13;

        // How far above or below a path's end the ground may be for the point to count as on it.
        const float PathEndTolerance = 2f;

        static readonly string[] areaNames = { "Walkable", "Not Walkable", "Jump", "Civilian" };

        /// <summary>The ground under (or above) sourcePosition within maxDistance: a ray down from
        /// maxDistance above the point to maxDistance below it, against the ground layer's solid
        /// colliders. Every area is walkable everywhere, so areaMask picks nothing out.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            RaycastHit ground;
            Vector3 origin = sourcePosition + Vector3.up * maxDistance;
            if (!Physics.CastOne(origin, Vector3.down, 0f, maxDistance * 2f, 1 << GroundLayer, out ground, c => !c.isTrigger, null))
                return false;

            hit = new NavMeshHit
            {
                position = ground.point,
                distance = (ground.point - sourcePosition).magnitude,
                hit = true
            };
            return true;
        }

        /// <summary>The built-in areas and the project's own, by index; -1 for an unknown name.</summary>
        public static int GetAreaFromName(string areaName)
        {
            return Array.IndexOf(areaNames, areaName);
        }

        /// <summary>A straight path: both ends must have ground close under them. The corners are
        /// the two ends on the ground.</summary>
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            NavMeshHit from, to;
            if (!SamplePosition(sourcePosition, out from, PathEndTolerance, areaMask) ||
                !SamplePosition(targetPosition, out to, PathEndTolerance, areaMask))
            {
                path.ClearCorners();
                path.status = NavMeshPathStatus.PathInvalid;
                return false;
            }

            path.SetCorners(new[] { from.position, to.position });
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        /// <summary>The top face of every ground collider's bounding box, as two triangles each.</summary>
        public static NavMeshTriangulation CalculateTriangulation()
        {
            List<Vector3> vertices = new List<Vector3>();
            List<int> indices = new List<int>();
            foreach (Collider c in Physics.QueryColliders(1 << GroundLayer, g => !g.isTrigger))
            {
                PhysicsShape s = c.WorldShape();
                int first = vertices.Count;
                vertices.Add(new Vector3(s.min.x, s.max.y, s.min.z));
                vertices.Add(new Vector3(s.min.x, s.max.y, s.max.z));
                vertices.Add(new Vector3(s.max.x, s.max.y, s.max.z));
                vertices.Add(new Vector3(s.max.x, s.max.y, s.min.z));
                indices.AddRange(new[] { first, first + 1, first + 2, first, first + 2, first + 3 });
            }
            return new NavMeshTriangulation { vertices = vertices.ToArray(), indices = indices.ToArray() };
        }
    }

    /// <summary>
    /// Walks its object straight toward the destination at speed (scaled time, no acceleration),
    /// stops once within stoppingDistance, and turns toward its way at 120 degrees a second.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        const float AngularSpeed = 120f;
        const float EyeHeight = 0.5f;

        Vector3 target;
        bool hasPath;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }

        /// <summary>Paths are found at once, never pending.</summary>
        public bool pathPending { get { return false; } }

        public Vector3 destination
        {
            get { return target; }
            set { SetDestination(value); }
        }

        /// <summary>Straight-line distance to the destination; 0 without a path.</summary>
        public float remainingDistance
        {
            get { return hasPath ? (target - transform.position).magnitude : 0f; }
        }

        /// <summary>Full speed toward the destination while it is farther than stoppingDistance;
        /// zero when stopped, without a path, or arrived.</summary>
        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasPath || isStopped)
                    return Vector3.zero;
                Vector3 to = target - transform.position;
                float distance = to.magnitude;
                if (distance <= stoppingDistance || distance < 1e-5f)
                    return Vector3.zero;
                return to / distance * speed;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
        }

        /// <summary>The old way to halt the agent: the same as isStopped = true.</summary>
        public void Stop()
        {
            isStopped = true;
        }

        /// <summary>Moves the agent to newPosition at once, dropping its path.</summary>
        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            hasPath = false;
            return true;
        }

        /// <summary>
        /// True when the straight way from the agent to targetPosition is blocked: a solid collider
        /// with no rigidbody (moving things do not cut the walkable surface), off the ground layer
        /// and outside the agent's own hierarchy, lies between them at eye height. A collider the
        /// target point is inside counts as the target, not as a block. hit is the blocking point,
        /// or the target when the way is clear.
        /// </summary>
        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
        {
            Vector3 from = transform.position + Vector3.up * EyeHeight;
            Vector3 to = targetPosition + Vector3.up * EyeHeight;
            Vector3 way = to - from;
            float distance = way.magnitude;
            Transform root = transform.root;

            RaycastHit blocked;
            if (distance > 1e-5f && Physics.CastOne(from, way, 0f, distance, Physics.DefaultRaycastLayers, out blocked,
                c => !c.isTrigger && c.gameObject.layer != NavMesh.GroundLayer && c.attachedRigidbody == null
                     && c.transform.root != root && !Contains(c, to), null))
            {
                hit = new NavMeshHit
                {
                    position = blocked.point - Vector3.up * EyeHeight,
                    distance = blocked.distance,
                    hit = true
                };
                return true;
            }

            hit = new NavMeshHit { position = targetPosition, distance = distance, hit = false };
            return false;
        }

        static bool Contains(Collider c, Vector3 point)
        {
            float t;
            Vector3 normal, at;
            bool inside;
            c.WorldShape().Cast(point, Vector3.up, 0f, out t, out normal, out at, out inside);
            return inside;
        }

        internal override void EngineTick(float deltaTime)
        {
            if (!hasPath || isStopped || deltaTime <= 0f)
                return;

            Vector3 position = transform.position;
            Vector3 to = target - position;
            float distance = to.magnitude;
            float step = Math.Min(speed * deltaTime, distance - stoppingDistance);
            if (step <= 0f || distance < 1e-5f)
                return;

            Vector3 way = to / distance;
            transform.position = position + way * step;

            Vector3 flat = new Vector3(way.x, 0f, way.z);
            if (flat.magnitude > 1e-4f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), AngularSpeed * deltaTime);
        }
    }
}
