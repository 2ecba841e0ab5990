using UnityEngine;

/// <summary>
/// Marks a following button (FallowImg of type Button) with the world object it acts on;
/// FallowImg fills `target` from its own target when it starts.
/// </summary>
public class ButtonFallow : MonoBehaviour
{
    [HideInInspector]
    public GameObject target;
}
