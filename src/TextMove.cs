/*
 * Logs the attached Text component's pixelsPerUnit to the console every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextMove : MonoBehaviour 
{
   Text _text;
	void Start () 
    {
        _text = GetComponent<Text>();
	}
	
	void Update () 
    {
        print("TExt: " + _text.pixelsPerUnit);
	}
}
