/*
 * Lets a player or drone standing in this console's trigger hack the scene's enemy cameras off.
 * The console responds only while active, which SetLight sets together with the light effects.
 * While someone is inside, Update counts timeHacking down and redraws the shared timer through
 * CanvasFallow; below zero it switches the cameras off for good and records score and quests.
 * Leaving resets the countdown, and TurnOff shuts the console down once its last generator is
 * removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConsoleCamera : MonoBehaviour {
	public int timeHackingLevel;
	public float timeHacking = 5f;
	/// <summary>
	/// Set false when a hack completes, so Update never runs the countdown again for this console.
	/// </summary>
	private bool cameraEnabled = true;
	private bool startHacking;
	private float startTime;
	/// <summary>
	/// Cleared in Start, so entries added before this Start runs are lost.
	/// </summary>
	[HideInInspector] public System.Collections.Generic.List<GameObject> listGenerator = new List<GameObject>();
	private bool player;
	private Transform drone;
	[SerializeField] private GameObject[] lightEffect;
	[HideInInspector] public bool active;

	/// <summary>
	/// SetLight(false) leaves active false, so triggers are ignored until something calls
	/// SetLight(true).
	/// </summary>
	void Start () {
		listGenerator.Clear();
		ControlGame.instance.SetConsoleCamera(this);
		_Start();
		SetLight (false);
	}
	/// <summary>
	/// startTime keeps the full upgraded duration so every reset can restore timeHacking to it.
	/// </summary>
	public void _Start () {
		timeHacking = ImprovementPlayer.GetData("Other", "TimeHacking", timeHackingLevel);
		startTime = timeHacking;
	}

	void OnTriggerEnter (Collider other) {
		if (active) {
			if (other.gameObject.CompareTag("PlayerEvent") || other.gameObject.CompareTag("DroneEvent")) {
				startHacking = true;
			}
			if (other.gameObject.CompareTag("PlayerEvent")) {
				player = true;
				PlayerController.instance._cameraHacking = this;
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial") {
				Tutorial.Close();
				}
			}
			if (other.gameObject.CompareTag("DroneEvent")) {	
				drone = other.gameObject.transform;
			}
		}
	}

	/// <summary>
	/// The countdown resets only when the one kind of hacker present leaves, player alone or drone
	/// alone; with both inside, neither branch runs and the hack goes on.
	/// </summary>
	void OnTriggerExit (Collider other) {
		if (active) {
			if (other.gameObject.CompareTag("PlayerEvent") || other.gameObject.CompareTag("DroneEvent")) {
				if (drone == null && player == true) {
					startHacking = false;
					timeHacking = startTime;
					CanvasFallow.instance.DestroyHacking(transform);
				} else  if (drone != null && player == false) {
					startHacking = false;
					timeHacking = startTime;
					CanvasFallow.instance.DestroyHacking(transform);
				}
			}
			if (other.gameObject.CompareTag("DroneEvent")) {drone = null;}
			if (other.gameObject.CompareTag("PlayerEvent")) {
				player = false;PlayerController.instance._cameraHacking = null;
			}
		}
	}

	/// <summary>
	/// Resets only for a lone player, but always clears the player's reference to this console.
	/// </summary>
	public void Exit () {
		if (drone == null && player == true) {
				startHacking = false;
				timeHacking = startTime;
				CanvasFallow.instance.DestroyHacking(transform);
			}
		PlayerController.instance._cameraHacking = null;
		player = false;
	}

	public void SetLight (bool value) {
		for (int i = 0; i < lightEffect.Length; i++) {
			lightEffect[i].SetActive (value);
		}
		active = value;
		GameControllInLevel.CameraEnemyOff (value, false);
	}

	/// <summary>
	/// The decrement is scaled by the saved TimeHacking factor, so startTime 5 at factor 2 takes
	/// about 2.5 seconds. The test is &gt;= 0, so completion happens on the first frame the timer
	/// goes negative.
	/// </summary>
	void Update () {
		if (startHacking == true && cameraEnabled == true) {
			if (timeHacking >= 0) {
				timeHacking -= Time.deltaTime * PlayerSave.GetFloat("TimeHacking", false);
				CanvasFallow.instance.CreateHacking (transform, startTime, timeHacking, LocalizationManager.GetWord("Game_HackingCamera"), 80f);
			} else {
				CanvasFallow.instance.DestroyHacking(transform);
				cameraEnabled = false;
				startHacking = false;
				EndHacking();
			}
		}
	}

	private void EndHacking () {
		ScoreLevel.SetLevelScore (ScoreLevel.TypeLevelScore.HackingCameraConsole, true);
		ScoreLevel.SetShadowScore (ScoreLevel.TypeShadowScore.HackingCameraConsole, true);
		GameControllInLevel.CameraEnemyOff (false, true);
		DailyQuest.Set (22);
		Quest.Set (TypeQuest.Type.HackingCameraConsole, 1);
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial") {
			FirstTutorial.instance.cameraConsoleDisbale = true;
			FirstTutorial.instance.useClose = false;
			Tutorial.Open (LocalizationManager.GetWord("Tutorial_text_3"), -175f);
			UnityEngine.Analytics.Analytics.CustomEvent("Tutorial: Hacking camera console", new Dictionary<string, object>());
		}
	}

	public void TurnOff (GameObject obj) {
		listGenerator.Remove(obj);
		// When the last generator is removed the console goes dark and stops updating; a hack in
		// progress ends with it.
		if (listGenerator.Count <= 0) {
			CanvasFallow.instance.DestroyHacking(transform);
			if (player) {PlayerController.instance._cameraHacking = null;}
			SetLight (false);
			this.enabled = false;
		}
	}
}
