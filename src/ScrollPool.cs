/*
 * Empty component whose Start and Update callbacks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollPool : MonoBehaviour 
{
	void Start () 
    {

	}
	
	void Update () 
    {
	
	}
}
