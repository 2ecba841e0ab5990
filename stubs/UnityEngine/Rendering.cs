// Stand-in for the Unity engine: cameras, canvases, renderers, materials, meshes, projectors and particle systems.
// They hold their state; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_FieldOfView = 60f;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        /// <summary>
        /// The aspect comes from the whole screen (16:9 with the fixed 1920 by 1080 here), while
        /// Unity takes it from the camera's own pixel rect, which can be smaller.
        /// </summary>
        float Aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
        float TanHalfFov { get { return Mathf.Sin(m_FieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(m_FieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // Perspective projection: a screen point (pixels, z = distance from the camera) to the world.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = Screen.width > 0 ? position.x / Screen.width : 0f, vy = Screen.height > 0 ? position.y / Screen.height : 0f;
            float halfH = position.z * TanHalfFov, halfW = halfH * Aspect;
            Vector3 local = new Vector3((vx * 2f - 1f) * halfW, (vy * 2f - 1f) * halfH, position.z);
            return transform.position + transform.rotation * local;
        }

        // World point to viewport (0..1 across the view, z = distance in front of the camera).
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (Mathf.Abs(local.z) < 1e-6f) return new Vector3(0.5f, 0.5f, local.z);
            float halfH = local.z * TanHalfFov, halfW = halfH * Aspect;
            return new Vector3((local.x / halfW + 1f) * 0.5f, (local.y / halfH + 1f) * 0.5f, local.z);
        }
    }

    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Material : Object
    {
        // Not readonly, so that Instantiate copies them.
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        List<string> keywords = new List<string>();

        public Material() { }
        public Material(Material source)
        {
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            keywords = new List<string>(source.keywords);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { colors[name] = value; }
        Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
        public void EnableKeyword(string keyword) { if (!keywords.Contains(keyword)) keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
    }

    public class Mesh : Object
    {
        public Mesh() { }

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }

        // Normals are only used for drawing, which the stand-in does not do.
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        // As in Unity, reading the mesh of an empty filter creates and assigns a new mesh.
        public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// Reading gives back the very material that was set, or a new blank one if none was set;
        /// Unity instead clones the shared material on first access, so each renderer gets its own
        /// instance.
        /// </summary>
        public Material material { get { if (m_Material == null) m_Material = new Material(); return m_Material; } set { m_Material = value; } }
        public Transform probeAnchor { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[0];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, Mathf.Max(0, value)); }
        }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
    }

    public class Projector : Behaviour
    {
        public float orthographicSize { get; set; } = 10f;
        public Material material { get; set; }
    }

    public class ParticleSystem : Component
    {
        bool m_Playing;
        public bool isPlaying { get { return m_Playing; } }
        public bool isStopped { get { return !m_Playing; } }
        /// <summary>
        /// Play and Stop only set the flag; no particles are emitted or simulated, unlike Unity.
        /// </summary>
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
    }
}
