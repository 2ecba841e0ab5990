/*
 * Marks the player as hidden while the player trigger stays within a set distance of the shadow's
 * center; that distance is read from the saved "ShadowDetector" value on start. Entering and
 * leaving the trigger also call the player's SetColorShadow.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShadowDetector : MonoBehaviour
{
    [SerializeField]
    private Transform centerShadow = null;
    [SerializeField]
    private float distance = 2;
    [SerializeField]
    private List<BoxCollider> listBox = new List<BoxCollider>();
    private void Start()
    {
        distance = PlayerSave.GetFloat("ShadowDetector");
        // listBox is rebuilt from the child BoxColliders, replacing whatever the inspector held.
        BoxCollider[] list = GetComponentsInChildren<BoxCollider>();
        listBox.Clear();
        for (int i = 0; i < list.Length; i++)
        {
            listBox.Add(list[i]);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("PlayerEvent"))
        {
            other.transform.parent.gameObject.GetComponent<PlayerController>().SetColorShadow();
        }
    }


    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("PlayerEvent"))
        {
            float dist = Vector3.Distance(other.transform.position, centerShadow.position);
            // Re-evaluated on each physics step inside the trigger, so moving out of range clears
            // the flag before the player even exits.
            other.transform.parent.gameObject.GetComponent<PlayerController>().shadow = dist < distance ? true : false;
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("PlayerEvent"))
        {
            other.transform.parent.gameObject.GetComponent<PlayerController>().SetColorShadow();
            other.transform.parent.gameObject.GetComponent<PlayerController>().shadow = false;
        }
    }
}
