// Stand-in for the Unity engine: navigation (UnityEngine.AI) and the NavMeshSurface component of Unity's NavMeshComponents.
// No navmesh is built: every point is on it and paths are straight lines.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        // Every point is on the navmesh, so the nearest point is the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            return true;
        }
    }

    public class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];
        internal NavMeshPathStatus m_Status = NavMeshPathStatus.PathInvalid;

        public NavMeshPath() { }
        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get { return m_Status; } }
    }

    public class NavMeshData : Object { }

    public class NavMeshSurface : MonoBehaviour
    {
        public NavMeshData navMeshData { get; set; }

        // Nothing is computed; the surface only counts as baked from now on.
        public void BuildNavMesh()
        {
            if (navMeshData == null) navMeshData = new NavMeshData();
        }
    }

    public class NavMeshObstacle : Behaviour { }

    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;
        Vector3 m_Velocity;

        public float speed { get; set; } = 3.5f;
        public float acceleration { get; set; } = 8f;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        // The owner of the navmesh under the agent: a baked surface in the scene, else null.
        public Object navMeshOwner
        {
            get
            {
                foreach (NavMeshSurface s in Object.FindObjectsOfType<NavMeshSurface>())
                    if (s != null && s.enabled && s.navMeshData != null) return s;
                return null;
            }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!m_HasPath || isStopped) return Vector3.zero;
                Vector3 d = m_Destination - transform.position;
                return d.magnitude < 1e-4f ? Vector3.zero : d.normalized * speed;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.m_Corners = new Vector3[] { transform.position, targetPosition };
            path.m_Status = NavMeshPathStatus.PathComplete;
            return true;
        }

        // Each frame: straight toward the destination at its speed.
        void Update()
        {
            Vector3 move = desiredVelocity;
            if (move == Vector3.zero || Time.deltaTime <= 0f) { m_Velocity = Vector3.zero; return; }
            Vector3 from = transform.position;
            transform.position = Vector3.MoveTowards(from, m_Destination, speed * Time.deltaTime);
            m_Velocity = (transform.position - from) / Time.deltaTime;
            Vector3 flat = new Vector3(move.x, 0f, move.z);
            if (updateRotation && flat.magnitude > 1e-4f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
