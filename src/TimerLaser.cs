/*
 * Counts a timer down with an on-screen indicator through CanvasFallow, then turns on the
 * animator. While Fire(true) holds, it casts two rays each frame from startPos[0] and startPos[1],
 * stretches the matching line renderers and hit markers to the hit points, and damages what was
 * hit. End starts a dissolve that raises "_Threshold" on every mesh and destroys the object when
 * the first mesh reaches 1. The effect, startPos and effectPoint arrays are read at indices 0 and
 * 1.
 */
using UnityEngine;

public class TimerLaser : MonoBehaviour
{
    [SerializeField]
    private LayerMask targetMask;
    [SerializeField]
    private LineRenderer[] effect;
    [SerializeField]
    private Transform[] startPos;
    [SerializeField]
    private GameObject[] effectPoint;

    [SerializeField]
    private float speed = 2;
    [SerializeField]
    private float power = 10;
    [SerializeField]
    private float timer = 4;
    [SerializeField]
    private float speedEffect = 1;
    private bool fire;

    private bool timerStart;
    private float startTimer;

    [SerializeField]
    private Animator _anim;

    private AudioSource _audio;

    [SerializeField]
    private MeshRenderer[] _mesh;

    private bool end;

    private void Start() {
        StartBomb();
        _audio = GetComponent<AudioSource>();
        // The saved value replaces the serialized default power.
        power = PlayerSave.GetFloat("PowerTB_Laser");
    }

    public void StartBomb() {
        // startTimer keeps the full duration so the indicator can show progress against the
        // remaining time.
        startTimer = timer;
        timerStart = true;
    }

    public void Fire(bool value) {
        fire = value;
        if(value)
            _audio.Play();

        for(int i = 0; i < effectPoint.Length; i++)
            effectPoint[i].SetActive(value);
        for(int i = 0; i < effect.Length; i++)
            effect[i].enabled = value;
    }

    public void End() {
        end = true;
    }

    private void Update() {
        if(timerStart) {
            if(timer > 0) {
                timer -= Time.deltaTime;
                CanvasFallow.instance.CreateHacking(transform, startTimer, timer, LocalizationManager.GetWord("BeforeBomb"), -40);
            } else {
                // timerStart is never cleared, so once the time runs out this branch runs again
                // every frame.
                _anim.enabled = true;
                CanvasFallow.instance.DestroyHacking(transform);
            }
        }

        if(fire) {
            RaycastHit hit;
            // Each ray reaches 200 units on targetMask. When it misses, its line and marker stay
            // where they were last frame.
            if(Physics.Raycast(startPos[0].position, startPos[0].forward, out hit, 200, targetMask)) {
                Debug.DrawLine(startPos[0].position, hit.point, Color.white);
                effect[0].SetPosition(0, startPos[0].position);
                effect[0].SetPosition(1, hit.point);
                effectPoint[0].transform.position = hit.point;
                Hit(hit.collider.gameObject, hit.point);
            }

            if(Physics.Raycast(startPos[1].position, startPos[1].forward, out hit, 200, targetMask)) {
                Debug.DrawLine(startPos[1].position, hit.point, Color.white);
                effect[1].SetPosition(0, startPos[1].position);
                effect[1].SetPosition(1, hit.point);
                effectPoint[1].transform.position = hit.point;
                Hit(hit.collider.gameObject, hit.point);
            }
        }

        if(end) {
            for(int i = 0; i < _mesh.Length; i++)
                _mesh[i].material.SetFloat("_Threshold", _mesh[i].material.GetFloat("_Threshold") + speedEffect * Time.deltaTime);
			
			// Only the first mesh is checked. Starting from 0 with speedEffect 1, the object is
			// destroyed after about one second.
			if(_mesh[0].material.GetFloat("_Threshold") >= 1)
			{
				Destroy(gameObject);
			}
        }
    }

    /// <summary>
    /// Components are looked up on the root of the hit object. Damage is power times the frame
    /// time, so power 10 over a 0.02 s frame deals 0.2, while a Barrel explodes on any contact.
    /// </summary>
    private void Hit(GameObject obj, Vector3 pos) {
        if(obj.transform.root.gameObject.GetComponent<EnemyController>() != null)
            obj.transform.root.gameObject.GetComponent<EnemyController>().Life(power * Time.deltaTime, pos);

        if(obj.CompareTag("Generator"))
            obj.transform.root.gameObject.GetComponent<Generator>().MinusLife(power * Time.deltaTime);

        if(obj.CompareTag("Barrel"))
            obj.transform.root.gameObject.GetComponent<Barrel>().Explosion();

        if(obj.CompareTag("Turret"))
            obj.transform.root.gameObject.GetComponent<Turret>().MinusLife(power * Time.deltaTime);
    }

    /// <summary>
    /// Unlike Mathf.Lerp this steps a by b times t toward b, stopping at b, not by a fraction, and
    /// returns a in every branch.
    /// </summary>
    private float Lerp(float a, float b, float t) {
        // For example, a = 10, b = 4 and t = 0.5 gives a step of 2, so the result is 8.
        if(a > b)
            a = Mathf.Max(a - Mathf.Abs(b * t), b);
        if(a < b)
            a = Mathf.Min(a + Mathf.Abs(b * t), b);
        if(a == b)
            return a;
        else
            return a;
    }
}
