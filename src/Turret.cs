/*
 * Runs a powered sentry turret that aims at and fires on either the player's fire target or the
 * drone. A target counts only when it is inside a cone of viewAngle degrees, within lenghtView of
 * baseObjX, and has no obstacle in between. _Update, driven by TiminigUpdate.myUpdate, decides
 * fireGun and targetFire. FixedUpdate then turns the bases, times the shots from a pool of bullets
 * and grows or shrinks a sound projector. SizeSphereSound uses that projector's size to alert
 * nearby enemies. Generator triggers and TurnOff share listGenerator to power the turret or shut
 * it down. Electro stuns it for a while, and MinusLife destroys it when its health runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Turret : MonoBehaviour {
    private PlayerController playerController;

    [SerializeField] private Transform baseObjY = null;
    [SerializeField] private Transform baseObjX = null;
    [SerializeField] private Transform gun1 = null;
    [SerializeField] private Transform gun2 = null;
    [SerializeField] private LayerMask targetMask = 0;
    [SerializeField] private LayerMask obstacleMask = 0;
    [SerializeField] private LayerMask enemyMask = 0;
    [SerializeField] private bool loadFeatures = true;

    public float speedRotation = 1.0f;
    public float viewAngle = 35;
    public float lenghtView = 10;
    public float speedFire = 1;
    public float powerBullet = 5;
    public float inaccuracy = 0.3f;
    public float live = 150;
    /// <summary>
    /// Upgrade levels passed to ImprovementPlayer.GetData, which supplies the stat values when
    /// loadFeatures is set.
    /// </summary>
    public int speedRotationLevel;
    public int viewAngleLevel;
    public int lenghtViewLevel;
    public int speedFireLevel;
    public int powerBulletLevel;
    public int inaccuracyLevel;
    public float liveLevel;

    /// <summary>
    /// Holds two candidates: slot 0 is the player's targetFire and slot 1 is the drone, both filled
    /// in Start.
    /// </summary>
    private Transform[] target = new Transform[2];

    /// <summary>
    /// Remaining electro time and its starting total, both passed to the timer UI.
    /// </summary>
    private float timer = 8;
    private float timerStart = 0;
    private float startLive = 0;

    private List<GameObject> listGenerator = new List<GameObject>();

    public Transform head = null;

    [SerializeField] private GameObject prefabBullet = null;
    private List<EnemyBullet> listBullet = new List<EnemyBullet>();
    /// <summary>
    /// Index of the next pooled bullet, which wraps back to 0 after the last one.
    /// </summary>
    private int currentBullet = 0;
    private bool fireGun = false;
    private bool firePos = false;
    /// <summary>
    /// Countdown to the next shot; it restarts from speedFire after each Fire.
    /// </summary>
    private float spdFire = 0;
    /// <summary>
    /// Seconds left without a target before the turret swings back toward startPos; FixedUpdate
    /// resets it to 5 while firing.
    /// </summary>
    private float timerReverse = 0;
    /// <summary>
    /// Rest point 5 units ahead of baseObjX, taken when _Start runs.
    /// </summary>
    private Vector3 startPos;

    [SerializeField] private Animation _gun2 = null;
    [SerializeField] private Animation _gun1 = null;
    private AudioSource _audio = null;
    [SerializeField] private Projector soundEffect = null;
    /// <summary>
    /// Set to 1 by each shot and lowered by deltaTime in every FixedUpdate; its value decides
    /// whether the sound projector grows or shrinks.
    /// </summary>
    private float fire = 0;
    [SerializeField] private GameObject electroEffect = null;

    [SerializeField] private DrawViewAngle drawLine = null;
    [SerializeField] private GameObject lightActive = null;

    private Transform targetFire;
    private GameObject lifeImg;
    private AudioSource sound;

    #region FALLOW
    private GameObject objImg = null;
    private FallowImg img = null;
    #endregion

    private void OnEnable () {
        TiminigUpdate.myUpdate += _Update;
    }

    private void OnDisable () {
        TiminigUpdate.myUpdate -= _Update;
    }

    private void Start () {
        ControlGame.instance.SetTurret (this);
        _Start ();
        // startLive keeps the full health so the health bar can show the current share.
        live = startLive = ImprovementPlayer.GetData ("LiveTurret");
        if (ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase) {
            // The 50-bullet pool is built only in Game or TestBase modes, the same modes in which
            // _Update and FixedUpdate run and can reach Fire.
            for (int i = 0; i < 50; i++) {
                GameObject obj = Instantiate (prefabBullet);
                obj.SetActive (false);
                listBullet.Add (obj.GetComponent<EnemyBullet> ());
            }
        }

        sound = GetComponent<AudioSource> ();

        // The turret starts unpowered until a GeneratorZone trigger turns the light on.
        Light (false);

        target[0] = PlayerController.instance.targetFire;
        target[1] = DroneController.instance.transform;
    }

    /// <summary>
    /// Public so the stats can be reloaded and the cone redrawn. The cone edges are ±viewAngle/2
    /// around baseObjX's yaw. Example: viewAngle 35 at yaw 0 gives a left edge at -17.5°, roughly
    /// (-0.30, 0, 0.95).
    /// </summary>
    public void _Start () {

        if (loadFeatures) {
            speedRotation = ImprovementPlayer.GetData ("Turret", "SpeedRotation", speedRotationLevel);
            lenghtView = ImprovementPlayer.GetData ("Turret", "LenghtView", lenghtViewLevel);
            viewAngle = ImprovementPlayer.GetData ("Turret", "ViewAngle", viewAngleLevel);
            speedFire = ImprovementPlayer.GetData ("Turret", "SpeedFrie", speedFireLevel);
            powerBullet = ImprovementPlayer.GetData ("Turret", "Power", powerBulletLevel);
            inaccuracy = ImprovementPlayer.GetData ("Turret", "Accuracy", inaccuracyLevel);
        }

        spdFire = speedFire;

        // startPos is taken from baseObjX's current pose, so where _Start runs fixes the direction
        // the turret later returns to.
        startPos = baseObjX.position + baseObjX.forward * 5;

        Vector3 left = DirFromAngle (-viewAngle / 2, false);
        Vector3 right = DirFromAngle (viewAngle / 2, false);

        drawLine.Set (baseObjX.position, baseObjX.position + left * lenghtView, baseObjX.position + right * lenghtView, lenghtView);
    }
    
    public void _Update () {
        
        if(ControlGame._typeGame != ControlGame.TypeGame.Game && ControlGame._typeGame != ControlGame.TypeGame.TestBase)
			return;
        
        // lightActive doubles as the powered flag: while it is off, the turret never fires.
        if (lightActive.activeSelf) {
            RaycastHit hit;
            Vector3 direction = GetClosest (target).position - baseObjX.position;
            float dist = Vector3.Distance (baseObjX.position, GetClosest (target).position);
            if (dist <= lenghtView) {
                // The angle is compared with half of viewAngle because the cone spreads that far
                // on each side of forward.
                if (Vector3.Angle (baseObjX.forward, direction) < viewAngle / 2) {
                    if (!Physics.Linecast (baseObjX.position, GetClosest (target).position, out hit, obstacleMask)) {
                        // If the closest target is the player but the player is invisible, in
                        // shadow or has the controller disabled, the drone is tried instead,
                        // checked only by angle and distance.
                        if (GetClosest (target) == PlayerController.instance.targetFire) {
                            //Player
                            if (!PlayerController.instance._invisible && !PlayerController.instance.shadow && PlayerController.instance._controller.enabled) {
                                Debug.DrawLine (baseObjX.position, hit.point, Color.white);
                                targetFire = GetClosest (target);
                                fireGun = true;
                            } else if (DroneController.instance.gameObject.activeSelf) {
                                //Drone
                                if (Vector3.Angle (baseObjX.forward, DroneController.instance.transform.position - baseObjX.position) < viewAngle / 2 && Vector3.Distance (baseObjX.position, DroneController.instance.transform.position) <= lenghtView) {
                                    Debug.DrawLine (baseObjX.position, hit.point, Color.white);
                                    targetFire = DroneController.instance.transform;
                                    fireGun = true;
                                } else {
                                    fireGun = false;
                                }
                            } else {
                                fireGun = false;
                            }
                        }

                        // A closest drone is fired on whatever state the player is in.
                        if (GetClosest (target) == DroneController.instance.transform) {
                            Debug.DrawLine (baseObjX.position, hit.point, Color.white);
                            targetFire = GetClosest (target);
                            fireGun = true;
                        }
                    } else {
                        //Cant See Player
                        fireGun = false;
                    }
                } else {
                    // The further target is tried only when the closest one is in range but
                    // outside the cone. Here the distance must be strictly less than lenghtView.
                    if (Vector3.Distance (baseObjX.position, GetFurther (target).position) < lenghtView) {
                        if (Vector3.Angle (baseObjX.forward, GetFurther (target).position - baseObjX.position) < viewAngle / 2) {
                            if (!Physics.Linecast (baseObjX.position, GetFurther (target).position, out hit, obstacleMask)) {
                                if (GetFurther (target) == PlayerController.instance.targetFire) {
                                    //Player
                                    if (!PlayerController.instance._invisible && !PlayerController.instance.shadow && PlayerController.instance._controller.enabled) {
                                        Debug.DrawLine (baseObjX.position, hit.point, Color.green);
                                        targetFire = GetFurther (target);
                                        fireGun = true;
                                    } else if (DroneController.instance.gameObject.activeSelf) {
                                        //Drone
                                        if (Vector3.Angle (baseObjX.forward, DroneController.instance.transform.position - baseObjX.position) < viewAngle / 2 && Vector3.Distance (baseObjX.position, DroneController.instance.transform.position) <= lenghtView) {
                                            Debug.DrawLine (baseObjX.position, hit.point, Color.green);
                                            targetFire = DroneController.instance.transform;
                                            fireGun = true;
                                        } else {
                                            fireGun = false;
                                        }
                                    } else {
                                        fireGun = false;
                                    }
                                }
                                if (GetFurther (target) == DroneController.instance.transform) {
                                    Debug.DrawLine (baseObjX.position, hit.point, Color.green);
                                    targetFire = GetFurther (target);
                                    fireGun = true;
                                }
                            } else {
                                //Cant See Other
                                fireGun = false;
                            }
                        } else {
                            fireGun = false;
                        }
                    } else {
                        fireGun = false;
                    }
                }
            } else {
                fireGun = false;
            }

        } else {
            fireGun = false;
        }

        // The projector's current size sets the radius of the enemy alert.
        SizeSphereSound(soundEffect.orthographicSize);
    }

    private void FixedUpdate () {
        
        if(ControlGame._typeGame != ControlGame.TypeGame.Game && ControlGame._typeGame != ControlGame.TypeGame.TestBase)
			return;

        // The projector grows toward 8 for about 0.2 s after a shot, while fire is at or above
        // 0.8. It holds its size while fire is between 0.5 and 0.8, then shrinks toward 0.
        if (fire >= 0.8f) {
            soundEffect.orthographicSize = Mathf.Lerp (soundEffect.orthographicSize, 8, Time.deltaTime * 6);
        } else if (fire < 0.5f) {
            soundEffect.orthographicSize = Mathf.Lerp (soundEffect.orthographicSize, 0, Time.deltaTime * 2);
        }

        FireFallow ();
        fire -= Time.deltaTime;

        if (fireGun) {
            spdFire -= Time.deltaTime;
            // Example: with speedFire 1 and a target held, one shot goes out about every second.
            // Any time left over on spdFire carries into the next fight.
            if (spdFire < 0) {
                Fire ();
                spdFire = speedFire;
            }
            timerReverse = 5;
        } else {
            timerReverse -= Time.deltaTime;
            if (timerReverse < 0) {
                baseObjY.rotation = Quaternion.Lerp (baseObjY.rotation, Quaternion.LookRotation (startPos - baseObjY.position), Time.deltaTime * speedRotation);
                // Zeroing X and Z keeps the base turning only around the vertical axis.
                baseObjY.rotation = Quaternion.Euler (0.0f, baseObjY.eulerAngles.y, 0.0f);
            }
        }

        if (electroEffect.activeSelf) {
            if (img == null) {
                objImg = Instantiate (Resources.Load ("UI/TimerElectro"), CanvasFallow.instance.transform) as GameObject;
                img = objImg.GetComponent<FallowImg> ();
                img.SetTarget (this.transform, FallowImg.TypeImg.Timer);
            }
            timer -= Time.deltaTime;
            img.SetTimer (timerStart, timer);
        }
    }

    public void Electro (float _time) {
        // A repeat stun keeps the running timer and replaces only timerStart. Each call starts
        // another EndElectro, which waits for the timerStart it saw when it began.
        if (!electroEffect.activeSelf) {
            timer = _time;
        }
        timerStart = _time;
        electroEffect.SetActive (true);
        lightActive.SetActive (false);
        StartCoroutine (EndElectro ());
        soundEffect.enabled = false;
    }

    IEnumerator EndElectro () {
        yield return new WaitForSeconds (timerStart);
        electroEffect.SetActive (false);
        // Only a turret still in a generator zone and not turned off comes back on.
        lightActive.SetActive (listGenerator.Count > 0);
        // Sound follows the component's enabled flag, so a turret already turned off stays silent
        // after the stun.
        soundEffect.enabled = enabled;
        // After Destroy, img compares equal to null under Unity's equality, so the next stun
        // builds a fresh timer UI.
        Destroy (objImg);
    }

    private void SizeSphereSound (float _size) {
        // The radius is half a unit smaller than the projector, and each enemy found is sent to
        // Find with this position and 6.0.
        Collider[] targets = Physics.OverlapSphere (transform.position, _size - 0.5f, enemyMask);
        foreach (var target in targets) {
            if (target.GetComponent<EnemyController> () != null) {
                target.GetComponent<EnemyController> ().Find (transform.position, 6.0f);
            }
        }
    }

    private void FireFallow () {
        if (fireGun) {
            // Both parts turn a fraction of the way each step, set by speedRotation and deltaTime.
            // baseObjX ends with no X angle, the base's yaw and its own Z angle.
            baseObjY.rotation = Quaternion.Lerp (baseObjY.rotation, Quaternion.LookRotation (targetFire.position - baseObjY.position), Time.deltaTime * speedRotation);
            baseObjY.rotation = Quaternion.Euler (0.0f, baseObjY.eulerAngles.y, 0.0f);

            baseObjX.rotation = Quaternion.Lerp (baseObjX.rotation, Quaternion.LookRotation (targetFire.position - baseObjX.position), Time.deltaTime * speedRotation);
            baseObjX.rotation = Quaternion.Euler (0.0f, baseObjY.eulerAngles.y, baseObjX.eulerAngles.z);
        }
    }

    public void Fire () {

        sound.Play ();
        fire = 1;
        // Bullets are reused round-robin. Example: with 50 in the pool, the shot after index 49
        // uses index 0 again.
        listBullet[currentBullet].gameObject.SetActive (true);
        listBullet[currentBullet].StartBullet (firePos ? gun1 : gun2, powerBullet, inaccuracy, EnemyBullet.Target.Player);
        // Shots alternate between gun1 and gun2, each playing its own recoil animation.
        if (firePos) {
            _gun1.Play ();
        } else {
            _gun2.Play ();
        }

        currentBullet++;
        firePos = firePos ? false : true;
        if (currentBullet > listBullet.Count - 1) {
            currentBullet = 0;
        }
    }

    public void TurnOff (GameObject obj) {
        listGenerator.Remove (obj);
        // Only when the last generator is gone is the turn-off scored and the component disabled;
        // OnDisable then unhooks _Update, and FixedUpdate stops running.
        if (listGenerator.Count <= 0) {

            ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.TurnOffTurret, false);

            soundEffect.enabled = false;
            lightActive.SetActive (false);
            this.enabled = false;
        }
    }

    public void Light (bool x) {
        lightActive.SetActive (x);
    }

    private void OnTriggerEnter (Collider other) {
        if (other.gameObject.CompareTag ("GeneratorZone")) {
            // A generator is identified by the zone's parent object, and the IndexOf check stops
            // it being added twice.
            if (listGenerator.IndexOf (other.gameObject.transform.parent.gameObject) == -1) {
                listGenerator.Add (other.gameObject.transform.parent.gameObject);
            }
            Light (true);
        }
    }

    private void OnTriggerExit (Collider other) {
        if (other.gameObject.CompareTag ("GeneratorZone")) {
            listGenerator.Remove (other.gameObject.transform.parent.gameObject);
            if (listGenerator.Count <= 0) {
                Light (false);
            }
        }
    }

    /// <summary>
    /// Unity's yaw convention applies: 0° gives +Z and 90° gives +X. A local angle first adds
    /// baseObjX's yaw.
    /// </summary>
    public Vector3 DirFromAngle (float angleInDegrees, bool angleIsGlobal) {
        if (!angleIsGlobal) {
            angleInDegrees += baseObjX.eulerAngles.y;
        }
        return new Vector3 (Mathf.Sin (angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos (angleInDegrees * Mathf.Deg2Rad));
    }

    public void MinusLife (float power) {
        live -= power;
        CreateEnemyLife (live);
        // Health has to fall below 0, so exactly 0 survives. Example: with 150 health and power 5,
        // the 30th hit leaves 0 and the 31st destroys the turret.
        if (live < 0) {

            DailyQuest.Set(20);
            Quest.Set(TypeQuest.Type.DestroyTurret, 1);

            DestroyEnemyLife ();
            // The wreck prefab is spawned at the turret's own position and rotation before the
            // turret is destroyed.
            GameObject obj = Instantiate (Resources.Load ("TurretDestroy"), transform.position, transform.rotation) as GameObject;
            Destroy (gameObject);
            this.enabled = false;
        }
    }

    public void CreateEnemyLife (float value) {
        // The health panel is created on the first hit, parented to CanvasFallow and set to follow
        // this transform.
        if (lifeImg == null) {
            lifeImg = Instantiate (Resources.Load ("UI/PanelLiveEnemy"), Vector3.zero, Quaternion.identity) as GameObject;
            lifeImg.transform.SetParent (CanvasFallow.instance.gameObject.GetComponent<RectTransform> ());
            lifeImg.GetComponent<FallowImg> ().target = transform;
        }
        lifeImg.GetComponent<EnemyLive> ().SetValue (startLive, value);
    }

    public void DestroyEnemyLife () {
        if (lifeImg != null) {
            lifeImg.GetComponent<AnimationMenu>().Close();
        }
    }

    /// <summary>
    /// Only targets whose object is active are compared, measured from this transform rather than
    /// baseObjX. The result is null when neither target is active.
    /// </summary>
    public Transform GetClosest(Transform[] targets)
    {
        Transform trans = null;
        float minDist = Mathf.Infinity;
        float dist = 0;
        Vector3 currentPos = transform.position;
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i].gameObject.activeSelf)
            {
                if (targets[i] != null)
                {
                    dist = Vector3.Distance(targets[i].transform.position, currentPos);
                }
                if (dist < minDist)
                {
                    trans = targets[i].transform;
                    minDist = dist;
                }

            }
        }
        return trans;
    }

    public Transform GetFurther(Transform[] targets)
    {
        Transform trans = null;
        // Starting from 0, any active target farther away than zero can win, and the result is
        // null when none is active.
        float maxDist = 0.0f;
        float dist = 0;
        Vector3 currentPos = transform.position;
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i].gameObject.activeSelf)
            {
                if (targets[i] != null)
                {
                    dist = Vector3.Distance(targets[i].transform.position, currentPos);
                }
                if (dist > maxDist)
                {
                    trans = targets[i].transform;
                    maxDist = dist;
                }
            }
        }
        return trans;
    }
}
