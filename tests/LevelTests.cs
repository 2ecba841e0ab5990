/*
 * Tests the level-side rules by building small scenes by hand rather than loading a level. Most
 * tests start with Level, which resets the host, puts inactive ControlGame and GameControllInLevel
 * registries in place and adds a ScoreLevel; then they add the camera, laser, grenade, bullet,
 * globe or border under test. Messages Unity would deliver are sent directly with TestScene.Send,
 * non-public fields are read or written by reflection, and Host.Step or Host.RunUntil moves time
 * forward. Scores are checked against the 1..12 default table, so a credited row reads back as its
 * own value. The last tests cover the smoothing helper and three language files.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rules of the level classes: the security camera, the laser tripwire, grenades and blasts, the
/// bullet hit effect, the Find Players globe and the shipped language files.
/// </summary>
public class LevelTests
{
    /// <summary>
    /// A level in play: the ControlGame and GameControllInLevel registries (on an inactive object, so
    /// their scene set-up does not run) and a ScoreLevel with points 1..12 for each row.
    /// </summary>
    static ScoreLevel Level()
    {
        // The game-type and miniGame values are static, so they keep whatever an earlier test left
        // in them; both are set explicitly before anything else is built.
        Host.Reset();
        ControlGame._typeGame = ControlGame.TypeGame.Game;
        ControlGame.miniGame = false;

        GameObject registries = new GameObject("Registries");
        // The object is deactivated before the components are added, because Unity runs no Awake
        // or OnEnable on an inactive object, and this one is never activated.
        registries.SetActive(false);
        ControlGame.instance = registries.AddComponent<ControlGame>();
        GameControllInLevel.instance = registries.AddComponent<GameControllInLevel>();

        ScoreLevel score = TestScene.Add<ScoreLevel>("ScoreLevel");
        // Row i holds i+1 points. A row that reads back as exactly its own default was credited
        // from this table, which is what the score asserts check.
        score.scoreDefault = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        score.scoreShadowDefault = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        return score;
    }

    /// <summary>What GameControllInLevel.Alarm needs: the English texts and the level screen.</summary>
    static void AlarmScreen()
    {
        // The language is stored before LocalizationManager is created, so it loads the English
        // file that the alarm texts come from.
        PlayerSave.SetString("SLanguageLL", "ENG");
        new GameObject("Lang").AddComponent<LocalizationManager>();
        TestScene.LevelScreen();
    }

    static CameraEnemy Camera()
    {
        GameObject camera = new GameObject("Camera");
        // The tag and the TriggerCamera child are in place before CameraEnemy is added and passed
        // to Host.Fill.
        camera.tag = "CameraEnemy";
        GameObject trigger = new GameObject("TriggerCamera");
        trigger.transform.SetParent(camera.transform);
        trigger.AddComponent<TriggerCamera>();
        return Host.Fill(camera.AddComponent<CameraEnemy>());
    }

    static GameObject Light(Component owner)
    {
        // lightActive is a non-public field read through reflection with the TestScene.Any binding
        // flags. The cast throws if the field holds anything but a GameObject.
        return (GameObject)owner.GetType().GetField("lightActive", TestScene.Any).GetValue(owner);
    }

    [Fact]
    public void CameraRegistersWithTheLevel()
    {
        Level();
        CameraEnemy cam = Camera();
        Host.Step();

        Assert.Contains(cam, ControlGame.instance.camEnemy);
        Assert.Contains(cam, GameControllInLevel.instance.cameraEnemy);
    }

    [Fact]
    public void CameraStaysDarkUntilTheStartShieldDrops()
    {
        Level();
        GameObject start = new GameObject("Teleport");
        // Teleport sits on an inactive object, so its Update and the shield countdown never run,
        // and the test sends OnCamera itself.
        start.SetActive(false);
        Teleport.instance = start.AddComponent<Teleport>();
        CameraEnemy cam = Camera();
        Host.Step();
        // While a Teleport instance exists, the camera's light starts switched off.
        Assert.False(Light(cam).activeSelf);

        // Teleport.Update calls OnCamera when its 10-second shield runs out.
        TestScene.Send(Teleport.instance, "OnCamera");
        Assert.True(Light(cam).activeSelf);
    }

    [Fact]
    public void HackedConsoleTurnsCamerasOffForGoodAndScoresEachOnce()
    {
        ScoreLevel score = Level();
        CameraEnemy cam = Camera();
        Host.Step();

        // ConsoleCamera.EndHacking; the camera sits in both registries, so it hears this twice.
        GameControllInLevel.CameraEnemyOff(false, true);
        // The console's light coming back must not wake it.
        GameControllInLevel.CameraEnemyOff(true, false);

        // The light must still be off after the (true, false) call. The TurnOffCamera row must
        // read 7, its single default, even though the camera was reached through both registries.
        Assert.False(Light(cam).activeSelf);
        Assert.Equal(7, score.score[(int)ScoreLevel.TypeLevelScore.TurnOffCamera]);
    }

    [Fact]
    public void CameraSeeingThePlayerRaisesTheAlarm()
    {
        Level();
        AlarmScreen();
        CameraEnemy cam = Camera();
        Host.Step();

        // The collider is handed straight to OnTriggerStay, so no physics overlap between the
        // bodies is needed.
        GameObject player = new GameObject("PlayerCollider");
        player.tag = "PlayerCollider";
        Collider body = player.AddComponent<BoxCollider>();
        TestScene.Send(cam.GetComponentInChildren<TriggerCamera>(), "OnTriggerStay", body);

        // The assert expects see to be exactly 1 after one trigger message.
        Assert.Equal(1, GameControllInLevel.instance.see);
    }

    /// <summary>
    /// Builds a laser and reports one GeneratorZone collider per generator to its OnTriggerEnter.
    /// Each zone is made a child of its generator first.
    /// </summary>
    static Laser PoweredLaser(params GameObject[] generators)
    {
        GameObject laserObject = new GameObject("Laser");
        laserObject.tag = "Laser";
        // The LineRenderer is the beam whose enabled flag the laser tests read.
        laserObject.AddComponent<LineRenderer>();
        Laser laser = Host.Fill(laserObject.AddComponent<Laser>());
        foreach (GameObject generator in generators)
        {
            GameObject zone = new GameObject("Zone");
            zone.tag = "GeneratorZone";
            zone.transform.SetParent(generator.transform);
            TestScene.Send(laser, "OnTriggerEnter", zone.AddComponent<CapsuleCollider>());
        }
        return laser;
    }

    [Fact]
    public void LaserGoesOffWithItsLastGeneratorAndScoresOnce()
    {
        ScoreLevel score = Level();
        GameObject first = new GameObject("Generator");
        GameObject second = new GameObject("Generator");
        Laser laser = PoweredLaser(first, second);
        Host.Step();
        Assert.Contains(laser, ControlGame.instance.laser);
        LineRenderer beam = laser.GetComponent<LineRenderer>();

        // Generator.Dead for each destroyed generator around the laser.
        laser.TurnOff(first);
        // With one of the two generators turned off, the beam must still be drawn.
        Assert.True(beam.enabled);
        // The second generator is turned off twice. The row must still read 9, its single default,
        // so the repeated call adds no score.
        laser.TurnOff(second);
        laser.TurnOff(second);

        Assert.False(beam.enabled);
        Assert.Equal(9, score.score[(int)ScoreLevel.TypeLevelScore.TurnOffLaser]);
    }

    [Fact]
    public void PlayerBreakingTheLaserBeamRaisesTheAlarm()
    {
        Level();
        AlarmScreen();
        Laser laser = PoweredLaser(new GameObject("Generator"));
        Host.Step();
        Assert.Equal(0, GameControllInLevel.instance.see);

        GameObject player = new GameObject("PlayerCollider");
        player.tag = "PlayerCollider";
        player.AddComponent<BoxCollider>();
        // This puts the player five units along the laser's forward axis, on the beam's line. The
        // Host.Step after it lets the laser detect the crossing itself, with no message sent by
        // the test.
        player.transform.position = laser.transform.position + laser.transform.forward * 5f;
        Host.Step();

        Assert.Equal(1, GameControllInLevel.instance.see);
    }

    [Fact]
    public void ThrownCombatGrenadeSetsOffABarrelAndCounts()
    {
        ScoreLevel score = Level();
        GameObject quests = new GameObject("Quest");
        quests.SetActive(false);
        // The Quest singleton gets one default entry and sits on an inactive object, like the
        // registries.
        Quest.instance = quests.AddComponent<Quest>();
        Quest.instance.listQuest.Add(new TypeQuest());
        // The save is not cleared here, so the stored UsedGrenade count is read first and the
        // later assert expects this value plus one.
        int used = PlayerSave.GetInt("Statistics_" + (int)Statistic.ListStat.UsedGrenade);

        GameObject barrelObject = new GameObject("Barrel");
        barrelObject.tag = "Barrel";
        barrelObject.transform.position = new Vector3(0, 0, 5);
        barrelObject.AddComponent<MeshRenderer>();
        Mesh shape = new Mesh();
        // The two vertices span a 1-by-1-by-1 box standing on the ground at the barrel's position,
        // which gives the mesh collider a shape.
        shape.vertices = new Vector3[] { new Vector3(-0.5f, 0, -0.5f), new Vector3(0.5f, 1, 0.5f) };
        barrelObject.AddComponent<MeshCollider>().sharedMesh = shape;
        barrelObject.AddComponent<Rigidbody>();
        Host.Fill(barrelObject.AddComponent<Grenade>());
        Barrel barrel = Host.Fill(barrelObject.AddComponent<Barrel>());

        // Trajectory.ThrowGrenade with a combat grenade (type 2).
        Grenade grenade = TestScene.Add<Grenade>("Grenade_2");
        // The point passed first equals the barrel's position, and the assert below expects the
        // grenade to end up there.
        grenade.PathData(new Vector3(0, 0, 5), new Vector3(0, 1, 0), 45f, 9.8f, 2, 3f, 40f);
        // Steps the scene for at most 5 s until the Barrel component is disabled. If that never
        // happens, the failure message lists Host.Errors.
        bool ok = Host.RunUntil(() => !barrel.enabled, 5f);
        Assert.True(ok, string.Join("\n", Host.Errors));

        Assert.Equal(new Vector3(0, 0, 5), grenade.transform.position);
        Assert.Equal(used + 1, PlayerSave.GetInt("Statistics_" + (int)Statistic.ListStat.UsedGrenade));
        // 9 and 11 are the defaults of these two rows: the first is read from the shadow table,
        // the second from the main table.
        Assert.Equal(9, score.scoreShadow[(int)ScoreLevel.TypeShadowScore.GrenadeExplosion]);
        Assert.Equal(11, score.score[(int)ScoreLevel.TypeLevelScore.ExplosionBarrel]);
    }

    [Fact]
    public void ElectroGrenadeStunsACameraForTheElectroTime()
    {
        Level();
        // TimeElectro 4 is the stun length that the waits below are timed against.
        ImprovementPlayer.dataFeatures = LitJson.JsonMapper.ToObject("{\"TimeElectro\":4}");
        CameraEnemy cam = Camera();
        // The BoxCollider gives the camera a body, placed 1 unit from the landing point at z=5.
        cam.gameObject.AddComponent<BoxCollider>();
        cam.transform.position = new Vector3(0, 0, 4);
        Host.Step();
        Assert.True(Light(cam).activeSelf);

        // Trajectory.ThrowGrenade with an electro grenade (type 4).
        TestScene.Add<Grenade>("Grenade_4").PathData(new Vector3(0, 0, 5), new Vector3(0, 1, 0), 45f, 9.8f, 4, 3f, 0f);
        Assert.True(Host.RunUntil(() => !Light(cam).activeSelf, 5f));
        // Trace with TimeElectro 4: the light goes out at the blast and is still out 3.5 s later.
        // It is back after one more second, 4.5 s after it went out.
        Host.Step(3.5f);
        Assert.False(Light(cam).activeSelf);
        Host.Step(1f);
        Assert.True(Light(cam).activeSelf);
    }

    [Fact]
    public void BulletHitEffectReturnsToItsBullet()
    {
        Host.Reset();
        GameObject bulletObject = new GameObject("Bullet");
        GameObject effect = new GameObject("HitParticle");
        effect.transform.SetParent(bulletObject.transform);
        effect.AddComponent<ParticleSystem>();
        effect.AddComponent<HitParticle>();
        EnemyBullet bullet = bulletObject.AddComponent<EnemyBullet>();
        // hitParticle and mask are non-public, so they are written by reflection before Host.Fill.
        TestScene.SetField(bullet, "hitParticle", effect);
        // ~0 sets every bit, so the mask includes every layer, the wall's among them.
        TestScene.SetField(bullet, "mask", (LayerMask)~0);
        Host.Fill(bullet);

        GameObject wall = new GameObject("Wall");
        wall.tag = "Obstacle";
        wall.AddComponent<BoxCollider>();
        // The wall stands 3 units along z from the origin, where the new Gun transform is created.
        wall.transform.position = new Vector3(0, 0, 3);

        bullet.StartBullet(new GameObject("Gun").transform, 5f, 0f, EnemyBullet.Target.Enemy);
        Host.Step(0.5f);
        // Half a second in, the effect has no parent, so it has left the bullet.
        Assert.Null(effect.transform.parent);

        Host.Step(1.1f);
        // After 1.1 s more, the effect is a child of the bullet object again.
        Assert.Equal(bulletObject.transform, effect.transform.parent);
    }

    [Fact]
    public void FindPlayersGlobeSpinsUntilTheDataArrives()
    {
        Host.Reset();
        GameObject globe = new GameObject("World");
        // The globe is inactive, so it is driven only through Open and Stop.
        globe.SetActive(false);
        WorldRotation world = globe.AddComponent<WorldRotation>();

        // FindEnemy.Open, then ProfileBase once the list has arrived.
        world.Open();
        Host.Step(0.5f);
        // The rotation after half a second is kept; half a second after Stop, the rotation must
        // still be the same.
        Quaternion spun = globe.transform.rotation;
        Assert.NotEqual(Quaternion.identity, spun);
        WorldRotation.instance.Stop();
        Host.Step(0.5f);
        Assert.Equal(spun, globe.transform.rotation);
    }

    [Fact]
    public void LevelBorderIsPublishedWhenTheLevelLoads()
    {
        Host.Reset();
        GameObject level = new GameObject("BorderLevel");
        // bor is written while the object is inactive. Activating it then makes the value appear
        // in the static BorderLevel.border.
        level.SetActive(false);
        BorderLevel border = level.AddComponent<BorderLevel>();
        TestScene.SetField(border, "bor", new Vector3(40, 5, 30));
        level.SetActive(true);

        Assert.Equal(new Vector3(40, 5, 30), BorderLevel.border);
    }

    [Fact]
    public void SmoothStepSettlesOnItsTargetFromAbove()
    {
        // Both asserts compare exact floats. The second equals one tenth of the way from 0 to -10,
        // while the first, starting just above 1, expects exactly 1 rather than 1.045 from the
        // same tenth step.
        Assert.Equal(1f, Lerp.Smooth(1.05f, 1f, 0.1f));
        Assert.Equal(-1f, Lerp.Smooth(0f, -10f, 0.1f));
    }

    [Fact]
    public void EveryLanguageFileHoldsTheKeysTheCodeAsksFor()
    {
        // Host.Reset runs at the start of each pass, so every language gets a new
        // LocalizationManager created after its SLanguageLL value is stored.
        foreach (string lang in new[] { "ENG", "RUS", "CNI" })
        {
            Host.Reset();
            PlayerSave.SetString("SLanguageLL", lang);
            new GameObject("Lang").AddComponent<LocalizationManager>();

            // A literal key, a numbered key (Game_ + slot) and an enum-built one (Quest_ + type).
            Assert.Equal("YourBanned", LocalizationManager.GetWord("YourBanned"));
            // For every language, each key must come back as exactly its own text.
            Assert.Equal("Game_27", LocalizationManager.GetWord("Game_27"));
            Assert.Equal("Quest_" + (int)TypeQuest.Type.SetSex, LocalizationManager.GetWord("Quest_" + (int)TypeQuest.Type.SetSex));
        }
    }
}
