/*
 * Models a destructible generator with a zone of a given radius. `Start` registers it with
 * `ControlGame`, and `_Start` sizes the zone collider and projector. `MinusLife` subtracts damage
 * and refreshes a floating health bar. Once life drops below zero, `Dead` switches off the
 * supported devices within the radius, records score and quest progress, swaps in a wreck prefab
 * and starts a `Grenade` explosion.
 */
using UnityEngine;
using NetworkAsync;
using UnityEngine.Analytics;

public class Generator : MonoBehaviour{
    public int lifeLevel;
    public int radiusLevel;

    [SerializeField]private bool loadFeatures = true;

    [Space(15)]
    public float life = 100f;
    public float radius = 10f;
    float startLife;
    GameObject lifeImg;

    [SerializeField] LayerMask targetMask;
    [SerializeField] GameObject particle;
    [SerializeField] GameObject bodyGenerator;
    [SerializeField] Transform spawnDestroy;
    [SerializeField] CapsuleCollider generatorZone;
    public Projector _projectorZone;
    bool active = true;
    AudioSource sound;
    bool dead;

    void Start () {
        ControlGame.instance.SetGenerator(this);
        _Start();
        sound = GetComponent<AudioSource>();
        // The hum plays only in Game and TestBase modes. `sound` is fetched here, so `Dead` relies
        // on `Start` having run.
        if (ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase) sound.Play();
    }

    public void _Start(){
        if (loadFeatures){
            // With loadFeatures set, life and radius come from the upgrade levels and override the
            // inspector values.
            life = startLife = ImprovementPlayer.GetData("Generator", "Live", lifeLevel);
            radius = ImprovementPlayer.GetData("Generator", "Radius", radiusLevel);
        }
        // `startLife` is the value life starts from; `EnemyLive` divides by it to get the bar
        // fraction.
        startLife = life;

        
        generatorZone.radius = radius;
        // The projector is drawn 0.3 units wider than the collider, so radius 10 gives size 10.3.
        _projectorZone.orthographicSize = radius + 0.3f;
    }

    public void MinusLife(float power){
        life -= power;
        CreateEnemyLife(life);
        // The check is strictly below zero, so damage that leaves life at exactly 0 does not
        // destroy the generator.
        if (life < 0f) Dead();
    }

    void Dead(){
        // This guard stops repeat destruction when `MinusLife` is called again after life is
        // already negative.
        if (dead) return;
        sound.Stop();
        // Clearing `active` stops `CreateEnemyLife` from creating or updating the bar afterwards.
        active = false;
        particle.SetActive(true);
        DestroyEnemyLife();
        DailyQuest.Set(18);
        Quest.Set(TypeQuest.Type.DestroyGenerator, 1);
        // Only colliders on `targetMask` within `radius` are checked. Each collider may carry
        // several of the components below, and every one present is switched off.
        Collider[] dataColl = Physics.OverlapSphere(transform.position, radius, targetMask);

        for (int i = 0; i < dataColl.Length; i++){
            if (dataColl[i].GetComponent<CameraEnemy>() != null){
                dataColl[i].GetComponent<CameraEnemy>().TurnOff(false, true);
            }

            if (dataColl[i].GetComponent<Laser>() != null){
                dataColl[i].GetComponent<Laser>().TurnOff(gameObject);
            }
            if (dataColl[i].GetComponent<Turret>() != null){
                dataColl[i].GetComponent<Turret>().TurnOff(gameObject);
            }

            if (dataColl[i].GetComponent<Pillar>() != null){
                dataColl[i].GetComponent<Pillar>().TurnOff(gameObject);
            }
            if (dataColl[i].GetComponent<ConsoleCamera>() != null){
                dataColl[i].GetComponent<ConsoleCamera>().TurnOff(gameObject);
            }
        }
        ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.ExplosionGenerator, false);
        ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.GeneratorExplosion, false);
        GameObject obj = Instantiate(Resources.Load("Destroy_generator"), spawnDestroy.position, spawnDestroy.rotation) as GameObject;
        Destroy(bodyGenerator);
        // The explosion runs on the `Grenade` component of this same object, so that component
        // must be present.
        GetComponent<Grenade>().StartCoroutine(GetComponent<Grenade>().ExplosionBarrel(70f, radius, 0.03f));
        dead = true;
        enabled = false;
    }

    public void CreateEnemyLife(float value){
        if(active){
            // The bar is created on first damage, parented to the follow canvas, and set to track
            // this transform.
            if (lifeImg == null){
                lifeImg = Instantiate(Resources.Load("UI/PanelLiveEnemy"), Vector3.zero, Quaternion.identity) as GameObject;
                lifeImg.transform.SetParent(CanvasFallow.instance.gameObject.GetComponent<RectTransform>());
                lifeImg.GetComponent<FallowImg>().target = transform;
            }
            lifeImg.GetComponent<EnemyLive>().SetValue(startLife, value);
        }
    }

    public void DestroyEnemyLife(){
        if (lifeImg != null)
            lifeImg.GetComponent<AnimationMenu>().Close();
    }
}
