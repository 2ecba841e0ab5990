// Stand-in for the Unity engine: physics queries, colliders, rigidbodies and joints.
// There is no simulation: queries answer from the world bounds of the enabled colliders of active objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2); // all but "Ignore Raycast"
        public const int AllLayers = ~0;

        static IEnumerable<Collider> Candidates(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b;
                if (!c.TryGetWorldBounds(out b)) continue;
                yield return c;
            }
        }

        static bool Cast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            if (direction == Vector3.zero) return false;
            Ray ray = new Ray(origin, direction);
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in Candidates(layerMask))
            {
                Bounds b;
                c.TryGetWorldBounds(out b);
                if (b.Contains(origin)) continue; // a ray starting inside a collider does not hit it
                float t;
                // Hits are tested against the axis-aligned box, so a ray through the empty corner
                // of a capsule's bounds or of a rotated box's bounds counts as a hit here, where
                // Unity, testing the real shape, reports none.
                if (b.IntersectRay(ray, out t) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit(c, ray.GetPoint(t), t);
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Cast(origin, direction, out hit, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Cast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity)
        {
            return Cast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Cast(start, end - start, out hit, (end - start).magnitude, layerMask);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
        {
            return Cast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Candidates(layerMask))
            {
                Bounds b;
                c.TryGetWorldBounds(out b);
                // A sphere that reaches only a corner of the enclosing box counts as overlapping,
                // whereas Unity tests the collider's own shape.
                if ((b.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) result.Add(c);
            }
            return result.ToArray();
        }
    }

    public struct RaycastHit
    {
        Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            m_Collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
    }

    public class Collision
    {
        Collider m_Collider;
        internal Collision(Collider collider) { m_Collider = collider; }
        public Collider collider { get { return m_Collider; } }
    }

    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }

        internal virtual bool TryGetWorldBounds(out Bounds bounds)
        {
            bounds = BoxBounds(Vector3.zero, Vector3.one);
            return true;
        }

        // World scale of the transform (product of the local scales up the hierarchy).
        internal Vector3 WorldScale()
        {
            Vector3 s = Vector3.one;
            for (Transform t = transform; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
            return s;
        }

        // Axis-aligned world bounds of a local box (center, size) on this transform.
        internal Bounds BoxBounds(Vector3 center, Vector3 size)
        {
            Vector3 scale = WorldScale();
            Quaternion rot = transform.rotation;
            Vector3 h = Vector3.Scale(size, scale) * 0.5f;
            Vector3 ax = rot * new Vector3(h.x, 0f, 0f), ay = rot * new Vector3(0f, h.y, 0f), az = rot * new Vector3(0f, 0f, h.z);
            Vector3 ext = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            Vector3 worldCenter = transform.position + rot * Vector3.Scale(center, scale);
            return new Bounds(worldCenter, ext * 2f);
        }

        // Box enclosing a capsule; direction 0 = X, 1 = Y, 2 = Z.
        internal Bounds CapsuleBounds(Vector3 center, float radius, float height, int direction)
        {
            float d = radius * 2f, len = Mathf.Max(height, d);
            Vector3 size = direction == 0 ? new Vector3(len, d, d) : direction == 2 ? new Vector3(d, d, len) : new Vector3(d, len, d);
            return BoxBounds(center, size);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override bool TryGetWorldBounds(out Bounds bounds)
        {
            bounds = BoxBounds(center, size);
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal override bool TryGetWorldBounds(out Bounds bounds)
        {
            bounds = CapsuleBounds(center, radius, height, direction);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
        public Mesh sharedMesh { get; set; }

        // A mesh collider without a mesh has no shape and is never hit.
        internal override bool TryGetWorldBounds(out Bounds bounds)
        {
            bounds = new Bounds();
            if (sharedMesh == null || sharedMesh.vertices == null || sharedMesh.vertices.Length == 0) return false;
            Vector3 min = sharedMesh.vertices[0], max = min;
            foreach (Vector3 v in sharedMesh.vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = BoxBounds((min + max) * 0.5f, max - min);
            return true;
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        // Moves by the motion as given; nothing blocks it.
        public CollisionFlags Move(Vector3 motion)
        {
            // Unity's CharacterController.Move sweeps the capsule, slides along colliders and
            // reports in the flags the sides it touched, while this stub always returns None.
            transform.position = transform.position + motion;
            return CollisionFlags.None;
        }

        internal override bool TryGetWorldBounds(out Bounds bounds)
        {
            bounds = CapsuleBounds(center, radius, height, 1);
            return true;
        }
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        internal Vector3 velocity;

        // Force over one fixed step (ForceMode.Force); kinematic bodies ignore forces.
        public void AddForce(Vector3 force)
        {
            // Unity exposes velocity as a public property, whereas here it is an internal field
            // that nothing in this file uses to move the transform.
            if (!isKinematic) velocity = velocity + force / mass * 0.02f;
        }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
    }

    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 2f;
        public float damper { get; set; } = 0.2f;
        public float maxDistance { get; set; }
    }
}
