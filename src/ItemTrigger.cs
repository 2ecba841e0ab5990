/*
 * Shows the item interaction button while a player-event collider is inside this trigger and
 * removes it on exit. Tutorial items show it only when butShow is set.
 */
using UnityEngine;

public class ItemTrigger : MonoBehaviour
{
    [SerializeField]
    ItemFind itemFind;

    void OnTriggerEnter(Collider other)
    {
        if (!itemFind.tutorial && other.gameObject.CompareTag("PlayerEvent"))
        {
            CanvasFallow.instance.CreateButtonItem(transform, itemFind);
        }
        if (itemFind.tutorial && itemFind.butShow && other.gameObject.CompareTag("PlayerEvent"))
        {
            CanvasFallow.instance.CreateButtonItem(transform, itemFind);
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Removal does not check the tutorial flags, so it also runs when no button was created.
        if (other.gameObject.CompareTag("PlayerEvent"))
        {
            CanvasFallow.instance.DestroyButtonItem(transform);
        }
    }
}
