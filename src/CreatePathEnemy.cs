/*
 * Edits the patrol path of the enemy selected in PositionObject. OpenPoint copies the
 * EnemyController's path into a working list, puts a numbered marker at each point and draws them
 * with the LineRenderer. AddPoint, RemovePoint and dragging in Update change the list, the marker
 * names and the line together. SavePoint writes the list back into the enemy's path, and
 * ClosePoint removes the markers. A PositionObject and a LineRenderer must sit on the same object.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatePathEnemy : MonoBehaviour
{
    private PositionObject positionObj;
    [SerializeField] private GameObject panelPoint;
    [SerializeField] private GameObject buttonFurniture;
    [SerializeField] private GameObject buttonSave;
    [SerializeField] private GameObject prefab;
    [SerializeField] private LayerMask floorMask;
    [SerializeField] private LayerMask pointMask;
    /// <summary>
    /// Index of the marker last clicked in Update; RemovePoint removes this one.
    /// </summary>
    private int currentPoint;
    private LineRenderer _line;
    private Transform pointTransform;
    /// <summary>
    /// Kept parallel to pointSphere: entry i is marker i's position, and marker i is named
    /// i.ToString() so a click can recover its index.
    /// </summary>
    private List<Vector3> point = new List<Vector3>();
    private List<Transform> pointSphere = new List<Transform>();

    void Start()
    {
        positionObj = GetComponent<PositionObject>();
        _line = GetComponent<LineRenderer>();
        _line.enabled = false;
    }

    public void OpenPoint()
    {                
        _line.enabled = true;
        point.Clear();
        pointSphere.Clear();
        panelPoint.SetActive(true);
        SetButtonSave(false);

        // positionObj.obj must be set and carry an EnemyController, or these calls throw.
        _line.positionCount = positionObj.obj.GetComponent<EnemyController>().path.Count;

        for (int i = 0; i < positionObj.obj.GetComponent<EnemyController>().path.Count; i++)
        {
            point.Add(positionObj.obj.GetComponent<EnemyController>().path[i]);
            var sphere = Instantiate(prefab, this.point[i], Quaternion.identity);
            sphere.name = i.ToString();
            pointSphere.Add(sphere.transform);
            _line.SetPosition(i, this.point[i]);                        
        }
    }

    public void AddPoint()
    {
        RaycastHit raycastHit;
        if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward * 2000, out raycastHit, 2000f, floorMask))
        {
            // The marker is raised 0.5 above the floor hit, and its position is what gets stored,
            // so added points sit 0.5 above the floor.
            var point = Instantiate(prefab, raycastHit.point + new Vector3(0, 0.5f, 0), Quaternion.identity);
            point.name = this.point.Count.ToString();
            pointSphere.Add(point.transform);
            this.point.Add(point.transform.position);
            _line.positionCount = this.point.Count;
            _line.SetPosition(this.point.Count - 1, this.point[this.point.Count - 1]);
        }
    }

    public void RemovePoint()
    {
        // Needs a valid currentPoint. Afterwards the names are renumbered to match indices again;
        // removing "1" from 0, 1, 2 renames the old "2" to "1", and currentPoint then points at
        // it.
        Destroy(pointSphere[currentPoint].gameObject);
        pointSphere.RemoveAt(currentPoint);
        point.RemoveAt(currentPoint);
        _line.positionCount = point.Count;

        for (int i = 0; i < pointSphere.Count; i++)
        {
            _line.SetPosition(i, point[i]);
            pointSphere[i].name = i.ToString();
        }
    }

    /// <summary>
    /// Replaces the contents of the enemy's existing path list instead of assigning a new list.
    /// </summary>
    public void SavePoint()
    {
        positionObj.enemyPatrolStart = false;
        positionObj.obj.GetComponent<EnemyController>().path.Clear();

        for (int i = 0; i < point.Count; i++)
        {
            positionObj.obj.GetComponent<EnemyController>().path.Add(point[i]);
        }

        ClosePoint();
    }

    /// <summary>
    /// Leaves both lists filled and the panel open; the next OpenPoint clears the lists.
    /// </summary>
    public void ClosePoint()
    {        
        _line.enabled = false;

        for (int i = 0; i < pointSphere.Count; i++)
        {
            if (pointSphere[i] != null)
            {
                Destroy(pointSphere[i].gameObject);
            }
        }
        SetButtonSave(true);
    }

    void Update()
    {
        if (panelPoint.activeSelf)
        {
            RaycastHit hitPoint;
            // Casts from the camera toward the point under the cursor onto marker colliders;
            // int.Parse needs the hit object's name to be a marker number.
            if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 4000)) - Camera.main.transform.position, out hitPoint, 2000f, pointMask))
            {
                for(int i = 0; i < pointSphere.Count; i++)
                {
                    pointSphere[i].transform.Find("Select").gameObject.SetActive(false);
                }

                currentPoint = int.Parse(hitPoint.collider.gameObject.name);
                pointSphere[currentPoint].transform.Find("Select").gameObject.SetActive(true);

                pointTransform = hitPoint.collider.transform;
                FallowCamera.move = false;                
            }


            RaycastHit hitFood;
            // While the button is held, the picked marker keeps its height and follows the floor
            // point under the cursor in x and z, and the line and list are updated with it.
            if (Input.GetMouseButton(0) && pointTransform != null && Physics.Raycast(Camera.main.transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 4000)) - Camera.main.transform.position, out hitFood, 2000f, floorMask))
            {
                pointTransform.position = new Vector3(hitFood.point.x, pointTransform.position.y, hitFood.point.z);
                Debug.DrawLine(Camera.main.transform.position, hitFood.collider.transform.position, Color.green);

                _line.SetPosition(currentPoint, pointTransform.position);
                point[currentPoint] = pointTransform.position;
            }

            // Releasing ends the drag and gives camera movement back.
            if (Input.GetMouseButtonUp(0))
            {                
                pointTransform = null;
                FallowCamera.move = true;
            }
        }
    }

    public void SetButtonSave(bool value)
    {
        buttonFurniture.SetActive(value);
        buttonSave.SetActive(value);
    }
}
