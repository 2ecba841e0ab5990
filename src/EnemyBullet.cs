/*
 * Moves a pooled projectile and resolves its hits. StartBullet places it at a muzzle, picks a
 * jittered direction and schedules deactivation after 3 seconds. Update moves it and linecasts
 * from the previous position so fast movement cannot skip through thin colliders. Hit applies
 * damage by _target: Player bullets hurt the player, drone or shield, and Enemy bullets hurt
 * enemies, generators and turrets. Deactivation returns the bullet to the firing gun's pool, which
 * reuses it by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBullet : MonoBehaviour
{
    private float powerBullet;//мощность снаряда
    private float inaccuracy;//разброс
    /// <summary>
    /// Local-space direction, because Translate defaults to self space. It is forward plus a random
    /// offset, so its length varies slightly.
    /// </summary>
    private Vector3 direction;//направление
    [SerializeField]
    private float speed = 10;//скорость полета

    [SerializeField]
    private float radius = 0.2f;//радиус отслеживания
    [SerializeField]
    private LayerMask mask;//слои, с которыми сталкивается снаряд
    private Vector3 startPos;

    private Vector3 lastPos;

    [SerializeField]
    private GameObject hitParticle;//визуальный эффект удара
    [SerializeField]
    private AudioSource sound;

    [SerializeField]
    private TrailRenderer trail;//след

    public enum Target { Player, Enemy };
    public Target _target;

    private float Inaccuaracy//метод задает разброс
    {
        get { return inaccuracy; }
        set { if (inaccuracy <= 0.3f) inaccuracy = value; else inaccuracy = 0.3f; }
    }

    public void StartBullet(Transform _parent, float _powerBullet, float _inaccuracy, Target targetType)
    {
        // Resetting lastPos makes the first linecast start at the muzzle rather than where the
        // previous flight ended.
        lastPos = _parent.position;

        _target = targetType;

        transform.position = _parent.position;
        transform.rotation = _parent.rotation;
        powerBullet = _powerBullet;
        inaccuracy = _inaccuracy;
        // The offset is a point inside a sphere of radius inaccuracy. At 0.3 the bullet can stray
        // up to roughly 17 degrees from forward.
        direction = Vector3.forward + Random.insideUnitSphere * Inaccuaracy;//направление снаряда

        startPos = _parent.position;
        // Unity stops coroutines when an object is deactivated, so a bullet returned to the pool
        // by a hit carries no pending timer.
        StartCoroutine(DisableAfterLifetime());
    }

    private IEnumerator DisableAfterLifetime()
    {
        yield return new WaitForSeconds(3.0f);
        gameObject.SetActive(false);
    }

    private void Update()
    {
        transform.Translate(direction * Time.deltaTime * speed);//полет снаряда

        // Checks the segment covered this frame against mask.
        if (Physics.Linecast(lastPos, transform.position, out RaycastHit hit, mask))
        {
            Hit(hit.collider.gameObject);
        }

        lastPos = transform.position;
    }

    /// <summary>
    /// The hit particle is detached from the bullet so it keeps playing after the bullet
    /// deactivates.
    /// </summary>
    private void Hit(GameObject obj)//удар снаряда
    {
        if (_target == Target.Player)//снаряд, полученный от врага
        {
            hitParticle.GetComponent<ParticleSystem>().Play();//визуальный эффект
            hitParticle.GetComponent<HitParticle>().parent = transform;
            hitParticle.transform.position = transform.position;
            hitParticle.transform.eulerAngles = new Vector3(0, 180, 0);
            hitParticle.transform.parent = null;
            sound.Play();


            if (obj.CompareTag("ShieldPlayer"))
            {
                obj.transform.root.gameObject.GetComponent<DroneController>().LifeShield(powerBullet);
            }
            if (obj.CompareTag("PlayerCollider"))
            {
                obj.transform.root.gameObject.GetComponent<PlayerController>().PlayerLive(powerBullet);
            }
            if (obj.CompareTag("Drone"))
            {
                obj.transform.root.gameObject.GetComponent<DroneController>().Life(powerBullet);
            }

            gameObject.SetActive(false);
        }

        if (_target == Target.Enemy)//снаряд, выпущенный игроком
        {
            if (obj.CompareTag("EnemyCollider"))
            {
                obj.transform.root.gameObject.GetComponent<EnemyController>().Life(powerBullet, startPos);
            }
            if (obj.CompareTag("Generator"))
            {
                obj.transform.root.gameObject.GetComponent<Generator>().MinusLife(powerBullet);
            }
            if (obj.CompareTag("Turret"))
            {
                obj.transform.root.gameObject.GetComponent<Turret>().MinusLife(powerBullet);
            }

            // Enemy-targeted bullets pass through ShieldPlayer and EnemyAttack objects. Any other
            // hit shows the effect and ends the bullet.
            if (!obj.CompareTag("ShieldPlayer") && !obj.CompareTag("EnemyAttack"))//визуальный эффект для неуязвимых объектов
            {
                sound.Play();
                hitParticle.GetComponent<ParticleSystem>().Play();
                hitParticle.GetComponent<HitParticle>().parent = transform;
                hitParticle.transform.position = transform.position;
                hitParticle.transform.eulerAngles = new Vector3(0, 180, 0);
                hitParticle.transform.parent = null;

                gameObject.SetActive(false);
            }
        }

        // Barrels and obstacles are checked for both target kinds, after the target-specific
        // handling.
        if (obj.CompareTag("Barrel"))
        {
            obj.transform.root.gameObject.GetComponent<Barrel>().Explosion();//бочка
            gameObject.SetActive(false);
        }

        if (obj.CompareTag("Obstacle") || obj.CompareTag("Floor"))
        {
            gameObject.SetActive(false);
        }

    }

}
