/*
 * Runs the player drone's weapon in one of four modes chosen by _type. Two projectile modes fire
 * pooled EnemyBullet objects at enemies, a laser mode raycasts every frame and deals damage scaled
 * by frame time, and a lightning mode picks the nearest target inside a sphere and a view cone and
 * applies a timed electro effect. Start registers the gun with its DroneController and builds the
 * pool or finds the line and bolt components, so it must run before Fire or the beam branches of
 * Update. Other code sets fireGun. Update then paces Fire by speed, or drives a beam while heat
 * builds up in timeFire.
 */
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.LightningBolt;
using UnityEngine.UI;

public class DroneGun : MonoBehaviour
{
    //набор возможностей пушек, у которых различаются визуальный эффект, запуск снаряда или луча
    enum Type { Type_1, Type_2, Type_3, Type_4 };

    /// <summary>
    /// Muzzle transforms. Type_1 alternates between indices 0 and 1, Type_2 fires from every entry
    /// in one volley, and both beam modes use only index 0 as the ray origin.
    /// </summary>
    [SerializeField]
    private Transform[] spawnBullet;
    /// <summary>
    /// In projectile modes this is the prefab cloned into the pool. In beam modes it is a scene
    /// object that is switched on and off directly, and the laser also moves it to the hit point.
    /// </summary>
    [SerializeField]
    private GameObject prefabBullet;
    /// <summary>
    /// Projectile modes give this to each bullet as its damage. The laser multiplies it by
    /// Time.deltaTime, so there it works as damage per second.
    /// </summary>
    public float power;//сила пушки
    [Range(0.1f, 3)]
    public float speed;//скорость спавна снарядов в секундах
    [Range(0.05f, 0.3f)]
    public float innacuracy;//разброс снарядов
    /// <summary>
    /// Seconds of beam time before the beam shuts off. It comes back once heat falls below half of
    /// this value.
    /// </summary>
    public float _overheat;//перегрев
    /// <summary>
    /// Radius of the OverlapSphere that the lightning mode searches. The laser ignores it and uses
    /// a fixed 200.
    /// </summary>
    public float length;//дальность стрельбы

    /// <summary>
    /// Index of the next pooled bullet. It wraps to 0 after the last one, so the oldest bullet is
    /// reused even if it is still flying.
    /// </summary>
    private int currentBullet;//текущий снаряд в пуле

    [HideInInspector]
    public bool fireGun;//активность пушки
    /// <summary>
    /// Fire sets this to true on every call. Nothing in this class sets it back to false.
    /// </summary>
    [HideInInspector]
    public bool fireEffect;//возможность ЭФЭ

    /// <summary>
    /// Countdown to the next shot. It starts at 0, so the first Update with fireGun set fires at
    /// once.
    /// </summary>
    private float speedFire;
    private float fire;

    private LineRenderer line;//визуальный эффект лазера
    [SerializeField]
    private LayerMask layerLaser;
    /// <summary>
    /// Heat counter in seconds. It rises by frame time while a beam runs and falls by the same rate
    /// otherwise.
    /// </summary>
    private float timeFire;//время работы пушки для перегрева
    /// <summary>
    /// Latch that is set only in the cooling branches. While it is true the beam cannot restart,
    /// even if timeFire is already below _overheat.
    /// </summary>
    private bool overheat;
    /// <summary>
    /// Marks that the laser hit something since it was last turned off, so soundEnd plays once per
    /// shutdown rather than every frame.
    /// </summary>
    private bool onceOverheat;

    private LightningBoltScript bolt;//визуальный эффект молнии
    [SerializeField]
    private LayerMask targetMask;//цели, по которым будет бить молния
    [SerializeField]
    private LayerMask obstacleMask;//препятствия, закрывающие от молнии
    /// <summary>
    /// Full cone width in degrees. A target must be within angle/2 of forward, so 60 allows 30
    /// degrees to each side.
    /// </summary>
    [SerializeField]
    private float angle;//угол поражения молнии
    private Vector3 posS;

    private AudioSource sound;
    [SerializeField]
    private AudioSource soundEnd;

