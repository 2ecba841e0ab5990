/*
 * Holds a control console's crypto and info rewards and its upgrade-driven values, loaded from
 * ImprovementPlayer when loadFeatures is set. Start registers the console with ControlGame, then
 * passes timeHackingDoor to every registered door. Entering its trigger hands the hacking level
 * and rewards to HackingObj, and Repeat restarts a failed hack at a price that doubles with each
 * retry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ControlConsole : MonoBehaviour {
	public int hackingLevel;
	public static ControlConsole instance;
	public int crypto;
	public int info;
	public int timeHackDoorLevel;
	public int spaceCryptoLevel;

	[Space(15)] public Transform head;
	[Space(15)] public Transform pointPath;


	private bool startHacking;
	public float percentHacking = 50f;

	private float value;
	public float timeHackingDoor = 5f;
	public float spaceCrypto = 200f;
	private int bufferInt;
	private int gold;

	[SerializeField] private bool tutorial;
	[SerializeField] private bool loadFeatures = true;

	//hack
	private float timeHacking = 4f;
	private float timeRandom = -1f;
	private int currentHack = 1;

	void Awake () {
		instance = this;
	}
	/// <summary>
	/// Waiting until end of frame lets doors whose Start runs in this frame register with
	/// ControlGame before each receives timeHackingDoor.
	/// </summary>
	IEnumerator Start () {
		ControlGame.instance.SetControlConsole(this);
		ControlGame.instance.SetCC(this);
		_Start();
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < ControlGame.instance.door.Count; i++) {
			ControlGame.instance.door[i]._Start (timeHackingDoor);
		}
		if (UIMenu.instance != null) {
			UIMenu.instance.GetButtonBase();
		}
	}
	public void _Start () {
		if (loadFeatures == true) {
			timeHackingDoor = ImprovementPlayer.GetData("ControlConsole", "TimeHackingDoor", timeHackDoorLevel);
			spaceCrypto = ImprovementPlayer.GetData("ControlConsole", "SpaceCrypto", spaceCryptoLevel);
		}
	}

		void OnTriggerEnter (Collider other) {
			if (other.gameObject.CompareTag("PlayerEvent")) {
				GetComponent<HackingObj>().Set(hackingLevel, crypto, info);
			}
		}

		/// <summary>
		/// The retry button shows only when saved gold is strictly greater than the price; equal
		/// gold hides it.
		/// </summary>
		public void SetButton (GameObject obj) {
			if (EncriptValue.GetInt("Gold") > gold) {
				obj.SetActive (true);
			} else {
				obj.SetActive (false);
			}
		}

		/// <summary>
		/// currentHack is post-incremented, so the first retry prices hack 1 and the next prices
		/// hack 2.
		/// </summary>
		public void Repeat () {
			startHacking = true;
			timeHacking = 4f;
			timeRandom = -1f;
			gold = GoldNext (currentHack++);
			CanvasFallow.instance.FinishHacking (gold, false, false, crypto, info, null, this);
			AudioManager.Play ("Hacking");
		}

	/// <summary>
	/// The first price is startHackingGold, and each later one doubles the previous: with 10 the
	/// retries cost 10, 20, 40, 80.
	/// </summary>
	private int GoldNext (int currentGame) {
		int price = 0;
		if (currentGame == 1) {
				price = currentGame*GameControllInLevel.instance.startHackingGold;
		} else if (currentGame >= 2) {
				price = 2*bufferInt;
		}
		bufferInt = price;
		return price;
	}

	/// <summary>
	/// Picks an index with chance proportional to its weight: for {1, 3}, total 4 and a roll of 2.5
	/// passes index 0 (2.5 - 1 = 1.5) and returns 1. The final return covers a roll landing on the
	/// total.
	/// </summary>
	float Choose(float[] probs) {
		float total = 0;
		
		foreach (float elem in probs) {
			total += elem;
		}
		
		float randomPoint = Random.value * total;
		
		for (int i= 0; i < probs.Length; i++) {
			if (randomPoint < probs[i])
				return i;
			else
				randomPoint -= probs[i];
		}
		return probs.Length - 1;
	}
}
