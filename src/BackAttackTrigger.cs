/*
 * Entering this trigger makes the player's PlayerController target this object's root for attack;
 * leaving it passes null to clear that target.
 */
using UnityEngine;

public class BackAttackTrigger : MonoBehaviour {
	private void OnTriggerEnter(Collider other) {
		if (other.gameObject.CompareTag("PlayerEvent")) {
			other.gameObject.transform.root.gameObject.GetComponent<PlayerController>().TargetAttack(transform.root.transform);
		}
	}

	private void OnTriggerExit(Collider other) {
		if (other.gameObject.CompareTag("PlayerEvent")) {
			other.gameObject.transform.root.gameObject.GetComponent<PlayerController>().TargetAttack(null);
		}
	}
}