    /// <summary>
    /// Pool of 50 bullets, filled in Start only for the projectile modes.
    /// </summary>
    private List<EnemyBullet> listBullet = new List<EnemyBullet>();
    private bool left = true;
    /// <summary>
    /// Effect length passed to every Electro call. Start replaces the default with upgrade data.
    /// </summary>
    private float timerEffectElectro = 10;

    [SerializeField]
    private Type _type;//тип пушки

    /// <summary>
    /// Outside Game and TestBase modes no pool, line or bolt is set up, so Fire would fail with null
    /// references there and Update skips the beam branches.
    /// </summary>
    private void Start()
    {
        //подписка в пул пуль и звука
        if (ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            timerEffectElectro = ImprovementPlayer.GetData("TimeElectro");

            //этот дрон в контроллере дрона
            transform.parent.transform.parent.GetComponent<DroneController>().droneGun = this;

            if (_type == Type.Type_1 || _type == Type.Type_2)//если снарядная пушка спавним 50 штук
            {
                // Bullets are created inactive, so Fire only has to activate and re-aim them and
                // never instantiates during play.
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
                // Two points are used: the muzzle and the hit point, both rewritten every frame
                // the beam hits.
                line.positionCount = 2;
            }

            if (_type == Type.Type_4)//молния
            {
                bolt = GetComponent<LightningBoltScript>();
                // The bolt and line start hidden. From here on ObjGun_4 switches them together.
                bolt.enabled = false;

                line = GetComponent<LineRenderer>();
                line.enabled = false;
            }
        }
        sound = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Plays the shot sound and launches pooled bullets aimed at enemies, then sets fireEffect.
    /// Update calls it on the reload timer. For the beam types it only plays the sound and sets the
    /// flag.
    /// </summary>
    public void Fire()
    {
        sound.Play();

        if (_type == Type.Type_1)
        {
            // Activation comes before StartBullet because Unity cannot start a coroutine on an
            // inactive object, and StartBullet starts one.
            listBullet[currentBullet].gameObject.SetActive(true);
            // Shots alternate muzzles: the first uses spawnBullet[0], the next uses
            // spawnBullet[1], and so on. This mode needs at least two entries.
            if (left)
            {
                listBullet[currentBullet].StartBullet(spawnBullet[0], power, innacuracy, EnemyBullet.Target.Enemy);
            }
            else
            {
                listBullet[currentBullet].StartBullet(spawnBullet[1], power, innacuracy, EnemyBullet.Target.Enemy);
            }
            currentBullet++;
            if (currentBullet > listBullet.Count - 1)
            {
                currentBullet = 0;
            }


            left = !left;
        }

        if (_type == Type.Type_2)
        {
            // One pooled bullet per muzzle per volley. With 4 muzzles the index advances by 4 each
            // shot and wraps after 49.
            for (int a = 0; a < spawnBullet.Length; a++)
            {
                listBullet[currentBullet].gameObject.SetActive(true);
                listBullet[currentBullet].StartBullet(spawnBullet[a], power, innacuracy, EnemyBullet.Target.Enemy);
                currentBullet++;
                if (currentBullet > listBullet.Count - 1)
                {
                    currentBullet = 0;
                }
            }
        }

        fireEffect = true;

    }

    /// <summary>
    /// Holds three independent blocks: projectile pacing, the laser heat cycle and the lightning
    /// heat cycle. The beam blocks are skipped when Start did not set line or bolt.
    /// </summary>
    private void Update()
    {
        if (fireGun)//стрельба из всех пушек
        {
            if (_type == Type.Type_1 || _type == Type.Type_2)//стрельба из снарядных пушек
            {
                speedFire -= Time.deltaTime;
                // Only decremented here; nothing reads this value.
                fire -= Time.deltaTime;

                if (speedFire < 0)
                {
                    Fire();
                    // Resetting only after the countdown goes negative keeps the gap between shots
                    // at least speed seconds.
                    speedFire = speed;
                }
            }
        }

        if (_type == Type.Type_3 && line != null)
        {
            if (fireGun)
            {
                // Heat gate. With _overheat at 4, four seconds of firing send control to the else
                // branch. There overheat stays latched until timeFire drops below 2, which takes
                // about two more seconds of cooling.
                if (timeFire < _overheat && !overheat)//если не перегрет
                {
                    if (!overheat)
                    {
                        line.enabled = true;

                        if (Physics.Raycast(spawnBullet[0].position, spawnBullet[0].forward, out RaycastHit hit, 200.0f, layerLaser))
                        {
                            // prefabBullet acts as the impact effect and is placed at the hit
                            // point each frame.
                            prefabBullet.SetActive(true);

                            Debug.DrawLine(spawnBullet[0].position, hit.point, Color.white);
                            line.SetPosition(0, spawnBullet[0].position);
                            line.SetPosition(1, hit.point);

                            prefabBullet.transform.position = hit.point;


                            // Damage is applied every frame the ray hits, in the amount of power
                            // times frame time.
                            Hit(hit.collider.gameObject, hit.point);
                            sound.enabled = true;

                            onceOverheat = true;
                        }
                        // Heat builds while the trigger is held, even on frames where the ray hits
                        // nothing.
                        timeFire += Time.deltaTime;
                    }
                }
                else
                {
                    line.enabled = false;
                    sound.enabled = false;
                    prefabBullet.SetActive(false);
                    // The overheat indicator is requested on every frame spent in this branch.
                    CanvasFallow.instance.CreateOverhat(transform);

                    if (onceOverheat)
                    {
                        if (soundEnd != null && !soundEnd.isPlaying)
                        {
                            soundEnd.Play();
                        }
                        onceOverheat = false;
                    }

                    // Cooling stops once timeFire goes below zero, so it can settle slightly
                    // negative.
                    if (timeFire >= 0)
                    {
                        timeFire -= Time.deltaTime;
                    }
                    // Hysteresis: the beam becomes available again only below half of _overheat,
                    // which stops it flickering at the limit.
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
            else
            {
                // With the trigger released, the beam is hidden and heat drains at the same rate
                // it built up.
                line.enabled = false;
                sound.enabled = false;

                if (onceOverheat)
                {
                    if (soundEnd != null && !soundEnd.isPlaying)
                    {
                        soundEnd.Play();
                    }
                    onceOverheat = false;
                }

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

        if (_type == Type.Type_4 && bolt != null)
        {
            if (fireGun)
            {
                if (timeFire < _overheat && !overheat)//если не перегрет
                {
                    if (!overheat)
                    {
                        sound.enabled = true;
                        prefabBullet.SetActive(true);
                        // Finds candidate targets on targetMask within length of the muzzle.
                        Collider[] targets = Physics.OverlapSphere(spawnBullet[0].position, length, targetMask);

                        if (targets.Length == 0)
                        {
                            // Leaves Update early, so heat does not rise and the bolt keeps
                            // whatever state the last frame left.
                            return;
                        }

                        Vector3 dirLigth = transform.forward;//направление вперёд
                        // Direction is measured from the gun transform and distance from the
                        // muzzle. Each GetClosest call rescans the whole array.
                        Vector3 dirToTarget = (GetClosest(targets).position - transform.position);//направление к цели относительно пушки
                        float distanceToTarget = Vector3.Distance(spawnBullet[0].position, GetClosest(targets).position);//получем дистанцию до цели

                        if (Vector3.Angle(dirLigth, dirToTarget) < angle / 2)//проверяем угол
                        {
                            // A hit on the obstacle layers along the line to the target blocks the
                            // bolt.
                            if (!Physics.Raycast(transform.position, dirToTarget, distanceToTarget, obstacleMask))//проверяем рейкастом наличие препятствия
                            {
                                // Targets named Camera, Laser or Velcro supply their own anchor
                                // point for the bolt end. Any other target uses its transform
                                // position.
                                if (GetClosest(targets).name == "Camera")
                                {
                                    bolt.EndPosition = GetClosest(targets).GetComponent<CameraEnemy>().lightAnchored.position;
                                }
                                else if (GetClosest(targets).name == "Laser")
                                {
                                    bolt.EndPosition = GetClosest(targets).GetComponent<Laser>().electroSpawn.position;
                                }
                                else if (GetClosest(targets).name == "Velcro")
                                {
                                    bolt.EndPosition = GetClosest(targets).GetComponent<Velcro>().transform.position;
                                }
                                else
                                {
                                    bolt.EndPosition = GetClosest(targets).position;
                                }

                                Debug.DrawLine(spawnBullet[0].position, bolt.EndPosition, Color.blue);

                                ObjGun_4(true);


                                // The electro effect is reapplied with timerEffectElectro on every
                                // frame the target stays in view.
                                HitElectro(GetClosest(targets).gameObject, GetClosest(targets).position);//проверяем набор игровых объектов и наносим им повреждения
                            }
                            else//если не видит цель
                            {
                                ObjGun_4(false);
                            }
                        }
                        else//если цель вне видимости
                        {
                            ObjGun_4(false);
                        }

                        // Heat rises whenever any target is inside the sphere, whether it is
                        // visible or not.
                        timeFire += Time.deltaTime;
                    }
                }
                else//если перегрет
                {
                    ObjGun_4(false);
                    CanvasFallow.instance.CreateOverhat(transform);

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
            else//если выключен луч
            {
                ObjGun_4(false);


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
    /// Switches the bolt, line, sound and effect object together so they never get out of step.
    /// </summary>
    private void ObjGun_4(bool _open)//включаем или выключаем объекты пушки при работе с ней
    {
        bolt.enabled = _open;
        line.enabled = _open;
        sound.enabled = _open;
        prefabBullet.SetActive(_open);
    }

    /// <summary>
    /// Laser damage. An EnemyController is looked up on the root of the hit object, and tagged
    /// generators and barrels are handled too. The checks are independent, so one object can match
    /// more than one.
    /// </summary>
    private void Hit(GameObject obj, Vector3 pos)//удар точного луча
    {
        if (obj.transform.root.gameObject.GetComponent<EnemyController>() != null)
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

    /// <summary>
    /// Sends the electro effect to the component on the target's root that matches its tag, using
    /// the upgraded duration.
    /// </summary>
    private void HitElectro(GameObject obj, Vector3 pos)//удат широкого луча
    {
        if (obj.CompareTag("CameraEnemy"))
        {
            obj.transform.root.gameObject.GetComponent<CameraEnemy>().Electro(timerEffectElectro);
        }
        if (obj.CompareTag("Turret"))
        {
            obj.transform.root.gameObject.GetComponent<Turret>().Electro(timerEffectElectro);
        }
        if (obj.CompareTag("Laser"))
        {
            obj.transform.root.gameObject.GetComponent<Laser>().Electro(timerEffectElectro);
        }
        if (obj.CompareTag("Velcro"))
        {
            obj.transform.root.gameObject.GetComponent<Velcro>().Electro(timerEffectElectro);
        }
        if (obj.CompareTag("Pillar"))
        {
            obj.transform.root.gameObject.GetComponent<Pillar>().Electro(timerEffectElectro);
        }
    }

    /// <summary>
    /// Linear scan that keeps the collider nearest the gun position. With distances 5, 3 and 7 it
    /// returns the second collider. On ties the earlier one wins, and an empty array returns null.
    /// </summary>
    private Transform GetClosest(Collider[] targets)//получаем ближайшего противника
    {
        Transform bestTarget = null;
        float closestDistance = Mathf.Infinity;
        float distance = 0;
        Vector3 posTarget = transform.position;
        for (int i = 0; i < targets.Length; i++)
        {
            if (targets[i] != null)
            {
                distance = Vector3.Distance(targets[i].transform.position, posTarget);
            }

            if (distance < closestDistance)
            {
                bestTarget = targets[i].transform;
                closestDistance = distance;
            }
        }
        return bestTarget;
    }

    /// <summary>
    /// Turns a yaw in degrees into a unit vector on the XZ plane: 0 gives (0,0,1) and 90 gives
    /// (1,0,0). A local angle first adds the muzzle's yaw.
    /// </summary>
    public Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal)//направление объекта
    {
        if (!angleIsGlobal)
        {
            angleInDegrees += spawnBullet[0].eulerAngles.y;
        }
        return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
    }

}
