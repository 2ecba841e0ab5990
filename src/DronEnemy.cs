using UnityEngine;

/// <summary>
/// Holds no behaviour; Update is empty.
/// </summary>
public class DronEnemy : MonoBehaviour {
	// Update is called once per frame
	void Update () {
		
	}
}
