/*
 * Moves the camera by easing it toward hidden helper transforms rather than placing it directly.
 * In Game and TestBase modes, Update rebuilds a player pose and a drone pose from the followed
 * object's ground position. LateUpdate then eases the camera toward whichever pose matches target,
 * or toward a finger pose while finger is set. In Menu, ChangeBase and WatchBase modes the player
 * pose is an overhead view that Move pans inside border. A two-finger twist read by Calculate
 * orbits the poses, and in ChangeBase a DownClick followed by an UpClick selects base objects by
 * raycast; the static move flag gates orbiting and panning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FallowCamera : MonoBehaviour
{
    /// <summary>
    /// Set to the last instance that ran Awake; other code reaches the camera through it.
    /// </summary>
    public static FallowCamera instance;

    public float distance = 10;
    public float rotX = 50;
    public float offsetY;
    public float rotY;
    /// <summary>
    /// Must be true for DownClick to arm a selection.
    /// </summary>
    [HideInInspector]
    public bool button = true;

    /// <summary>
    /// Degrees of orbit per second for each unit that Calculate returns.
    /// </summary>
    float speedRotArround = 100;
    Vector3 offsetM;
    [SerializeField]
    float speedChange = 1;
    [SerializeField]
    float speedFinger = 1;
    [SerializeField]
    float speedDeltaMouse = 10;
    [SerializeField]
    float speed = 10;
    [HideInInspector]
    public Transform target;
    Camera cam;
    Transform lastTarget;
    /// <summary>
    /// Helper transforms created in Start or SetTargetConsole hold the pose the camera eases
    /// toward; the camera copies one directly only at startup.
    /// </summary>
    Transform playerTarget;
    Transform droneTarget;
    Transform fingerTarget;
    Vector3 dronePos;
    Vector3 playerPos;

    /// <summary>
    /// In Move, x and y bound the panned x coordinate, and w and z bound z (minimum, then maximum).
    /// </summary>
    [Header("Border")]
    [SerializeField]
    private Vector4 border;
    [SerializeField]
    LayerMask layerButton;
    /// <summary>
    /// Set by DownClick on a known button and consumed by UpClick, so a selection needs both a
    /// press and a release on the button layer.
    /// </summary>
    bool openPanel;
    /// <summary>
    /// Seconds accumulated in LateUpdate while following the player, while following the drone, and
    /// while any target exists.
    /// </summary>
    public float timeHumam;
    public float timeDrone;
    public float allTime;
    /// <summary>
    /// While true, LateUpdate ignores target and eases toward fingerTarget instead.
    /// </summary>
    [HideInInspector]
    public bool finger;
    /// <summary>
    /// While true, MoveLevel pans fingerTarget and Update skips twist orbiting.
    /// </summary>
    [HideInInspector]
    public bool fingerMove;

    [SerializeField]
    bool tutorial;

    private void Awake()
    {
        instance = this;
        // Outside the editor the frame rate is 60 when the saved "30FPS" value is 0, and 30
        // otherwise.
        if(!Application.isEditor)Application.targetFrameRate = PlayerSave.GetInt("30FPS", false) == 0 ? 60 : 30;
        cam = GetComponent<Camera>();
        // Resets the static flag, which otherwise keeps its value across scene loads.
        move = true;
    }

    IEnumerator Start()
    {
        if(ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            target = PlayerController.instance.transform;
            lastTarget = target;
            playerTarget = new GameObject("PlayerTargetCamera").transform;
            droneTarget = new GameObject("DroneTargetCamera").transform;
            fingerTarget = new GameObject("FingerTargetCamera").transform;
            playerTarget.position = new Vector3(PlayerController.instance.transform.position.x, 0, PlayerController.instance.transform.position.z);
            // New GameObjects start with identity rotation, so these offsets run along world axes:
            // forward*distance backs off along -Z and up*offsetY raises along Y. A player at
            // (5,1,3) with distance 10 and offsetY 2 gives (5,2,-7), before the rotation below is
            // applied.
            playerTarget.position = playerTarget.position - playerTarget.forward * distance + playerTarget.up * offsetY;
            playerTarget.rotation = Quaternion.Euler(rotX, rotY, 0);
            droneTarget.position = new Vector3(PlayerController.instance.transform.position.x, 0, PlayerController.instance.transform.position.z);
            droneTarget.position = droneTarget.position - droneTarget.forward * distance + droneTarget.up * offsetY;
            droneTarget.rotation = Quaternion.Euler(rotX, rotY, 0);
            // The player's listener starts on and the drone's off; LateUpdate swaps them to follow
            // the target.
            PlayerController.instance.listener.enabled = true;
            DroneController.instance.listener.enabled = false;

            // Snaps once so the first frames don't ease in from where the camera was placed in the
            // scene.
            transform.position = playerTarget.position;
        }
        if(ControlGame._typeGame == ControlGame.TypeGame.Menu || ControlGame._typeGame == ControlGame.TypeGame.WatchBase)
        {
            SetTargetConsole();
        }
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Builds the overhead pose for non-play modes; Start calls it, and since it is public other
    /// code can too. It does nothing in Game and TestBase.
    /// </summary>
    public void SetTargetConsole()
    {
        if (ControlGame._typeGame != ControlGame.TypeGame.Game && ControlGame._typeGame != ControlGame.TypeGame.TestBase)
        {
            playerTarget = new GameObject("PlayerTargetCamera").transform;
            // Reuses a saved "PosControlConsole" position if it isn't zero, otherwise the first
            // room of a BaseObject; the height is always distance.
            if(PlayerSave.GetPosition("PosControlConsole") != Vector3.zero)playerTarget.position = new Vector3(PlayerSave.GetPosition("PosControlConsole").x, distance, PlayerSave.GetPosition("PosControlConsole").z);
            else
            {
                Transform t = FindObjectOfType<BaseObject>().room[0].transform;
                playerTarget.position = new Vector3(t.position.x, distance, t.position.z);
            }
            // With identity rotation this shifts 6 back along -Z and 4 along +X: a saved (10,0,20)
            // with distance 10 becomes (14,10,14).
            playerTarget.position = playerTarget.position - playerTarget.forward * 6 + playerTarget.right * 4;
            // Pitch is left at 0 here; LateUpdate overwrites it with rotX every frame.
            playerTarget.rotation = Quaternion.Euler(0, rotY, 0);
            transform.position = playerTarget.position;
        }
    }

    /// <summary>
    /// Runs after Update has rebuilt the poses, so the camera eases toward this frame's pose.
    /// </summary>
    void LateUpdate()
    {
        if(ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase) {
            if (!finger)
            {
                if (target != null)
                {
                    if (DroneController.instance != null && DroneController.instance.transform == target)
                    {
                        // Lerp with t = deltaTime*speedChange*10 works as exponential smoothing.
                        // At 60 fps with speedChange 1, t is about 0.17, so the camera covers
                        // about a sixth of the remaining gap each frame. A t above 1 is clamped,
                        // which snaps the camera.
                        transform.position = Vector3.Lerp(transform.position, droneTarget.position, Time.deltaTime * speedChange * 10);
                        timeDrone += Time.deltaTime;
                        PlayerController.instance.listener.enabled = false;
                        DroneController.instance.listener.enabled = true;
                    }
                    if (PlayerController.instance.transform == target)
                    {
                        transform.position = Vector3.Lerp(transform.position, playerTarget.position, Time.deltaTime * speedChange * 10);
                        // Keeps the finger pose on the player view, so turning finger on starts
                        // panning from where the camera already is.
                        fingerTarget.position = playerTarget.position;
                        timeHumam += Time.deltaTime;
                        PlayerController.instance.listener.enabled = true;
                        DroneController.instance.listener.enabled = false;
                    }
                    // Counts every frame that has a target, including targets that are neither the
                    // player nor the drone.
                    allTime += Time.deltaTime;
                }
            }
            else
            {
                // Finger mode uses speedFinger and its own pose, and leaves listeners and timers
                // unchanged.
                transform.position = Vector3.Lerp(transform.position, fingerTarget.position, Time.deltaTime * speedFinger);
            }
        }
        else if((ControlGame._typeGame == ControlGame.TypeGame.Menu ||
            ControlGame._typeGame == ControlGame.TypeGame.ChangeBase || ControlGame._typeGame == ControlGame.TypeGame.WatchBase))
        {
            // Null until SetTargetConsole has run; until then the camera is left where it is.
            if(playerTarget != null)
            {
                transform.position = Vector3.Lerp(transform.position, playerTarget.position, Time.deltaTime * speedFinger);
                // Only pitch is overwritten; the yaw built up by orbiting is kept.
                playerTarget.rotation = Quaternion.Euler(rotX, playerTarget.eulerAngles.y, playerTarget.eulerAngles.z);
                // The pivot sits distance ahead along the view plus offsetY up, so a twist swings
                // the view around the spot being looked at.
                posRotaCamera = playerTarget.position + playerTarget.forward * distance + playerTarget.up * offsetY;
                if (move)
                {
                    // Calculate returns 0 when there is no moving two-finger touch, so no orbit
                    // happens then.
                    playerTarget.RotateAround(posRotaCamera, Vector3.up, Calculate() * speedRotArround * Time.deltaTime);
                    transform.rotation = Quaternion.Lerp(transform.rotation, playerTarget.rotation, Time.deltaTime * speedFinger);
                }
            }
        }
    }
	
    /// <summary>
    /// In play modes, rebuilds the followed pose each frame; LateUpdate then moves the camera
    /// toward it.
    /// </summary>
    void Update()
    {
        if(ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            if (target == PlayerController.instance.transform)
            {
                playerTarget.position = new Vector3(PlayerController.instance.transform.position.x, 0, PlayerController.instance.transform.position.z);
                // Unlike in Start, the offset now uses the pose's current rotation, so the camera
                // stays behind the player along the orbited heading.
                playerTarget.position = playerTarget.position - playerTarget.forward * distance + playerTarget.up * offsetY;
                playerTarget.rotation = Quaternion.Euler(rotX, playerTarget.eulerAngles.y, playerTarget.eulerAngles.z);

                // Adding forward*distance back cancels the backward offset, which leaves the pivot
                // above the player's ground point (by twice offsetY when pitch is unchanged), so
                // orbiting circles the player.
                posRotaCamera = playerTarget.position + playerTarget.forward * distance + playerTarget.up * offsetY;

                if (move)
                {
                    if (!fingerMove)
                    {
                        // Both poses turn by the same angle, computed again from the same frame's
                        // touches, so switching between player and drone keeps the heading.
                        playerTarget.RotateAround(posRotaCamera, Vector3.up, Calculate() * speedRotArround * Time.deltaTime);
                        droneTarget.RotateAround(posRotaCamera, Vector3.up, Calculate() * speedRotArround * Time.deltaTime);
                    }
                    // Rotation keeps easing even while fingerMove blocks orbiting.
                    transform.rotation = Quaternion.Lerp(transform.rotation, playerTarget.rotation, Time.deltaTime * speedFinger);
                }
            }
            // The same rebuild for the drone, guarded because the drone and its pose may not
            // exist.
            if(DroneController.instance != null && droneTarget != null && target == DroneController.instance.transform) {
                droneTarget.position = new Vector3(DroneController.instance.transform.position.x, 
                    0, DroneController.instance.transform.position.z);
                droneTarget.position = droneTarget.position - droneTarget.forward * distance + droneTarget.up * offsetY;
                droneTarget.rotation = Quaternion.Euler(rotX, droneTarget.eulerAngles.y, droneTarget.eulerAngles.z);

                posRotaCamera = droneTarget.position + droneTarget.forward * distance + droneTarget.up * offsetY;

                if (move)
                {
                    if (!fingerMove)
                    {
                        droneTarget.RotateAround(posRotaCamera, Vector3.up, Calculate() * speedRotArround * Time.deltaTime);
                        playerTarget.RotateAround(posRotaCamera, Vector3.up, Calculate() * speedRotArround * Time.deltaTime);
                    }
                    transform.rotation = Quaternion.Lerp(transform.rotation, droneTarget.rotation, Time.deltaTime * speedFinger);
                }
            }
            // The q key sets timeScale to 0 when it is 1, and to 1 from any other value.
            if(Input.GetKeyDown("q")) { Time.timeScale = Time.timeScale == 1 ? 0 : 1; }
        }
    }

    /// <summary>
    /// Pans the overhead pose; ignored in play modes and while move is false.
    /// </summary>
    public void Move(Vector2 posDelta)
    {
        if ((ControlGame._typeGame == ControlGame.TypeGame.Game || !move) || ControlGame._typeGame == ControlGame.TypeGame.TestBase) return;

        // Translate works in the pose's local axes and the delta is negated, so the view moves
        // opposite to the drag, as when dragging a map.
        playerTarget.Translate(Vector3.right * -posDelta.x * speed);
        playerTarget.Translate(Vector3.forward * -posDelta.y * speed);

        // Keeps x within border.x..border.y and z within border.w..border.z, and pins the height
        // to distance. For example, a border of (-20,20,30,-30) limits x to -20..20 and z to
        // -30..30.
        playerTarget.position = new Vector3(Mathf.Clamp(playerTarget.position.x, border.x, border.y),
            distance, Mathf.Clamp(playerTarget.position.z, border.w, border.z));
    }

    /// <summary>
    /// Pan box for the finger pose, filled in by StartMove.
    /// </summary>
    float maxX;
    float minX;
    float maxZ;
    float minZ;

    /// <summary>
    /// Pans the finger pose only when finger and fingerMove are both set, clamped to the box from
    /// StartMove.
    /// </summary>
    public void MoveLevel(Vector2 posDelta)
    {
        if (finger && fingerMove)
        {
            fingerTarget.Translate(Vector3.right * -posDelta.x * speed);
            fingerTarget.Translate(Vector3.forward * -posDelta.y * speed);

            fingerTarget.position = new Vector3(Mathf.Clamp(fingerTarget.position.x, minX, maxX),
            distance, Mathf.Clamp(fingerTarget.position.z, minZ, maxZ));
        }

        // In ChangeBase, a delta shorter than 3 clears openPanel, so the next UpClick selects
        // nothing.
        if(ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && posDelta.magnitude < 3)
        {
            openPanel = false;
        }
    }

    /// <summary>
    /// Must run before MoveLevel pans: until it does, all four bounds are 0 and the finger pose is
    /// pinned to x 0 and z 0.
    /// </summary>
    public void StartMove()
    {
        if (finger)
        {
            if (tutorial) { FirstTutorial.instance.twoFingerPanel.SetActive(false); }
            Vector3 playerPos = PlayerController.instance.transform.position;
            playerPos.y = 10;
            // The half-size is the saved "RadiusPlayerGrenade" plus 1: a player at (4,y,-2) with
            // radius 5 allows x in -2..10 and z in -8..4.
            float radGrenade = PlayerSave.GetFloat("RadiusPlayerGrenade", false) + 1;
            maxX = playerPos.x + radGrenade;
            minX = playerPos.x - radGrenade;
            maxZ = playerPos.z + radGrenade;
            minZ = playerPos.z - radGrenade;
        }
    }
    /// <summary>
    /// In ChangeBase with button set, arms openPanel when the pointer ray hits one of the listed
    /// button objects on layerButton.
    /// </summary>
    public void DownClick()
    {
        RaycastHit hit;
        // The ray runs from the camera toward the screen point 2000 units deep under the mouse,
        // and is limited to 2000 units and to layerButton.
        if ((ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && button) 
            && Physics.Raycast(transform.position, cam.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 2000)) - transform.position, 
            out hit, 2000, layerButton))
        {
            if (hit.collider.gameObject.name == "ButtonConsole" ||
                hit.collider.gameObject.name == "CameraConBut" ||
                hit.collider.gameObject.name == "TurretButton" ||
                hit.collider.gameObject.name == "ServerButton" ||
                hit.collider.gameObject.name == "GeneratorButton" ||
                hit.collider.gameObject.name == "TeleportButton" ||
                hit.collider.gameObject.name == "CameraButton" ||
                hit.collider.gameObject.name == "EnemyButton" ||
                hit.collider.gameObject.name == "BarExButton" ||
                hit.collider.gameObject.name == "BarButton" ||
                hit.collider.gameObject.name == "LaserButton" ||
                hit.collider.gameObject.name == "PillarButton")
            {
                openPanel = true;
            }
        }
    }

    /// <summary>
    /// Completes a press begun in DownClick by raycasting again on release; the object under the
    /// pointer at release decides the action, and it may differ from the one pressed.
    /// </summary>
    public void UpClick()
    {
        if (!openPanel) return;

        RaycastHit hit;
        if (Physics.Raycast(transform.position, cam.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 2000)) - transform.position,
            out hit, 2000, layerButton))
        {
            if (hit.collider.gameObject.name == "ButtonConsole")
            {
                if(ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    // Selects the button's parent, passing along the button's ObjectImgPosition.
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
            }
            if (hit.collider.gameObject.name == "CameraConBut")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Console camera");
            }
            if (hit.collider.gameObject.name == "TurretButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Turret");
            }
            if (hit.collider.gameObject.name == "ServerButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Server");
            }
            if (hit.collider.gameObject.name == "GeneratorButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Generator");
            }
            if (hit.collider.gameObject.name == "TeleportButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Teleport");
            }
            if (hit.collider.gameObject.name == "CameraButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Camera");
            }
            if (hit.collider.gameObject.name == "EnemyButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    // Enemy buttons also set the patrol flag before selecting.
                    PositionObject.instance.enemyPatrolStart = true;
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Enemy");
            }
            if (hit.collider.gameObject.name == "BarExButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Barrel explosion");
            }
            if (hit.collider.gameObject.name == "BarButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Barrel ");
            }
            if (hit.collider.gameObject.name == "LaserButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Laser ");
            }
            if (hit.collider.gameObject.name == "PillarButton")
            {
                if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
                {
                    PositionObject.instance.SelectObject(hit.collider.transform.parent.transform, 
                        hit.collider.gameObject.GetComponent<ObjectImgPosition>(), true);
                }
                Debug.Log("Pillar");
            }


        }
        // Cleared whether or not anything was hit, so each press selects at most once.
        openPanel = false;
    }

    /// <summary>
    /// Static, so it is shared by all instances and read by Move and the orbit code; Awake resets
    /// it to true.
    /// </summary>
    public static bool move = true;

    /// <summary>
    /// pinchTurnRatio scales the change in degrees; the minimum thresholds of 0 let any non-zero
    /// change through.
    /// </summary>
    private const float pinchTurnRatio = Mathf.PI / 2;
    private const float minTurnAngle = 0;
    private const float pinchRatio = 1;
    private const float minPinchDistance = 0;
    private const float panRatio = 1;
    private const float minPanDistance = 0;

    /// <summary>
    /// Results of the last Calculate call; they are reset at its start and left public for other
    /// code.
    /// </summary>
    public static float turnAngleDelta;
    public static float turnAngle;
    public static float pinchDistanceDelta;
    public static float pinchDistance;

    Vector3 posRotaCamera;

    /// <summary>
    /// Measures this frame's two-finger twist and returns it negated and scaled; it returns 0
    /// unless there are exactly two touches and at least one has moved.
    /// </summary>
    float Calculate()
    {
        pinchDistance = pinchDistanceDelta = 0;
        turnAngle = turnAngleDelta = 0;

        if (Input.touchCount == 2)
        {
            Touch tZero = Input.touches[0];
            Touch tOne = Input.touches[1];
            if (tZero.phase == TouchPhase.Moved || tOne.phase == TouchPhase.Moved)
            {
                pinchDistance = Vector2.Distance(tZero.position, tOne.position);
                // Subtracting deltaPosition recovers where each finger was on the previous frame.
                float prevPinchDistance = Vector2.Distance(tZero.position - tZero.deltaPosition, tOne.position - tOne.deltaPosition);

                pinchDistanceDelta = pinchDistance - prevPinchDistance;
                if (Mathf.Abs(pinchDistanceDelta) > minPinchDistance)
                {
                    pinchDistanceDelta *= pinchRatio;
                }
                else
                {
                    pinchDistance = pinchDistanceDelta = 0;
                }

                turnAngle = Angle(tZero.position, tOne.position);
                float prevTurnAngle = Angle(tZero.position - tZero.deltaPosition, tOne.position - tOne.deltaPosition);

                // DeltaAngle wraps around, so moving from 350° to 10° gives 20, not -340.
                turnAngleDelta = Mathf.DeltaAngle(prevTurnAngle, turnAngle);
                if (Mathf.Abs(turnAngleDelta) > minTurnAngle)
                {
                    // For example, if the line between the fingers turns from 0° to 45°, the delta
                    // of 45 becomes about 70.7. Calculate returns -70.7, which Update turns into
                    // -70.7*100*deltaTime degrees of orbit.
                    turnAngleDelta *= pinchTurnRatio;
                }
                else
                {
                    turnAngle = turnAngleDelta = 0;
                }
            }
            // In the Tutorial scene, the first two-finger touch, moved or not, advances the
            // tutorial once; firstRotation keeps it from repeating.
            if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial" && !FirstTutorial.instance.usedScan2 && !FirstTutorial.instance.firstRotation)
            {
                print("Roatation");
                FirstTutorial.instance.CloseRotation();
                Tutorial.Close();
                Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_13"), FirstTutorial.instance.posThrow, -175);
                FirstTutorial.instance.firstRotation = true;
            }
        }

        return -turnAngleDelta;
    }

    /// <summary>
    /// Returns the counter-clockwise angle, 0..360, of the line from pos1 to pos2 against +X;
    /// Vector2.Angle alone gives only 0..180.
    /// </summary>
    private static float Angle(Vector2 pos1, Vector2 pos2)
    {
        Vector2 from = pos2 - pos1;
        Vector2 to = new Vector2(1, 0);

        float result = Vector2.Angle(from, to);
        Vector3 cross = Vector3.Cross(from, to);

        // cross.z equals -from.y, so a downward line gets the reflex angle: from (0,-100) gives
        // 90, which becomes 270.
        if (cross.z > 0)
        {
            result = 360f - result;
        }

        return result;
    }
}
