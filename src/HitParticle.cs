using UnityEngine;

/// <summary>
/// Hit effect of a pooled bullet. The bullet detaches the effect (parent = null) so it keeps
/// playing where the bullet hit; once the particle has finished, or after lifeTime, the effect goes
/// back under `parent` at its original local place so the pooled bullet carries it again.
/// </summary>
public class HitParticle : MonoBehaviour
{
    /// <summary>
    /// The bullet the effect returns to; set by EnemyBullet just before it detaches the effect.
    /// </summary>
    [HideInInspector]
    public Transform parent;

    [SerializeField]
    private float lifeTime = 1f;

    private ParticleSystem particle;
    private Vector3 startLocalPosition;
    private Quaternion startLocalRotation;
    private float timer;

    void Awake()
    {
        particle = GetComponent<ParticleSystem>();
        startLocalPosition = transform.localPosition;
        startLocalRotation = transform.localRotation;
    }

    void Update()
    {
        // Only a detached effect with a bullet to return to is waiting.
        if (parent == null || transform.parent != null)
        {
            timer = 0;
            return;
        }

        timer += Time.deltaTime;
        bool finished = particle == null || !particle.isPlaying;
        if (finished || timer >= lifeTime)
        {
            transform.SetParent(parent);
            transform.localPosition = startLocalPosition;
            transform.localRotation = startLocalRotation;
            timer = 0;
        }
    }
}
