/*
 * Draws editor gizmos for a waypoint path built from this object's children: each draw rebuilds
 * target in hierarchy order, marks the first point with a sphere, and joins each point to the
 * previous one with a line and sphere.
 */
using UnityEngine;

public class PathSript : MonoBehaviour {

	public Transform[] target;

	void OnDrawGizmos()
	{
		int i = 0;
		target = new Transform[transform.childCount];
		foreach (Transform child in transform)
			target [i++] = child;

		Gizmos.color = Color.white;
		if(target.Length > 0)
			Gizmos.DrawWireSphere (target [0].position, 0.3F);
		for (int p =0; p < target.Length; p ++)
		{
			Vector3 targetPos = target[p].position;
			if (p > 0)
			{
				Vector3 targetPred = target[p-1].position;
				Gizmos.DrawLine(targetPred, targetPos);
				Gizmos.DrawWireSphere(targetPos, 0.3F);
			}
		}
	}
}
