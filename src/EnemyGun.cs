/*
 * Runs an enemy weapon in one of three modes. Start registers it with the EnemyController on its
 * root, passing speedAnimation, and builds a 50-bullet pool or finds the laser line. Other code
 * calls Fire. fireGun doubles as the cooldown flag: Fire launches bullets only when it is false
 * and then sets it, and Update counts speedFire down and clears it. Calls to Fire during the
 * cooldown are therefore ignored. The laser mode runs only while fireGun is true and uses the same
 * heat cycle as the player drone.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyGun : MonoBehaviour
{
    //набор возможностей пушек, у которых различаются визуальный эффект, запуск снаряда или луча
    enum Type { Type_1, Type_2, Type_3 };

    [SerializeField]
    private Transform[] spawnBullet;
    [SerializeField]
    private GameObject prefabBullet;
    public float power;//мощность стрельбы
    [Range(0.05f, 3)]
    public float speed;//скорость стрельбы
    [Range(0.05f, 0.3f)]
    public float innacuracy;//разброс
    public float _overheat;//перегрев
    [SerializeField]
    private float speedAnimation;//время анимации пушки

    private int currentBullet;//текущий снаряд

    [HideInInspector]
    public bool fireGun;
    private float speedFire;
    /// <summary>
    /// Never read.
    /// </summary>
    private float fire;

    private LineRenderer line;//визуальный эффект лазера
    [SerializeField]
    private LayerMask layerLaser;
    private float timeFire;//перегрев
    private bool overheat;

    private List<EnemyBullet> listBullet = new List<EnemyBullet>();

    [SerializeField]
    private Type _type;

    private AudioSource sound;

    private void Start()
    {
        if (ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase)//подписываем пушку
        {
            transform.root.GetComponent<EnemyController>().SetGunFeatures(this, speedAnimation);

            if (_type == Type.Type_1 || _type == Type.Type_2)//если снарядная пушка спавним 50 штук
            {
                for (int a = 0; a < 50; a++)
                {
                    GameObject o = Instantiate(prefabBullet);
                    o.SetActive(false);
                    listBullet.Add(o.GetComponent<EnemyBullet>());
                }
            }

            if (_type == Type.Type_3)//лазер
            {
                line = GetComponent<LineRenderer>();
                line.positionCount = 2;
            }
        }

        sound = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Fires bullets aimed at the player unless a cooldown is running, then sets fireGun. For the
    /// laser it only starts the beam.
    /// </summary>
    public void Fire()
    {
        if (!fireGun)
        {
            if (_type == Type.Type_1)
            {
                listBullet[currentBullet].gameObject.SetActive(true);
                listBullet[currentBullet].StartBullet(spawnBullet[0], power, innacuracy, EnemyBullet.Target.Player);
                currentBullet++;
                if (currentBullet > listBullet.Count - 1)
                {
                    currentBullet = 0;
                }

                sound.Play();
            }

            if (_type == Type.Type_2)
            {
                // One bullet per muzzle, and the shot sound is restarted for each one.
                for (int a = 0; a < spawnBullet.Length; a++)
                {
                    listBullet[currentBullet].gameObject.SetActive(true);
                    listBullet[currentBullet].StartBullet(spawnBullet[a], power, innacuracy, EnemyBullet.Target.Player);
                    currentBullet++;
                    if (currentBullet > listBullet.Count - 1)
                    {
                        currentBullet = 0;
                    }
                    sound.Play();
                }
            }
        }

        // For the laser this keeps the beam on for about speed seconds per call, because Update
        // clears fireGun when the countdown ends.
        fireGun = true;//пушка актива
    }

    private void Update()
    {
        // The countdown also runs in laser mode, and it ends the beam when it expires.
        if (fireGun)//интервал стрельбы
        {
            speedFire -= Time.deltaTime;

            if (speedFire < 0)
            {
                fireGun = false;
                speedFire = speed;
            }
        }

        if (_type == Type.Type_3 && line != null)//стрельба из лазера
        {
            if (fireGun)
            {
                // Same hysteresis as the drone laser: after _overheat seconds of beam time the
                // laser stays off until heat falls below half of it.
                if (timeFire < _overheat && !overheat)//проверка перегрева
                {
                    if (!overheat)
                    {
                        line.enabled = true;

                        if (Physics.Raycast(spawnBullet[0].position, spawnBullet[0].forward, out RaycastHit hit, 200.0f, layerLaser))//проверка рейкастом
                        {
                            print("Hit");
                            prefabBullet.SetActive(true);

                            Debug.DrawLine(spawnBullet[0].position, hit.point, Color.white);
                            line.SetPosition(0, spawnBullet[0].position);
                            line.SetPosition(1, hit.point);

                            prefabBullet.transform.position = hit.point;

                            Hit(hit.collider.gameObject, hit.point);
                        }
                        // Heat builds while the beam is on, even on frames where the ray misses.
                        timeFire += Time.deltaTime;
                    }
                }
                else//если перегрет
                {
                    line.enabled = false;
                    prefabBullet.SetActive(false);

                    CanvasFallow.instance.CreateOverhat(transform);

                    if (timeFire >= 0)
                    {
                        timeFire -= Time.deltaTime;
                    }

                    if (timeFire < _overheat / 2)
                    {
                        overheat = false;
                    }
                    else//перегревается немного дольше чем остывает
                    {
                        overheat = true;
                    }
                }
            }
            else
            {
                // Between shots the beam is hidden and heat drains at the rate it built up.
                line.enabled = false;
                prefabBullet.SetActive(false);

                if (timeFire >= 0)
                {
                    timeFire -= Time.deltaTime;
                }
                if (timeFire < _overheat / 2)
                {
                    overheat = false;
                }
                else
                {
                    overheat = true;
                }
            }
        }
    }

    /// <summary>
    /// Hit handling for this laser. Objects tagged EnemyCollider get an EnemyController hit of
    /// power times frame time with the hit position, generators lose the same amount, and barrels
    /// explode.
    /// </summary>
    private void Hit(GameObject obj, Vector3 pos)//взаимодействие с объектами
    {
        if (obj.CompareTag("EnemyCollider"))
        {
            obj.transform.root.gameObject.GetComponent<EnemyController>().Life(power * Time.deltaTime, pos);
        }
        if (obj.CompareTag("Generator"))
        {
            obj.transform.root.gameObject.GetComponent<Generator>().MinusLife(power * Time.deltaTime);
        }
        if (obj.CompareTag("Barrel"))
        {
            obj.transform.root.gameObject.GetComponent<Barrel>().Explosion();
        }
    }
}
