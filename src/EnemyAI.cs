/*
 * Runs one guard's perception and reactions. Each frame it checks whether the player's fire point
 * or the drone is inside a view cone and range with a clear line; if so the guard fires or melees,
 * if sight is lost it chases, and on arrival it looks around before going back to patrol. _Update
 * handles sight, melee, alarm wandering, arrival checks and spotting disabled fellow guards;
 * _LateUpdate turns the guard toward a heard grenade and decides whether to search for it. The
 * flags see, fire, fireEverySecond, findAfterFire and rotationFind carry state between frames,
 * SeePlayer, the ViewZone coroutine and calls made by nearby guards. Start fills the two-slot
 * target array and enables the agent one second in.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Needs a NavMeshAgent, an EnemyController and an EnemyAnimator on the same object; Awake fetches
/// them and nothing checks them for null.
/// </summary>
public class EnemyAI : MonoBehaviour
{
    /// <summary>
    /// Fire means a target is in sight and the guard engages; Find means it should move to a
    /// position, and SeePlayer acts on that only while see is true.
    /// </summary>
    public enum SeePlayerType
    {
        Fire,
        Find
    }

    private EnemyController controller;
    private EnemyAnimator animator;

    /// <summary>
    /// Public so other components can reach it; Start turns it on after a one-second delay.
    /// </summary>
    [HideInInspector]
    public NavMeshAgent agent;

    /// <summary>
    /// Layers that block sight in every line check here, for targets, grenades and fallen guards.
    /// </summary>
    [SerializeField]
    private LayerMask obstacleMask;
    [SerializeField]
    private LayerMask enemyMask;
    [SerializeField]
    private LayerMask enemyCollider;
    /// <summary>
    /// Only these layers can be hit by the raycast in _LateUpdate that confirms a grenade.
    /// </summary>
    [SerializeField]
    private LayerMask grenadeMask;
    /// <summary>
    /// Set from outside so the next _Update drops the current path once; _Update resets it right
    /// after.
    /// </summary>
    [HideInInspector]
    [Tooltip("Сбрасываем текущий путь")]
    public bool stopPath;
    [HideInInspector]
    [Tooltip("Если игрок попал в зону видимости")]
    public bool debugFire = true;
    [HideInInspector]
    [Tooltip("Когда пришли в точку после огня, после как игрок скрылся")]
    public bool debugPointFindAfterFire = true;
    [HideInInspector]
    [Tooltip("Вращение за целью при стрельбе")]
    public bool debugRotationTarget = true;
    [HideInInspector]
    [Tooltip("Выбор следующей точки при поиске и тревоге")]
    public bool debugRandomPointFind = true;
    public bool debug = false;

    /// <summary>
    /// Slot 0 holds the player's fire point and slot 1 the drone; GetClosest and GetFurther choose
    /// between them by distance every frame.
    /// </summary>
    private Transform[] target = new Transform[2];
    private Vector3 targetPosition;
    /// <summary>
    /// Holds the last alarm destination reached. It is compared with targetPosition so one arrival
    /// does not pick a new point on every frame spent near it.
    /// </summary>
    private Vector3 randomPos;
    /// <summary>
    /// Where the last sound came from. FindSound sets it and _LateUpdate reads it.
    /// </summary>
    private Vector3 soundPos;
    /// <summary>
    /// The facing saved when a sound arrives; BackRotationSound lets _LateUpdate ease back to it.
    /// </summary>
    private Quaternion lastRotation;
    private SeePlayerType seePlayerType;

    /// <summary>
    /// True only on frames where SeePlayer got Fire. _Update clears it before the sight checks, so
    /// other code and other guards read it as "engaging right now".
    /// </summary>
    private bool fireEverySecond;
    /// <summary>
    /// Gates SeePlayer Find. Firing, melee, SoundWave and sound handling set it, and issuing the
    /// chase clears it, so one loss of sight sends exactly one destination.
    /// </summary>
    private bool see = false;
    /// <summary>
    /// Once true, patrol point picking stops, alarm wandering takes over and CheckForDead is
    /// skipped; nothing in this class sets it back to false.
    /// </summary>
    private bool alarm = false;
    /// <summary>
    /// Set when a chase or a walk toward a sound starts; CheckAfterFind clears it on arrival.
    /// </summary>
    private bool findAfterFire = false;
    /// <summary>
    /// Decides whether arriving starts the ViewZone look-around; while it is set, _Update also
    /// picks no new alarm points.
    /// </summary>
    private bool rotationFind = false;
    /// <summary>
    /// True while walking to a heard spot; coming within 1.8 units of it returns the guard to
    /// patrol.
    /// </summary>
    private bool soundFind = false;
    /// <summary>
    /// A sound waiting to be judged in _LateUpdate; each deciding branch clears it.
    /// </summary>
    private bool soundGrenade = false;
    /// <summary>
    /// While true, _LateUpdate eases the body back toward lastRotation.
    /// </summary>
    private bool rotationSound = false;

    /// <summary>
    /// Arms the full engage sequence in SeePlayer. That sequence clears it after one run, so
    /// continued sight only keeps fireEverySecond set. A chase, ViewZone, FindAlarm or SoundWave
    /// arms it again.
    /// </summary>
    private bool fire = true;
    /// <summary>
    /// False while ViewZone runs, so CheckAfterFind cannot start a second look-around on top of it.
    /// </summary>
    private bool viewZone = true;

    /// <summary>
    /// The melee counterpart of fireEverySecond: cleared each frame and set while the visible
    /// player is inside the close range and the wider melee cone.
    /// </summary>
    [HideInInspector]
    public bool smashEverySecond;

    private void OnEnable()
    {
        // Frames come from TiminigUpdate events rather than Unity's Update, so the guard only
        // thinks while enabled and subscribed.
        TiminigUpdate.myUpdate += _Update;
        TiminigUpdate.myLateUpdate += _LateUpdate;
    }

    private void OnDisable()
    {
        // Unsubscribing keeps the static events from calling into a disabled or destroyed guard.
        TiminigUpdate.myUpdate -= _Update;
        TiminigUpdate.myLateUpdate -= _LateUpdate;
    }
    
    private void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        agent.updateRotation = true;

        controller = GetComponent<EnemyController>();
        animator = GetComponent<EnemyAnimator>();

        // Outside the editor logging is turned off and every toggle is forced on. debugFire,
        // debugRotationTarget and debugPointFindAfterFire gate firing, turning and the arrival
        // check, so a build always has them active.
        if (!Application.isEditor)
        {
            debug = false;

            debugFire = true;
            debugPointFindAfterFire = true;
            debugRotationTarget = true;
            debugRandomPointFind = true;
        }

    }

    /// <summary>
    /// Runs as a coroutine so the agent is tuned after the first frame ends and switched on only a
    /// second later; patrol begins at that point.
    /// </summary>
    private IEnumerator Start()
    {
        // The player and drone singletons must already exist when Start runs.
        target[0] = PlayerController.instance.targetFire;
        target[1] = DroneController.instance.transform;

        yield return new WaitForEndOfFrame();

        agent.acceleration = 100;
        agent.updateRotation = true;

        yield return new WaitForSeconds(1);

        agent.enabled = true;
        controller.SetPatrol();
    }
    
    private void _Update()
    {
        // The animator is updated from here, so it follows the same event timing as the AI.
        animator._Update();

        // Measured before anything below changes the destination, so every arrival check this
        // frame uses the previous target.
        float destinationDistance = Vector3.Distance(transform.position, targetPosition);

        if (!alarm)
        {
            //Новая точка в патруле
            if (destinationDistance < 1 && controller.typePatrol == 1 && !soundFind)
            {
                // With typePatrol 1 the guard wanders: it picks a new random point once it is
                // within 1 unit of the old one. This is skipped during a sound search.
                RandomPosition("Point random in patrol");
            }

            if (controller.typePatrol == 2 && !soundFind)
            {
                // With typePatrol 2 the controller gets path control on every frame the guard is
                // not alarmed and not searching a sound.
                controller.ChangePath();
            }
        }

        //Расстояние до слышимой цели и возвращение к стадии патруля
        if (soundFind && Vector3.Distance(transform.position, targetPosition) < 1.8f)
        {
            // Reaching within 1.8 units of the heard spot ends the sound search and hands the
            // guard back to patrol.
            controller.SetPatrolAfterSound(true);
            animator.SetSoundFind(false);
            soundFind = false;
        }

        //Если не игра или нет цели, выходим
        if ((ControlGame._typeGame != ControlGame.TypeGame.Game && ControlGame._typeGame != ControlGame.TypeGame.TestBase) || 
            target[0] == null)
            return;
        
        // Cleared here so that only this frame's sight checks, through SeePlayer Fire, can set it
        // again.
        fireEverySecond = false;

        // A point offset from the head by headLine along the head's local axes. View angles are
        // measured from this point, while distances and line checks start at the head itself.
        Vector3 directionCenterHead = (controller.head.position + controller.head.TransformDirection(controller.headLine));

        RaycastHit hit;
        Vector3 direction = GetClosest(target).position - directionCenterHead;
        float distance = Vector3.Distance(controller.head.position, GetClosest(target).position);

        //Проверка идет анимация смерти
        if (animator.CurrentAnim() != (int)EnemyAnimator.States.DeadSimple)
        {
            // Example: with lenghtView 20 and viewAngle 90, a target 15 units away and 30 degrees
            // off the head's forward passes both tests, since 30 is under 45; at 50 degrees off it
            // fails the cone test.
            if (distance <= controller.lenghtView)
            {
                //Игрок попал в радиус
                if (Vector3.Angle(controller.head.forward, direction) < controller.viewAngle / 2)
                {
                    //Проверка на препядсвтия
                    if (!Physics.Linecast(controller.head.position, GetClosest(target).position, out hit, obstacleMask))
                    {
                        #region Ближайший объект выбранный PlayerControllId

                        // The player counts only when not invisible, not in shadow and with its
                        // controller enabled. Otherwise the drone is engaged, if it is active, in
                        // the cone, in range and on a clear line.
                        if (GetClosest(target) == PlayerController.instance.targetFire)
                        {
                            //Проверка что не город и цель активна
                            if (!PlayerController.instance._invisible && !PlayerController.instance.shadow &&
                                PlayerController.instance._controller.enabled)
                            {
                                if (debug)
                                    Debug.DrawLine(controller.head.position, hit.point, Color.white);

                                if (debugFire)
                                    SeePlayer(SeePlayerType.Fire, GetClosest(target).position);

                                RotationToTarget(direction);
                            }
                            //Если игрок в городе, то враг смотрит наним дрон если тот актирвен
                            else
                            {
                                if (DroneController.instance.gameObject.activeSelf)
                                {
                                    if (Vector3.Angle(controller.head.forward, DroneController.instance.transform.position - directionCenterHead) <
                                    controller.viewAngle / 2 &&
                                    Vector3.Distance(controller.head.position, DroneController.instance.transform.position) <=
                                    controller.lenghtView &&
                                    !Physics.Linecast(controller.head.position, DroneController.instance.transform.position, obstacleMask))
                                    {
                                        if (debug)
                                            Debug.DrawLine(controller.head.position, hit.point, Color.white);

                                        if (debugFire)
                                            SeePlayer(SeePlayerType.Fire, DroneController.instance.transform.position);

                                        RotationToTarget(DroneController.instance.transform.position - directionCenterHead);
                                    }
                                }
                                else
                                {
                                    // With no drone up, the hidden player counts as lost; if see
                                    // is still set, this issues one chase to the player's
                                    // position.
                                    SeePlayer(SeePlayerType.Find, GetClosest(target).position);
                                }
                            }
                        }

                        #endregion

                        #region Ближайший объект DroneControllerId

                        // When the drone is the closest target it is engaged without any of the
                        // player's visibility conditions.
                        if (GetClosest(target) == DroneController.instance.transform)
                        {
                            if (debug)
                                Debug.DrawLine(controller.head.position, hit.point, Color.white);

                            if (debugFire)
                                SeePlayer(SeePlayerType.Fire, GetClosest(target).position);

                            RotationToTarget(direction);
                        }
                        #endregion
                    }
                }
                else
                {
                    #region Дальний объект
                    // The closest target is outside the cone, so the other one is tried. With only
                    // one active target GetFurther returns that same target, which is then tested
                    // again here.
                    if (Vector3.Distance(controller.head.position, GetFurther(target).position) < controller.lenghtView)
                    {
                        if (Vector3.Angle(controller.head.forward, GetFurther(target).position - directionCenterHead) < controller.viewAngle / 2)
                        {
                            //Проверка на препядсвтия
                            if (!Physics.Linecast(controller.head.position, GetFurther(target).position, out hit, obstacleMask))
                            {
                                if (GetFurther(target) == PlayerController.instance.targetFire)
                                {
                                    //Проверка что не город и цель активна
                                    if (!PlayerController.instance._invisible && !PlayerController.instance.shadow &&
                                        PlayerController.instance._controller.enabled)
                                    {
                                        if (debug)
                                            Debug.DrawLine(controller.head.position, hit.point, Color.white);

                                        if (debugFire)
                                            SeePlayer(SeePlayerType.Fire, GetFurther(target).position);

                                        RotationToTarget(GetFurther(target).position - directionCenterHead);
                                    }
                                    //Если игрок в городе, то враг смотрит наним дрон если тот активен
                                    else
                                    {
                                        if (DroneController.instance.gameObject.activeSelf)
                                        {
                                            if (Vector3.Angle(controller.head.forward, DroneController.instance.transform.position - directionCenterHead) <
                                        controller.viewAngle / 2 &&
                                            Vector3.Distance(controller.head.position, DroneController.instance.transform.position) <=
                                            controller.lenghtView)
                                            {
                                                if (debug)
                                                    Debug.DrawLine(controller.head.position, hit.point, Color.white);

                                                if (debugFire)
                                                    SeePlayer(SeePlayerType.Fire, DroneController.instance.transform.position);

                                                RotationToTarget(DroneController.instance.transform.position - directionCenterHead);
                                            }
                                        }
                                        else
                                        {
                                            // Passing closest as false makes SeePlayer choose walk
                                            // or run by the distance to the further target.
                                            SeePlayer(SeePlayerType.Find, GetFurther(target).position, true, false);
                                        }
                                    }
                                }

                                if (GetFurther(target) == DroneController.instance.transform)
                                {
                                    if (debug)
                                        Debug.DrawLine(controller.head.position, hit.point, Color.white);

                                    if (debugFire)
                                        SeePlayer(SeePlayerType.Fire, GetFurther(target).position);

                                    RotationToTarget(GetFurther(target).position - directionCenterHead);
                                }
                            }
                        }
                        else
                        {
                            // The further target is in range but outside the cone, so it counts as
                            // lost.
                            SeePlayer(SeePlayerType.Find, GetFurther(target).position, true, false);
                        }
                    }
                    else
                    {
                        // The further target is out of range, so it counts as lost.
                        SeePlayer(SeePlayerType.Find, GetFurther(target).position, true, false);
                    }
                    #endregion
                }
            }
            //Дистанция больше видимости
            else
            {
                // Out of range: if see is still set from firing, this issues the single chase to
                // the target's current position.
                SeePlayer(SeePlayerType.Find, GetClosest(target).position);
            }
        }

        // Melee visibility is recomputed from scratch every frame.
        smashEverySecond = false;

        //Мелее
        if (Vector3.Distance(controller.spine.position, GetClosest(target).position) <= controller.lenghtViewClosest &&
            Vector3.Angle(controller.head.forward, GetClosest(target).position - (controller.spine.position +
            controller.head.TransformDirection(controller.headLine))) < (controller.viewAngle + controller.indexAngleView) / 2)
        {
            #region Выбранный PlayerControllId

            // Melee measures from the spine against lenghtViewClosest, in a cone widened by
            // indexAngleView. For example, viewAngle 90 plus 30 allows 60 degrees to each side.
            // This test makes no obstacle check.
            if (GetClosest(target) == PlayerController.instance.targetFire)
            {
                //Проверка что не город и цель активна
                if (!PlayerController.instance._invisible && !PlayerController.instance.shadow &&
                    PlayerController.instance._controller.enabled)
                {
                    smashEverySecond = true;

                    // The strike happens only while the guard is not playing its death state and
                    // animator.SmashG() allows it.
                    if (animator.CurrentAnim() != (int)EnemyAnimator.States.DeadSimple && animator.SmashG())
                    {
                        SmashHit(GetClosest(target).position);
                    }
                }
            }
            //Ближайший объект дрон, если тот активен
            else
            {
                if (DroneController.instance.gameObject.activeSelf 
                    && GetClosest(target) == DroneController.instance.transform)
                {
                    // A drone this close is shot and tracked like a normal sighting.
                    SeePlayer(SeePlayerType.Fire, DroneController.instance.transform.position);

                    RotationToTarget(DroneController.instance.transform.position - directionCenterHead);
                }
            }

            #endregion
        }
        
        //Выберает случайную точку если в сигнал тревоги
        if (alarm && destinationDistance < 1.1f && randomPos != targetPosition && !fireEverySecond && !rotationFind)
        {
            // Remembers the reached point, so this arrival cannot trigger a new choice on the next
            // frames.
            randomPos = targetPosition;
            RandomPosition("Random find by alarm");
        }

        // The arrival check uses the distance taken at the start of the frame.
        CheckAfterFind(destinationDistance);

        //Сбрасываем путь
        if (stopPath)
        {
            // The custom stop runs once per request.
            Stop("Stop custom");
            stopPath = false;
        }

        // Runs every frame, so a fallen guard seen at any moment raises the alarm.
        CheckForDead();
    }

    private void _LateUpdate()
    {
        //Доворот к звуку
        if (!soundGrenade && rotationSound)
        {
            // A Lerp factor of deltaTime*5 closes about a twelfth of the remaining angle per frame
            // at 60 fps, giving a gradual return to the saved facing.
            transform.rotation = Quaternion.Lerp(transform.rotation, lastRotation, Time.deltaTime * 5);
        }

        if (soundGrenade)
        {
            RaycastHit hit;
            Vector3 directionCenterHead = (controller.head.position + controller.head.TransformDirection(controller.headLine));

            Vector3 direction =  soundPos - directionCenterHead;
            float distance = Vector3.Distance(controller.head.position, soundPos);

            //Доворот
            Vector3 localTarget = transform.InverseTransformPoint(soundPos);
            // Atan2 of the local x and z gives a signed bearing: positive means the sound is to
            // the right, negative to the left, zero straight ahead, which picks the turn
            // animation.
            float angle = Mathf.Atan2(localTarget.x, localTarget.z);

            //Анимации доворота
            if (angle > 0 && animator.CurrentAnim() != (int)EnemyAnimator.States.AngleR)
            {
                animator.Angle("Right");
            }
            if (angle < 0 && animator.CurrentAnim() != (int)EnemyAnimator.States.AngleL)
            {
                animator.Angle("Left");
            }

            // The half angle is compared directly with Vector3.Angle. Within 4 units it widens by
            // 40: for example, viewAngle 100 gives 50 degrees, or 90 when close. In range but
            // outside this cone, soundGrenade stays set and the test repeats next frame while the
            // turn plays.
            float angleView = controller.viewAngle / 2;

            //Если близко, то расширяем угол зрения
            if (distance < 4)
            {
                angleView += 40;
            }

            //Проверка все ли окей с дистанцией
            if (distance <= controller.lenghtView)
            {
                //Попадает в радиус видимости
                if (Vector3.Angle(controller.head.forward, direction) < angleView)
                {
                    //Препядствий нету
                    if (!Physics.Linecast(controller.head.position, soundPos, out hit, obstacleMask))
                    {
                        //Проверям, что объект это граната
                        if (Physics.Raycast(directionCenterHead, direction, out hit, distance, grenadeMask))
                        {
                            // The grenade raycast runs from the offset head point toward the sound
                            // and reaches only as far as the sound's distance.
                            Debug.DrawLine(directionCenterHead, hit.point, Color.green);

                            
                            // A grenade tag on the hit means the source is in sight. The guard
                            // stays put, and BackRotationSound turns it back and resumes patrol
                            // after about 6 s.
                            if (hit.collider.gameObject.tag == "GrenadeSound" || hit.collider.gameObject.tag == "GrenadeCombat")
                            {
                                //Ничего не делаем так как сработал коллайдер
                                PrintDebug("View grenade");

                                StartCoroutine(BackRotationSound());
                                soundGrenade = false;
                            }
                            //Если не попал в коллайдер то проиграем анимацию прислушивания(диффекты при тяжелом дыхании)
                            else
                            {
                                // The raycast hit something without a grenade tag. Setting see
                                // lets SeePlayer Find walk to soundPos, and soundFind makes
                                // arrival return the guard to patrol.
                                PrintDebug("Dont hit collider grenade");

                                see = true;
                                SeePlayer(SeePlayerType.Find, soundPos, false);

                                animator.SetSoundFind(true);
                                soundFind = true;
                                soundGrenade = false;
                            }
                        }
                        // No grenade on the line: the guard goes to search the spot.
                        else
                        {
                            // Handled like an unconfirmed sound: a walking search of the spot.
                            see = true;
                            SeePlayer(SeePlayerType.Find, soundPos, false);

                            animator.SetSoundFind(true);
                            soundFind = true;
                            soundGrenade = false;
                        }
                    }
                    //Не видит гранату
                    else
                    {
                        // Something blocks the line to the sound, so the guard walks over to
                        // search it.
                        PrintDebug("Not view grenade");

                        see = true;
                        SeePlayer(SeePlayerType.Find, soundPos, false);

                        animator.SetSoundFind(true);
                        soundFind = true;
                        soundGrenade = false;
                    }
                }
            }
            //Не попал в радиус
            else
            {
                // The sound is beyond view range, so it is always searched on foot.
                see = true;

                PrintDebug("Not view grenade");

                SeePlayer(SeePlayerType.Find, soundPos, false);

                animator.SetSoundFind(true);
                soundFind = true;
                soundGrenade = false;
            }
        }

    }

    /// <summary>
    /// Timeline: 4 s standing still, then 2 s easing back to lastRotation, then
    /// SetPatrolAfterSound(false) on the controller.
    /// </summary>
    private IEnumerator BackRotationSound()
    {
        yield return new WaitForSeconds(4);

        rotationSound = true;

        yield return new WaitForSeconds(2);

        rotationSound = false;
        controller.SetPatrolAfterSound(false);
    }

    /// <summary>
    /// Looks for other listed controllers that are disabled and visible by range, cone and clear
    /// line. Any such controller raises the level alarm, and this repeats every frame until this
    /// guard's own alarm flag is set.
    /// </summary>
    private void CheckForDead()
    {
        if(alarm)
            return;

        for (int i = 0; i < GameControllInLevel.instance.enemyController.Count; i++)
        {
            //Проверка объект не равен null и сам на себя
            if (GameControllInLevel.instance.enemyController[i] != null && controller != GameControllInLevel.instance.enemyController[i])
            {
                //Если он деактивен
                if (!GameControllInLevel.instance.enemyController[i].enabled)
                {
                    //Проверка попадает ли в радиус видимости
                    Vector3 directionCenterHead = (controller.head.position + controller.head.TransformDirection(controller.headLine));

                    Vector3 direction = GameControllInLevel.instance.enemyController[i].transform.position - directionCenterHead;
                    float distance = Vector3.Distance(controller.head.position, GameControllInLevel.instance.enemyController[i].transform.position);

                    if (distance <= controller.lenghtView && Vector3.Angle(controller.head.forward, direction) < controller.viewAngle / 2)
                    {
                        RaycastHit hit;

                        //Проверка на препядсвтия
                        if (!Physics.Linecast(controller.head.position,
                            GameControllInLevel.instance.enemyController[i].transform.position, out hit, obstacleMask))
                        {
                            PrintDebug("Find dead enemy");

                            //Сигнал тревоги
                            GameControllInLevel.instance.Alarm(true);
                        }
                        else
                        {
                            // Draws up to the obstacle that blocked the view of the fallen guard.
                            Debug.DrawLine(controller.head.position, hit.point, Color.white);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Arrival within 1.5 units of the chase point stops the agent. If the chase came from firing
    /// or a sound wave, so rotationFind is set, and no look-around is running, it starts ViewZone.
    /// </summary>
    private void CheckAfterFind(float dis)
    {
        //Проверка что враг пришел в точку после огня
        if (debugPointFindAfterFire && findAfterFire && dis < 1.5f)
        {
            Stop("Stop last point");

            if (viewZone && rotationFind)
            {
                // Started by name so StopCoroutine("ViewZone") in the engage paths can cancel it.
                StartCoroutine("ViewZone");
            }

            findAfterFire = false;
        }
    }

    /// <summary>
    /// A Lerp factor of deltaTime*20 closes about a third of the gap per frame at 60 fps. Pitch and
    /// roll are then zeroed so the body only turns around the vertical axis.
    /// </summary>
    private void RotationToTarget(Vector3 direction)
    {
        if (debugRotationTarget)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation (direction), Time.deltaTime * 20);
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
        }
    }

    /// <summary>
    /// Fire runs the engage sequence once each time fire is armed; Find sends one chase each time
    /// see is armed. posTarget and closest only choose the gait: more than 3 units from the chosen
    /// target runs unless already walking, otherwise walks, and posTarget false always walks.
    /// </summary>
    public void SeePlayer(SeePlayerType _type, Vector3 _lastPos, bool posTarget = true, bool closest = true)
    {
        //Если стреляет
        if (_type == SeePlayerType.Fire)
        {
            fireEverySecond = true;

            //Если ранее не стрелял бегал, то пусть встанет
            if (animator.CurrentAnim() == (int)EnemyAnimator.States.ViewZone && !fire)
            {
                // Re-spotting the target during the look-around, while fire is cleared, arms fire
                // again so the engage sequence runs anew.
                fire = true;
            }
        }

        //Стреляет и нужен эффект стрельбы
        if (_type == SeePlayerType.Fire && fire)
        {
            Stop("Fire in see player");

            animator.SetSpeedAnimator(false);

            alarm = true;

            animator.Fire();

            controller.SetFireRiffle();

            // Guards within 15 units on enemyMask are pulled into a chase toward the same point.
            FindAlarm(15, _lastPos);

            GameControllInLevel.instance.Alarm(false);

            see = true;

            // Cleared so the following frames of sight only keep fireEverySecond set instead of
            // repeating the whole sequence.
            fire = false;

            // rotationFind and viewZone make the later arrival after the chase start a
            // look-around.
            rotationFind = true;
            viewZone = true;
            soundFind = false;
            animator.SetSoundFind(false);

            // A look-around still running would later send the guard back to patrol.
            StopCoroutine("ViewZone");

            animator.SetRunRiffle();
        }

        //Условия для бега к цели
        if (_type == SeePlayerType.Find && see)
        {
            // Re-arming fire lets the guard engage in full if it sees the target again.
            fire = true;

            SetDestination(_lastPos);

            controller.SetSpawnRiffle();

            animator.SetSpeedAnimator(true);
            if (posTarget)
            {
                if (closest)
                {
                    if (Vector3.Distance(transform.position, GetClosest(target).position) > 3)
                    {
                        if (animator.CurrentAnim() == (int)EnemyAnimator.States.Walk)
                        {
                            animator.WalkRiffle("WalkR");
                        }
                        else
                        {
                            animator.RunRiffle();
                        }
                    }
                    else
                    {
                        animator.WalkRiffle("WalkR");
                    }
                }
                else
                {
                    if (Vector3.Distance(transform.position, GetFurther(target).position) > 3)
                    {
                        if (animator.CurrentAnim() == (int)EnemyAnimator.States.Walk)
                        {
                            animator.WalkRiffle("WalkR");
                        }
                        else
                        {
                            animator.RunRiffle();
                        }
                    }
                    else
                    {
                        animator.WalkRiffle("WalkR");
                    }
                }
            }
            else
            {
                animator.WalkRiffle("WalkR");
            }
            PrintDebug("Find");

            // Marks the chase for CheckAfterFind and spends see, so later lost-sight frames issue
            // nothing more.
            findAfterFire = true;
            see = false;
            soundFind = false;
            animator.SetSoundFind(false);
        }
    }

    /// <summary>
    /// The same engage sequence as Fire, with a melee animation. It neither clears fire nor sets
    /// fireEverySecond.
    /// </summary>
    private void SmashHit(Vector3 pos)
    {
        Stop("Smash");

        animator.SetSpeedAnimator(false);

        alarm = true;

        animator.SmashGun(pos);

        controller.SetFireRiffle();

        FindAlarm(15, pos);

        GameControllInLevel.instance.Alarm(false);

        see = true;
        rotationFind = true;
        viewZone = true;
        soundFind = false;
        animator.SetSoundFind(false);

        // A look-around still running would later send the guard back to patrol.
        StopCoroutine("ViewZone");

        animator.SetRunRiffle();
    }

    private void FindAlarm(float _size, Vector3 _lastPos)
    {
        // Every other guard in the sphere that is not engaging this frame gets fire and see armed,
        // its alarm set, and a Find toward _lastPos. Its gait comes from its own distance to its
        // targets.
        Collider[] hits = Physics.OverlapSphere(transform.position, _size, enemyMask);
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].GetComponent<EnemyAI>() != null)
            {
                EnemyAI ai = hits[i].GetComponent<EnemyAI>();

                //Дополнение к огню
                if (ai != this && !ai.fireEverySecond)
                {
                    ai.fire = true;
                    PrintDebug("Support fire: " + ai.gameObject.name);
                    ai.SoundWave();
                    ai.alarm = true;
                    ai.SeePlayer(EnemyAI.SeePlayerType.Find, _lastPos);
                }
            }
        }
    }

    /// <summary>
    /// Entry for a level alarm. Only the first call acts: the guard walks to a random point and
    /// alarm keeps it wandering in _Update.
    /// </summary>
    public void Alarm()
    {
        if (!alarm)
        {
            animator.WalkRiffle("WalkR");
            RandomPosition("Alarm");
            alarm = true;
        }
    }

    public void SetDestination(Vector3 pos)
    {
        // targetPosition changes only when the agent has a navmesh owner; otherwise arrival checks
        // keep measuring to the old point.
        if (agent.navMeshOwner != null)
        {
            agent.SetDestination(pos);
            targetPosition = pos;
        }
    }

    private void Stop(string _name)
    {
        // Clears the path and the animator speed; the agent itself stays enabled.
        agent.ResetPath();
        animator.speedEnemy = 0;

        if (debug)
            print(_name);
    }

    #region Random position

    public void RandomPosition(string _name)
    {
        if (Application.isEditor && debug)
            print("Random position: " + _name);

        // A random point inside a 25-unit sphere around the guard, snapped to the nearest navmesh
        // point within 25 units on area mask 1.
        Vector3 randomDirection = Random.insideUnitSphere * 25;
        randomDirection += transform.position;

        NavMeshHit hit;
        NavMesh.SamplePosition(randomDirection, out hit, 25f, 1);

        // A sample equal to the current target changes nothing. targetPosition is written before
        // SetDestination, so it changes even if SetDestination declines.
        if (hit.position != targetPosition)
        {
            targetPosition = hit.position;
            SetDestination(hit.position);
        }
    }

    #endregion

    #region View zone

    /// <summary>
    /// Four turns one second apart, each preceded by a check for renewed engagement, which ends the
    /// look-around early. After about 4 s, a cleared fire means an engage ran meanwhile. With no
    /// new chase and no firing, the guard switches to wandering patrol.
    /// </summary>
    IEnumerator ViewZone()
    {
        // Blocks CheckAfterFind from starting another ViewZone while this one runs.
        viewZone = false;
        fire = true;

        Stop("Stop View zone");

        animator.IdleAfterRun();

        if (fireEverySecond)
        {
            animator.WalkRiffle("ViewZone");
            fire = true;
            yield break;
        }

        animator.RandomTurn();
        yield return new WaitForSeconds(1);

        if (fireEverySecond)
        {
            animator.WalkRiffle("ViewZone");
            fire = true;
            yield break;
        }

        animator.RandomTurn();
        yield return new WaitForSeconds(1);

        if (fireEverySecond)
        {
            animator.WalkRiffle("ViewZone");
            fire = true;
            yield break;
        }

        animator.RandomTurn();
        yield return new WaitForSeconds(1);

        if (fireEverySecond)
        {
            animator.WalkRiffle("ViewZone");
            fire = true;
            yield break;
        }

        animator.RandomTurn();
        yield return new WaitForSeconds(1);

        // fire is set at the start, so false here means an engage sequence cleared it during the
        // turns.
        if (!fire)
        {
            animator.WalkRiffle("ViewZone");
            yield break;
        }

        if (!findAfterFire && !fireEverySecond)
        {
            animator.WalkRiffle("ViewZone");
            // Puts the guard into wandering patrol, where _Update picks a new random point on each
            // arrival.
            controller.typePatrol = 1;
            RandomPosition("After view zone");
        }

        // Re-arms the next look-around; rotationFind stays off until another engage or sound wave
        // sets it.
        viewZone = true;
        rotationFind = false;
    }

    #endregion

    #region Sound

    public void FindSound(Vector3 pos)
    {
        // Ignored while engaging. Otherwise the guard stops, queues the sound for _LateUpdate and
        // saves its facing to return to.
        if(!fireEverySecond)
        {
            Stop("Sound grenade");

            soundPos = pos;
            soundGrenade = true;
            lastRotation = transform.rotation;
        }
    }

    public void WaveSoundPosition(Vector3 _lastPos)
    {
        if(fireEverySecond)
            return;

        // Runs if the point is over 5 units away and walks otherwise. findAfterFire and
        // rotationFind make arrival start the look-around.
        SetDestination(_lastPos);
        controller.SetSpawnRiffle();
        animator.SetSpeedAnimator(true);
        if (Vector3.Distance(transform.position, _lastPos) > 5)
        {
            animator.SetRunRiffle();
            animator.RunRiffle();
        }
        else
        {
            animator.WalkRiffle("WalkR");
        }

        findAfterFire = true;
        soundFind = false;

        viewZone = true;
        rotationFind = true;

        animator.SetSoundFind(false);
    }

    public void SoundWave()
    {
        // Arms see and fire so the next Find is accepted, unless the guard is engaging this frame.
        if (!fireEverySecond)
        {
           fire = true;
           see = true;
        }
    }

    #endregion

    /// <summary>
    /// Exposes whether a chase or sound walk is still under way.
    /// </summary>
    public bool FindAfterFire()
    {
        return findAfterFire;
    }

    /// <summary>
    /// Sums straight segments from the guard through each path corner to targetPos. With a disabled
    /// agent or no path the corners are empty, so the result is the straight distance: an offset of
    /// 3 and 4 gives 5. Corners that already start and end at those points add zero-length
    /// segments.
    /// </summary>
    float CalculateLenghtPath(Vector3 targetPos)
    {
        NavMeshPath path = new NavMeshPath();

        if (agent.enabled)
            agent.CalculatePath(targetPos, path);

        Vector3[] allWayPoints = new Vector3[path.corners.Length + 2];

        allWayPoints[0] = transform.position;
        allWayPoints[allWayPoints.Length - 1] = targetPos;

        for (int i = 0; i < path.corners.Length; i++)
        {
            allWayPoints[i + 1] = path.corners[i];
        }

        float pathLenght = 0;

        for (int i = 0; i < allWayPoints.Length - 1; i++)
        {
            pathLenght += Vector3.Distance(allWayPoints[i], allWayPoints[i + 1]);
        }

        return pathLenght;
    }

    /// <summary>
    /// Nearest non-null active transform, null if none; distances are plain, not squared.
    /// </summary>
    public Transform GetClosest(Transform[] targets)
    {
        // Ties keep the earlier slot, so the player wins over an equally distant drone. Example:
        // player at 8 units and drone at 5 returns the drone.
        Transform bestTarget = null;
        float closestDistance = Mathf.Infinity;
        float dis = 0;
        Vector3 currentPosition = transform.position;
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i] != null && targets[i].gameObject.activeSelf)
            {
                if (targets[i] != null)
                {
                    dis = Vector3.Distance(targets[i].transform.position, currentPosition);
                }
                
                if (dis < closestDistance)
                {
                    bestTarget = targets[i].transform;
                    closestDistance = dis;
                }
            }
        }

       return bestTarget;
    }

    public Transform GetFurther(Transform[] targets)
    {
        Transform bestTarget = null;
        // Starting at 0 means a lone active target is returned too, so with one active target both
        // methods agree; a target at exactly zero distance is never picked.
        float furthestDistance = 0;
        float dis = 0;
        Vector3 currentPosition = transform.position;
        for (int i = 0; i < targets.Length; i++)
        {
            if(targets[i] != null && targets[i].gameObject.activeSelf)
            {
                if (targets[i] != null)
                {
                    dis = Vector3.Distance(targets[i].transform.position, currentPosition);
                }

                if (dis > furthestDistance)
                {
                    bestTarget = targets[i].transform;
                    furthestDistance = dis;
                }
            }
        }

        return bestTarget;
    }

    private void PrintDebug(string _name)
    {
        if (debug)
            print(_name);
    }

    /// <summary>
    /// Uses a yaw convention where 0 gives +Z and 90 gives +X. With angleIsGlobal false the head's
    /// yaw is added first: a head at 90 with input 0 yields (1,0,0).
    /// </summary>
    public Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal)
    {
        if (!angleIsGlobal)
        {
            angleInDegrees += controller.head.eulerAngles.y;
        }

        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
    }
}
