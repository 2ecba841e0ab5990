/*
 * Builds small scenes for guards, the drone, turrets and beam guns using the shared LevelPlayTests
 * helpers (Level, Hero, Guard, QuestsCount), then advances time with Host.Step and checks what
 * each defence does. It asserts on GameControllInLevel.instance.see, the guard's facing and patrol
 * type, bullet counts, saved statistics and whether beams are shown. The helpers create objects
 * inactive, set private fields through TestScene.SetField or Host.Fill, and only then activate
 * them. Unity runs Awake on activation, so those scripts start with the prepared values. Prefabs
 * the code instantiates by path are registered in Host.Prefabs before the objects that need them.
 */
using System;
using System.Reflection;
using DigitalRuby.LightningBolt;
using LitJson;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using static LevelPlayTests;
using Object = UnityEngine.Object;

/// <summary>
/// Rules of the base's defences in a level: guards, their guns, turrets and the drone's guns.
/// </summary>
public class GuardTests
{
    /// <summary>The drone, switched on at the given point, its own scripts left off.</summary>
    static Transform Drone(Vector3 at)
    {
        GameObject drone = new GameObject("Drone");
        // The controller is added, made the static instance and disabled while the object is
        // inactive, so it is all of these before it wakes.
        drone.SetActive(false);
        drone.transform.position = at;
        DroneController.instance = drone.AddComponent<DroneController>();
        DroneController.instance.enabled = false;
        drone.SetActive(true);
        return drone.transform;
    }

    /// <summary>The drone kept switched off, as when it is not in the loadout.</summary>
    static void NoDrone()
    {
        // The drone is still built so DroneController.instance exists, but its object stays
        // inactive.
        Drone(Vector3.zero).gameObject.SetActive(false);
    }

    [Fact]
    public void GuardShootsTheDroneOnlyInClearLineAndTurnsToIt()
    {
        Level();
        TestScene.LevelScreen();
        // The hero is in shadow, so only the drone can raise see.
        Hero(new Vector3(-1, 0, 3)).shadow = true;
        Drone(new Vector3(3, 0, 4));
        EnemyController guard = Guard();
        // The mask 1 << 9 = 512 selects layer 9, the wall's layer.
        TestScene.SetField(guard.GetComponent<EnemyAI>(), "obstacleMask", (LayerMask)(1 << 9));
        GameObject wall = new GameObject("Wall");
        wall.layer = 9;
        // This point is halfway along the line from the origin to the drone at (3,0,4), so the
        // wall blocks that line.
        wall.transform.position = new Vector3(1.5f, 0, 2);
        wall.AddComponent<BoxCollider>();
        Host.Step();
        Host.Step();
        Assert.Equal(0, GameControllInLevel.instance.see);

        // Object.Destroy takes effect at the end of the frame, so two steps follow before
        // checking.
        Object.Destroy(wall);
        Host.Step();
        Host.Step();
        Assert.Equal(1, GameControllInLevel.instance.see);
        // The drone lies toward +x, so a guard turned to it faces positive x.
        Assert.True(guard.transform.forward.x > 0);
    }

