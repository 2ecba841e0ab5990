/*
 * Grenade aiming: while open, each frame a ray from the main camera through the pointer finds a
 * floor point, clamped to radius around the thrower. A click locks that point unless a two-finger
 * camera move is in progress. It then simulates the ballistic arc over the following frames, draws
 * it in the LineRenderer, and shows the blast and sound rings plus the throw button. ThrowGrenade
 * spawns the prefab for the chosen type with the same target, angle and gravity.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class Trajectory : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake; other scripts reach the aiming component through it.
    /// </summary>
    public static Trajectory instance;

    /// <summary>
    /// Added to the blast radius to size the sound ring: a blast radius of 3 gives a ring of 8.
    /// </summary>
    public static float grenadeCombatSound = 5f;

    [SerializeField]
    private LayerMask maskFloor;
    private Vector3 posPoint;

    private Vector3 posGrenade;


    public float radius = 5f; // радиус действия на болванке
    [SerializeField]
    private float detail = 0.3f; // частота отрисовки траектории
    [SerializeField]
    private float firingAngle = 45.0f; // угол полета (если совсем выставить 90 то будем бросать в верх по вертикале)
    [SerializeField]
    public float gravity = 9.8f; // гравитация, люблю когда падает тяжелым(достаточно сильно)

    [SerializeField]
    private float grenadeRadius = 3f; // радиус поражения гранаты 

    private Vector3 lastPosition; // конечная точка первого ластика(мышки)

    private Vector3 lastPosGrenade;

    private LineRenderer pathBullet; // lineRederer, в котором будем рисовать траекторию

    [SerializeField]
    private Projector projectorRadius; // Проектор, рисующий круг действия на болванке

    [SerializeField]
    private Projector projectorGrenade; // Проектор, рисующий круг поражения гранаты

    [SerializeField]
    private Projector prRadiusSound;

    [SerializeField]
    private float offset;

    /// <summary>
    /// Created in Start; SimulateTrajectory moves it along the arc to sample points.
    /// </summary>
    private Transform obj; // вспомогательный объект, относительно которого строим траекторию

    [SerializeField]
    private Transform forward; // вспомогательный объект относительно которого строим траекторию2

    [HideInInspector]
    public bool buttonClick; // флаг отвечающий за отрисовку траектории
    /// <summary>
    /// Picks the Resources prefab Grenade/Grenade_&lt;type&gt; and whether the sound ring shows,
    /// which happens only for type 2.
    /// </summary>
    private int type; // тип гранаты которую кидаем

    private bool off;

    private PlayerController playerController;

    private float timerFinger;

    /// <summary>
    /// Cleared by SetTarget and set again by ThrowGrenade; while false, clicks lock no new target.
    /// </summary>
    private bool setTargetGrenade = true; // Можно ли назначать следующий маркер?

    void Awake ()
    {
        instance = this;
    }

    void Start ()
    {
        playerController = transform.root.gameObject.GetComponent<PlayerController>();
        obj = new GameObject().transform;
        pathBullet = GetComponent<LineRenderer>();
  
        // Starts closed: the object is deactivated, so Update is off until TrajectoryGrenade is
        // called with true.
        TrajectoryGrenade(false, 0);
    }


    public void TrajectoryGrenade(bool _open, int _type, float grenade = 0)
    {
        // The reach is reread from PlayerSave on every open or close.
        radius = PlayerSave.GetFloat("RadiusPlayerGrenade");

        prRadiusSound.enabled = false;

        projectorGrenade.enabled = false;

        // Clearing the line and both rings means a reopened aimer shows no leftover target.
        pathBullet.positionCount = 0;

        projectorRadius.GetComponent<EffectSmooth>().Set(_open, radius);

        // Deactivating this object stops its Update and the coroutines started on it.
        gameObject.SetActive(_open);

        grenadeRadius = grenade;
        // Recentres the aimer horizontally on its parent and stores that world point; Update pins
        // the transform there every frame, so the arc always starts from it.
        transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
        lastPosition = transform.position;

        UpdateTrajectory();

        if (!_open)
        {
            // Closing hides the throw button; DrawGrenadeSize shows it again once a target is
            // locked.
            LevelUI.instance.butttonThrow.SetActive(_open);
        }
        else
        {
            // Re-arms the one-time close on joystick movement in Update.
            off = false;
        }

        type = _type;

        FallowCamera.instance.finger = _open;

        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            if (!FirstTutorial.instance.posThrowGreande)
            {
                if (FirstTutorial.instance.fingerMove)
                {
                    FirstTutorial.instance.fingerMove = false;
                    FirstTutorial.instance.twoFingerPanel.SetActive(true);
                }
            }
        }
    }

    public void SetTarget()
    {
        setTargetGrenade = false;
    }

    void Update()
    {
        if (!playerController.currentThrow)
        {
            // Moving the joystick while not mid-throw closes the aimer once; off stops this
            // repeating every frame.
            if (Joystik.Speed() > 0.01f && !off)
            {
                print("Close");
                LevelMenu.instance.ThrowCloseMove();
                off = true;
            }
        }

        if (Application.isEditor)
        {
            // In the editor, holding both mouse buttons stands in for a two-finger touch.
            FallowCamera.instance.fingerMove = Input.GetMouseButton(0) && Input.GetMouseButton(1);
        }
        else
        {
            FallowCamera.instance.fingerMove = Input.touchCount == 2;
        }

        transform.position = lastPosition;
        // The rings sit at height 5 above the locked target's x and z.
        posGrenade = new Vector3(lastPosGrenade.x, 5, lastPosGrenade.z);
        projectorGrenade.transform.position = posGrenade;
        prRadiusSound.transform.position = posGrenade;

        UpdateTrajectory();
    }


    public void ThrowGrenade()
    {
        // type 2 loads Grenade/Grenade_2; the prefab gets the locked target, the forward helper's
        // position, firing angle, gravity, blast radius and the saved power.
        GameObject grenadeObj = Instantiate(Resources.Load("Grenade/Grenade_" + type)) as GameObject;
        grenadeObj.GetComponent<Grenade>().PathData(lastPosGrenade, forward.position, firingAngle, gravity, type, grenadeRadius, PlayerSave.GetFloat("CombatGrenadePower"));
        setTargetGrenade = true;
        LevelMenu.instance.ThrowCloseMove();
    }


    private void UpdateTrajectory()
    {
        // ButtonClick sets buttonClick for 0.3 seconds, so a mouse-down in that window neither
        // redraws nor starts _Create.
        if (buttonClick)
        {
            return;
        }

        if (setTargetGrenade)
        {
            RaycastHit hit;
            // The ray runs from the camera toward the world point 1500 units deep under the
            // pointer and hits only maskFloor layers within 1500 units.
            if (Physics.Raycast(Camera.main.transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 1500f)) - Camera.main.transform.position, out hit, 1500f, maskFloor))
            {
                DrawTrajectory(transform.position, hit.point);
            }


            if (Input.GetMouseButtonDown(0))
            {
                StartCoroutine(_Create());
            }
        }
    }

    IEnumerator _Create()
    {
        // The 0.1 second wait lets a second finger register; if fingerMove is set by then, the
        // click counts as a camera gesture and no target is locked.
        yield return new WaitForSeconds(0.1f);

        if (!FallowCamera.instance.fingerMove)
        {
            // posPoint is the last point DrawTrajectory accepted, which stays unchanged when its
            // clamping ray missed.
            lastPosGrenade = posPoint;
            StartCoroutine(SimulateTrajectory(posPoint));
            DrawGrenadeSize();
            timerFinger = -1f;
        }
    }


    public void ButtonClick()
    {
        Invoke("Click", 0.3f);
        buttonClick = true;
    }

    void Click()
    {
        buttonClick = false;
    }

    void DrawGrenadeSize()
    {
        // Only type 2 shows the sound ring, sized grenadeRadius + grenadeCombatSound.
        prRadiusSound.enabled = type == 2 ? true : false;
        prRadiusSound.GetComponent<EffectSmooth>().Set(true, grenadeRadius + grenadeCombatSound);

        projectorGrenade.enabled = true;
        projectorGrenade.GetComponent<EffectSmooth>().Set(true, grenadeRadius);

        posGrenade = new Vector3(lastPosGrenade.x, 5, lastPosGrenade.z);
        projectorGrenade.transform.position = posGrenade;
        prRadiusSound.transform.position = posGrenade;
        // Turns the whole character toward the target's horizontal heading.
        transform.root.transform.rotation = Quaternion.LookRotation(forward.forward);

        LevelUI.instance.butttonThrow.SetActive(true);
    }

    void DrawTrajectory(Vector3 startPos, Vector3 endPos)
    {
        projectorRadius.transform.position = new Vector3(startPos.x, 5, startPos.z);
        
        // Targets within reach are used as they are; farther ones are pulled back along the same
        // heading.
        if(Vector3.Distance(startPos, endPos) <= radius)
        {
            forward.LookAt(endPos);
            forward.rotation = Quaternion.Euler(0, forward.eulerAngles.y, 0);
            posPoint = endPos;
        }
        else
        {
            forward.LookAt(endPos);
            forward.rotation = Quaternion.Euler(0, forward.eulerAngles.y, 0);
            // Subtracting the negated forward moves ahead: with radius 5 and offset 0.5 the probe
            // starts 5.5 units in front of the helper and casts down up to radius for floor; on a
            // miss posPoint keeps its previous value.
            Vector3 aheadPoint = forward.position - -forward.forward * (radius + offset);

            RaycastHit hit;
            if(Physics.Raycast(aheadPoint, Vector3.down, out hit, radius, maskFloor))
            {
                posPoint = hit.point;
            }
        }
    }


    IEnumerator SimulateTrajectory(Vector3 target)
    { // simulate rigidbody at desired velocity
        obj.position = forward.position;
        float target_Distance = Vector3.Distance(forward.position, target);

        // Calculate the velocity needed to throw the object to the target at specified angle.
        float projectile_Velocity = target_Distance / (Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad) / gravity);

        // Extract the X  Y componenent of the velocity
        float Vx = Mathf.Sqrt(projectile_Velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
        // The quotient named projectile_Velocity is the squared launch speed from the range
        // formula d = v²·sin(2θ)/g, which is why its square root is taken.
        float Vy = Mathf.Sqrt(projectile_Velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

        // Rotate projectile to face the target.
        obj.rotation = Quaternion.LookRotation(target - obj.position);

        // With distance 10, angle 45 and gravity 9.8, sin 90° is 1, the quotient is 98 and its
        // root about 9.9, so Vx and Vy are about 7 and the flight lasts about 1.43 seconds.
        float flightDuration = target_Distance / Vx;

        float elapse_time = 0;
        float timer = 0;

        List<Vector3> pathPoints = new List<Vector3>();
        pathPoints.Add(forward.position);

        while (elapse_time < flightDuration)
        {
            // Local translation while facing the target: z advances by Vx and y by Vy − g·t,
            // stepped once per frame.
            obj.Translate(0, (Vy - (gravity * elapse_time)) * Time.deltaTime, Vx * Time.deltaTime);

            // A point is kept every detail seconds, 0.3 by default, so a 1.43 second flight gives
            // about four inner points plus start and end.
            if (timer >= detail)
            {
                pathPoints.Add(obj.transform.position);
                timer = 0;
            }
            

            timer += Time.deltaTime;

            elapse_time += Time.deltaTime;
            // One step per frame, so the simulation takes about flightDuration in real time and
            // the line appears only once it finishes.
            yield return null;
        }

        // The exact target ends the line, whatever error the per-frame stepping left.
        pathPoints.Add(target);

        pathBullet.positionCount = pathPoints.Count;
        for (int i = 0; i < pathPoints.Count; i++)
        {
            pathBullet.SetPosition(i, pathPoints[i]);
        }
    }

    public void SetProjectorRadius(bool value, float _radius)
    {
        projectorRadius.GetComponent<EffectSmooth>().Set(value, _radius);
    }
}
