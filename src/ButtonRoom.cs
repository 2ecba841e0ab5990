/*
 * Forwards a room click to the base editor, playing a sound only when number is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonRoom : MonoBehaviour 
{
	public int idRoom;
	
	public int number = -1;
	
	public void Open()
	{
		if (number != -1)
		{
			AudioManager.Play("Button");
		}
		
		BaseEditor.instance.OpenBuyRoom(number, idRoom);
		BaseEditor.instance.RoomActive(number);
	}
}
