/*
 * Runs a bomb that counts down with an on-screen progress label and then enables its animator.
 * After Fire is called, it grows a downward projector out to the sound radius and alerts every
 * enemy inside that radius on each frame. It then dissolves its meshes until it destroys itself.
 * Start clones the projector material and reads the radius from PlayerSave.
 */
using UnityEngine;

public class TimerBomb : MonoBehaviour {
    [SerializeField] private float speed = 2.0f;
    [SerializeField] private float speedChangeColor = 5.0f;
    [SerializeField] private LayerMask targetMask = 0;
    private float radius = 10.0f;
    [SerializeField] private float timer = 4;
    [SerializeField] private float speedEffect = 1;
    [SerializeField] private Projector effect = null;
    private Material mat = null;
    private Color black;
    [SerializeField] private Color normalColor;
    private bool changeColor = false;
    private bool fire = false;

    private bool timerStart = false;
    private float startTimer = 0;

    [SerializeField] private Animator _anim = null;
    private AudioSource _audio = null;
    [SerializeField] private MeshRenderer[] _mesh = null;

    private void Start () {

        if (effect != null) {
            effect.material.color = normalColor;
            black = Color.black;
            // The material is cloned so the color fades below affect only this bomb's projector.
            mat = Instantiate (effect.material);
            effect.material = mat;
        }
        StartBomb();

        _audio = GetComponent<AudioSource> ();

        radius = PlayerSave.GetFloat ("RadiusTB_Sound", false);
    }

    public void StartBomb () {
        // startTimer keeps the full duration so the label can show progress as timer falls.
        startTimer = timer;
        timerStart = true;
    }

    public void Fire () {
        fire = true;
        _audio.Play ();
    }

    private void Update () {

        if (timerStart) {

            if (timer > 0) {
                timer -= Time.deltaTime;
                CanvasFallow.instance.CreateHacking (transform, startTimer, timer, LocalizationManager.GetWord("BeforeBomb"), -40);
            } else {
                // This branch repeats every frame after the countdown, because timerStart is never
                // cleared.
                _anim.enabled = true;
                CanvasFallow.instance.DestroyHacking (transform);

            }
        }

        if (!fire) {
            return;
        }

        effect.gameObject.SetActive (true);

        effect.transform.position = new Vector3 (transform.position.x, 5, transform.position.z);
        effect.transform.rotation = Quaternion.Euler (90.0f, 0, 0);
        // The size grows by a fixed step of radius*dt*speed. Example: radius 10, speed 2 and dt
        // 0.02 give 0.4 per frame, so the size goes from 0 to 10 in 25 frames.
        effect.orthographicSize = Lerp (effect.orthographicSize, radius, Time.deltaTime * speed);

        // changeColor turns true at the end of the first firing frame, so once the size is within
        // 1 of radius this call fades the projector toward black, then hides it.
        if (effect.orthographicSize >= radius - 1.0f) {
            ColorRadius (changeColor);
        }

        if (effect.orthographicSize >= radius) {
            Collider[] targets = Physics.OverlapSphere (transform.position, radius, targetMask);
            foreach (var target in targets) {
                // Each collider on targetMask is read for an EnemyController, and each one is told
                // about the sound on every frame until the bomb is gone.
                target.GetComponent<EnemyController> ().SoundFind (transform.position);
            }
            for (int i = 0; i < _mesh.Length; i++) {
                _mesh[i].material.SetFloat ("_Threshold", _mesh[i].material.GetFloat ("_Threshold") + speedEffect * Time.deltaTime);
            }

            // Only the first mesh's _Threshold decides when the bomb is destroyed. At speedEffect
            // 1, a value starting at 0 reaches 1 after about a second.
            if(_mesh[0].material.GetFloat("_Threshold") >= 1)
            {
                Destroy(gameObject);
            }
        }
        
        changeColor = true;
    }

    private void ColorRadius (bool _toBlack) {

        if (_toBlack) {
            effect.material.color = Color.Lerp (effect.material.color, black, Time.deltaTime * speedChangeColor);
            if (effect.material.color == black) {
                effect.gameObject.SetActive (false);
            }
        } else {
            effect.material.color = Color.Lerp (effect.material.color, normalColor, Time.deltaTime * speedChangeColor);
        }
    }

    /// <summary>
    /// Moves a toward b by a step of b*t, stopping at b.
    /// </summary>
    private float Lerp (float a, float b, float t) {
        // If b is 0 the step is 0, so a stays where it is.
        if (a > b) {
            a = Mathf.Max(a - Mathf.Abs(b * t), b);
        }

        if (a < b) {
            a = Mathf.Min(a + Mathf.Abs(b * t), b);
        }
        if (a == b) {
            return a;
        }
        return a;
    }
}
