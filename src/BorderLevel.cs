using UnityEngine;

public class BorderLevel : MonoBehaviour {

    [SerializeField] private Vector3 bor = Vector3.zero;
    [SerializeField] private Vector3 center = Vector3.zero;

    public static Vector3 border;

    private void Awake () {
        border = bor;
    }

    private void OnDrawGizmos () {
        // Publishes the size to the static border on load and again while gizmos are drawn in the
        // editor.
        Gizmos.DrawWireCube (center, bor);
        border = bor;
    }
}
