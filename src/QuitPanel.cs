/*
 * Fills each text with the localized word Quit_ plus its index, in array order.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitPanel : MonoBehaviour
{
	[SerializeField]
	private Text[] lang;
	
	private void Start() 
	{
		for (int i = 0; i < lang.Length; i++)
			lang [i].text = LocalizationManager.GetWord ("Quit_" + i);
	}
}
