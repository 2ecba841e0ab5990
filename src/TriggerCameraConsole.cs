/*
 * Tracks generator zones inside this trigger for a ConsoleCamera. On entry it adds the zone's
 * parent once and turns the light on, and on exit it removes the parent and turns the light off
 * when none are left.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerCameraConsole : MonoBehaviour
{
	[SerializeField]
	private ConsoleCamera cc;
    
    void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.CompareTag("GeneratorZone"))
		{
			cc.SetLight(true);
			if(cc.listGenerator.IndexOf(other.gameObject.transform.parent.gameObject) == -1)
				cc.listGenerator.Add(other.gameObject.transform.parent.gameObject);
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.gameObject.CompareTag("GeneratorZone"))
		{
			cc.listGenerator.Remove(other.gameObject.transform.parent.gameObject);
			if(cc.listGenerator.Count <= 0)
				cc.SetLight(false);
		}
	}
}
