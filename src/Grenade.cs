using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Thrown grenade (prefabs "Grenade/Grenade_1..4") and the blast of barrels, velcro bombs and
/// generators. PathData flies the grenade along the same arc Trajectory previews and then applies
/// its type: 1 sound (enemies go to the noise), 2 combat (damage and a loud blast), 3 scanner
/// (marks enemies, servers and full containers) and 4 electro (stuns cameras, turrets, lasers,
/// velcro bombs and pillars). ExplosionBarrel is the area damage of an exploding object.
/// </summary>
public class Grenade : MonoBehaviour
{
    enum Type { None, Sound, Combat, Scanner, Electro }

    /// <summary>
    /// Layers hit by the blast; defaults to everything, the tags decide what takes damage.
    /// </summary>
    [SerializeField]
    private LayerMask targetMask = ~0;

    /// <summary>
    /// Visual effect switched on where the grenade goes off (optional).
    /// </summary>
    [SerializeField]
    private GameObject effect = null;

    /// <summary>
    /// Seconds the thrown grenade stays after going off, so its effect can play.
    /// </summary>
    [SerializeField]
    private float timeDestroy = 3f;

    private bool exploded;

    /// <summary>
    /// Waits delay, then damages everything tagged in radius and makes a noise that enemies within
    /// radius plus Trajectory.grenadeCombatSound hear. The exploding object itself is skipped.
    /// </summary>
    public IEnumerator ExplosionBarrel(float power, float radius, float delay)
    {
        yield return new WaitForSeconds(delay);
        Explosion(transform.position, power, radius);
    }

    /// <summary>
    /// Starts the flight from start to target on the ballistic arc of firingAngle and gravity;
    /// on landing the grenade of `type` goes off with the given radius (and power for combat).
    /// </summary>
    public void PathData(Vector3 target, Vector3 start, float firingAngle, float gravity, int type, float radius, float power)
    {
        StartCoroutine(Flight(target, start, firingAngle, gravity, type, radius, power));
    }

    IEnumerator Flight(Vector3 target, Vector3 start, float firingAngle, float gravity, int type, float radius, float power)
    {
        transform.position = start;

        // Same formulas as Trajectory.SimulateTrajectory: squared launch speed d·g / sin(2·angle),
        // then horizontal and vertical parts of the speed.
        float distance = Vector3.Distance(start, target);
        float sin2 = Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad);

        if (distance > 0.01f && sin2 > 0.0001f && gravity > 0)
        {
            float velocity = distance / (sin2 / gravity);
            float vx = Mathf.Sqrt(velocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
            float vy = Mathf.Sqrt(velocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

            transform.rotation = Quaternion.LookRotation(target - start);

            float flightDuration = distance / vx;
            float elapse = 0;

            while (elapse < flightDuration)
            {
                // The last step is shortened so the grenade does not fly past the target.
                float step = Time.deltaTime;
                if (step > flightDuration - elapse)
                    step = flightDuration - elapse;
                transform.Translate(0, (vy - (gravity * elapse)) * step, vx * step);
                elapse += step;
                yield return null;
            }
        }

        transform.position = target;
        Land(type, radius, power);
    }

    /// <summary>
    /// Effect of a thrown grenade at its landing point. Every grenade that goes off counts toward
    /// the UsedGrenade statistic; only the combat grenade is a loud blast for the shadow score.
    /// </summary>
    void Land(int type, float radius, float power)
    {
        if (exploded)
            return;
        exploded = true;

        Vector3 pos = transform.position;

        if (effect != null)
            effect.SetActive(true);
        AudioSource sound = GetComponent<AudioSource>();
        if (sound != null)
            sound.Play();

        if (type == (int)Type.Sound)
        {
            Noise(pos, radius);
        }
        else if (type == (int)Type.Combat)
        {
            Explosion(pos, power, radius);
            ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.GrenadeExplosion);
        }
        else if (type == (int)Type.Scanner)
        {
            Scan(pos, radius);
        }
        else if (type == (int)Type.Electro)
        {
            Electro(pos, radius, ImprovementPlayer.GetData("TimeElectro"));
        }

        Statistic.Set(Statistic.ListStat.UsedGrenade, false);

        Destroy(gameObject, timeDestroy);
    }

