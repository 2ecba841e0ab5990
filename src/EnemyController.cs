/*
 * Holds an enemy's stats, patrol route, weapon and death handling, and links EnemyAI,
 * EnemyAnimator and the NavMeshAgent. Start registers the enemy with ControlGame and
 * GameControllInLevel, applies upgrade levels, builds the route, spawns the rifle and saves the
 * start pose that Change and SetPatrolAfterSound return to. While the enemy is alive, the
 * animator's root motion sets the agent's velocity, and the agent's desired speed feeds the
 * animator back. Damage arrives through LifeIsEnemy or Life; Dead disables AI, animation and this
 * component, so later hits change nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class EnemyController : MonoBehaviour
{
    [Space(15)]
    EnemyAI enemyAI;
    EnemyAnimator enemyAnimator;
    [HideInInspector]
    public NavMeshAgent agent;

    PlayerController playerController;

    [HideInInspector]
    public EnemyGun gun;

    [HideInInspector]
    public Vector3 targetPosition;

    public enum Type { None, Editor}
    public Type _type;
    public PathSript _pathScript;

    [SerializeField]
    Renderer mesh;
    [SerializeField]
    Transform anchorLight;

    public List<Vector3> path = new List<Vector3>();
    /// <summary>
    /// Index of the waypoint last advanced to, or -1 once the enemy is more than one unit from its
    /// current waypoint; ChangePath uses it so that one arrival advances the route only once.
    /// </summary>
    int lastcurrentPath = -1;
    [System.NonSerialized]
    private int currentPath;

    [Header("View")]
    public Transform head;
    public Transform spine;
    public float indexAngleView = 1;
    public float lenghtViewClosest = 1;
    public float lenghtView = 10f;
    public float viewAngle = 35;

    public Vector3 headLine;

    public float life = 100;

    [Space(15)]
    [Header("Features")]
    public int typePatrol;

    [Space(15)]
    [Header("Features")]
    public int typePatrolDefault;
    public int typeGun;
    public int levelGun;
    public int lenghtViewLevel;
    public int viewAngleLevel;
    public int lifeLevel;

    [Space(15)]
    [SerializeField]
    Transform spawnRiffle;
    [SerializeField]
    Transform fireGunSpawn;

    bool once = true;

    [HideInInspector]
    public float speedGun;

    GameObject riffle;

    public enum TypeFind { Fire, Find }
    public TypeFind _typeFind;

    bool soundGrenade;
    bool rotSound;
    bool soundPathRevers;
    bool soundTypePatroll;
    [SerializeField]
    bool loadFeatures = true;

    Vector3 soundPos;

    Quaternion lastRotation;
    Quaternion rotationStart;
    private Vector3 positionStart;

    private void Awake()
    {
        enemyAnimator = GetComponent<EnemyAnimator>();
        enemyAI = GetComponent<EnemyAI>();
    }

    System.Collections.IEnumerator StartPosition()
    {
        yield return new WaitForSeconds(2);
        soundTypePatroll = false;
    }

    void Start()
    {
        ControlGame.instance.SetEnemyController(this);
        GameControllInLevel.instance.SetEnemyController(this);

        // Runs before startLife is taken, so the health bar measures against the upgraded life.
        _Start();

        if (_type == Type.Editor)
        {
            if (_pathScript != null)
            {
                // In Editor mode the PathSript target positions are appended once, after any
                // waypoints entered in the Inspector.
                for (int i = 0; i < _pathScript.target.Length; i++)
                {
                    path.Add(_pathScript.target[i].position);
                }
            }
        }

        SpawnRiffle();

        transform.Find("TriggerEvent").gameObject.SetActive(false);

        SavePosition();

        // Full-health reference that CreateEnemyLiving passes to the panel with the current life.
        startLife = life;

        Vector3 eyePosition = head.position + head.TransformDirection(headLine);
        Vector3 leftRayDirection = DirFromAngle(-viewAngle / 2, false);
        Vector3 rightRayDirection = DirFromAngle(viewAngle / 2, false);

        // Prepares the view cone drawing from the eye point and two rays lenghtView long, at minus
        // and plus half the view angle from the head's facing.
        viewAngleDraw.Set(eyePosition, eyePosition + leftRayDirection * lenghtView, eyePosition + headLine + rightRayDirection * lenghtView, lenghtView);
    }

    public void _Start()
    {
        if (loadFeatures)
        {
            life = ImprovementPlayer.GetData("Enemy", "Live", lifeLevel);
            lenghtView = ImprovementPlayer.GetData("Enemy", "LenghtView", lenghtViewLevel);
            viewAngle = ImprovementPlayer.GetData("Enemy", "AngleView", viewAngleLevel);
        }
    }

    public void SetPatrol()
    {
        // A value of 1 picks a random position and 2 follows the waypoint route; other values
        // leave the destination as it is.
        if (typePatrol == 1)
        {
            enemyAI.RandomPosition("Start");
        }
        if (typePatrol == 2)
        {
            if (path.Count != 0)
            {
                // currentPath is only ever kept within 0..path.Count-1 by ChangePath and Change.
                enemyAI.SetDestination(path[currentPath]);
            }
        }
    }

    public void SetPatrolAfterSound(bool typeP = true)
    {
        if (typeP)
        {
            // With typeP set, a stationary guard (typePatrol 0) walks back to its saved start
            // position.
            if (typePatrol == 0)
            {
                enemyAI.SetDestination(positionStart);
            }
            enemyAnimator.WalkIdle();
        }
        if (typePatrol == 1)
        {
            enemyAI.RandomPosition("Start");
        }
        if (typePatrol == 2)
        {
            if (path.Count != 0)
            {
                enemyAI.SetDestination(path[currentPath]);
            }
        }

        if (typePatrol == 1 || typePatrol == 2)
        {
            enemyAnimator.WalkIdle();
        }
    }

    public void Change(bool x)
    {
        // Returns to the pose from SavePosition. When x is true, animation resumes at five times
        // speed and the route restarts at its first waypoint; when x is false, the animator is
        // frozen at speed 0 and the agent is turned off.
        transform.position = positionStart;
        transform.rotation = rotationStart;

        enemyAnimator._animator.speed = x ? 5 : 0;
        enemyAnimator.enabled = x;
        enemyAI.agent.enabled = x;

        if (x)
        {
            if (typePatrol == 1)
            {
                enemyAI.RandomPosition("After editor of base");
            }

            if (typePatrol == 2)
            {
                if(path.Count != 0)
                {
                    enemyAI.SetDestination(path[0]);
                    currentPath = 0;
                }
            }
        }
    }

    public void SavePosition()
    {
        positionStart = transform.position;
        rotationStart = transform.rotation;
    }

    private void OnAnimatorMove()
    {
        // Skipped when delta time is zero, which would otherwise divide by zero; otherwise the
        // agent moves at the animation's own root velocity.
        if (Time.deltaTime != 0)
            enemyAI.agent.velocity = enemyAnimator._animator.deltaPosition / Time.deltaTime;

        transform.rotation = enemyAnimator._animator.rootRotation;
    }

    private void FixedUpdate()
    {
        // EnemyAnimator._Update reads this as the "Speed" parameter.
        enemyAnimator.speedEnemy = enemyAI.agent.desiredVelocity.magnitude;
    }

    private float startLife;
    [SerializeField]
    private GameObject shadow;

    private GameObject livingImg;

    public void LifeIsEnemy(float minusLife, Vector3 directionHit)
    {
        // Example: with life 30, a hit of 30 leaves 0 and plays the hit reaction, while a hit of
        // 31 leaves -1, calls Dead and pushes the ragdoll along directionHit.
        life = life - minusLife;
        CreateEnemyLiving(life);

        // Life of exactly 0 still counts as alive; only negative life kills, and only once, as Dead
        // disables this component.
        if (life >= 0)
        {
            enemyAnimator.IdleHitReation();
        }
        else if (enabled)
        {
            Dead();

            GetComponent<RagdollManager>().StartRagdoll();
            GetComponent<RagdollManager>().AddForce(directionHit);
        }
    }

    public void Life(float minusLife, Vector3 directionHit)
    {
        // Unlike LifeIsEnemy, this plays no hit reaction and gives the ragdoll no push; the hit
        // position is kept in soundPos and soundGrenade is raised.
        life = life - minusLife;
        CreateEnemyLiving(life);

        if (life < 0 && enabled)
        {
           Dead();
        }

        soundPos = directionHit;
        soundGrenade = true;
    }

    public void CreateEnemyLiving(float value)
    {
        // Dead disables this component, so no health panel is created or updated for a dead enemy.
        if (!enabled)
        {
            return;
        }

        // The panel is loaded and parented to the canvas once, set to follow this enemy, then
        // reused for later hits.
        if(livingImg == null)
        {
            livingImg = Instantiate(Resources.Load("UI/PanelLiveEnemy"), Vector3.zero, Quaternion.identity) as GameObject;
            livingImg.transform.SetParent(CanvasFallow.instance.gameObject.GetComponent<RectTransform>());

            livingImg.GetComponent<FallowImg>().target = this.transform;
        }

        livingImg.GetComponent<EnemyLive>().SetValue(startLife, value);
    }

    public void DestroyEnemyLiving()
    {
        if (livingImg != null)
        {
            livingImg.GetComponent<AnimationMenu>().Close();
        }
    }

    public void Alarm()
    {
        enemyAI.Alarm();
    }

    public void Find(Vector3 _last, float _distance = 6)
    {
        enemyAI.WaveSoundPosition(_last);
    }

    public void SoundFind(Vector3 pos)
    {
        enemyAI.FindSound(pos);
    }

    public void ChangePath()
    {
        if(path.Count != 0)
        {
            // Advances only within one unit of the current waypoint and wraps after the last one;
            // for example, with 3 waypoints, index 2 goes to 3 and is reset to 0.
            if (Vector3.Distance(transform.position, path[currentPath]) < 1)
            {
                if (lastcurrentPath != currentPath)
                {
                    currentPath++;

                    if (currentPath < path.Count)
                    {
                        enemyAI.SetDestination(path[currentPath]);
                    }
                    else
                    {
                        currentPath = 0;
                        enemyAI.SetDestination(path[currentPath]);
                    }
                    lastcurrentPath = currentPath;
                }
            }
            else
            {
                // Moving out of the waypoint's radius allows the next arrival to advance the
                // route.
                lastcurrentPath = -1;
            }
        }
    }

    public void SetGunFeatures(EnemyGun _gun, float _speedGun)
    {
        gun = _gun;
        speedGun = _speedGun;
    }

    public void SpawnRiffle()
    {
        if(riffle != null)
        {
            Destroy(riffle);
        }

        // Loads a prefab by type and level; for example, typeGun 2 and levelGun 1 load
        // "EnemyGun/Gun_2_1". Any previous rifle is destroyed first.
        riffle = Instantiate(Resources.Load("EnemyGun/Gun_" + typeGun + "_" + levelGun)) as GameObject;
        SetSpawnRiffle();
    }

    public void SetSpawnRiffle()
    {
        // Attaches the rifle to the carry anchor with zero local offset; SetFireRiffle moves it to
        // the firing anchor the same way.
        riffle.transform.SetParent(spawnRiffle);
        riffle.transform.localPosition = Vector3.zero;
        riffle.transform.localRotation = Quaternion.identity;
    }

    public void SetFireRiffle()
    {
        riffle.transform.SetParent(fireGunSpawn);
        riffle.transform.localPosition = Vector3.zero;
        riffle.transform.localRotation = Quaternion.identity;
    }

    public void FireFromGun()
    {
        // Uses the gun given by SetGunFeatures or SetGun; EnemyAnimator.FireGun calls this.
        gun.Fire();
       
    }

    public void SetGun(EnemyGun _gun)
    {
        gun = _gun;
    }

    public void Dead()
    {
        // In the tutorial scene, the first kill calls Tutorial.Close and FirstTutorial.DeadEnemy
        // once, and every kill sends an analytics event naming roomTutorial.
        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            if (FirstTutorial.instance.firstDeadEnemy)
            {
                Tutorial.Close();
                FirstTutorial.instance.firstDeadEnemy = false;
                FirstTutorial.instance.DeadEnemy();
            }

            Analytics.CustomEvent("Tutorial: Dead enemy in room: " + roomTutorial, new Dictionary<string, object>());
        }

        Statistic.Set(Statistic.ListStat.DeadEnemy, false);

        ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.DeadEnemy, false);

        // deadForBack chooses which quest counts the kill and whether the shadow score is added.
        if (deadForBack)
        {
            ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.DeadEnemy, false);
            Quest.Set(TypeQuest.Type.DeadEnemy, 1);
        }
        else
        {
            Quest.Set(TypeQuest.Type.DroneDeadEnemy, 1);
        }

        DailyQuest.Set(17);

        enemyAI.enabled = false;
        enemyAnimator.DisabledAnimator();
        enemyAI.agent.enabled = false;

        DestroyEnemyLiving();

        // Light probes for the mesh are sampled at anchorLight from here on.
        mesh.probeAnchor = anchorLight;

        // The CapsuleCollider and "BackAttack" are switched off, and "TriggerEvent", hidden in
        // Start, is switched on.
        GetComponent<CapsuleCollider>().enabled = false;
        transform.Find("BackAttack").gameObject.SetActive(false);
        transform.Find("TriggerEvent").gameObject.SetActive(true);

        GetComponent<RagdollManager>().StartRagdoll();

        CanvasFallow.instance.DestroyArrow(head);

        shadow.SetActive(false);
        // Turned off last. LifeIsEnemy, Life and CreateEnemyLiving check enabled, so a death is
        // handled only once.
        enabled = false;
    }


    [HideInInspector]
    public bool deadForBack;
    [HideInInspector]
    public int roomTutorial;

    [SerializeField]
    DrawViewAngle viewAngleDraw;

    public Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal)
    {
        // Local angles are offset by the head's yaw, measured clockwise from +Z seen from above.
        // Example: angle 0 with head yaw 90 gives (sin 90°, 0, cos 90°) = (1, 0, 0).
        if (!angleIsGlobal)
        {
            angleInDegrees += head.eulerAngles.y;
        }
        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
    }

    public void Annihilator()
    {
        // Switches the body to AnnihilatorBody and removes this enemy from the level's enemy list.
        GetComponent<AnnihilatorBody>().enabled = true;
        GameControllInLevel.instance.enemyController.Remove(this);
    }
}
