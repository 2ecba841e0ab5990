/*
 * Makes a sticky projectile that pulls itself toward whichever of the player's targetFire and the
 * drone is nearer and inside radius, and explodes when it touches either. _Update, subscribed to
 * TiminigUpdate.myUpdate only while enabled, decides whether to pull and in which direction, and
 * Update applies the force and runs the electro countdown. When loadFeatures is set, radius and
 * power come from ImprovementPlayer at the given levels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Velcro : MonoBehaviour
{
    [Space(15)]
    private Rigidbody rb;

    [SerializeField]
    private AudioSource sound;

    public int radiusLevel;
    public int powerLevel;

    [SerializeField]
    private LayerMask targetMask;

    [SerializeField]
    private DrawCircle drawCircle;

    [SerializeField]
    private bool loadFeatures = true;
    public float radius = 3;
    public float power = 20;
    [SerializeField]
    private float speedConnection = 1;

    private Transform[] target = new Transform[2];

    [SerializeField]
    private GameObject effectElectro;

    private bool view;
    private Vector3 dirToTarget;

    private float timer = 8;
    [SerializeField]
    private MeshRenderer _mesh;

    private GameObject objImg;
    private FallowImg img;
    private float timerStart;

    private void OnEnable() {
        TiminigUpdate.myUpdate += _Update;
    }

    private void OnDisable() {
        TiminigUpdate.myUpdate -= _Update;
    }

    void Start()
    {
        ControlGame.instance.SetVelcro(this);

        _Start();

        rb = GetComponent<Rigidbody>();
        // The body is kinematic by default and becomes physical only in Game or TestBase modes, so
        // in any other mode it stays where it was placed.
        rb.isKinematic = true;

        if(ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase)
            rb.isKinematic = false;

        // The order matters because _Update compares the nearest target with index 0 and index 1.
        target[0] = PlayerController.instance.targetFire;
        target[1] = DroneController.instance.transform;
    }

    public void _Start() {
        if(loadFeatures) {
            radius = ImprovementPlayer.GetData("Velcro", "Radius", radiusLevel);
            power = ImprovementPlayer.GetData("Velcro", "Power", powerLevel);
        }

        drawCircle.Set(radius);
    }

    private void _Update() {
        if(ControlGame._typeGame == ControlGame.TypeGame.Menu || ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
            return;

        // No pull happens while the electro effect is active.
        if(!effectElectro.activeSelf) {
            if(Vector3.Distance(transform.position, GetClosest(target).position) <= radius) {
                dirToTarget = GetClosest(target).position - transform.position;

                if(GetClosest(target) == target[0])
                    view = true;

                if(GetClosest(target) == target[1])
                    view = target[1].gameObject.activeSelf;
            } else
                view = false;
        } else
            view = false;
    }

    void Update()
    {
        // dirToTarget is not normalized, so the force grows with distance. A target 2 units away
        // pulls twice as hard as one 1 unit away.
        if(view && rb != null)
            rb.AddForce(dirToTarget * speedConnection * Time.deltaTime);

        if(effectElectro.activeSelf) {
            if(img == null) {
                // The timer image is created once for each electro period. EndElectro destroys it,
                // so the next Electro call creates a new one.
                objImg = Instantiate(Resources.Load("UI/TimerElectro"), CanvasFallow.instance.transform) as GameObject;
                img = objImg.GetComponent<FallowImg>();

                img.SetTarget(transform, FallowImg.TypeImg.Timer);
            }

            timer -= Time.deltaTime;

            img.SetTimer(timerStart, timer);
        }
    }

    public void PlaySound() {
        sound.pitch = Random.Range(0.8f, 1.2f);
        sound.Play();
    }

    /// <summary>
    /// Hides the renderer, turns off the collider, freezes the body and disables this component,
    /// which stops Update and unsubscribes _Update through OnDisable.
    /// </summary>
    public void Explosion() {
        Grenade _grenade = GetComponent<Grenade>();
        _grenade.StartCoroutine(_grenade.ExplosionBarrel(power, radius, 0.1f));
        GetComponentInChildren<Renderer>().enabled = false;
        GetComponent<MeshCollider>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;
        this.enabled = false;
    }

    private void OnCollisionEnter(Collision collision) {
        if(collision.collider.gameObject.CompareTag("Floor")
           || collision.collider.gameObject.CompareTag("Obstacle")) {
            PlaySound();
        }

        if(collision.collider.gameObject.CompareTag("PlayerCollider")
            || collision.collider.gameObject.CompareTag("Drone")) {
            Explosion();
        }
    }

    /// <summary>
    /// The countdown restarts only when the effect is not already on, but timerStart always takes
    /// the new value. Each call starts its own EndElectro, and the first one to finish switches the
    /// effect off.
    /// </summary>
    public void Electro(float _time) {
        if(!effectElectro.activeSelf)
            timer = _time;
        
        timerStart = _time;

        effectElectro.SetActive(true);
        _mesh.material.DisableKeyword("_EMISSION");
        StartCoroutine(EndElectro());
    }

    IEnumerator EndElectro() {
        yield return new WaitForSeconds(timerStart);
        effectElectro.SetActive(false);
        _mesh.material.EnableKeyword("_EMISSION");
        Destroy(objImg);
    }

    /// <summary>
    /// Skips null and inactive targets and returns null when none remain. On a tie the earlier
    /// index is kept.
    /// </summary>
    public Transform GetClosest(Transform[] targets)
    {
        Transform tMin = null;
        float minDist = Mathf.Infinity;
        float dist = 0;
        Vector3 currentPos = transform.position;

        for(int i = 0; i < targets.Length; i++) {
            if(targets[i] != null && targets[i].gameObject.activeSelf) {
                dist = Vector3.Distance(targets[i].transform.position, currentPos);

                if(dist < minDist) {
                    tMin = targets[i].transform;
                    minDist = dist;
                }
            }
        }

        return tMin;
    }
}
