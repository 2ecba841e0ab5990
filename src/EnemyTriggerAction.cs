/*
 * Keeps a trigger volume on the enemy's spine. When a "PlayerEvent" collider enters, it hands the
 * player (found on the collider's root object) this enemy's drag points and shows a panel; the
 * panel is removed when the collider leaves.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class EnemyTriggerAction : MonoBehaviour
{
    [SerializeField]
    Transform spine;

    public List<Transform> pointDrag = new List<Transform>();
    
    void Update()
    {
        transform.position = spine.position;
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("PlayerEvent"))
        {
            other.gameObject.transform.root.gameObject.GetComponent<PlayerController>().PointDrag(pointDrag);
            CanvasFallow.instance.CreatePanel(transform);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("PlayerEvent"))
        {
            CanvasFallow.instance.DestroyPanel(transform);
        }
    }
}