    /// <summary>
    /// Damages every tagged object in radius once per root, then sends the noise a little further.
    /// Barrels and velcro bombs still armed explode in turn; disabled ones have already gone off.
    /// </summary>
    void Explosion(Vector3 pos, float power, float radius)
    {
        if (effect != null)
            effect.SetActive(true);

        HashSet<GameObject> hit = new HashSet<GameObject>();
        GameObject self = transform.root.gameObject;
        Collider[] targets = Physics.OverlapSphere(pos, radius, targetMask);

        for (int i = 0; i < targets.Length; i++)
        {
            GameObject obj = targets[i].gameObject;
            GameObject root = obj.transform.root.gameObject;
            if (root == self || hit.Contains(root))
                continue;

            if (obj.CompareTag("EnemyCollider"))
            {
                EnemyController enemy = root.GetComponent<EnemyController>();
                if (enemy != null && enemy.enabled)
                    enemy.Life(power, pos);
            }
            else if (obj.CompareTag("Generator"))
            {
                root.GetComponent<Generator>().MinusLife(power);
            }
            else if (obj.CompareTag("Turret"))
            {
                root.GetComponent<Turret>().MinusLife(power);
            }
            else if (obj.CompareTag("Barrel"))
            {
                Barrel barrel = root.GetComponent<Barrel>();
                if (barrel.enabled)
                    barrel.Explosion();
            }
            else if (obj.CompareTag("Velcro"))
            {
                Velcro velcro = root.GetComponent<Velcro>();
                if (velcro.enabled)
                    velcro.Explosion();
            }
            else if (obj.CompareTag("PlayerCollider"))
            {
                root.GetComponent<PlayerController>().PlayerLive(power);
            }
            else if (obj.CompareTag("Drone"))
            {
                root.GetComponent<DroneController>().Life(power);
            }
            else
            {
                continue;
            }

            hit.Add(root);
        }

        Noise(pos, radius + Trajectory.grenadeCombatSound);
    }

    /// <summary>
    /// Living enemies within radius go to check the noise at pos; walls do not stop it.
    /// </summary>
    void Noise(Vector3 pos, float radius)
    {
        if (GameControllInLevel.instance == null)
            return;

        List<EnemyController> enemies = GameControllInLevel.instance.enemyController;
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null && enemies[i].enabled && Vector3.Distance(enemies[i].transform.position, pos) <= radius)
                enemies[i].SoundFind(pos);
        }
    }

    /// <summary>
    /// Puts a screen marker on each living enemy, server and container with an item in radius.
    /// </summary>
    void Scan(Vector3 pos, float radius)
    {
        if (CanvasFallow.instance == null || GameControllInLevel.instance == null)
            return;

        List<EnemyController> enemies = GameControllInLevel.instance.enemyController;
        for (int i = 0; i < enemies.Count; i++)
        {
            if (enemies[i] != null && enemies[i].enabled && Vector3.Distance(enemies[i].transform.position, pos) <= radius)
                CanvasFallow.instance.CreateArrow(enemies[i].head, FallowImg.TypeImg.Enemy);
        }

        List<ServerEnemy> servers = GameControllInLevel.instance.serverEnemy;
        for (int i = 0; i < servers.Count; i++)
        {
            if (servers[i] != null && servers[i].head != null && Vector3.Distance(servers[i].transform.position, pos) <= radius)
                CanvasFallow.instance.CreateArrow(servers[i].head, FallowImg.TypeImg.Server);
        }

        ItemFind[] items = FindObjectsOfType<ItemFind>();
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].yesItem && items[i].headObj != null && Vector3.Distance(items[i].transform.position, pos) <= radius)
                CanvasFallow.instance.CreateArrow(items[i].headObj, FallowImg.TypeImg.Item);
        }
    }

    /// <summary>
    /// Stuns every electric device in radius for `time` seconds, by tag as the drone's electro gun
    /// does.
    /// </summary>
    void Electro(Vector3 pos, float radius, float time)
    {
        HashSet<GameObject> hit = new HashSet<GameObject>();
        Collider[] targets = Physics.OverlapSphere(pos, radius, targetMask);

        for (int i = 0; i < targets.Length; i++)
        {
            GameObject obj = targets[i].gameObject;
            GameObject root = obj.transform.root.gameObject;
            if (hit.Contains(root))
                continue;

            if (obj.CompareTag("CameraEnemy"))
                root.GetComponent<CameraEnemy>().Electro(time);
            else if (obj.CompareTag("Turret"))
                root.GetComponent<Turret>().Electro(time);
            else if (obj.CompareTag("Laser"))
                root.GetComponent<Laser>().Electro(time);
            else if (obj.CompareTag("Velcro"))
                root.GetComponent<Velcro>().Electro(time);
            else if (obj.CompareTag("Pillar"))
                root.GetComponent<Pillar>().Electro(time);
            else
                continue;

            hit.Add(root);
        }
    }
}
