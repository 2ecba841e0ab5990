using UnityEngine;

public class BorderLevel : MonoBehaviour {

    [SerializeField] private Vector3 bor = Vector3.zero;
    [SerializeField] private Vector3 center = Vector3.zero;

    public static Vector3 border;

    private void OnDrawGizmos () {
        // Publishes the size to the static border only while gizmos are drawn in the editor;
        // builds keep it at zero.
        Gizmos.DrawWireCube (center, bor);
        border = bor;
    }
}
