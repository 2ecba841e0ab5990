/*
 * Drives a door that opens for enemies and for a player or drone. While the door is unlocked and
 * not closed, a player or drone entering starts the same scaled hack countdown as the camera
 * console, shown through CanvasFallow. Once hacked, the door opens on each entry and sends a sound
 * pulse. The pulse grows a Projector's orthographicSize, and _Update, subscribed to
 * TiminigUpdate.myUpdate, alerts enemies inside that radius. Doors register with ControlGame in
 * Start and get their hack duration from ControlConsole through _Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Door : MonoBehaviour {
	private Animator _anim;
	public bool close;
	public float timeHacking = 5f;
	/// <summary>
	/// Left at -1 the door can be used; any other value sets close in Start, which turns off
	/// trigger handling, animation and the sound wave.
	/// </summary>
	public int room = -1;
	private bool startHacking;
	private bool hacked;
	private float startTime;
	private Transform drone;
	[SerializeField] private Projector soundEffect;
	[SerializeField] private LayerMask targetMask;
	/// <summary>
	/// True for 1.2 seconds after each Open on a hacked door, which drives the projector's growth.
	/// </summary>
	private bool soundPulse;
	private AudioSource sound;

	[Space (15)]
	[Header ("Tutorial")]
	public bool locked;
	[SerializeField] private int numTutorial;
	[SerializeField] private int tutRoom;
	private bool playerHacking;

	/// <summary>
	/// Set by _Start, and SoundPlay does nothing before it.
	/// </summary>
	private bool start;
	private bool player;

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps a disabled door out of the myUpdate
	/// ticks.
	/// </summary>
	void OnEnable () {
		TiminigUpdate.myUpdate += _Update;
	}

	void OnDisable () {
		TiminigUpdate.myUpdate -= _Update;
	}

	void Start () {
		ControlGame.instance.SetDoor (this);
		_anim = GetComponent<Animator>();
		close = room == -1 ? false : true;
		sound = GetComponent<AudioSource>();
	}

	/// <summary>
	/// Until this is called startTime is 0, so an exit reset before then sets timeHacking to 0.
	/// </summary>
	public void _Start (float _timeHacking) {
		startTime = timeHacking = _timeHacking;
		start = true;
	}

	/// <summary>
	/// Enemies open an unclosed door whether or not it has been hacked.
	/// </summary>
	void OnTriggerEnter (Collider other) {
		if (locked == false) {
			if (close == false) {
				if (other.gameObject.CompareTag("EnemyCollider")) {
					OpenDoor (true);
				}
				if (other.gameObject.CompareTag("PlayerEvent") || other.gameObject.CompareTag("DroneEvent")) {
					// An unhacked door starts the countdown; a hacked one just opens.
					startHacking = hacked == false;
					if (hacked == true) {
						OpenDoor (true);
					}
					playerHacking = true;
					Open ();

				}
				if (other.gameObject.CompareTag("PlayerEvent")) {	
					player = true;
					PlayerController.instance._doorHacking = this;
				}
				if (other.gameObject.CompareTag("DroneEvent")) {	
					drone = other.gameObject.transform;
					playerHacking = false;
				}
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial") {
					Tutorial.Close();
				}
			}
		}
	}
	/// <summary>
	/// As in ConsoleCamera, the door shuts and the countdown resets only when the lone player or
	/// lone drone leaves.
	/// </summary>
	void OnTriggerExit (Collider other) {
		if (locked == false) {
			if (close == false) {
				if (other.gameObject.CompareTag("PlayerEvent") || other.gameObject.CompareTag("DroneEvent")) {
					if (drone == null && player == true) {
						OpenDoor (false);
						if (hacked == false) {
							startHacking = false;
							timeHacking = startTime;
							CanvasFallow.instance.DestroyHacking(transform);
						}
					} else  if (drone != null && player == false) {
						OpenDoor (false);
						if (hacked == false) {
							startHacking = false;
							timeHacking = startTime;
							CanvasFallow.instance.DestroyHacking(transform);
						}
					}
					if (other.gameObject.CompareTag("EnemyCollider") == false) {
						Open ();
					}
				}
				if (other.gameObject.CompareTag("EnemyCollider")) {
					OpenDoor (false);
				}
				if (other.gameObject.CompareTag("DroneEvent")) {drone = null;}
				if (other.gameObject.CompareTag("PlayerEvent")) {
					player = false;
					PlayerController.instance._doorHacking = null;
				}
			}
		}
	}


	public void Exit () {
		if (drone == null && player == true) {
				OpenDoor (false);
				if (hacked == false) {
					startHacking = false;
					timeHacking = startTime;
					CanvasFallow.instance.DestroyHacking(transform);
				}
			}
		PlayerController.instance._doorHacking = null;
		player = false;
	}

	/// <summary>
	/// The Animator is driven only when close is false. In the Tutorial scene every opening also
	/// checks the tutorial flags and sends an analytics event.
	/// </summary>
	private void OpenDoor (bool _open) {
		if (close == false) {
			_anim.SetBool ("Open", _open);
		}
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial" && _open) {
			if (FirstTutorial.instance.openSecondDoor && !FirstTutorial.instance.openFistDoor && numTutorial == 2) {
				Tutorial.Open (LocalizationManager.GetWord("Tutorial_text_14"), FirstTutorial.instance.consoleCamera, -175f);
				FirstTutorial.instance.openSecondDoor = false;
			}
			if (FirstTutorial.instance.openFistDoor && numTutorial == 1) {
				Tutorial.Open (LocalizationManager.GetWord("Tutorial_text_9"), 5f, false, -175f);
				Tutorial.Open (LocalizationManager.GetWord("Tutorial_text_5"), 5.2f, -200f);
				FirstTutorial.instance.openFistDoor = false;
			}

			UnityEngine.Analytics.Analytics.CustomEvent("Tutorial: Open door in room: " + tutRoom, new Dictionary<string, object>());
		}
	}
	public void SoundPlay () {
		if (start) {
			if (sound.isPlaying == false) {
				sound.Play();
			}
		}
	}
	void Open () {
		if (hacked == true) {
			soundPulse = true;
			StartCoroutine (DoorEffect());
		}
	}

	IEnumerator DoorEffect () {
		yield return new WaitForSeconds (1.2f);
		soundPulse = false;
	}

	/// <summary>
	/// When the timer runs out the door is marked hacked, opened and pulsed, and the quest depends
	/// on whether the last to enter was the player or a drone.
	/// </summary>
	void Update () {
		if (startHacking == true) {
			if (timeHacking >= 0) {
				timeHacking -= Time.deltaTime * PlayerSave.GetFloat("TimeHacking", false);
				CanvasFallow.instance.CreateHacking (transform, startTime, timeHacking, LocalizationManager.GetWord("Game_HackingDoor"), 80f);
			} else {
				ScoreLevel.SetLevelScore (ScoreLevel.TypeLevelScore.HackingDoor, false);
				ScoreLevel.SetShadowScore (ScoreLevel.TypeShadowScore.HackingDoor, false);
				CanvasFallow.instance.DestroyHacking(transform);
				hacked = true;
				OpenDoor (true);
				Open ();
				startHacking = false;
				DailyQuest.Set (24);
				if (playerHacking == true) {
					Quest.Set (TypeQuest.Type.HackingDoor, 1);
				} else {
					Quest.Set (TypeQuest.Type.DroneHackingDoor, 1);
				}
			}
		}
		if (close == false) {
			// Eases the projector toward 8 during a pulse and back to 0 after; at 60 fps the first
			// step from 0 is 8 × 2/60 ≈ 0.27.
			soundEffect.orthographicSize = Mathf.Lerp (soundEffect.orthographicSize, (soundPulse == true ? 8 : 0), Time.deltaTime*2f);
		}
	}

	private void _Update () {
		if (close == false) {
			SizeSphereSound (soundEffect.orthographicSize);
		}
	}
	/// <summary>
	/// The sphere radius is half a unit smaller than the projector size, and each enemy inside has
	/// Find called on every tick the wave covers it.
	/// </summary>
	private void SizeSphereSound (float _size) {
		Collider[] enemyTargets = Physics.OverlapSphere (transform.position, _size - 0.5f, targetMask);
		for (int i = 0; i < enemyTargets.Length; i++) {
			if (enemyTargets[i].GetComponent<EnemyController>() != null) {
				enemyTargets[i].GetComponent<EnemyController>().Find(transform.position, 6f);
				ScoreLevel.SetShadowScore (ScoreLevel.TypeShadowScore.SoundWave, false);
				print ("Vawe sound");
			}
		}
	}
}
