/*
 * Runs a pillar that, while a generator zone powers it, checks whether the player's fire target is
 * inside its radius with a clear line. When it is, the pillar draws a lightning bolt to that
 * target and removes the player's invisibility. TiminigUpdate.myUpdate drives this check, and only
 * in Game or TestBase modes. Unity's Update only runs the countdown shown during an electro stun.
 * Generator triggers and TurnOff share listGenerator, and an electro stun pauses detection until a
 * coroutine restores it.
 */
using DigitalRuby.LightningBolt;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pillar : MonoBehaviour {
    [Space(15)]
    [SerializeField] private GameObject electro = null;
    [SerializeField] private GameObject effectActive = null;
    [SerializeField] private GameObject line = null;
    [SerializeField] private bool loadFeatures = true;
    [SerializeField] private float radius = 5;
    private LightningBoltScript lineEffect = null;
    private Transform target = null;
    [SerializeField] private LayerMask mask = 0;
    public Transform head = null;
    [SerializeField] private DrawCircle drawCircle = null;
    [SerializeField] private GameObject targetEffect = null;
    [SerializeField] private AudioSource soundEffect = null;

    /// <summary>
    /// Set once the bolt tags the player. It is cleared only after the pillar loses sight while the
    /// player has inv; otherwise it stays set and targetEffect is hidden again on each later miss.
    /// </summary>
    private bool isPlayer = false;

    private float timer = 8;
    private float timerStart = 0;

    private List<GameObject> listGenerator = new List<GameObject>();

    private GameObject objImg = null;
    private FallowImg img = null;

    private void OnEnable () {
        TiminigUpdate.myUpdate += _Update;
    }

    private void OnDisable () {
        TiminigUpdate.myUpdate -= _Update;
    }

    /// <summary>
    /// When loadFeatures is set, the serialized radius is replaced by the upgraded RadiusPillar
    /// value before drawCircle draws it, so the ring matches the detection range.
    /// </summary>
    private void Start () {
        ControlGame.instance.SetPillar (this);
        if (loadFeatures) {
            radius = ImprovementPlayer.GetData ("RadiusPillar");
        }
        lineEffect = line.GetComponent<LightningBoltScript> ();
        SetLineEffect (false, Vector3.zero);
        drawCircle.Set (radius);
    }

    private void _Update () {
        
        if(ControlGame._typeGame != ControlGame.TypeGame.Game && ControlGame._typeGame != ControlGame.TypeGame.TestBase)
			return;
        
        if (effectActive.activeSelf) {
            RaycastHit hit;
            float dist = Vector3.Distance (head.position, PlayerController.instance.targetFire.position);
            if (dist <= radius) {
                // The Linecast on mask must hit nothing between head and the target for the pillar
                // to see the player.
                if (!Physics.Linecast (head.position, PlayerController.instance.targetFire.position, out hit, mask)) {
                    SetLineEffect (true, PlayerController.instance.targetFire.position);
                    PlayerController.instance._invisible = false;
                    targetEffect.SetActive (true);
                    isPlayer = true;
                } else {
                    SetLineEffect (false, Vector3.zero);
                    if (isPlayer) {
                        if (PlayerController.instance.inv) {
                            PlayerController.instance.SetLastColor ();
                            PlayerController.instance._invisible = true;
                            isPlayer = false;
                        }
                        targetEffect.SetActive (false);
                    }
                }
            } else {
                SetLineEffect (false, Vector3.zero);
                if (isPlayer) {
                    if (PlayerController.instance.inv) {
                        PlayerController.instance.SetLastColor ();
                        PlayerController.instance._invisible = true;
                        isPlayer = false;
                    }
                    targetEffect.SetActive (false);
                }
            }
        }
    }

    private void Update () {
        if (electro.activeSelf) {
            // The timer UI is created on the first stunned frame and follows this transform.
            if (img == null) {
                objImg = Instantiate (Resources.Load ("UI/TimerElectro"), CanvasFallow.instance.transform) as GameObject;
                img = objImg.GetComponent<FallowImg> ();
                img.SetTarget (this.transform, FallowImg.TypeImg.Timer);
            }
            timer -= Time.deltaTime;
            img.SetTimer (timerStart, timer);
        }
    }

    private void SetLineEffect (bool value, Vector3 pos) {
        line.SetActive (value);
        lineEffect.EndPosition = pos;
    }

    private void OnTriggerEnter (Collider other) {
        if (other.gameObject.CompareTag ("GeneratorZone")) {
            // A generator is identified by the zone's parent object, and the IndexOf check adds it
            // only once even when several of its colliders enter.
            if (listGenerator.IndexOf (other.gameObject.transform.parent.gameObject) == -1) {
                listGenerator.Add (other.gameObject.transform.parent.gameObject);
            }
            effectActive.SetActive (true);
        }
    }

    private void OnTriggerExit (Collider other) {
        if (other.gameObject.CompareTag ("GeneratorZone")) {
            listGenerator.Remove (other.gameObject.transform.parent.gameObject);
            if (listGenerator.Count <= 0) {
                effectActive.SetActive (false);
            }
        }
    }

    /// <summary>
    /// Only removing the last generator shuts the effects and disables the component, and through
    /// OnDisable that also unhooks _Update.
    /// </summary>
    public void TurnOff (GameObject obj) {
        listGenerator.Remove (obj);
        if (listGenerator.Count <= 0) {
            effectActive.SetActive (false);
            soundEffect.enabled = false;
            targetEffect.SetActive (false);
            this.enabled = false;
        }
    }

    public void Electro (float _time) {
        // A repeat hit while stunned keeps the running timer but replaces timerStart, and each
        // call starts its own EndElectro. Example: Electro(5) at 0 s, then Electro(3) at 2 s,
        // leaves 3 s on a timer with total 3, and both coroutines end at 5 s.
        if (!electro.activeSelf) {
            timer = _time;
        }
        timerStart = _time;
        electro.SetActive (true);
        effectActive.SetActive (false);
        StartCoroutine (EndElectro ());
        soundEffect.enabled = false;
        targetEffect.SetActive (false);
    }

    IEnumerator EndElectro () {
        // effectActive is switched back on here whatever listGenerator holds.
        yield return new WaitForSeconds (timerStart);
        electro.SetActive (false);
        effectActive.SetActive (true);
        soundEffect.enabled = true;
        targetEffect.SetActive (false);
    }
}
