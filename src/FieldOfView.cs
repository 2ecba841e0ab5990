/*
 * Builds a fan-shaped view-cone mesh by casting rays across viewAngle around the object's Y
 * rotation, stopping each ray at obstacleMask hits. The same mesh also backs a MeshCollider. After
 * each rebuild it scans targets within viewRadius and writes parentImgPos.saved. Start must run
 * before DrawFieldOfView or GetZone, because it creates the mesh and binds it to both the filter
 * and the collider. viewPoints, vertices and triangles are fields that each rebuild overwrites.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FieldOfView : MonoBehaviour {

	public float viewRadius;
	[Range(0,360)]
	public float viewAngle;

	public LayerMask targetMask;
	public LayerMask obstacleMask;
    public LayerMask buttonMask;
    [HideInInspector]
    public Transform target;
    Vector3 dirToTarget;
    RaycastHit hit;

    public float meshResolution = 1.3f;
	public int edgeResolveIterations;
	public float edgeDstThreshold;
	public float maskCutawayDst = .1f;

	public MeshFilter viewMeshFilter;
	Mesh viewMesh;

    [HideInInspector]
    public bool visibleCamera;
  
    Vector3[] vertices;
    int[] triangles;

    public static FieldOfView instance;

    MeshCollider _meshCol;

    ViewCastInfo newViewCast;

    public ObjectImgPosition parentImgPos;

    void Awake()
    {
        // The most recently awakened component becomes the static instance, so a second
        // FieldOfView replaces the first.
        instance = this;
    }

    void Start () {
		viewMesh = new Mesh ();
		viewMesh.name = "View Mesh";
		viewMeshFilter.mesh = viewMesh;

        // Requires a MeshCollider on the same object, which is given the same Mesh object that
        // DrawFieldOfView refills.
        _meshCol = GetComponent<MeshCollider>();
        _meshCol.sharedMesh = viewMesh;
    }

    bool viewEnemyDestroyed = true;

    /// <summary>
    /// Rebuilds the mesh and makes the collider convex for the rest of this frame; EndConvex turns
    /// convex off again at the end of the frame.
    /// </summary>
    public void GetZone()
    {
        DrawFieldOfView();
        _meshCol.convex = true;
        StartCoroutine(EndConvex());
    }

    IEnumerator EndConvex()
    {
        yield return new WaitForEndOfFrame () ;

        _meshCol.convex = false;
    }

    List<Vector3> viewPoints = new List<Vector3> ();
		
	public void DrawFieldOfView() {
		// Ray count scales with the angle: with viewAngle 90 and meshResolution 1.3, stepCount is
		// 117 and each step is about 0.77 degrees. The loop casts 118 rays because it includes
		// both edges.
		int stepCount = Mathf.RoundToInt(viewAngle * meshResolution);
		float stepAngleSize = viewAngle / stepCount;
		viewPoints.Clear ();
        for (int i = 0; i <= stepCount; i++) {
            // Angles are world-space degrees centred on the current Y rotation, sweeping from
            // -viewAngle/2 to +viewAngle/2.
            float angle = transform.eulerAngles.y - viewAngle / 2 + stepAngleSize * i;
            newViewCast = ViewCast (angle);
			viewPoints.Add (newViewCast.point);
        }

		// One extra vertex is the fan centre: 118 view points give 119 vertices and 117 triangles.
		int vertexCount = viewPoints.Count + 1;

		vertices = new Vector3[vertexCount];
        triangles = new int[(vertexCount-2) * 3];

        // Vertex 0 is the local origin, the shared apex of every triangle.
        vertices[0] = Vector3.zero;
		for (int i = 0; i < vertexCount - 1; i++) {
			// World points are converted into this transform's local space, since the mesh is
			// drawn under it, then pushed along local Z by maskCutawayDst.
			vertices [i + 1] = transform.InverseTransformPoint (viewPoints [i]) + Vector3.forward * maskCutawayDst;

			// Neighbouring points form triangle (0, i+1, i+2); the last point has no successor, so
			// it adds none.
			if (i < vertexCount - 2) {
				triangles [i * 3] = 0;
				triangles [i * 3 + 1] = i+1;
				triangles [i * 3 + 2] = i+2;
			}
		}

        // Clearing first means the new triangle indices are never checked against the old vertex
        // array.
        viewMesh.Clear();
        viewMesh.vertices = vertices;
		viewMesh.triangles = triangles;
		viewMesh.RecalculateNormals();

        GetCollisionGun();
    }


	EdgeInfo FindEdge(ViewCastInfo minViewCast, ViewCastInfo maxViewCast) {
        float minAngle = minViewCast.angle;
        float maxAngle = maxViewCast.angle;
		Vector3 minPoint = Vector3.zero;
		Vector3 maxPoint = Vector3.zero;

		for (int i = 0; i < edgeResolveIterations; i ++) {
			float angle = (minAngle + maxAngle) / 2;
            ViewCastInfo newViewCast = ViewCast(angle);

            bool edgeDstThresholdExceeded = Mathf.Abs(minViewCast.dst - newViewCast.dst) > edgeDstThreshold;
            if (newViewCast.hit == minViewCast.hit && !edgeDstThresholdExceeded) {
                minAngle = angle;
                minPoint = newViewCast.point;
            }
            else {
                maxAngle = angle;
                maxPoint = newViewCast.point;
            }
		}


        return new EdgeInfo(minPoint, maxPoint);
    }

    ViewCastInfo ViewCast(float globalAngle) {
        Vector3 dir = DirFromAngle(globalAngle, true);
        RaycastHit hit;

        // Only obstacleMask layers stop a ray; a miss gives the point at full viewRadius with hit
        // false.
        if (Physics.Raycast(transform.position, dir, out hit, viewRadius, obstacleMask)) {
            return new ViewCastInfo(true, hit.point, hit.distance, globalAngle);
        }
        else {
            return new ViewCastInfo(false, transform.position + dir * viewRadius, viewRadius, globalAngle);
        }

    }

    public Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal) {
        if (!angleIsGlobal) {
            angleInDegrees += transform.eulerAngles.y;
        }
        // Angles are measured clockwise from +Z seen from above: 0 gives (0,0,1) and 90 gives
        // (1,0,0). Local angles are first offset by the Y rotation.
        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
    }
    
    void GetCollisionGun()
    {
        // Targets are gathered by distance alone; the view angle is not applied here.
        var targetInViewRadius = Physics.OverlapSphere(transform.position, viewRadius, targetMask);
        bool value = true;

        for (int i = 0; i < targetInViewRadius.Length; i++)
        {
            RaycastHit hit;
            Vector3 direction = targetInViewRadius[i].transform.position - transform.position;

            float distToTarget = Vector3.Distance(transform.position, targetInViewRadius[i].transform.position);

            // A target counts only if the line to it crosses a buttonMask collider, is not blocked
            // by obstacleMask, and carries an ObjectImgPosition with gun set.
            if (Physics.Raycast(transform.position, direction, out hit, distToTarget, buttonMask))
            {
                if (!Physics.Raycast(transform.position, direction, distToTarget, obstacleMask))
                {
                    if (targetInViewRadius[i].gameObject.GetComponent<ObjectImgPosition>() != null &&
                        targetInViewRadius[i].gameObject.GetComponent<ObjectImgPosition>().gun)
                    {
                        value = false;
                    }
                }
            }
        }

        // saved stays true unless at least one such target was found; an empty overlap also leaves
        // it true.
        parentImgPos.saved = value;

        if (targetInViewRadius.Length == 0)
            parentImgPos.saved = true;
    }
    
    /// <summary>
    /// Result of one ray: whether an obstacle was hit, the world end point, its distance and the
    /// world angle used.
    /// </summary>
    public struct ViewCastInfo
    {
        public bool hit;
        public Vector3 point;
        public float dst;
        public float angle;

        public ViewCastInfo(bool _hit, Vector3 _point, float _dst, float _angle)
        {
            hit = _hit;
            point = _point;
            dst = _dst;
            angle = _angle;
        }
    }

    public struct EdgeInfo
    {
        public Vector3 pointA;
        public Vector3 pointB;

        public EdgeInfo(Vector3 _pointA, Vector3 _pointB)
        {
            pointA = _pointA;
            pointB = _pointB;
        }
    }
}
