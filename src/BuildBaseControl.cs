/*
 * Flattens objects to one height: Set moves this transform to y when parentSet is true, and when
 * childSet is true it moves every Transform from GetComponentsInChildren, which includes this
 * object itself.
 */
using UnityEngine;

public class BuildBaseControl : MonoBehaviour {
    [Tooltip("Roof parent: 2.794")]
    public float y;
    public bool parentSet;
    public bool childSet;

    public void Set()
    {
        if(parentSet) transform.position = new Vector3(transform.position.x, y, transform.position.z);

        if (!childSet) return;

        Transform[] child = GetComponentsInChildren<Transform>();
        for (int i = 0; i < child.Length; i++)
        {
            child[i].transform.position = new Vector3(child[i].transform.position.x, y, child[i].transform.position.z);
        }
    }
}