    [Fact]
    public void GuardTurnsToTheDroneBesideHimNotToThePlayerFarther()
    {
        Level();
        TestScene.LevelScreen();
        Hero(new Vector3(-6, 0, -6));
        // The drone is about 1.02 units away, inside the 2-unit close range set below; the hero is
        // about 8.5 units away.
        Drone(new Vector3(1, 0, 0.2f));
        EnemyController guard = Guard();
        guard.lenghtViewClosest = 2f;
        guard.indexAngleView = 90f;
        Host.Step();

        Assert.Equal(1, GameControllInLevel.instance.see);
        Assert.True(guard.transform.forward.x > 0);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GuardThatMeetsTheHeroAgainDropsTheLookAroundHeWasOn(bool melee)
    {
        Level();
        TestScene.LevelScreen();
        Hero(new Vector3(0, 0, 30));
        NoDrone();
        EnemyController guard = Guard();
        EnemyAI ai = guard.GetComponent<EnemyAI>();
        Host.Step();

        // The hero is shot at and gets away; the guard looks around where he was.
        ai.SeePlayer(EnemyAI.SeePlayerType.Fire, Vector3.zero);
        // Two seconds into the first look-around.
        for (int i = 0; i < 4; i++)
            Host.Step(0.5f);
        if (melee)
            TestScene.Send(ai, "SmashHit", Vector3.zero);
        else
            ai.SeePlayer(EnemyAI.SeePlayerType.Fire, Vector3.zero);

        // The new look-around takes its four seconds before he returns to patrol.
        for (int i = 0; i < 5; i++)
            Host.Step(0.5f);
        // The first look-around would have ended after 4.5 s, but the second is only 2.5 s old, so
        // the guard is still off patrol.
        Assert.Equal(0, guard.typePatrol);
        for (int i = 0; i < 4; i++)
            Host.Step(0.5f);
        // The second look-around is now 4.5 s old, past its four seconds.
        Assert.Equal(1, guard.typePatrol);
    }

    [Fact]
    public void GuardHearingASoundWithNoGrenadeInSightGoesToLook()
    {
        Level();
        TestScene.LevelScreen();
        Hero(new Vector3(0, 0, -30));
        NoDrone();
        // A baked NavMesh is needed for the guard to walk toward the sound.
        new GameObject("NavMesh").AddComponent<NavMeshSurface>().BuildNavMesh();
        EnemyController guard = Guard();
        Host.Step();

        guard.SoundFind(new Vector3(0, 0, 3));
        // The furthest z is tracked because the guard may turn back within the 1 s window.
        float farthest = 0;
        for (int i = 0; i < 5; i++)
        {
            Host.Step(0.2f);
            farthest = Mathf.Max(farthest, guard.transform.position.z);
        }
        Assert.True(farthest > 1);
    }

    [Fact]
    public void DeadGuardHitAgainIsCountedOnce()
    {
        Level();
        TestScene.LevelScreen();
        QuestsCount(TypeQuest.Type.DroneDeadEnemy);
        Hero(new Vector3(0, 0, -30));
        NoDrone();
        // This is the enemy health panel the guard spawns when hit.
        GameObject bar = new GameObject("PanelLiveEnemy");
        bar.AddComponent<FallowImg>().enabled = false;
        Host.Fill(bar.AddComponent<EnemyLive>());
        bar.AddComponent<AnimationMenu>();
        Host.Prefabs["UI/PanelLiveEnemy"] = bar;
        EnemyController guard = Guard();
        guard.gameObject.AddComponent<CapsuleCollider>();
        GameObject body = new GameObject("Body");
        body.AddComponent<Rigidbody>();
        // A ragdoll with one rigid body to switch on when the guard dies.
        TestScene.SetField(guard.gameObject.AddComponent<RagdollManager>(), "list", new[] { body });
        Host.Step();

        // 200 damage kills the guard; the next two hits strike a guard that is already dead.
        guard.Life(200f, Vector3.zero);
        guard.Life(10f, Vector3.zero);
        guard.LifeIsEnemy(10f, Vector3.forward);

        // Both the statistic and the quest count must read 1, not 3.
        Assert.Equal(1, PlayerSave.GetInt("Statistics_" + (int)Statistic.ListStat.DeadEnemy));
        Assert.Equal(1, PlayerSave.GetInt("QuestValueToGo_0"));
    }

    /// <summary>
    /// A turret at the origin looking along +Z with a 10-unit, 90-degree view that shoots every
    /// frame, its bullet and shock timer prefabs ready.
    /// </summary>
    static Turret Turret()
    {
        ImprovementPlayer.dataFeatures = JsonMapper.ToObject("{\"LiveTurret\":150}");
        GameObject bullet = new GameObject("Bullet");
        // The bullet prefab stays inactive until the turret instantiates it.
        bullet.SetActive(false);
        Host.Fill(bullet.AddComponent<EnemyBullet>());
        GameObject timer = new GameObject("TimerElectro");
        timer.AddComponent<Image>();
        timer.AddComponent<FallowImg>().enabled = false;
        Host.Prefabs["UI/TimerElectro"] = timer;

        GameObject turretObject = new GameObject("Turret");
        turretObject.SetActive(false);
        turretObject.AddComponent<AudioSource>();
        Turret turret = turretObject.AddComponent<Turret>();
        TestScene.SetField(turret, "loadFeatures", false);
        TestScene.SetField(turret, "prefabBullet", bullet);
        turret.viewAngle = 90f;
        // A 0.1 s fire interval is shorter than the 0.2 s steps, so the turret can fire on every
        // step.
        turret.speedFire = 0.1f;
        Host.Fill(turret);
        turretObject.SetActive(true);
        return turret;
    }

    /// <summary>A generator's power zone, as the turret's trigger meets it.</summary>
    static Collider Zone()
    {
        GameObject zone = new GameObject("GeneratorZone");
        zone.tag = "GeneratorZone";
        zone.transform.SetParent(new GameObject("Generator").transform);
        // The zone sits far from the turret, so it only has effect through the trigger messages
        // the tests send.
        zone.transform.position = new Vector3(50, 0, 0);
        return zone.AddComponent<CapsuleCollider>();
    }

    /// <summary>Bullets in flight; each lasts three seconds, longer than these tests run.</summary>
    static int Shots()
    {
        // Bullets outlive these tests, so the count can only grow while the turret fires.
        return Object.FindObjectsOfType<EnemyBullet>().Length;
    }

    [Theory]
    [InlineData(-6f)]
    [InlineData(-2f)]
    public void TurretStopsFiringWhenThePlayerHidesAndTheDroneIsOutOfView(float droneZ)
    {
        Level();
        TestScene.LevelScreen();
        PlayerController hero = Hero(new Vector3(0, 0, 3));
        Drone(new Vector3(0, 0, droneZ));
        Turret turret = Turret();
        Host.Step();
        // Entering the generator zone powers the turret.
        TestScene.Send(turret, "OnTriggerEnter", Zone());
        Host.Step(0.2f);
        Host.Step(0.2f);
        Assert.True(Shots() > 0);

        hero.shadow = true;
        // One step lets the turret react; the count must then stay the same over the next two.
        Host.Step(0.2f);
        int shots = Shots();
        Host.Step(0.2f);
        Host.Step(0.2f);
        Assert.Equal(shots, Shots());
    }

    [Fact]
    public void ShockedTurretStopsFiringAndStaysOffOutsideThePower()
    {
        Level();
        TestScene.LevelScreen();
        Hero(new Vector3(0, 0, 3));
        NoDrone();
        Turret turret = Turret();
        Host.Step();
        Collider zone = Zone();
        TestScene.Send(turret, "OnTriggerEnter", zone);
        Host.Step(0.2f);
        Host.Step(0.2f);
        Assert.True(Shots() > 0);

        // A one-second shock.
        turret.Electro(1f);
        Host.Step(0.2f);
        int shots = Shots();
        Host.Step(0.2f);
        Host.Step(0.2f);
        Assert.Equal(shots, Shots());

        // It leaves the generator's zone before the shock wears off.
        TestScene.Send(turret, "OnTriggerExit", zone);
        // The shock has worn off after these two half-second steps, but without power the active
        // light must stay off.
        Host.Step(0.5f);
        Host.Step(0.5f);
        Assert.False(turret.transform.Find("lightActive").gameObject.activeSelf);
    }

    /// <summary>A beam gun (type index 2: laser, 3: lightning) at the parent's place, overheating after 1 s.</summary>
    static T Beam<T>(Transform parent, int type) where T : MonoBehaviour
    {
        GameObject gun = new GameObject(typeof(T).Name);
        gun.SetActive(false);
        gun.transform.SetParent(parent, false);
        gun.AddComponent<LineRenderer>();
        gun.AddComponent<AudioSource>();
        if (type == 3)
            gun.AddComponent<LightningBoltScript>();
        T script = gun.AddComponent<T>();
        // The private nested enum Type is read by reflection and the index is converted into it.
        TestScene.SetField(script, "_type", Enum.ToObject(typeof(T).GetNestedType("Type", BindingFlags.NonPublic), type));
        TestScene.SetField(script, "_overheat", 1f);
        // Beams start from the gun's own transform.
        TestScene.SetField(script, "spawnBullet", new[] { gun.transform });
        Host.Fill(script);
        gun.SetActive(true);
        return script;
    }

    [Fact]
    public void OverheatedBeamFiresAgainOnceCooledWhileFireIsHeld()
    {
        Level();
        ImprovementPlayer.dataFeatures = JsonMapper.ToObject("{\"TimeElectro\":3}");
        GameObject overheat = new GameObject("PanelOverheat");
        overheat.AddComponent<FallowImg>().enabled = false;
        Host.Prefabs["UI/PanelOverheat"] = overheat;

        // A guard's laser, and the drone's laser and lightning with something to strike ahead.
        GameObject guard = new GameObject("Guard");
        // The guard's controller is disabled so it does nothing but own the gun.
        guard.AddComponent<EnemyController>().enabled = false;
        EnemyGun laser = Beam<EnemyGun>(guard.transform, 2);
        laser.speed = 100f;
        Transform body = new GameObject("BodyObj").transform;
        body.SetParent(Drone(Vector3.zero), false);
        DroneGun droneLaser = Beam<DroneGun>(body, 2);
        DroneGun lightning = Beam<DroneGun>(body, 3);
        lightning.length = 10f;
        TestScene.SetField(lightning, "angle", 90f);
        TestScene.SetField(lightning, "targetMask", (LayerMask)1);
        // A collider on layer 0 (mask 1) lies 3 units ahead, inside the lightning's 10-unit length
        // and 90-degree angle.
        new GameObject("Target").AddComponent<BoxCollider>().transform.position = new Vector3(0, 0, 3);
        // The drone guns hold fire through this flag, while the guard's laser is fired again on
        // every step.
        droneLaser.fireGun = lightning.fireGun = true;

        // Each beam goes on, off when overheated, and on again once cooled.
        LineRenderer[] beams = { laser.GetComponent<LineRenderer>(), droneLaser.GetComponent<LineRenderer>(), lightning.GetComponent<LineRenderer>() };
        // Each beam's phase goes from 0 (waiting for on) to 1 (waiting for off) to 2 (waiting for
        // on again) and stops at 3.
        int[] phase = new int[beams.Length];
        // 20 steps of 0.3 s give 6 s for heating, overheating and cooling.
        for (int i = 0; i < 20; i++)
        {
            laser.Fire();
            Host.Step(0.3f);
            for (int b = 0; b < beams.Length; b++)
                if (phase[b] < 3 && beams[b].enabled == (phase[b] != 1))
                    phase[b]++;
        }
        Assert.Equal(new[] { 3, 3, 3 }, phase);
    }

    [Fact]
    public void BeamGunsShownOutsideALevelRunWithoutErrors()
    {
        Host.Reset();
        // The game type is set to the menu, and the guns have no parent, so they run outside a
        // level.
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        Beam<EnemyGun>(null, 2);
        Beam<DroneGun>(null, 2);
        Beam<DroneGun>(null, 3);
        Host.Step();
        Host.Step();
        // Nothing may be logged as an error while the guns run.
        Assert.Empty(Host.Errors);
    }
}
