/*
 * Drives an enemy's Animator from AI and controller calls. Other components set triggers, bools
 * and speeds through its methods, and EnemyController writes the navigation speed into speedEnemy
 * on each physics step, which _Update passes to the "Speed" parameter. Two timed loops run
 * alongside: a random idle variant every 10 to 30 seconds, and a one-second smash cooldown. Each
 * loop clears its own integer or flag after a short delay. Methods such as FireGun, Smash and
 * EndHitReaction call back into EnemyController, EnemyAI and the player.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class EnemyAnimator : MonoBehaviour
{
    [HideInInspector]
    public Animator _animator;

    EnemyController enemyController;
    EnemyAI enemyAI;

    [HideInInspector]
    public float speedEnemy;
    AudioSource sound;

    /// <summary>
    /// RunRiffle sends true to "RunRiffleBool" only on the first call after SetRunRiffle; later
    /// calls send false.
    /// </summary>
    bool runRiffle = true;
    bool defaultSpeed = false;

    bool smashGun = true;

    /// <summary>
    /// Seconds spent without a break in "rifle_aiming_idle"; reset to 0 whenever that state is
    /// left.
    /// </summary>
    float timerIdle = 0;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        enemyController = GetComponent<EnemyController>();
        enemyAI = GetComponent<EnemyAI>();
        sound = GetComponent<AudioSource>();
    }

    IEnumerator Start()
    {
        // The coroutine restarts itself at the end, so this repeats for the object's lifetime. The
        // integer Random.Range gives 1 to 4, applied only while the base layer is in "Idle", and
        // NextIdleOff clears it one second later.
        yield return new WaitForSeconds(Random.Range(10f, 30f));

        int anim = Random.Range(1, 5);

        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            _animator.SetInteger("Idle_random", anim);
        }

        StartCoroutine(NextIdleOff());
        StartCoroutine(Start());
    }

    IEnumerator NextIdleOff()
    {
        yield return new WaitForSeconds(1);
        _animator.SetInteger("Idle_random", 0);
    }

    public void Set(string valueName, bool value)
    {
        _animator.SetBool(valueName, value);
    }

    public void Set(string valueName)
    {
        _animator.SetTrigger(valueName);
    }

    public void RandomTurn()
    {
        // Integer Random.Range(1, 3) yields 1 or 2; NextTurn resets it to 0 half a second later,
        // so the value is only briefly non-zero.
        _animator.SetInteger("Random_turn_find", Random.Range(1, 3));
        StartCoroutine(NextTurn());
    }

    IEnumerator NextTurn()
    {
        yield return new WaitForSeconds(0.5f);
        _animator.SetInteger("Random_turn_find", 0);
    }

    public void SetSoundFind(bool value)
    {
        _animator.SetBool("SoundFind", value);
    }

    public void SetSpeedAnimator(bool value)
    {
        defaultSpeed = value;
    }

    public void Angle(string _nameAngle)
    {
        _animator.SetTrigger(_nameAngle);
    }

    public void _Update()
    {
        _animator.SetFloat("Speed", speedEnemy);

        if (ControlGame._typeGame != ControlGame.TypeGame.ChangeBase)
        {
            // In "Gun_play", playback runs at enemyController.speedGun unless
            // SetSpeedAnimator(true) forced 1; every other state runs at 1. In ChangeBase mode the
            // speed is left as it is, for example the 5 or 0 set by EnemyController.Change.
            _animator.speed = _animator.GetCurrentAnimatorStateInfo(0).IsName("Gun_play") ? (defaultSpeed) ? 1 : enemyController.speedGun : 1;
        }

        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("rifle_aiming_idle"))
        {
            timerIdle += Time.deltaTime;
            // After more than 10 seconds aiming with nothing happening, the "ViewZone" trigger
            // fires and the count starts over.
            if (timerIdle > 10)
            {
                WalkRiffle("ViewZone");
                timerIdle = 0;
            }
        }
        else
        {
            timerIdle = 0;
        }
    }

    public void Fire()
    {
        // Stops a new "GunFire" trigger from queuing while the fire animation is still playing.
        if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("Gun_play"))
        {
            _animator.SetTrigger("GunFire");
        }
    }

    public void WalkRiffle(string _nameValue = "WalkR")
    {
        enemyAI.agent.acceleration = 100;
        _animator.SetTrigger(_nameValue);

        _animator.speed = 1;
    }

    public void RunRiffle()
    {
        _animator.SetBool("RunRiffleBool", runRiffle);

        if (runRiffle)
        {
            runRiffle = false;
        }

        // Higher than the 100 used by WalkRiffle, so the agent reaches running speed faster.
        enemyAI.agent.acceleration = 250;

        if (!_animator.GetCurrentAnimatorStateInfo(0).IsName("Riffle_run"))
        {
            _animator.SetTrigger("RunR");
        }

        _animator.speed = 1;
    }

    public void SetRunRiffle()
    {
        runRiffle = true;
    }

    public void IdleAfterRun()
    {
        _animator.SetTrigger("RunToIdle");

        _animator.speed = 1;
    }

    public void FireGun()
    {
        enemyController.FireFromGun();
    }

    public void WalkIdle()
    {
        _animator.SetTrigger("WalkAfterRifle");
    }

    public void IdleHitReation()
    {
        _animator.SetTrigger("HitReactionIdle");
    }

    public void EndHitReaction()
    {
        GameControllInLevel.instance.Alarm(false);
        // Walking resumes only when FindAfterFire returns false.
        if (!enemyAI.FindAfterFire())
        {
            WalkRiffle("WalkR");
        }
    }

    public void DisabledAnimator()
    {
        _animator.enabled = false;
        enabled = false;
    }

    public void SmashGun(Vector3 pos)
    {
        // SmashG reports false for one second, until SmashCooldown sets the flag back.
        smashGun = false;
        StartCoroutine(SmashCooldown());
        _animator.SetTrigger("Smash");

        Vector3 direction = PlayerController.instance.transform.position - transform.position;
        transform.rotation = Quaternion.LookRotation(direction);
        // Keeps only the yaw, so the enemy stays upright when the player is higher or lower.
        transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y, 0f);
    }

    public void Smash()
    {
        AudioManager.Play("AttackBack");

        // The sound always plays; PlayerLive(50) is called only when smashEverySecond is set.
        if (enemyAI.smashEverySecond)
        {
            PlayerController.instance.PlayerLive(50);
        }
    }

    IEnumerator SmashCooldown()
    {
        yield return new WaitForSeconds(1);
        smashGun = true;
    }

    public bool SmashG()
    {
        return smashGun;
    }

    public enum States { Idle, Walk, AngleL, AngleR, Run, Smash, DeadSimple, ViewZone } // CurrentAnim() values 0-5; DeadSimple/ViewZone are never returned by it
    public int CurrentAnim()
    {
        // Stays -1 when none of the six listed state names is playing.
        int _anim = -1;
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            _anim = (int)States.Idle;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Riffle_walk"))
        {
            _anim = (int)States.Walk;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("left_45"))
        {
            _anim = (int)States.AngleL;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("right_45"))
        {
            _anim = (int)States.AngleR;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Riffle_run"))
        {
            _anim = (int)States.Run;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Smash"))
        {
            _anim = (int)States.Smash;
        }

        return _anim;
    }

    public void Footstep(float value)
    {
        sound.Play();
    }
}
