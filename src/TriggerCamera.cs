/*
 * Forwards trigger contacts to the assigned CameraEnemy. Each physics step that a player, enemy or
 * drone collider stays inside calls AddTarget, and one of them leaving calls SetFind.
 */
using UnityEngine;

public class TriggerCamera : MonoBehaviour
{
    [HideInInspector]
    public CameraEnemy cameraEnemy;

    private void OnTriggerExit(Collider other) {
        if( other.gameObject.CompareTag("PlayerCollider")
          || other.gameObject.CompareTag("EnemyCollider")
          || other.gameObject.CompareTag("Drone")) {
            cameraEnemy.SetFind();
        }
    }

    private void OnTriggerStay(Collider other) {
        if(other.gameObject.CompareTag("PlayerCollider")
         || other.gameObject.CompareTag("EnemyCollider")
         || other.gameObject.CompareTag("Drone")) {
            cameraEnemy.AddTarget(other.transform);
        }
    }
}
