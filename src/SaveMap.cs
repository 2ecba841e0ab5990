/*
 * Holds a level's crypto and info amounts and which rooms are open. Start scales the amounts by
 * the restart count in Game and TestBase modes, waits for the end of the frame, registers with
 * ControlGame, then opens rooms and rebuilds the navmesh. SetInServerData divides the amounts
 * between the console and the server enemies. CheckRooms compares room values from roomServer with
 * openRoom, opening mismatched rooms and saving the base.
 */
using UnityEngine;

using System.Collections.Generic;

public class SaveMap : MonoBehaviour {

	public static SaveMap instance;
	public int crypto, info;
	/// <summary>
	/// A value of 1 marks a room open; OpenedRooms indexes this by room index, so it needs at least
	/// as many entries as baseObject.room.
	/// </summary>
	public int[] openRoom = new int[10];
	private int[] aboutBase = new int[5];
	/// <summary>
	/// Filled by GetRoomServer in call order; CheckRooms reads it by room index, so it needs an
	/// entry for every room.
	/// </summary>
	private List<int> roomServer = new List<int> ();

	private void Awake () {
		instance = this;
	}

	private System.Collections.IEnumerator Start () {
		if (ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase) {
			SetValue (GameControllInLevel.numRestart);
		}
		yield return new WaitForEndOfFrame ();
		ControlGame.instance.SetSaveMap (this);
		OpenRoomsUpdate ();
	}

	public void GetRoomServer (int value) {
		roomServer.Add (value);
	}

	public void OpenRoomsUpdate () {
		OpenedRooms ();
		ControlGame.instance.BuildNavMesh ();
	}

	/// <summary>
	/// Restart 0 keeps the full amounts, 1 to 5 lose 14 percent each, above 5 keep 30 percent;
	/// restart 2 turns 500 crypto into 360. Negative values leave the fields unchanged.
	/// </summary>
	private void SetValue (int value) {
		if (value == 0) {
			crypto = ProfileBase.crypto;
			info = ProfileBase.info;
		}

		if (value >= 1 && value<=5) {
			crypto = (int)(ProfileBase.crypto / 100F * (100 - value * 14));
			info = (int)(ProfileBase.info / 100F * (100 - value * 14));
		}

		if (value > 5) {
			crypto = (int)(ProfileBase.crypto / 100F * 30);
			info = (int)(ProfileBase.info / 100F * 30);
		}

		MyDebug.Log ("Crypto in level: "+crypto + "    Info in level: "+info);
	}

	public void SetInServerData (List<ServerEnemy> server) {
		if (server.Count == 0) {
			ControlConsole.instance.crypto = crypto;
			ControlConsole.instance.info = info;
		} else if (server.Count == 1) {
			// Division by 100 comes first, so the console gets 70 per full hundred and the server
			// the rest: 250 crypto gives the console 140 and the server 110.
			int cryptoVal = (crypto / 100) * 70;
			int cryptoRem = crypto - cryptoVal;
			server [0].crypto = cryptoRem;

			int infoVal = (info / 100) * 70;
			int infoRem = info - infoVal;
			server [0].info = infoRem;

			ControlConsole.instance.crypto = cryptoVal;
			ControlConsole.instance.info = infoVal;
		} else if (server.Count == 2) {
			// With two servers the second one gets what the first leaves of the servers' half: 250
			// crypto gives the console 100 and each server 75.
			int cryptoVal = (crypto / 100) * 50;
			int cryptoRem = (crypto - cryptoVal) / 2;
			int cryptoRem2 = crypto - cryptoVal - cryptoRem;
			server [0].crypto = cryptoRem;
			server [1].crypto = cryptoRem2;

			int infoVal = (info / 100) * 50;
			int infoRem = (info - infoVal) / 2;
			int infoRem2 = info - infoVal - infoRem;
			server [0].info = infoRem;
			server [1].info = infoRem2;

			ControlConsole.instance.crypto = cryptoVal;
			ControlConsole.instance.info = infoVal;
		} else if (server.Count == 3) {
			// The rest after the console's 40 per hundred is divided evenly; 250 crypto gives the
			// console 80 and each server 56.
			int cryptoVal = (crypto / 100) * 40;
			int cryptoRem = (crypto - cryptoVal) / server.Count;

			int infoVal = (info / 100) * 40;
			int infoRem = (info - infoVal) / server.Count;

			for (int i = 0; i < server.Count; i++) {
				server [i].crypto = cryptoRem;
				server [i].info = infoRem;
			}
			ControlConsole.instance.crypto = cryptoVal;
			ControlConsole.instance.info = infoVal;
		} else if (server.Count >= 4) {
			// Four or more servers leave the console 30 per full hundred and split the rest
			// evenly.
			int cryptoVal = (crypto / 100) * 30;
			int cryptoRem = (crypto - cryptoVal) / server.Count;

			int infoVal = (info / 100) * 30;
			int infoRem = (info - infoVal) / server.Count;

			for (int i = 0; i < server.Count; i++) {
				server [i].crypto = cryptoRem;
				server [i].info = infoRem;
			}
			ControlConsole.instance.crypto = cryptoVal;
			ControlConsole.instance.info = infoVal;
		}

	}

	/// <summary>
	/// Returns counts of enemies, turrets, cameras, lasers, velcro and pillars as comma-separated
	/// text in that fixed order.
	/// </summary>
	public string AboutBase () {
		return ControlGame.instance.enemyController.Count + "," + ControlGame.instance.turret.Count
		+ "," + ControlGame.instance.camEnemy.Count + "," + ControlGame.instance.laser.Count
		+ "," + ControlGame.instance.velcro.Count+ "," + ControlGame.instance.pillar.Count;
	}

	public void OpenedRooms () {
		for (int i = 0; i < ControlGame.instance.baseObject.room.Length; i++) {
			ControlGame.instance.baseObject.room [i].SetActive (openRoom [i] == 1);

			// Doors whose room index matches an open room are unlocked; doors of closed rooms keep
			// their current state.
			if (openRoom [i] == 1) {
				for (int d = 0; d < ControlGame.instance.door.Count; d++) {
					if (ControlGame.instance.door [d].room == i) {
						ControlGame.instance.door[d].close = false;
					}
				}
			}
		}
	}

	public void CheckRooms () {
		// In debug mode nothing is compared, saved or checked for bans.
		if (LoadGame.debug) {
			return;
		}
		bool save = false;
		for (int i = 0; i < ControlGame.instance.baseObject.room.Length; i++) {
			// Any mismatch opens that room at once; the base is saved and the navmesh rebuilt only
			// once after the loop.
			if (roomServer [i] != openRoom [i]) {
				ControlGame.instance.saveMap.openRoom [i] = 1;
				ControlGame.instance.saveMap.OpenedRooms ();
				save = true;
			}
		}
		if (save) {
			SaveLoadMenu.SaveBase ();
			ControlGame.instance.saveMap.OpenRoomsUpdate ();
		}
        PositionObject.instance.CheckForBan(BanController.Type.StartGameEditor, 3);
    }
}
