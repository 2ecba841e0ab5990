using System.Collections;
using UnityEngine;

/// <summary>
/// Security camera of the base (GameObject "Camera", tag "CameraEnemy"). It registers with
/// ControlGame, GameControllInLevel and the Teleport, sweeps its head (or stays still when
/// static), and raises the alarm when its view trigger (TriggerCamera) holds the visible player,
/// the drone or a dead guard. It is powered through the camera console, waits for the start
/// shield to drop in play, is stunned by electro and goes off for good when its console is hacked
/// or its generator is destroyed.
/// </summary>
public class CameraEnemy : MonoBehaviour
{
    /// <summary>
    /// Rotating head; the view trigger is expected under it.
    /// </summary>
    public Transform rotationObj;

    /// <summary>
    /// Current mode (true = static, false = sweeping) and the mode saved with the base layout.
    /// </summary>
    public bool staticCamera;
    public bool staticDefault;

    /// <summary>
    /// Where the drone's lightning bolt ends on this camera.
    /// </summary>
    public Transform lightAnchored;

    [SerializeField] private float angleRotation = 45f;
    [SerializeField] private float speedRotation = 1f;
    [SerializeField] private LayerMask obstacleMask = 0;
    [SerializeField] private GameObject lightActive = null;
    [SerializeField] private GameObject electroEffect = null;

    private bool power = true;
    private bool turnedOff;
    private bool shieldWait;
    private int electroCount;
    private float timer, timerStart;
    private float sweep;

    private Transform target;
    private bool alarm;

    private GameObject objImg;
    private FallowImg img;

    void Awake()
    {
        TriggerCamera trigger = GetComponentInChildren<TriggerCamera>();
        if (trigger != null)
            trigger.cameraEnemy = this;
    }

    void Start()
    {
        ControlGame.instance.SetCamera(this);

        if (GameControllInLevel.instance != null)
            GameControllInLevel.CameraEnemyAdd(this);

        // In play the camera stays dark until the Teleport's start shield drops.
        if (Teleport.instance != null)
        {
            Teleport.instance.AddListCamera(this);
            shieldWait = Playing();
        }

        SetLight();
    }

    void Update()
    {
        if (!Playing())
            return;

        if (electroCount > 0)
            TimerElectro();

        if (!Working())
            return;

        if (target != null)
        {
            Vector3 dir = target.position - rotationObj.position;
            dir.y = 0;
            if (dir != Vector3.zero)
                rotationObj.rotation = Quaternion.Lerp(rotationObj.rotation, Quaternion.LookRotation(dir), Time.deltaTime * speedRotation * 2f);
        }
        else if (!staticCamera)
        {
            // Swings the head from -angleRotation to +angleRotation and back.
            sweep += Time.deltaTime * speedRotation;
            rotationObj.localRotation = Quaternion.Euler(0, Mathf.Sin(sweep) * angleRotation, 0);
        }
    }

    /// <summary>
    /// Called by the view trigger every physics step while a player, guard or drone collider is
    /// inside. A visible player or the drone raises the alarm, a dead guard raises the "body
    /// found" alarm; the alarm is raised once until the target leaves (SetFind).
    /// </summary>
    public void AddTarget(Transform t)
    {
        if (!Playing() || !Working() || t == null)
            return;

        bool dead = false;
        if (t.gameObject.CompareTag("PlayerCollider"))
        {
            PlayerController player = t.root.GetComponent<PlayerController>();
            if (player != null && (player._invisible || player.shadow))
                return;
        }
        else if (t.gameObject.CompareTag("EnemyCollider"))
        {
            EnemyController enemy = t.root.GetComponent<EnemyController>();
            if (enemy == null || enemy.enabled)
                return;
            dead = true;
        }

        RaycastHit hit;
        if (Physics.Linecast(rotationObj.position, t.position, out hit, obstacleMask))
            return;

        target = t;
        if (alarm)
            return;
        alarm = true;

        if (GameControllInLevel.instance != null)
            GameControllInLevel.instance.Alarm(dead);
    }

    /// <summary>
    /// The target left the view: the camera goes back to searching.
    /// </summary>
    public void SetFind()
    {
        target = null;
        alarm = false;
    }

    /// <summary>
    /// `active` is the power from the camera console. With `statistic` set, a switch-off is final
    /// (console hacked or generator destroyed) and scores TurnOffCamera once for this camera.
    /// </summary>
    public void TurnOff(bool active, bool statistic)
    {
        if (turnedOff)
            return;

        if (!active && statistic)
        {
            turnedOff = true;
            ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.TurnOffCamera);
        }
        else
        {
            power = active;
        }

        SetFind();
        SetLight();
    }

    /// <summary>
    /// Stuns the camera for `time` seconds. A shock during a shock keeps the running countdown,
    /// as Turret.Electro does; the camera wakes when the last shock ends.
    /// </summary>
    public void Electro(float time)
    {
        if (electroCount == 0)
            timer = time;
        timerStart = time;
        electroCount++;

        if (electroEffect != null)
            electroEffect.SetActive(true);
        SetFind();
        SetLight();
        StartCoroutine(EndElectro(time));
    }

    IEnumerator EndElectro(float time)
    {
        yield return new WaitForSeconds(time);
        electroCount--;
        if (electroCount > 0)
            yield break;

        if (electroEffect != null)
            electroEffect.SetActive(false);
        if (objImg != null)
            Destroy(objImg);
        img = null;
        SetLight();
    }

    /// <summary>
    /// The Teleport's 10-second start shield is over: the camera starts watching.
    /// </summary>
    public void OnCameraAfterShield()
    {
        shieldWait = false;
        SetLight();
    }

    private void TimerElectro()
    {
        timer -= Time.deltaTime;
        if (img == null && CanvasFallow.instance != null)
        {
            Object prefab = Resources.Load("UI/TimerElectro");
            if (prefab != null)
            {
                objImg = Instantiate(prefab, CanvasFallow.instance.transform) as GameObject;
                img = objImg.GetComponent<FallowImg>();
                img.SetTarget(transform, FallowImg.TypeImg.Timer);
            }
        }
        if (img != null)
            img.SetTimer(timerStart, timer);
    }

    private bool Playing()
    {
        return ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase;
    }

    private bool Working()
    {
        return power && !turnedOff && !shieldWait && electroCount == 0;
    }

    private void SetLight()
    {
        if (lightActive != null)
            lightActive.SetActive(Working());
    }
}
