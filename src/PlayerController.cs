/*
 * Runs the player character. Each frame it pins height, turns toward joystick input and grows or
 * shrinks a projector whose size is the noise radius. Enemies inside that radius are alerted from
 * _Update, which runs through the TiminigUpdate.myUpdate delegate rather than Unity's Update. The
 * class also handles knife attacks, body dragging, grenade throws, shield-then-health damage, and
 * timed invisibility paid for from saved inventory cells. Fast move is a three-step flow:
 * SetFastMove slows time, FastPath previews a NavMesh path within a length budget while the mouse
 * is held, and PlayMoveVar starts a glide. Update then steps the glide along the shared points
 * array with colliders off.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;
using System;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class PlayerController : MonoBehaviour
{
    [HideInInspector]
    public CharacterController _controller;
    PlayerAnimator _animator;
    public static PlayerController instance;
    [SerializeField] Transform arm;
    bool dragBody;
    [HideInInspector]
    public Transform target;
    Transform targetDrag;
    [SerializeField] CapsuleCollider playerEvent;
    [SerializeField] CapsuleCollider[] capsule;
    [SerializeField] float speedRotation = 10;
    public Trajectory trajectory;
    [HideInInspector]
    public bool currentThrow;
    float startPosY;
    [HideInInspector]
    public float live;
    [HideInInspector]
    public bool keyDoor;

    [SerializeField]
    Renderer _renderer;
    [SerializeField]
    Color normalColor, invisibleColor, colorOutline;
    [SerializeField, Range(0, 5)]
    float outlineHeight;
    [SerializeField]
    float speedChangeColor = 1;
    [SerializeField]
    float speedSound = 1;
    float outline;
    [HideInInspector]
    public bool _invisible, inv;
    Color lastCoor, lastColorShadow, currentOutline;
    float timerInvsible;
    bool activeButton;
    [HideInInspector]
    public bool shadow;
    [SerializeField]
    LayerMask targetMask, maskForBan;
    bool onceShadow = true;
    bool onceHigh = true;
    public Projector soundEffect;
    public GameObject radiusEffect;
    float startShield;
    public AudioListener listener;
    [HideInInspector]
    public Transform targetFire;
    bool tutorial;
    bool shadowBan;

    //Перемещение
    bool fastMove, playMove;
    [SerializeField]
    LineRenderer line;
    [SerializeField]
    LayerMask floorMask;
    NavMeshAgent agent;
    [SerializeField]
    float speedFastMove;
    Vector3[] points;
    int currentPoint;
    [SerializeField]
    ParticleSystem effectMove;
    Vector3 point, hitPoint, lastCorner, lastPosition;
    [SerializeField]
    Material[] _mat;
    float lenghtPath, lenghtValue;
    Vector3 targetPoint;
    GameObject objVector, objVec;
    [SerializeField]
    AudioSource fastSound;

    [HideInInspector]
    public Door _doorHacking;
    [HideInInspector]
    public ConsoleCamera _cameraHacking;

    private void OnEnable()
    {
        // _Update is only called through this delegate. Subscribing here and removing in OnDisable
        // ties noise checks and path preview to the component being enabled, including after Dead
        // disables it.
        TiminigUpdate.myUpdate += _Update;
    }

    private void OnDisable()
    {
        TiminigUpdate.myUpdate -= _Update;
    }

    private void Awake()
    {
        _controller = GetComponent<CharacterController>();
        _animator = GetComponent<PlayerAnimator>();
        agent = GetComponent<NavMeshAgent>();
        instance = this;
        startPosY = transform.position.y;
        _renderer.material.color = normalColor;
        // Needs at least ten entries in capsule, since element 9 becomes the fire target.
        targetFire = capsule[9].transform;
    }

    IEnumerator Start()
    {
        // A stored 0 counts as unset, so the fast move budget defaults to 8 path units.
        if (PlayerSave.GetFloat("FastMoveSpeed") == 0)
        {
            PlayerSave.SetFloat("FastMoveSpeed", 8);
        }

        radiusEffect.SetActive(false);
        live = PlayerSave.GetFloat("PlayerLive");
        timerInvsible = PlayerSave.GetFloat("InvisibleTime");
        startShield = PlayerSave.GetFloat("PlayerShield");
        lenghtValue = PlayerSave.GetFloat("FastMoveSpeed");
        CheckInvisible();
        LevelUI.instance.playerLiveImg.fillAmount = 1;
        for (int i = 0; i < capsule.Length; i++)
        {
            capsule[i].GetComponent<Rigidbody>().isKinematic = true;
        }
        // startShield was just read from the same key, so the shield bar starts full.
        LevelUI.instance.shielPlayer.fillAmount = startShield / PlayerSave.GetFloat("PlayerShield");
        outlineHeight = 5;
        tutorial = SceneManager.GetActiveScene().name == "Tutorial";
        // Helper objects used by CalculateLastPoint and FastPath to hold the cut point and its
        // facing.
        objVector = new GameObject("VectorMove");
        objVec = new GameObject("VecLine");
        yield return new WaitForSeconds(1);
        shadowBan = true;
    }

    void Update()
    {
        // Height is forced back to the spawn height. Because y has already been reset, the range
        // test really checks startPosY, e.g. a spawn at y = 3 reports to BanController once,
        // guarded by onceHigh.
        if (startPosY != transform.position.y)
        {
            transform.position = new Vector3(transform.position.x, startPosY, transform.position.z);
            if (transform.position.y > 2f || transform.position.y < -1f)
            {
                if (onceHigh)
                {
                    BanController.Set(BanController.Type.Player_high, 2);
                }                    

                onceHigh = false;
            }
        }
        if (FallowCamera.instance.target == transform)
        {
            // Turns toward input only while the camera follows the player, and not during an
            // attack, the throw state (4) or a pending throw. In the drag state (2) the player
            // faces away from the input.
            if (Joystik.InputJoystik(false) != Vector3.zero && !_animator.attack && _animator.CurrentAnim() != 4 && !currentThrow)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(_animator.CurrentAnim() == 2 ? -Joystik.InputJoystik(true) : Joystik.InputJoystik(false)), Time.deltaTime * speedRotation);
                if (!_invisible)
                {
                    // The noise radius eases toward joystick speed times PlayerDeltaSound, e.g.
                    // full stick with a factor of 3 heads for 3. Standing still eases it toward 0.
                    soundEffect.orthographicSize = Mathf.Lerp(soundEffect.orthographicSize, Joystik.Speed() * PlayerSave.GetFloat("PlayerDeltaSound"), Time.deltaTime * speedSound);
                }
            }
            else
            {
                soundEffect.orthographicSize = Mathf.Lerp(soundEffect.orthographicSize, 0, Time.deltaTime * speedSound);
            }
        }
        else
        {
            // While the camera follows something else, the walk blend is zeroed and the noise
            // radius decays.
            _animator.SetSpeed();
            soundEffect.orthographicSize = Mathf.Lerp(soundEffect.orthographicSize, 0, Time.deltaTime * speedSound);
        }

        if (target != null && _animator.attack)
        {
            Vector3 _forvard = target.position - transform.position;
            // Faces the attack target, then keeps only yaw so the body stays upright.
            transform.rotation = Quaternion.LookRotation(_forvard);
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
        }

        if (targetDrag != null && dragBody)
        {
            // Pins the held body part to the arm every frame and lets its ragdoll react to the
            // pull.
            targetDrag.position = arm.position;
            targetDrag.transform.root.gameObject.GetComponent<RagdollManager>().DragBody(arm, targetDrag.gameObject.GetComponent<Rigidbody>());
        }

        // The invisibility timer counts down, and the on-screen countdown shows only while inv is
        // on. Once it drops below 0 with activeButton set, calling Invisible toggles invisibility
        // off.
        if (timerInvsible >= 0)
        {
            timerInvsible -= Time.deltaTime;
            if (inv)
            {
                CanvasFallow.instance.CreateInvisible(transform, PlayerSave.GetFloat("InvisibleTime"), timerInvsible, LocalizationManager.GetWord("Game_Invisible"), -40, !_invisible);
            }            
        }
        else
        {
            if (activeButton)
            {
                Invisible();
            }            
        }

        if (Joystik.Speed() > 0.01f)
        {
            // Any joystick movement above 0.01 hides the timer bomb button.
            LevelMenu.instance.SetButtonTimerBomb(false, 0);
        }

        ColorInvisible(_invisible);

        #region Перемещение
        if (playMove)
        {
            // Glide stepping: a point counts as reached within 0.5 units. After the last one the
            // normal material, colliders and effect return.
            if (Vector3.Distance(points[currentPoint], transform.position) < 0.5f)
            {
                currentPoint++;
                if (currentPoint >= points.Length)
                {
                    _renderer.material = _mat[0];
                    playMove = false;
                    SetCollider(true);
                    effectMove.Stop();
                }
            }
            else
            {
                
                transform.rotation = Quaternion.LookRotation(points[currentPoint] - transform.position);
                // Step length scales with lenghtPath, so a glide takes about 1/speedFastMove
                // seconds regardless of distance, e.g. about 0.5 s when speedFastMove is 2 for
                // either a 3- or 8-unit path.
                transform.position = Vector3.MoveTowards(transform.position, points[currentPoint], Time.deltaTime * speedFastMove * lenghtPath);
                
            }
        }
        #endregion
    }

    public void _Update()
    {
        SizeSphereSound(soundEffect.orthographicSize);
        if (shadowBan)
        {
        }

        FastPath();
    }

    void SizeSphereSound(float _size)
    {
        // Sphere radius is the projector size minus 0.5, e.g. size 3 reaches 2.5 units.
        Collider[] col = Physics.OverlapSphere(transform.position, _size - 0.5f, targetMask);
        for (int i = 0; i < col.Length; i++)
        {
            if (col[i].GetComponent<EnemyController>() != null)
            {
                // Each enemy in range is sent toward the player's position and adds sound-wave
                // score on every _Update call it stays inside.
                col[i].GetComponent<EnemyController>().Find(transform.position, 6);
                ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.SoundWave);
            }
        }
    }

    #region Атака

    public void Attack(int type)
    {
        // Resets the rate that Move may have lowered, so the attack clip plays at full speed even
        // with no target.
        _animator._animator.speed = 1;
        if (target != null)
        {
            // Only type 1 kills the target, after 0.9 s. All types play the hit sound after 0.4 s,
            // and only when a target exists.
            if (type == 1)
            {
                StartCoroutine(DeadOffset(0.9f, type));
            }
            StartCoroutine(DeadSound(0.4f));
            _animator.Attack(type);
        }
    }

    IEnumerator DeadSound(float t)
    {
        yield return new WaitForSeconds(t);
        AudioManager.Play("AttackBack");
    }

    IEnumerator DeadOffset(float t, int _type)
    {
        print("Dead");
        yield return new WaitForSeconds(t);
        if (target != null)
        {
            // Flags a kill from behind before calling Dead.
            target.gameObject.GetComponent<EnemyController>().deadForBack = true;
            target.gameObject.GetComponent<EnemyController>().Dead();
        }
        // Clears the target whether or not the kill happened, which also hides the attack button.
        TargetAttack(null);
    }

    public void TargetAttack(Transform _target)
    {
        target = _target;
        LevelUI.instance.buttonAttack.SetActive(_target ? true : false);
    }
    #endregion

    #region Перетаскивание тела
    public void PointDrag(List<Transform> _point)
    {
        // Picks the candidate nearest the arm as the part to drag.
        targetDrag = GetClosest(_point);
    }

    public void DragBody()
    {
        // Toggling the drag makes the player's capsules triggers while a body is held and hides
        // the fast move button.
        dragBody = dragBody ? false : true;
        _animator.DragBody(dragBody);
        if (!dragBody)
        {
            targetDrag = null;
        }
        for (int i = 0; i < capsule.Length; i++)
        {
            capsule[i].isTrigger = dragBody;
        }
        LevelUI.instance.butFastMove.SetActive(!dragBody);
    }

    /// <summary>
    /// Drops a held body, if any, by toggling the drag off.
    /// </summary>
    public void Annihilator()
    {
        if (dragBody)
        {
            DragBody();
        }
    }
    #endregion

    #region Камни

    public void OpenThrow(bool _open, int _type)
    {
        trajectory.TrajectoryGrenade(_open, _type, PlayerSave.GetFloat("GrenadeRadius_" + _type));
    }

    public void Throw()
    {
        // Ignored while the throw state is still playing. currentThrow blocks turning until
        // ThrowEvent releases the grenade and clears it.
        if (instance.isAnimationThrow())
        {
            return;
        }
        currentThrow = true;
        _animator.Throw(1);
        trajectory.SetTarget();
        ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.UsedGrenade);
    }

    public void ThrowEvent()
    {
        trajectory.ThrowGrenade();
        currentThrow = false;
    }
    #endregion

    #region Игрок
    public void PlayerLive(float power)
    {
        if (tutorial)
        {
            return;
        }
        // Damage drains the shield first. Once the shield is negative, the full hit also comes off
        // health, not just the excess: shield 10 and a hit of 15 leave shield −5 and take 15 from
        // health. Death needs health below 0, so exactly 0 survives.
        startShield -= power;

        LevelUI.instance.shielPlayer.fillAmount = startShield / PlayerSave.GetFloat("PlayerShield");

        if (startShield < 0)
        {
            live -= power;
            LevelUI.instance.playerLiveImg.fillAmount = live / PlayerSave.GetFloat("PlayerLive");
            if (live < 0)
            {
                Dead();
            }
        }
    }

    public void SetLastColor()
    {
        // Red makes lastCoor differ from the material colour, so ColorInvisible resumes fading on
        // the next frame.
        lastCoor = Color.red;
    }

    public void Invisible()
    {
        SetLastColor();
        // Toggles invisibility. When turning on, it takes one charge from the first inventory cell
        // (cell count depends on VIP) that holds any.
        inv = inv ? false : true;

        _invisible = inv;
        activeButton = _invisible;

        if (_invisible)
        {
            bool searching = true;
            int usedCell = -1;
            LevelUI.instance.buttonInvisible.SetActive(false);
            for (int i = 0; i < (PlayerSave.GetInt("VIP") == 1 ? ControlGame.cellVip : ControlGame.cell); i++)
            {
                if (PlayerSave.GetInt("InventaryPlayer_Invisible_" + i) > 0 && searching)
                {
                    PlayerSave.SetInt("InventaryPlayer_Invisible_" + i, PlayerSave.GetInt("InventaryPlayer_Invisible_" + i) - 1);
                    usedCell = i;
                    searching = false;
                }
            }

            // Empties the cell's item slot once its charge count reaches 0. If no cell had a
            // charge, usedCell is still −1 and these keys end in "-1".
            if (PlayerSave.GetInt("InventaryPlayer_Invisible_" + usedCell) <= 0)
            {
                PlayerSave.SetInt("InventaryPlayer_Invisible_" + usedCell, 0);
                PlayerSave.SetString("InventaryPlayer_" + usedCell, string.Empty);
                print("Set null invisible");
            }

            // Restarts the countdown at full duration, then writes the inventory change to file.
            timerInvsible = PlayerSave.GetFloat("InvisibleTime");
            ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.UseInvisible);
            PlayerSaveFile.SaveFile();

            Analytics.CustomEvent("Use invisible with time: " + timerInvsible, new Dictionary<string, object>());

            if (tutorial)
            {
                Analytics.CustomEvent("Tutorial: Used invisible", new Dictionary<string, object>());
            }
        }
        else
        {
            // Turning off removes the countdown and refreshes the button from what remains in
            // inventory.
            CanvasFallow.instance.DestroyInvisible();
            CheckInvisible();
        }
    }

    public void CheckInvisible()
    {
        // The invisibility button shows the charge count of the first non-empty cell and stays
        // hidden when every cell is empty.
        bool searching = true;
        LevelUI.instance.buttonInvisible.SetActive(false);

        for (int i = 0; i < (PlayerSave.GetInt("VIP") == 1 ? ControlGame.cellVip : ControlGame.cell); i++)
        {
            if (PlayerSave.GetInt("InventaryPlayer_Invisible_" + i) > 0 && searching)
            {
                LevelUI.instance.buttonInvisible.SetActive(true);
                LevelUI.instance.buttonInvisible.transform.Find("Image").transform.Find("Text").gameObject.GetComponent<UnityEngine.UI.Text>().text = PlayerSave.GetInt("InventaryPlayer_Invisible_" + i).ToString();
                searching = false;
            }
        }
    }

    void ColorInvisible(bool invisible)
    {
        // Fading runs only while the colour is still changing. Once the lerp settles on the exact
        // target colour it stops until SetLastColor forces a restart.
        if (lastCoor != _renderer.material.color)
        {
            lastCoor = _renderer.material.color;
            if (invisible)
            {
                _renderer.material.color = Color.Lerp(_renderer.material.color, invisibleColor, Time.deltaTime * speedChangeColor);
                outline = Mathf.Lerp(outline, outlineHeight, Time.deltaTime * speedChangeColor);
                _renderer.material.SetFloat("_Outline", outline);
                _renderer.material.SetColor("_OutlineColor", colorOutline);
                // While invisible, the noise radius is also pulled toward 0 each frame.
                soundEffect.orthographicSize = Mathf.Lerp(soundEffect.orthographicSize, 0, Time.deltaTime * speedSound);
            }
            else if (!shadow)
            {
                _renderer.material.color = Color.Lerp(_renderer.material.color, normalColor, Time.deltaTime * speedChangeColor);
                outline = Mathf.Lerp(outline, 0f, Time.deltaTime * speedChangeColor);
                _renderer.material.SetFloat("_Outline", outline);
            }
        }
    }

    public void SetColorShadow()
    {
        lastColorShadow = Color.green;
        currentOutline = Color.black;
    }
    #endregion

    public bool isAnimationThrow()
    {
        return _animator._animator.GetCurrentAnimatorStateInfo(0).IsName("throw");
    }

    void Dead()
    {
        // Hands the body to physics: animation and movement are disabled, and the capsules turn
        // solid and non-kinematic. Disabling this component also ends Update and _Update.
        gameObject.GetComponent<Animator>().enabled = false;
        _animator.enabled = false;
        gameObject.GetComponent<CharacterController>().enabled = false;
        for (int i = 0; i < capsule.Length; i++)
        {
            capsule[i].isTrigger = false;
            capsule[i].GetComponent<Rigidbody>().isKinematic = false;
        }
        LevelMenu.instance.DeadPlayer();
        this.enabled = false;
    }

    #region Перемещение

    public void SetFastMove(bool value)
    {
        // The fast move bar shows the remaining budget as a fraction of the saved maximum, e.g. 3
        // of 8 → 0.375.
        LevelUI.instance.SetImgFast(lenghtValue / PlayerSave.GetFloat("FastMoveSpeed"), true);
        fastMove = value;
        agent.enabled = value;
        if (!value)
        {
            line.enabled = false;
        }
        else
        {
            LevelUI.instance.buttonFastMove.SetActive(false);
        }
        // Aiming runs at half speed. SlowAudio matches every cached source's pitch to it.
        Time.timeScale = value ? 0.5f : 1;
        SlowAudio();

        Analytics.CustomEvent("Fast move: " + (value ? "Open" : "Close"), new Dictionary<string, object>());
    }

    void FastPath()
    {
        float _length = lenghtValue;

        RaycastHit hit;
        NavMeshHit hitNav = new NavMeshHit();
        // Previews only while the mouse is held, fast move is open, no glide is running and at
        // least 0.01 of budget remains. The ray goes from the camera through the screen point
        // projected 2000 units deep and must hit floorMask.
        if (Input.GetMouseButton(0) && fastMove && !playMove && lenghtValue >= 0.01f && 
            Physics.Raycast(Camera.main.transform.position, Camera.main.ScreenToWorldPoint( Input.mousePosition + new Vector3(0, 0, 2000)) - Camera.main.transform.position, out hit, 2000, floorMask))
        {
            // Snaps the floor hit to the nearest NavMesh point within 5 units, using area mask 1.
            NavMesh.SamplePosition(hit.point, out hitNav, 5, 1);
            hitPoint = hit.point;
            LevelUI.instance.buttonFastMove.SetActive(true);
            // A path within budget is used whole. A longer one is cut by CalculateLastPoint, and
            // objVector is placed at the start of the segment where the budget ran out, facing
            // lastPosition.
            if (CalculateLenghtPath(hitNav.position) < _length)
            {
                agent.SetDestination(hitNav.position);
                agent.isStopped = true;
                CalculatePath(hitNav.position);
            }
            else
            {
                objVector.transform.position = CalculateLastPoint(hitNav.position, _length);
                
                objVector.transform.rotation = Quaternion.LookRotation(lastPosition - objVector.transform.position);
                agent.SetDestination(targetPoint);
                agent.isStopped = true;
            }
            // Shows the budget left after this path, e.g. (8 − 5) / 8.
            LevelUI.instance.SetImgFast((lenghtValue - lenghtPath) / PlayerSave.GetFloat("FastMoveSpeed"), false);
        }
    }

    public void PlayMove()
    {
    }

    public void PlayMoveVar()
    {
        Time.timeScale = 1;
        fastSound.Play();

        // Starts a glide along the points built by the last preview. The budget shrinks by the
        // previewed length, e.g. 8 − 5 leaves 3.
        point = points[points.Length - 1];
        _renderer.material = _mat[2];
        effectMove.Play();
        currentPoint = 0;
        LevelMenu.instance.SetFastMove(false);
        // Colliders and the CharacterController are off for the whole glide and return when Update
        // reaches the last point.
        SetCollider(false);
        playMove = true;
        lenghtValue -= lenghtPath;
        SlowAudio();

        LevelUI.instance.SetImgFast(lenghtValue / PlayerSave.GetFloat("FastMoveSpeed"), true);
        Analytics.CustomEvent("Fast move: Use", new Dictionary<string, object>());

        // Any door or camera being hacked is exited as the glide begins.
        if (_doorHacking != null)
        {
            _doorHacking.Exit();
        }
        if (_cameraHacking != null)
        {
            _cameraHacking.Exit();
        }
    }

    void SetCollider(bool value)
    {
        for (int i = 0; i < capsule.Length; i++)
        {
            capsule[i].enabled = value;
        }
        playerEvent.enabled = value;
        _controller.enabled = value;
    }

    List<AudioSource> _audio = new List<AudioSource>();

    /// <summary>
    /// Collects every AudioSource in the scene on first use only, so sources created later are not
    /// re-pitched. Destroyed ones are skipped.
    /// </summary>
    void SlowAudio()
    {
        if (_audio.Count == 0)
        {
            AudioSource[] _audioSceane = FindObjectsOfType<AudioSource>();
            for (int i = 0; i < _audioSceane.Length; i++)
            {
                _audio.Add(_audioSceane[i]);
            }
        }

        

        for (int i = 0; i < _audio.Count; i++)
        {
            if (_audio[i] != null)
            {
                _audio[i].pitch = Time.timeScale;
            }
        }
    }

    /// <summary>
    /// Sums straight segments from the current position through every corner to the target, e.g.
    /// segments of 3 and 4 give 7. Also stores the result in lenghtPath, which PlayMoveVar and the
    /// glide speed read.
    /// </summary>
    float CalculateLenghtPath(Vector3 targetPos)
    {
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(targetPos, path);

        Vector3[] points = new Vector3[path.corners.Length + 2];
        points[0] = transform.position;
        points[points.Length - 1] = targetPos;
        for (int i = 0; i < path.corners.Length; i++)
        {
            points[i + 1] = path.corners[i];
        }

        float len = 0;
        for (int i = 0; i < points.Length - 1; i++)
        {
            len += Vector3.Distance(points[i], points[i + 1]);
        }
        lenghtPath = len;
        return len;
    }

    /// <summary>
    /// Copies the NavMesh corners into points and the line. The loop overwrites the first and last
    /// entries set just before it, so both end up equal to the corners.
    /// </summary>
    void CalculatePath(Vector3 targetPos)
    {
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(targetPos, path);

        points = new Vector3[path.corners.Length];
        line.positionCount = path.corners.Length;
        points[0] = transform.position;
        points[points.Length - 1] = targetPos;
        line.SetPosition(0, transform.position);
        line.SetPosition(points.Length - 1, targetPos);
        for (int i = 0; i < path.corners.Length; i++)
        {
            points[i] = path.corners[i];
            line.SetPosition(i, points[i]);
        }
        line.enabled = true;
    }

    /// <summary>
    /// Cuts a path to the budget. It sums corner-to-corner lengths until the total reaches
    /// maxLenght, counting kept points in point and recording the remaining segments in
    /// indexLenghtStart. lenghtPath is capped at the budget.
    /// </summary>
    Vector3 CalculateLastPoint(Vector3 targetPos, float maxLenght)
    {
        NavMeshPath path = new NavMeshPath();
        agent.CalculatePath(targetPos, path);

        Vector3[] points = new Vector3[path.corners.Length + 1];
        points[points.Length - 1] = targetPos;
        for (int i = 0; i < path.corners.Length; i++)
        {
            points[i] = path.corners[i];
        }

        float len = 0;
        List<int> indexLenghtStart = new List<int>();
        int point = 1;
        for (int i = 0; i < points.Length - 1; i++)
        {
            if (len < maxLenght)
            {
                len += Vector3.Distance(points[i], points[i + 1]);
                point++;
            }
            else
            {
                // With segments 5, 4 and 3 against a budget of 8, the sum reaches 9 after two
                // segments. The third loop pass records index 1, the start of the segment that
                // crossed the budget.
                indexLenghtStart.Add(i - 1);
                continue;
            }
        }

        lenghtPath = len > maxLenght ? maxLenght : len;

        line.positionCount = point;
        this.points = new Vector3[point];
        this.points[0] = transform.position;
        for (int i = 0; i < point - 1; i++)
        {
            line.SetPosition(i, points[i]);
            this.points[i] = line.GetPosition(i);
        }
        line.SetPosition(0, transform.position);

        Vector3 lastPos = Vector3.zero;

        if (indexLenghtStart.Count > 0)
        {
            lastPos = points[indexLenghtStart[0]];
            lastPosition = indexLenghtStart.Count > 1 ? points[indexLenghtStart[1]] : targetPos;
            // Here newLenght is at most 0. The end point is lastPosition moved back by the
            // overshoot along objVector's forward, e.g. overshoot 1 puts it 1 unit behind
            // lastPosition.
            float newLenght = maxLenght - len;
            targetPoint = lastPosition - newLenght * -objVector.transform.forward;
        }
        else
        {
            targetPoint = targetPos;
            // When the whole path fits, the end is the target and the returned point is the
            // second-to-last corner, which needs at least two corners.
            lastPos = path.corners[path.corners.Length - 2];
        }

        line.SetPosition(point - 1, targetPoint);
        this.points[point - 1] = targetPoint;
        line.enabled = true;

        return lastPos;
    }
    #endregion

    /// <summary>
    /// Returns the transform nearest the arm, or null for an empty list. On a tie, the earlier
    /// entry wins.
    /// </summary>
    public Transform GetClosest(List<Transform> targets)
    {
        Transform closest = null;
        float minDist = Mathf.Infinity;
        int nums = 0;
        Vector3 position = arm.position;
        foreach (Transform t in targets)
        {
            float dist = Vector3.Distance(t.position, position);
            if (dist < minDist)
            {
                closest = t;
                minDist = dist;
            }
            nums++;
        }
        return closest;
    }
}
