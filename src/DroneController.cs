/*
 * Runs a companion drone that is either steered by the joystick or moves on its own with a
 * NavMeshAgent around the player. Start loads health, shield, fire radius and gun from PlayerSave,
 * then enables the agent after one second. _Update, driven by TiminigUpdate, chooses what to do:
 * shield, fire or follow. Update applies it every frame through height lock, facing, movement
 * effects and noise size. The noise radius is the Projector's orthographicSize, which
 * SizeSphereSound uses to alert nearby enemies. Life and LifeShield take damage, and Dead shuts
 * the drone down.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class DroneController : MonoBehaviour {
	/// <summary>
	/// Awake overwrites this, so with several drones only the last one to wake is reachable here.
	/// </summary>
	public static DroneController instance;
	[SerializeField] private float speed = 1;
	[SerializeField] private float speedRotation = 10;
	private CharacterController characterController;
	/// <summary>
	/// True hands movement to the NavMeshAgent and lets the drone pick shield or fire behaviour
	/// itself; false moves it by joystick through the CharacterController.
	/// </summary>
	public bool automatic = true;
	private Rigidbody rb;
	/// <summary>
	/// Current health, read from DroneLife in Start; the UI bar shows it as a fraction of that same
	/// saved value.
	/// </summary>
	private float life;

	[SerializeField] private GameObject particleDead;

	[SerializeField] private ParticleSystem moveEffect; //particula при движения
	private Transform target;
	[SerializeField] private float minR; // дистанция следования
	/// <summary>
	/// Beyond maxR the drone paths to the midpoint toward the player; within minR it paths to a
	/// point between a spot 3 units behind it and the player.
	/// </summary>
	[SerializeField] private float maxR;

	/// <summary>
	/// Fixed flight height, set to 0.91 in Awake; Update snaps the drone back whenever its y
	/// differs.
	/// </summary>
	private float startY;
	private NavMeshAgent agent;

	[HideInInspector] public bool fireGun;
	/// <summary>
	/// Scan radius for AutoShield and AutoFire; Start replaces the inspector value with
	/// RadiusFireDrone.
	/// </summary>
	[SerializeField] private float radiusFire = 5;
	/// <summary>
	/// Never assigned in this class; while it is null, the fire flag and fire-effect handling are
	/// skipped.
	/// </summary>
	[HideInInspector] public DroneGun droneGun;
	/// <summary>
	/// maskTarget selects enemy colliders for the overlap scans; maskObstacle is raycast against to
	/// test line of sight.
	/// </summary>
	[SerializeField] private LayerMask maskTarget;
	[SerializeField] private LayerMask maskObstacle;
	public bool automaticFire;
	[Space(15)]
	[Header("Shield")]
	[SerializeField] private GameObject shield;
	[HideInInspector] public bool shieldDestroy;
	private float lifeShield;
    /// <summary>
    /// True while a visible enemy holds the drone in a shielding spot, which stops the far-distance
    /// follow in _Update.
    /// </summary>
    private bool autoShield;

	[Space(15)]
	[Header("Target fallow")]
	[SerializeField] private float speedFallow = 1;

    /// <summary>
    /// Its orthographicSize stands for the drone's noise radius, grown by speed or gunfire and
    /// shrunk when idle.
    /// </summary>
    [SerializeField] private Projector soundEffect;
    private Vector3 pos;
	/// <summary>
	/// Clamped agent speed in automatic mode; Joystik.Speed() in manual mode when the camera
	/// follows the drone, otherwise 0.
	/// </summary>
	private float speedPos;
    private bool shieldUpdate;
    private Vector3 shieldUpdatePos;
    private Vector3 fireGunPos;
    public AudioListener listener;

	[SerializeField] private AudioSource sound;
	/// <summary>
	/// _Update runs on TiminigUpdate.myUpdate; unsubscribing in OnDisable keeps a disabled or dead
	/// drone out of it.
	/// </summary>
	private void OnEnable() {
		TiminigUpdate.myUpdate += _Update;
	}

	private void OnDisable() {
		TiminigUpdate.myUpdate -= _Update;
	}

	private void Awake() {
		instance = this;
		characterController = GetComponent<CharacterController>();
		rb = GetComponent<Rigidbody>();
		startY = 0.91f;
		agent = GetComponent<NavMeshAgent>();
	}
	private IEnumerator Start () {
		life = PlayerSave.GetFloat("DroneLife", false);
		lifeShield = PlayerSave.GetFloat("DroneShieldLife", false);

        LevelUI.instance.droneLifeImg.fillAmount = life / PlayerSave.GetFloat("DroneLife", false);
		LevelUI.instance.lifeShield.fillAmount = lifeShield / PlayerSave.GetFloat("DroneShieldLife", false);
        LevelUI.instance.lifeShield.transform.parent.gameObject.SetActive(false);
        target = PlayerController.instance.transform;

		radiusFire = PlayerSave.GetFloat("RadiusFireDrone", false);
		LevelUI.instance.shield.gameObject.SetActive(!shieldDestroy);
		// Slot 4 gun level; the drone number is the last character of the slot item, e.g. an item
		// ending in '2' at level 3 loads GunDrone/Gun_1_2 under BodyObj.
		int lvl = PlayerSave.GetInt("InventaryPlayer_DroneGun_4", false);
		if(lvl > 0 && PlayerSave.GetString("InventaryPlayer_4", false) != string.Empty) {
			string item = PlayerSave.GetString("InventaryPlayer_4", false);
			int nDrone = int.Parse(item.Remove(0, item.Length-1));
			GameObject gun = Instantiate(Resources.Load("GunDrone/Gun_" + (nDrone - 1) + "_" + (lvl - 1)), transform.Find("BodyObj").transform) as GameObject;
		}
		// The engine loop plays only in the Game and TestBase modes.
		if(ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase) {
			sound.Play();
		}
		yield return new WaitForSeconds(1);
		agent.enabled = true;
	}

	
	/// <summary>
	/// In automatic mode, shield scanning runs only when automaticFire is off and the shield object
	/// is active; otherwise fire scanning runs. After that a follow destination is chosen.
	/// </summary>
	public void _Update() {

		if(automatic) {
            // Set again below only while AutoShield sees an enemy this frame.
            autoShield = false;
            if(!automaticFire) {
                fireGun = false;
                if(shield.activeSelf) {
                    AutoShield();
                }
            } else {
                AutoFire();
            }
			

			// E.g. with minR 2 and maxR 5: at 8 units the drone heads to the midpoint, at 1.5 it
			// backs off, and between 2 and 5 it keeps its current destination.
			float dist = Vector3.Distance(transform.position, target.position);
			if(dist > maxR) {
				if(!autoShield && agent.navMeshOwner != null) {
					agent.SetDestination(FindPoint(transform.position, target.position));
				}
			} else if(dist <= minR && agent.navMeshOwner != null) {
				agent.SetDestination(FindPoint(transform.position + -transform.forward * 3, target.position));
			}
		}
		// Runs in both modes, so noise from manual flight also alerts enemies.
		SizeSphereSound(soundEffect.orthographicSize);
	}

    private void Update() {

		if(droneGun != null) {
			droneGun.fireGun = fireGun;
        }
		if(startY != transform.position.y) {
			transform.position = new Vector3(transform.position.x, startY, transform.position.z);
		}

		// Reapplied every frame, so toggling automatic switches control between the agent and the
		// CharacterController; the autoFire button shows only in automatic mode.
		agent.enabled = automatic;
		 LevelUI.instance.autoFire.gameObject.SetActive(automatic);
		 
		if(!automatic) {
			// Joystick input only acts while the follow camera targets the drone; turning happens
			// at any input, but moving and the trail need magnitude above 0.5.
			if (Joystik.InputJoystik(false) != Vector3.zero && FallowCamera.instance.target == transform) {
				transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Joystik.InputJoystik(false)), Time.deltaTime * speedRotation);

				if(Joystik.InputJoystik(false).magnitude > 0.5f) {
					
					characterController.Move(Joystik.InputJoystik(false) * Time.deltaTime * speed);
					if(moveEffect.isStopped) {
						moveEffect.Play();
					}
				} else {
					if(moveEffect.isPlaying) {
						moveEffect.Stop();
					}
				}
			} else {
				if(moveEffect.isPlaying) {
					moveEffect.Stop();
				}
			}

			if(FallowCamera.instance.target == transform) {
				speedPos = Joystik.Speed();
			} else {
				speedPos = 0;
			}
		} else {
			float agentSpeed = agent.desiredVelocity.magnitude;
			if(agentSpeed > 1) { agentSpeed = 1; }

			if(agentSpeed > 0) {
				moveEffect.Play();
			} else {
				moveEffect.Stop();
			}

			speedPos = agentSpeed;
			// The drone faces the shield enemy or the fire target when one is tracked, otherwise
			// the player; each Lerp is then flattened to yaw only so the drone stays level.
			if(!automaticFire) {
                if(shield.activeSelf) {
                    if(shieldUpdate) {
                        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(shieldUpdatePos - transform.position), Time.deltaTime * speedRotation);
                        transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
                    } else {
                        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.deltaTime * speedRotation);
                        transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
                    }
                } else {
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.deltaTime * speedRotation);
                    transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
                }
            } else {
				if(fireGun) {
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(fireGunPos - transform.position), Time.deltaTime * speedRotation);
					transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
				} else {
					transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(target.position - transform.position), Time.deltaTime * speedRotation);
					transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
				}
            }
		}
		// Moving above 0.5 pulls the noise size toward speedPos times DroneDeltaSound, e.g. 0.8
		// times 10 gives 8. A gun shot snaps it quickly toward DroneDeltaSound, and EndEffect
		// clears the flag after 0.3 s. Otherwise the size decays to 0.
		if (droneGun != null) {
			if (speedPos > 0.5f) {
				soundEffect.orthographicSize = Mathf.Lerp(soundEffect.orthographicSize, speedPos * PlayerSave.GetFloat("DroneDeltaSound", false), Time.deltaTime * 2);
				droneGun.fireEffect = false;
			} else if (droneGun.fireEffect) {
                soundEffect.orthographicSize = Mathf.Lerp(soundEffect.orthographicSize, 1 * PlayerSave.GetFloat("DroneDeltaSound", false), Time.deltaTime * 20);
				StartCoroutine(EndEffect(0.3f));
			} else {
                soundEffect.orthographicSize = Mathf.Lerp(soundEffect.orthographicSize, 0, Time.deltaTime * 2);
			}
		} else {
			if (speedPos > 0.5f) {
				soundEffect.orthographicSize = Mathf.Lerp(soundEffect.orthographicSize, speedPos * PlayerSave.GetFloat("DroneDeltaSound", false), Time.deltaTime * 2);
			} else {
                soundEffect.orthographicSize = Mathf.Lerp(soundEffect.orthographicSize, 0, Time.deltaTime * 2);
			}
		}

		// Engine pitch rises with speed: speedPos 0 gives 1, and speedPos 1 gives 1.25.
		sound.pitch = (speedPos / 4) + 1;
    }

	private IEnumerator EndEffect(float _t) {
		yield return new WaitForSeconds(_t);
		droneGun.fireEffect = false;
	}

	/// <summary>
	/// Each maskTarget collider within the noise radius minus 0.5 that has an EnemyController is
	/// told to Find the drone's position with 6, and the SoundWave shadow score is set.
	/// </summary>
	private void SizeSphereSound(float _size) {
		Collider[] _hitColliders = Physics.OverlapSphere(transform.position, _size - 0.5f, maskTarget);
		for (int _i = 0; _i < _hitColliders.Length; _i++) {
			if(_hitColliders[_i].GetComponent<EnemyController>() != null) {
				_hitColliders[_i].GetComponent<EnemyController>().Find(transform.position, 6);
				ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.SoundWave, false);
			}
		}
	}

	/// <summary>
	/// Each collider overwrites the flags and the destination, so the last collider in the array
	/// decides the result. A clear ray sends the drone midway between the player and that enemy and
	/// faces the enemy; a blocked ray clears both flags.
	/// </summary>
	private void AutoShield() {
		Collider[] _hitColliders = Physics.OverlapSphere(transform.position, radiusFire, maskTarget);
        if(_hitColliders.Length == 0) {
            autoShield = false;
            shieldUpdate = false;
		}
		for (int _i = 0; _i < _hitColliders.Length; _i++) {
			Vector3 d = _hitColliders[_i].transform.position - transform.position;
			float dist = Vector3.Distance(_hitColliders[_i].transform.position, transform.position);
			if (!Physics.Raycast(transform.position, d, dist, maskObstacle)) {
                if(shield.activeSelf) {
                    autoShield = true;
                }
				pos = FindPoint(PlayerController.instance.transform.position, _hitColliders[_i].transform.position);
				agent.SetDestination(pos);
                shieldUpdate = true;
				shieldUpdatePos = _hitColliders[_i].transform.position;
			} else {
				shieldUpdate = false;
                autoShield = false;
            }
		}

	}

	/// <summary>
	/// As in AutoShield, the last collider scanned decides fireGun and fireGunPos; an empty scan
	/// stops firing.
	/// </summary>
	private void AutoFire() {
		Collider[] _hitColliders = Physics.OverlapSphere(transform.position, radiusFire, maskTarget);
		if (_hitColliders.Length == 0) {
			fireGun = false;
		}
		for (int _i = 0; _i < _hitColliders.Length; ++_i) {
			Vector3 d = _hitColliders[_i].transform.position - transform.position;
			float dist = Vector3.Distance(_hitColliders[_i].transform.position, transform.position);
			if (!Physics.Raycast(transform.position, d, dist, maskObstacle)) {
				fireGun = true;
				fireGunPos = _hitColliders[_i].transform.position;
			}
			else {
				fireGun = false;
			}
		}
	}

	/// <summary>
	/// Midpoint in XZ that keeps posA's height, e.g. (0,0.91,0) and (4,0,2) give (2,0.91,1).
	/// </summary>
	private Vector3 FindPoint(Vector3 posA, Vector3 posB) {
		return new Vector3((posA.x + posB.x) / 2, posA.y, (posA.z + posB.z) / 2);
	}

	public void SetShield(bool _open) {
		if(_open) {
			shield.SetActive(true);
		} else {
			// Closing goes through the shield's AnimationMenu rather than deactivating the shield
			// directly.
			shield.GetComponent<AnimationMenu>().Close();
		}
	}

	/// <summary>
	/// Damage is reduced by DroneShield and floored at 0, e.g. 10 against 3 takes 7. Death needs
	/// life below zero, so exactly 0 keeps the drone alive.
	/// </summary>
	public void Life(float power) {
        print("Power for drone: " + power);
		power -= PlayerSave.GetFloat("DroneShield", false);
		if (power < 0) {
			power = 0;
		}
			life -= power;
			LevelUI.instance.droneLifeImg.fillAmount = life / PlayerSave.GetFloat("DroneLife", false);
			if (life < 0) {
				Dead();
			}
		
	}

	/// <summary>
	/// Toggles the CharacterController, the first child MeshCollider and the BoxCollider together.
	/// </summary>
	private void Collider(bool _on) {
		characterController.enabled = _on;
		GetComponentInChildren<MeshCollider>().enabled = _on;
		GetComponent<BoxCollider>().enabled = _on;
	}

	/// <summary>
	/// Shield damage gets no reduction; dropping below zero while the shield is up opens
	/// LevelMenu's shield handling and hides the shield button.
	/// </summary>
	public void LifeShield(float power) {
		lifeShield -= power;
		LevelUI.instance.lifeShield.fillAmount = lifeShield / PlayerSave.GetFloat("DroneShieldLife", false);
		if (lifeShield < 0 && shield.activeSelf) {
            LevelMenu.instance.OpenShield();
			shieldDestroy = true;
			LevelUI.instance.shield.gameObject.SetActive(!shieldDestroy);
		}
	}

	/// <summary>
	/// Dead releases the Rigidbody; the first floor contact then freezes the wreck and turns off
	/// its BoxCollider.
	/// </summary>
	private void OnCollisionEnter(Collision collision) {
		if (collision.collider.gameObject.CompareTag("Floor")) {
			rb.isKinematic = true;
			GetComponent<BoxCollider>().enabled = false;
		}
	}

	/// <summary>
	/// Stops effects, navigation, sound and firing, hands control back to the player and hides the
	/// drone UI. Disabling the component last also unsubscribes _Update.
	/// </summary>
	private void Dead() {
		shield.SetActive(false);
		moveEffect.Stop();
		agent.enabled = false;
		sound.enabled = false;
		if (droneGun != null) {
			droneGun.fireGun = false;
		}
		soundEffect.enabled = false;
		GetComponentInChildren<MeshCollider>().enabled = false;
		particleDead.SetActive(true);
		LevelMenu.instance.SetTargetPlayer();
		characterController.enabled = false;
		rb.isKinematic = false;
		LevelUI.instance.buttonDrone.SetActive(false);
		GetComponentInChildren<Projector>().enabled = false;
		GetComponent<Animator>().enabled = false;
		LevelUI.instance.panelDroneControl.GetComponent<AnimationMenu>().Close();
		this.enabled = false;
	}


}
