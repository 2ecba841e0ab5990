/*
 * At startup, reads the drone slot from PlayerSave and instantiates the matching gun model under
 * this object. It then passes the visibility, type index and level to UIMenu.SetGunFeatures. An
 * empty slot hides the drone gun panel instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiDrone : MonoBehaviour {

	// Use this for initialization
	public void Start () {
		int gunVal = PlayerSave.GetInt("InventaryPlayer_DroneGun_4", false);
		int number = 0;

		if (PlayerSave.GetString("InventaryPlayer_4", false) == string.Empty)
		{
			UIMenu.instance.SetPanelGunDrone(false);
			return;
		}

		if (gunVal > 0)
		{
			string valGunType = PlayerSave.GetString("InventaryPlayer_4", false);
			// Only the last character is parsed, so a value ending in 3 gives gunType 3 and loads
			// "GunDrone/Gun_2_" plus gunVal − 1.
			int gunType = int.Parse(valGunType.Remove(0, valGunType.Length - 1));
			GameObject gun = Instantiate(Resources.Load("GunDrone/Gun_" + (gunType - 1) + "_" + (gunVal - 1)), this.transform) as GameObject;

			number = gunType;
		}

		UIMenu.instance.SetGunFeatures(gunVal > 0, number - 1, gunVal);
	}
}
