/*
 * Dragging on this UI element rotates spawn from mouse movement scaled by speed. Horizontal
 * movement turns it around the up axis, reversed, and vertical movement tilts it around the right
 * axis.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIRotation : MonoBehaviour, IDragHandler
{
    [SerializeField] private Transform spawn;
    [SerializeField] private float speed = 350;

    public void OnDrag(PointerEventData eventData)
    {
        float XaxisRotation = Input.GetAxis("Mouse X") * speed * Mathf.Deg2Rad;
        float YaxisRotation = Input.GetAxis("Mouse Y") * speed * Mathf.Deg2Rad;

        spawn.Rotate(Vector3.up, -XaxisRotation);
        spawn.Rotate(Vector3.right, YaxisRotation);
    }
}
