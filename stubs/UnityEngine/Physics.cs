// Stand-in for the engine's physics (UnityEngine.Physics, colliders, rigidbodies, layers):
// colliders have simple world-space shapes (a sphere, a capsule, an oriented box), rigidbodies
// move by their velocity each step (forces, gravity and drag change the velocity, and a falling
// body rests on the first solid collider below it), queries (Raycast, SphereCast(All),
// OverlapSphere) test those shapes with layer masks, and each step sends OnTriggerEnter/Exit and
// OnCollisionEnter for overlaps that begin or end, as the engine does.
// Wheel colliders take part in no query and no contact; they only hold their vehicle up.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    /// <summary>Surface settings of a collider; only kept, never simulated.</summary>
    public class PhysicMaterial : Object
    {
    }

    /// <summary>Layer numbers by name, as the project's layer settings give them.</summary>
    public struct LayerMask
    {
        // The engine's built-in layers and the ones the project names (GameEngine.Engine holds
        // LAYER_DEFAULT 0, LAYER_MAP 9, LAYER_SHOOTABLE 11, LAYER_GROUND 13).
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "Map", 9 },
            { "Node", 10 },
            { "Shootable", 11 },
            { "Ground", 13 },
        };

        /// <summary>The layer's number, or -1 for a name no layer has.</summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }

    public struct RaycastHit
    {
        internal Collider hitCollider;

        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get { return hitCollider; } }
    }

    /// <summary>What a script's OnCollisionEnter receives: the other side of the contact.</summary>
    public class Collision
    {
        internal Collider otherCollider;
        internal Rigidbody otherBody;

        public Collider collider { get { return otherCollider; } }

        /// <summary>The other side's rigidbody object when it has one, else its collider's object.</summary>
        public GameObject gameObject { get { return otherBody != null ? otherBody.gameObject : otherCollider.gameObject; } }

        public Transform transform { get { return otherBody != null ? otherBody.transform : otherCollider.transform; } }
    }

    public class Collider : Component
    {
        PhysicMaterial sharedMaterial;

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The shape's centre in local space (the player script reads it through a plain Collider).</summary>
        public Vector3 center = Vector3.zero;

        /// <summary>The rigidbody on this object or the nearest parent, as the engine attaches it.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public PhysicMaterial material
        {
            get
            {
                if (sharedMaterial == null)
                    sharedMaterial = new PhysicMaterial();
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>The point of the collider's world bounding box nearest to position.</summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            PhysicsShape s = WorldShape();
            return new Vector3(
                Math.Clamp(position.x, s.min.x, s.max.x),
                Math.Clamp(position.y, s.min.y, s.max.y),
                Math.Clamp(position.z, s.min.z, s.max.z));
        }

        /// <summary>The collider's shape in world space, from the transform's position, rotation
        /// and scale.</summary>
        internal virtual PhysicsShape WorldShape()
        {
            return PhysicsShape.Capsule(transform.position, transform.position, 0f);
        }

        /// <summary>Enabled on an active object: only such colliders take part in physics.</summary>
        internal bool IsLive
        {
            get { return Object.IsAlive(this) && enabled && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override PhysicsShape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 half = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
            Quaternion r = transform.rotation;
            return PhysicsShape.Box(transform.TransformPoint(center), r * Vector3.right, r * Vector3.up, r * Vector3.forward, half);
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override PhysicsShape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            return PhysicsShape.Capsule(c, c, radius * scale);
        }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;
        /// <summary>The axis of the capsule's height: 0 X, 1 Y, 2 Z.</summary>
        public int direction = 1;

        internal override PhysicsShape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            float sx = Math.Abs(s.x), sy = Math.Abs(s.y), sz = Math.Abs(s.z);
            Vector3 axis;
            float axisScale, radiusScale;
            switch (direction)
            {
                case 0: axis = Vector3.right; axisScale = sx; radiusScale = Math.Max(sy, sz); break;
                case 2: axis = Vector3.forward; axisScale = sz; radiusScale = Math.Max(sx, sy); break;
                default: axis = Vector3.up; axisScale = sy; radiusScale = Math.Max(sx, sz); break;
            }
            float r = radius * radiusScale;
            float halfSegment = Math.Max(0f, height * axisScale * 0.5f - r);
            Vector3 c = transform.TransformPoint(center);
            Vector3 d = transform.rotation * axis * halfSegment;
            return PhysicsShape.Capsule(c - d, c + d, r);
        }
    }

    /// <summary>A vehicle wheel: a sphere of its radius that only holds its rigidbody up.</summary>
    public class WheelCollider : SphereCollider
    {
    }

    public class Rigidbody : Component
    {
        Vector3 pendingForce;           // Force mode, applied over the next step
        Vector3 pendingAcceleration;    // Acceleration mode, applied over the next step

        public Vector3 velocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }

        /// <summary>Impulse and VelocityChange change the velocity now; Force and Acceleration act
        /// over the next step. A kinematic body takes no force.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;

            switch (mode)
            {
                case ForceMode.Force: pendingForce += force; break;
                case ForceMode.Acceleration: pendingAcceleration += force; break;
                case ForceMode.Impulse: velocity += force / Math.Max(mass, 1e-6f); break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }

        /// <summary>Pushes the body away from explosionPosition (moved down by upwardsModifier, which
        /// lifts the push). The force falls linearly to zero at explosionRadius; a radius of 0 gives
        /// the full force at any distance.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 center = transform.position;
            float distance = (center - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
                return;

            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = center - from;
            dir = dir.magnitude > 1e-6f ? dir.normalized : Vector3.up;

            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(dir * (explosionForce * scale), mode);
        }

        /// <summary>One step of a non-kinematic body: forces, gravity and drag change the velocity,
        /// the velocity moves the transform, and a falling body stops on the first solid collider
        /// under it (losing horizontal speed to friction there).</summary>
        internal void Simulate(float dt, List<Collider> solids)
        {
            Vector3 f = pendingForce;
            Vector3 a = pendingAcceleration;
            pendingForce = Vector3.zero;
            pendingAcceleration = Vector3.zero;

            if (isKinematic || dt <= 0f)
                return;

            Vector3 v = velocity + (f / Math.Max(mass, 1e-6f) + a) * dt;
            if (useGravity)
                v += Physics.gravityVector * dt;
            if (drag > 0f)
                v *= Math.Max(0f, 1f - drag * dt);

            Vector3 oldPos = transform.position;
            Vector3 newPos = oldPos + v * dt;

            if (useGravity)
            {
                // The lowest point of the body's own colliders decides where it rests.
                float bottom = BottomOffset(oldPos);
                float fall = Math.Max(0f, oldPos.y - newPos.y);
                Vector3 origin = new Vector3(newPos.x, oldPos.y + bottom + Physics.StepHeight, newPos.z);

                RaycastHit hit;
                if (Physics.CastOne(origin, Vector3.down, 0f, Physics.StepHeight + fall + Physics.ContactSlop, -1, out hit, c => IsSupport(c), solids))
                {
                    float restY = hit.point.y - bottom;
                    if (newPos.y <= restY + Physics.ContactSlop)
                    {
                        newPos.y = restY;
                        if (v.y < 0f)
                            v.y = 0f;

                        Vector3 flat = new Vector3(v.x, 0f, v.z);
                        float speed = flat.magnitude;
                        if (speed > 0f)
                        {
                            float slowed = Math.Max(0f, speed - Physics.GroundFriction * dt);
                            flat = flat * (slowed / speed);
                            v = new Vector3(flat.x, v.y, flat.z);
                        }
                    }
                }
            }

            velocity = v;
            transform.position = newPos;
        }

        /// <summary>Lowest point of the body's enabled solid colliders (wheels included), relative to
        /// its position; 0 when it has none.</summary>
        float BottomOffset(Vector3 position)
        {
            float lowest = float.PositiveInfinity;
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (!c.IsLive || c.isTrigger || c.attachedRigidbody != this)
                    continue;
                lowest = Math.Min(lowest, c.WorldShape().min.y);
            }
            return float.IsPositiveInfinity(lowest) ? 0f : lowest - position.y;
        }

        /// <summary>A collider can hold this body up unless it belongs to this body's own hierarchy
        /// of rigidbodies (a ragdoll's other bones, the character's root body).</summary>
        bool IsSupport(Collider c)
        {
            if (c.isTrigger || c is WheelCollider)
                return false;
            Rigidbody body = c.attachedRigidbody;
            return body == null || body.transform.root != transform.root;
        }
    }

    public static class Physics
    {
        /// <summary>Every layer except "Ignore Raycast" (2), the mask of queries that name none.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static readonly Vector3 gravityVector = new Vector3(0f, -9.81f, 0f);
        internal const float StepHeight = 0.5f;       // how far above its bottom a body looks for ground
        internal const float ContactSlop = 0.001f;    // shapes this close count as touching
        internal const float GroundFriction = 5.9f;   // horizontal slow-down of a body resting on ground

        // Pairs overlapping at the end of the last step, with whether they were a trigger pair.
        static Dictionary<ColliderPair, bool> contacts = new Dictionary<ColliderPair, bool>(new ColliderPairComparer());

        internal static void ResetState()
        {
            contacts = new Dictionary<ColliderPair, bool>(new ColliderPairComparer());
        }

        // ---------------------------------------------------------------- queries

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>The nearest collider on the masked layers along the ray, triggers included.
        /// A collider the ray starts inside is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return CastOne(origin, direction, 0f, maxDistance, layerMask, out hitInfo, null, null);
        }

        /// <summary>The first collider a moving sphere touches; colliders it overlaps at the start
        /// are not hit.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return CastOne(origin, direction, radius, maxDistance, DefaultRaycastLayers, out hitInfo, null, null);
        }

        /// <summary>Every collider a moving sphere touches. One the sphere overlaps at the start is
        /// given with distance 0 and point zero, as the engine gives it.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return CastAll(origin, direction, radius, maxDistance, layerMask).ToArray();
        }

        /// <summary>Colliders on the masked layers touching the sphere, triggers included.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            PhysicsShape sphere = PhysicsShape.Capsule(position, position, radius);
            List<Collider> found = new List<Collider>();
            foreach (Collider c in QueryColliders(layerMask, null))
            {
                if (PhysicsShape.Overlap(sphere, c.WorldShape(), 0f))
                    found.Add(c);
            }
            return found.ToArray();
        }

        // ---------------------------------------------------------------- the step

        /// <summary>Called by the frame loop once per frame before Update: moves the non-kinematic
        /// rigidbodies, then sends the contact messages for overlaps that began or ended.</summary>
        internal static void Step(float deltaTime)
        {
            List<Collider> solids = QueryColliders(-1, null);
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (Object.IsAlive(body) && body.gameObject.activeInHierarchy)
                    body.Simulate(deltaTime, solids);
            }

            // Wheels make no contacts.
            List<Collider> colliders = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.IsLive && !(c is WheelCollider))
                    colliders.Add(c);
            }

            int n = colliders.Count;
            PhysicsShape[] shapes = new PhysicsShape[n];
            Rigidbody[] bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++)
            {
                shapes[i] = colliders[i].WorldShape();
                bodies[i] = colliders[i].attachedRigidbody;
            }

            Dictionary<ColliderPair, bool> now = new Dictionary<ColliderPair, bool>(new ColliderPairComparer());
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Rigidbody ba = bodies[i], bb = bodies[j];
                    // Colliders of one rigidbody never touch each other.
                    if (ba != null && ReferenceEquals(ba, bb))
                        continue;

                    bool trigger = colliders[i].isTrigger || colliders[j].isTrigger;
                    if (trigger)
                    {
                        // A trigger reports only when one side has a rigidbody.
                        if (ba == null && bb == null)
                            continue;
                    }
                    else
                    {
                        // A contact reports only when one side is a moving (non-kinematic) body.
                        if ((ba == null || ba.isKinematic) && (bb == null || bb.isKinematic))
                            continue;
                    }

                    if (PhysicsShape.Overlap(shapes[i], shapes[j], ContactSlop))
                        now[new ColliderPair(colliders[i], colliders[j])] = trigger;
                }
            }

            List<KeyValuePair<ColliderPair, bool>> began = new List<KeyValuePair<ColliderPair, bool>>();
            List<ColliderPair> ended = new List<ColliderPair>();
            foreach (KeyValuePair<ColliderPair, bool> pair in now)
            {
                bool wasTrigger;
                if (!contacts.TryGetValue(pair.Key, out wasTrigger) || wasTrigger != pair.Value)
                    began.Add(pair);
            }
            foreach (KeyValuePair<ColliderPair, bool> pair in contacts)
            {
                bool isTrigger;
                // Only trigger pairs report their end (nothing listens to a contact's end).
                if (pair.Value && (!now.TryGetValue(pair.Key, out isTrigger) || !isTrigger))
                    ended.Add(pair.Key);
            }
            contacts = now;

            foreach (ColliderPair pair in ended)
            {
                // A side that was destroyed gets nothing and is not passed on; one that was
                // disabled or deactivated still counts as leaving.
                if (!Object.IsAlive(pair.a) || !Object.IsAlive(pair.b))
                    continue;
                Send(pair.a, "OnTriggerExit", pair.b);
                Send(pair.b, "OnTriggerExit", pair.a);
            }

            foreach (KeyValuePair<ColliderPair, bool> pair in began)
            {
                Collider a = pair.Key.a, b = pair.Key.b;
                if (pair.Value)
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                }
                else
                {
                    Send(a, "OnCollisionEnter", new Collision { otherCollider = b, otherBody = b.attachedRigidbody });
                    Send(b, "OnCollisionEnter", new Collision { otherCollider = a, otherBody = a.attachedRigidbody });
                }
            }
        }

        /// <summary>Sends a contact message to the collider's object and to its rigidbody's object
        /// when that is another one, if they are still alive and active.</summary>
        static void Send(Collider receiver, string message, object arg)
        {
            if (!Object.IsAlive(receiver))
                return;
            GameObject own = receiver.gameObject;
            Rigidbody body = receiver.attachedRigidbody;
            if (own.activeInHierarchy)
                own.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            if (body != null && !ReferenceEquals(body.gameObject, own) && Object.IsAlive(body) && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        // ---------------------------------------------------------------- shared cast code

        /// <summary>Enabled colliders on active objects on the masked layers (wheels excepted).</summary>
        internal static List<Collider> QueryColliders(int layerMask, Func<Collider, bool> filter)
        {
            List<Collider> list = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.IsLive || c is WheelCollider)
                    continue;
                if (((1 << c.gameObject.layer) & layerMask) == 0)
                    continue;
                if (filter != null && !filter(c))
                    continue;
                list.Add(c);
            }
            return list;
        }

        /// <summary>The nearest hit of a ray (radius 0) or a moving sphere. Colliders it starts in
        /// are skipped. candidates, when given, replaces the scene's colliders.</summary>
        internal static bool CastOne(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask,
            out RaycastHit hitInfo, Func<Collider, bool> filter, List<Collider> candidates)
        {
            hitInfo = new RaycastHit();
            if (direction.magnitude < 1e-9f)
                return false;
            Vector3 dir = direction.normalized;

            bool found = false;
            float best = float.PositiveInfinity;
            IEnumerable<Collider> list = candidates ?? QueryColliders(layerMask, null);
            foreach (Collider c in list)
            {
                if (candidates != null && (!c.IsLive || c is WheelCollider || ((1 << c.gameObject.layer) & layerMask) == 0))
                    continue;
                if (filter != null && !filter(c))
                    continue;

                float t;
                Vector3 normal, point;
                bool startsInside;
                if (!c.WorldShape().Cast(origin, dir, radius, out t, out normal, out point, out startsInside) || startsInside)
                    continue;
                if (t > maxDistance || t >= best)
                    continue;

                best = t;
                found = true;
                hitInfo = new RaycastHit { hitCollider = c, point = point, normal = normal, distance = t };
            }
            return found;
        }

        static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.magnitude < 1e-9f)
                return hits;
            Vector3 dir = direction.normalized;

            foreach (Collider c in QueryColliders(layerMask, null))
            {
                float t;
                Vector3 normal, point;
                bool startsInside;
                if (!c.WorldShape().Cast(origin, dir, radius, out t, out normal, out point, out startsInside))
                    continue;
                if (startsInside)
                    hits.Add(new RaycastHit { hitCollider = c, point = Vector3.zero, normal = -dir, distance = 0f });
                else if (t <= maxDistance)
                    hits.Add(new RaycastHit { hitCollider = c, point = point, normal = normal, distance = t });
            }
            return hits;
        }
    }

    /// <summary>Two colliders in contact, the same pair whichever comes first.</summary>
    internal struct ColliderPair
    {
        public readonly Collider a, b;
        public ColliderPair(Collider a, Collider b) { this.a = a; this.b = b; }
    }

    internal class ColliderPairComparer : IEqualityComparer<ColliderPair>
    {
        public bool Equals(ColliderPair x, ColliderPair y)
        {
            return (ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b))
                || (ReferenceEquals(x.a, y.b) && ReferenceEquals(x.b, y.a));
        }

        public int GetHashCode(ColliderPair p)
        {
            return RuntimeHelpers.GetHashCode(p.a) ^ RuntimeHelpers.GetHashCode(p.b);
        }
    }

    /// <summary>
    /// A collider's world-space shape: a capsule (segment a-b with a radius; a sphere when a == b)
    /// or an oriented box (center, three unit axes, half extents), with its bounding box.
    /// </summary>
    internal struct PhysicsShape
    {
        public bool isBox;
        public Vector3 a, b;          // capsule segment
        public float radius;          // capsule radius
        public Vector3 center;        // box center
        public Vector3 u0, u1, u2;    // box axes
        public Vector3 half;          // box half extents
        public Vector3 min, max;      // world bounding box

        public static PhysicsShape Capsule(Vector3 a, Vector3 b, float radius)
        {
            PhysicsShape s = new PhysicsShape { a = a, b = b, radius = radius };
            s.min = new Vector3(Math.Min(a.x, b.x) - radius, Math.Min(a.y, b.y) - radius, Math.Min(a.z, b.z) - radius);
            s.max = new Vector3(Math.Max(a.x, b.x) + radius, Math.Max(a.y, b.y) + radius, Math.Max(a.z, b.z) + radius);
            return s;
        }

        public static PhysicsShape Box(Vector3 center, Vector3 u0, Vector3 u1, Vector3 u2, Vector3 half)
        {
            PhysicsShape s = new PhysicsShape { isBox = true, center = center, u0 = u0, u1 = u1, u2 = u2, half = half };
            Vector3 e = new Vector3(
                Math.Abs(u0.x) * half.x + Math.Abs(u1.x) * half.y + Math.Abs(u2.x) * half.z,
                Math.Abs(u0.y) * half.x + Math.Abs(u1.y) * half.y + Math.Abs(u2.y) * half.z,
                Math.Abs(u0.z) * half.x + Math.Abs(u1.z) * half.y + Math.Abs(u2.z) * half.z);
            s.min = center - e;
            s.max = center + e;
            return s;
        }

        // ------------------------------------------------ overlap

        /// <summary>True when the shapes are no farther apart than slop.</summary>
        public static bool Overlap(PhysicsShape p, PhysicsShape q, float slop)
        {
            if (p.min.x > q.max.x + slop || q.min.x > p.max.x + slop ||
                p.min.y > q.max.y + slop || q.min.y > p.max.y + slop ||
                p.min.z > q.max.z + slop || q.min.z > p.max.z + slop)
                return false;

            if (!p.isBox && !q.isBox)
            {
                float r = p.radius + q.radius + slop;
                return SegmentSegmentDistanceSq(p.a, p.b, q.a, q.b) <= r * r;
            }
            if (p.isBox && q.isBox)
                return BoxesOverlap(p, q, slop);

            PhysicsShape box = p.isBox ? p : q;
            PhysicsShape cap = p.isBox ? q : p;
            float reach = cap.radius + slop;
            return box.SegmentDistanceSq(cap.a, cap.b) <= reach * reach;
        }

        Vector3 ToLocal(Vector3 worldPoint)
        {
            Vector3 d = worldPoint - center;
            return new Vector3(Dot(d, u0), Dot(d, u1), Dot(d, u2));
        }

        Vector3 ToWorld(Vector3 local)
        {
            return center + u0 * local.x + u1 * local.y + u2 * local.z;
        }

        float PointDistanceSqLocal(Vector3 l)
        {
            float dx = Math.Max(0f, Math.Abs(l.x) - half.x);
            float dy = Math.Max(0f, Math.Abs(l.y) - half.y);
            float dz = Math.Max(0f, Math.Abs(l.z) - half.z);
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>Squared distance from a segment to the box. The distance along the segment is
        /// convex, so a ternary search finds its least value.</summary>
        float SegmentDistanceSq(Vector3 p0, Vector3 p1)
        {
            Vector3 l0 = ToLocal(p0), l1 = ToLocal(p1);
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (PointDistanceSqLocal(l0 + (l1 - l0) * m1) <= PointDistanceSqLocal(l0 + (l1 - l0) * m2))
                    hi = m2;
                else
                    lo = m1;
            }
            return PointDistanceSqLocal(l0 + (l1 - l0) * ((lo + hi) * 0.5f));
        }

        /// <summary>Separating-axis test of two oriented boxes (face axes and edge cross products).</summary>
        static bool BoxesOverlap(PhysicsShape p, PhysicsShape q, float slop)
        {
            Vector3[] pa = { p.u0, p.u1, p.u2 };
            Vector3[] qa = { q.u0, q.u1, q.u2 };
            List<Vector3> axes = new List<Vector3>(15);
            axes.AddRange(pa);
            axes.AddRange(qa);
            foreach (Vector3 x in pa)
                foreach (Vector3 y in qa)
                {
                    Vector3 c = Cross(x, y);
                    if (c.magnitude > 1e-5f)
                        axes.Add(c.normalized);
                }

            Vector3 t = q.center - p.center;
            foreach (Vector3 axis in axes)
            {
                float rp = Math.Abs(Dot(p.u0, axis)) * p.half.x + Math.Abs(Dot(p.u1, axis)) * p.half.y + Math.Abs(Dot(p.u2, axis)) * p.half.z;
                float rq = Math.Abs(Dot(q.u0, axis)) * q.half.x + Math.Abs(Dot(q.u1, axis)) * q.half.y + Math.Abs(Dot(q.u2, axis)) * q.half.z;
                if (Math.Abs(Dot(t, axis)) > rp + rq + slop)
                    return false;
            }
            return true;
        }

        static float SegmentSegmentDistanceSq(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Dot(d1, d1), e = Dot(d2, d2), f = Dot(d2, r);
            float s, t;
            if (a <= 1e-9f && e <= 1e-9f)
                return Dot(r, r);
            if (a <= 1e-9f)
            {
                s = 0f;
                t = Clamp01(f / e);
            }
            else
            {
                float c = Dot(d1, r);
                if (e <= 1e-9f)
                {
                    t = 0f;
                    s = Clamp01(-c / a);
                }
                else
                {
                    float b = Dot(d1, d2);
                    float denom = a * e - b * b;
                    s = denom > 1e-9f ? Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Clamp01((b - c) / a); }
                }
            }
            Vector3 d = (p1 + d1 * s) - (p2 + d2 * t);
            return Dot(d, d);
        }

        static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
        {
            Vector3 ab = b - a;
            float len = Dot(ab, ab);
            if (len <= 1e-9f)
                return a;
            return a + ab * Clamp01(Dot(p - a, ab) / len);
        }

        // ------------------------------------------------ casts

        /// <summary>
        /// Casts a ray (castRadius 0) or a sphere from origin along the unit direction dir.
        /// startsInside: the ray starts in the shape, or the sphere overlaps it at the start.
        /// Otherwise t is the distance travelled to the first touch, normal the surface normal
        /// there and point the touched surface point. A moving sphere meets a box as the box grown
        /// by its radius on every side (slightly early at the box's edges and corners).
        /// </summary>
        public bool Cast(Vector3 origin, Vector3 dir, float castRadius, out float t, out Vector3 normal, out Vector3 point, out bool startsInside)
        {
            t = 0f;
            normal = Vector3.zero;
            point = Vector3.zero;
            startsInside = false;

            if (!isBox)
            {
                float r = radius + castRadius;
                if ((origin - ClosestOnSegment(origin, a, b)).magnitude <= r)
                {
                    startsInside = true;
                    return true;
                }
                if (!RayCapsule(origin, dir, a, b, r, out t))
                    return false;
                Vector3 at = origin + dir * t;
                Vector3 axisPoint = ClosestOnSegment(at, a, b);
                Vector3 n = at - axisPoint;
                normal = n.magnitude > 1e-9f ? n.normalized : -dir;
                point = axisPoint + normal * radius;
                return true;
            }

            Vector3 lo = ToLocal(origin);
            if (PointDistanceSqLocal(lo) <= castRadius * castRadius)
            {
                startsInside = true;
                return true;
            }

            Vector3 ld = new Vector3(Dot(dir, u0), Dot(dir, u1), Dot(dir, u2));
            Vector3 ext = new Vector3(half.x + castRadius, half.y + castRadius, half.z + castRadius);
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int enterAxis = -1;
            float enterSign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float o = Component(lo, i), d = Component(ld, i), e = Component(ext, i);
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < -e || o > e)
                        return false;
                    continue;
                }
                float t1 = (-e - o) / d, t2 = (e - o) / d;
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tEnter) { tEnter = t1; enterAxis = i; enterSign = sign; }
                if (t2 < tExit) tExit = t2;
            }
            if (enterAxis < 0 || tEnter > tExit || tEnter < 0f)
                return false;

            t = tEnter;
            Vector3 axisWorld = enterAxis == 0 ? u0 : enterAxis == 1 ? u1 : u2;
            normal = axisWorld * enterSign;
            Vector3 c = ToLocal(origin + dir * t);
            Vector3 clamped = new Vector3(Math.Clamp(c.x, -half.x, half.x), Math.Clamp(c.y, -half.y, half.y), Math.Clamp(c.z, -half.z, half.z));
            point = ToWorld(clamped);
            return true;
        }

        /// <summary>Entry distance of a ray starting outside a capsule: the least entry into its
        /// cylinder part or either end sphere.</summary>
        static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float t)
        {
            t = float.PositiveInfinity;
            float ts;
            if (RaySphere(o, d, a, r, out ts) && ts < t) t = ts;
            if (RaySphere(o, d, b, r, out ts) && ts < t) t = ts;

            Vector3 ba = b - a, oa = o - a;
            float baba = Dot(ba, ba);
            if (baba > 1e-9f)
            {
                float bard = Dot(ba, d), baoa = Dot(ba, oa), rdoa = Dot(d, oa), oaoa = Dot(oa, oa);
                float qa = baba - bard * bard;
                float qb = baba * rdoa - baoa * bard;
                float qc = baba * oaoa - baoa * baoa - r * r * baba;
                float h = qb * qb - qa * qc;
                if (qa > 1e-9f && h >= 0f)
                {
                    float tc = (-qb - MathF.Sqrt(h)) / qa;
                    float y = baoa + tc * bard;
                    if (tc >= 0f && y > 0f && y < baba && tc < t)
                        t = tc;
                }
            }
            return !float.IsPositiveInfinity(t);
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
        {
            t = 0f;
            Vector3 oc = o - c;
            float b = Dot(oc, d);
            float cc = Dot(oc, oc) - r * r;
            float h = b * b - cc;
            if (h < 0f)
                return false;
            t = -b - MathF.Sqrt(h);
            return t >= 0f;
        }

        public static float Clamp01(float v)
        {
            return v < 0f ? 0f : v > 1f ? 1f : v;
        }

        static float Component(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        public static float Dot(Vector3 p, Vector3 q)
        {
            return p.x * q.x + p.y * q.y + p.z * q.z;
        }

        static Vector3 Cross(Vector3 p, Vector3 q)
        {
            return new Vector3(p.y * q.z - p.z * q.y, p.z * q.x - p.x * q.z, p.x * q.y - p.y * q.x);
        }
    }
}
