/*
 * Plays a randomly pitched sound when this body touches the floor, but only while its root's
 * EnemyController is disabled.
 */
using UnityEngine;

public class BodyFall : MonoBehaviour {
	[SerializeField] private AudioSource sound;

	private void OnCollisionEnter(Collision collision) {
		if (collision.collider.gameObject.CompareTag("Floor") && !transform.root.GetComponent<EnemyController>().enabled) {
			sound.volume = 0.65f;
			sound.pitch = Random.Range(0.8f, 1.2f);
			sound.Play();
		}
	}
}
