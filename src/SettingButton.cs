/*
 * Settings screen: publishes itself as a static instance, switches all assigned ButtonPosition
 * items into setting mode or back to default positions, and saves.
 */
using UnityEngine;
using UnityEngine.Events;

public class SettingButton : MonoBehaviour 
{
	public static SettingButton instance;
	[SerializeField]ButtonPosition[] button;
	private void Awake()
	{
		// Assigned on each Awake, so the latest loaded instance wins.
		instance = this;
	}
	public void OpenSetting()
	{
		for (int i = 0; i < button.Length; i++) {
			button [i].setting = true;
		}
	}
	public void Default()
	{
		for (int i = 0; i < button.Length; i++) {
			button [i].GetPositionDefault ();
		}
	}
	public void Save()
	{
		PlayerSaveFile.SaveFile ();
		UIMenu.PanelOk ("Настройки сохранены", false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
	}
}
