/*
 * Wraps the player's Animator so that other code can ask which state layer 0 is in and can drive
 * it without touching parameter names. Each frame it refreshes an attack flag from the state name.
 * Move, SetSpeed and TimeAnimator set the Speed parameter and the playback rate. Attack and Throw
 * fire numbered triggers, and DragBody freezes playback while a body is held.
 */
using UnityEngine;
using System.Collections;

public class PlayerAnimator : MonoBehaviour
{
    public static PlayerAnimator instance;

    [HideInInspector]
    public Animator _animator;

    CharacterController _characterController;
    PlayerController playerController;
    [HideInInspector]
    public bool attack;
    bool dragBody;

    [SerializeField] AudioSource footstep;

    private void Awake()
    {
        instance = this;
        _animator = GetComponent<Animator>();
        _characterController = GetComponent<CharacterController>();
        playerController = GetComponent<PlayerController>();
    }

    private void Update()
    {
        // PlayerController reads this flag every frame to stop joystick rotation and to face the
        // attack target.
        attack = _animator.GetCurrentAnimatorStateInfo(0).IsName("KnifeAttack");
    }

    public int CurrentAnim()
    {
        // Returns -1 when no listed state matches, e.g. during a transition. Callers rely on 2
        // (DragBody), 3 (KnifeAttack) and 4 (throw).
        int value = -1;

        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
        {
            value = 0;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("Sneak_walk"))
        {
            value = 1;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("DragBody"))
        {
            value = 2;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("KnifeAttack"))
        {
            value = 3;
        }
        if (_animator.GetCurrentAnimatorStateInfo(0).IsName("throw"))
        {
            value = 4;
        }
        return value;
    }

    public void Move()
    {
        if (!attack)
        {
            // Clamps joystick speed to at most 1 (1.4 → 1, 0.3 → 0.3). The same value feeds the
            // blend parameter and the playback rate, so a slow push also slows the clip.
            float speed = Joystik.Speed() <= 1f ? Joystik.Speed() : 1f;
            _animator.SetFloat("Speed", speed);
            _animator.speed = speed;
        }
    }

    public void SetSpeed()
    {
        _animator.SetFloat("Speed", 0);
        _animator.speed = 1;
    }

    [System.Serializable]
    public class AnimationParameter
    {
        [SerializeField] string name;
        public float height;
        public float radius;
        public Vector3 center;
    }

    public void TimeAnimator()
    {
        if (!dragBody)
        {
            _animator.speed = 1;
        }
    }

    public void Attack(int type)
    {
        // No new attack trigger fires while dragging a body or while a knife attack is already
        // playing.
        if (CurrentAnim() != 2 && CurrentAnim() != 3)
        {
            // The trigger name is built from the number, e.g. type 1 → "Attack_1".
            _animator.SetTrigger("Attack_" + type);
        }
    }

    public void DragBody(bool _drag)
    {
        _animator.SetBool("Drag", _drag);
        dragBody = _drag;
        // After 0.5 s the pose freezes (speed 0) if dragging is still on. If the drag has ended by
        // then, playback stays at 1.
        StartCoroutine(DragPose());
        if (!_drag)
        {
            _animator.speed = 1;
        }
    }

    IEnumerator DragPose()
    {
        yield return new WaitForSeconds(0.5f);
        _animator.speed = dragBody ? 0: 1;
    }

    public void Throw(int type)
    {
        _animator.SetTrigger("Throw_" + type);
    }

    public void Footstep()
    {
        footstep.Play();
    }
}
