using UnityEngine;

/// <summary>
/// Draws the view cone of a guard or turret as a flat fan mesh on this object's MeshFilter: from
/// the origin to the left end, along an arc of radius `length` around the origin, to the right
/// end. The points are kept in this object's local space, so the cone moves with its owner.
/// </summary>
public class DrawViewAngle : MonoBehaviour
{
    /// <summary>
    /// Number of arc steps between the two edges.
    /// </summary>
    [SerializeField]
    private int segments = 20;

    private Mesh viewMesh;

    public void Set(Vector3 origin, Vector3 leftEnd, Vector3 rightEnd, float length)
    {
        if (viewMesh == null)
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null)
                filter = gameObject.AddComponent<MeshFilter>();
            viewMesh = new Mesh();
            viewMesh.name = "View Angle";
            filter.mesh = viewMesh;
        }

        int steps = segments < 1 ? 1 : segments;

        // Yaw of each edge (0 is +Z, PI/2 is +X) and the shorter turn from the left to the right.
        float angleLeft = Mathf.Atan2(leftEnd.x - origin.x, leftEnd.z - origin.z);
        float angleRight = Mathf.Atan2(rightEnd.x - origin.x, rightEnd.z - origin.z);
        float turn = angleRight - angleLeft;
        if (turn > Mathf.PI)
            turn -= 2 * Mathf.PI;
        if (turn < -Mathf.PI)
            turn += 2 * Mathf.PI;

        Vector3[] vertices = new Vector3[steps + 2];
        int[] triangles = new int[steps * 3];

        vertices[0] = transform.InverseTransformPoint(origin);
        vertices[1] = transform.InverseTransformPoint(leftEnd);
        vertices[steps + 1] = transform.InverseTransformPoint(rightEnd);

        for (int i = 1; i < steps; i++)
        {
            float t = i / (float)steps;
            float angle = angleLeft + turn * t;
            Vector3 point = origin + new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * length;
            point.y = Vector3.Lerp(leftEnd, rightEnd, t).y;
            vertices[i + 1] = transform.InverseTransformPoint(point);
        }

        for (int i = 0; i < steps; i++)
        {
            triangles[i * 3] = 0;
            triangles[i * 3 + 1] = i + 1;
            triangles[i * 3 + 2] = i + 2;
        }

        viewMesh.Clear();
        viewMesh.vertices = vertices;
        viewMesh.triangles = triangles;
        viewMesh.RecalculateNormals();
    }
}
