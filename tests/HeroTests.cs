using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rules of the hero and what he works with in a level: doors, the hacking panels, the stick, his
/// aim and dash taps, his strike, and the movement recorder.
/// </summary>
public class HeroTests
{
    /// <summary>
    /// The level of the level-play tests, with the quest list (one quest) and the profile object
    /// that batches setValue.php writes.
    /// </summary>
    static ScoreLevel Level(string scene = null)
    {
        ScoreLevel score = LevelPlayTests.Level(scene);
        Quest.instance = ControlGame.instance.gameObject.AddComponent<Quest>();
        Quest.instance.listQuest.Add(new TypeQuest());
        NetworkAsync.Profile.ProfilePlayer profile = TestScene.Add<NetworkAsync.Profile.ProfilePlayer>("ProfilePlayer");
        profile.enabled = false;
        profile.setValue = null;
        return score;
    }

    static T Field<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, TestScene.Any).GetValue(target);
    }

    static Collider Tagged(string tag)
    {
        GameObject body = new GameObject(tag);
        body.tag = tag;
        return body.AddComponent<CapsuleCollider>();
    }

    /// <summary>The main camera at a place and angle, with the follow camera and the stick idle.</summary>
    static Camera MainCamera(Vector3 at, Vector3 angles)
    {
        GameObject main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.transform.position = at;
        main.transform.rotation = Quaternion.Euler(angles);
        GameObject follow = new GameObject("FallowCamera");
        follow.SetActive(false);
        FallowCamera.instance = follow.AddComponent<FallowCamera>();
        GameObject stick = new GameObject("Joystik");
        stick.SetActive(false);
        Joystik.instance = stick.AddComponent<Joystik>();
        return main.AddComponent<Camera>();
    }

    /// <summary>The level-play tests' hero, with the main camera at a place and angle and his floor masks on every layer.</summary>
    static PlayerController Hero(Vector3 at, Vector3 eye, Vector3 angles)
    {
        PlayerController player = LevelPlayTests.Hero(at);
        Camera.main.transform.position = eye;
        Camera.main.transform.rotation = Quaternion.Euler(angles);
        TestScene.SetField(player, "floorMask", (LayerMask)~0);
        TestScene.SetField(player.trajectory, "maskFloor", (LayerMask)~0);
        return player;
    }

    [Fact]
    public void DoorHackRidesOutAPassingGuardAndPaysOnlyOnce()
    {
        ScoreLevel score = Level();
        PlayerSave.SetFloat("TimeHacking", 1f);
        GameObject hero = new GameObject("Hero");
        hero.SetActive(false);
        PlayerController.instance = hero.AddComponent<PlayerController>();
        GameObject doorObject = new GameObject("Door");
        doorObject.AddComponent<Animator>();
        Door door = Host.Fill(doorObject.AddComponent<Door>());
        Host.Step();
        // ControlConsole.Start hands every door its hack time.
        door._Start(2f);

        Collider body = Tagged("PlayerEvent");
        TestScene.Send(door, "OnTriggerEnter", body);
        Host.Step(1f);
        // A guard walks through the doorway while the hero keeps hacking.
        Collider guard = Tagged("EnemyCollider");
        TestScene.Send(door, "OnTriggerEnter", guard);
        TestScene.Send(door, "OnTriggerExit", guard);
        Host.Step(1.1f);
        Host.Step();
        Assert.Equal(3, score.score[(int)ScoreLevel.TypeLevelScore.HackingDoor]);

        // Leaving and coming back opens the hacked door without a second reward.
        TestScene.Send(door, "OnTriggerExit", body);
        TestScene.Send(door, "OnTriggerEnter", body);
        Host.Step();
        Assert.Equal(3, score.score[(int)ScoreLevel.TypeLevelScore.HackingDoor]);
    }

    [Fact]
    public void StrikeOnAGuardThatSlipsAwayEndsQuietly()
    {
        Level();
        TestScene.LevelScreen();
        PlayerController hero = Hero(Vector3.zero, new Vector3(0, 10, -10), new Vector3(45, 0, 0));
        Host.Step();

        // The back-attack trigger offers a guard, the hero strikes, and the guard walks off the
        // trigger before the blow lands.
        hero.TargetAttack(new GameObject("Guard").transform);
        hero.Attack(1);
        hero.TargetAttack(null);
        Host.Step(1f);

        Assert.Empty(Host.Errors);
        Assert.False(LevelUI.instance.buttonAttack.activeSelf);
    }

    [Fact]
    public void AimAndDashTapsFindTheFloorUnderTheFingerFarFromTheOrigin()
    {
        Level();
        TestScene.LevelScreen();
        PlayerSave.SetFloat("RadiusPlayerGrenade", 5f);
        // The camera looks straight down on the hero, 200 units out along x.
        PlayerController hero = Hero(new Vector3(199, 0, 0), new Vector3(200, 20, 0), new Vector3(90, 0, 0));
        GameObject floor = new GameObject("Floor");
        floor.AddComponent<BoxCollider>().size = new Vector3(100, 0.2f, 100);
        floor.transform.position = new Vector3(200, -0.1f, 0);
        Host.Step();
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);

        // LevelMenu.ThrowOpen for a combat grenade: the aim follows the finger.
        hero.trajectory.TrajectoryGrenade(true, 2, 3f);
        Assert.Equal(200f, Field<Vector3>(hero.trajectory, "posPoint").x, 2);

        hero.trajectory.TrajectoryGrenade(false, 0);
        // LevelMenu.MoveFast, then the finger held on the floor.
        hero.SetFastMove(true);
        Input.mouseHeld[0] = true;
        hero._Update();
        Assert.Equal(200f, Field<Vector3>(hero, "hitPoint").x, 2);
    }

    [Fact]
    public void StickPushedUpUnderAPitchedCameraMovesAtFullSpeedAwayFromIt()
    {
        Host.Reset();
        // A follow camera looking down at 45 degrees, turned to face +x.
        MainCamera(new Vector3(-10, 10, 0), new Vector3(45, 90, 0));
        GameObject hero = new GameObject("Hero");
        hero.SetActive(false);
        PlayerController.instance = hero.AddComponent<PlayerController>();
        Trajectory.instance = hero.AddComponent<Trajectory>();
        GameObject stickObject = new GameObject("Joystik");
        stickObject.SetActive(false);
        Joystik stick = Host.Fill(stickObject.AddComponent<Joystik>());
        stick.bgCircle.rectTransform.sizeDelta = new Vector2(100, 100);
        stickObject.SetActive(true);

        // The finger at the top rim of the stick.
        stick.OnDrag(new UnityEngine.EventSystems.PointerEventData { position = new Vector2(0, 50) });

        Vector3 move = Joystik.InputJoystik();
        Assert.Equal(1f, move.x, 3);
        Assert.Equal(0f, move.z, 3);
    }

    [Fact]
    public void LostTutorialHackRestartsForFreeWithoutGold()
    {
        Level("Tutorial");
        TestScene.LevelScreen();
        ImprovementPlayer.dataFeatures = JsonMapper.ToObject("{\"HackingStart\":6,\"SpeedHackingGame\":100}");
        ImprovementPlayer.itemData = JsonMapper.ToObject("{\"ControlConsole\":{\"Hacking\":[1000]}}");
        EncriptValue.SetInt("Gold", 0);
        GameObject consoleObject = new GameObject("ControlConsole");
        consoleObject.SetActive(false);
        ControlConsole.instance = consoleObject.AddComponent<ControlConsole>();

        // The hacking panel: one line, and the restart button holding the price label.
        GameObject panel = new GameObject("Hacking");
        panel.SetActive(false);
        HackingGameController game = panel.AddComponent<HackingGameController>();
        RectTransform line = new GameObject("Line").AddComponent<RectTransform>();
        new GameObject("Zone").AddComponent<RectTransform>().SetParent(line);
        TestScene.SetField(game, "lines", new[] { line });
        Host.Fill(game);
        Hacking hacking = panel.AddComponent<Hacking>();
        Transform restart = new GameObject("ButtonRestart").transform;
        new GameObject("Price").transform.SetParent(restart);
        Transform inner = new GameObject("Panel").transform;
        inner.SetParent(restart);
        Text price = new GameObject("GoldAttempt").AddComponent<Text>();
        price.transform.SetParent(inner);
        TestScene.SetField(hacking, "goldAttempt", price);
        Host.Fill(hacking);
        panel.SetActive(true);
        HackingObj target = TestScene.Add<HackingObj>("Console");
        Host.Step();

        hacking.Open(target);
        hacking.Lose();
        Assert.Equal("6", price.text);
        hacking.Restart();

        Assert.Equal(0, EncriptValue.GetInt("Gold"));
        Assert.False(restart.gameObject.activeSelf);
    }

    [Fact]
    public void ServerRetryPriceDoublesAndEachPressRetriesOnce()
    {
        Level();
        // The server's hacking panel with its failure panel and retry button.
        GameObject panel = new GameObject("PanelHackingServer");
        panel.SetActive(false);
        panel.AddComponent<FallowImg>();
        Host.Fill(panel.AddComponent<HackingDraw>());
        panel.AddComponent<AnimationMenu>();
        GameObject failure = new GameObject("PanelFalse");
        failure.transform.SetParent(panel.transform);
        failure.AddComponent<AnimationMenu>();
        Transform outer = new GameObject("Panel").transform;
        outer.SetParent(failure.transform);
        Transform inner = new GameObject("Panel").transform;
        inner.SetParent(outer);
        TestScene.Add<Text>("Text").transform.SetParent(inner);
        TestScene.Add<Button>("Button").transform.SetParent(inner);
        Host.Prefabs["UI/PanelHackingServer"] = panel;
        GameObject serverObject = new GameObject("Server");
        serverObject.SetActive(false);
        ServerEnemy server = serverObject.AddComponent<ServerEnemy>();
        GameControllInLevel.instance.startHackingGold = 5;
        EncriptValue.SetInt("Gold", 12);
        CanvasFallow.instance.CreateHackingServer(server.transform, 0f, 50f, "Server", 0f);
        Button retry = Field<GameObject>(CanvasFallow.instance, "hackingServer").transform.Find("PanelFalse/Panel/Panel/Button").GetComponent<Button>();

        // Each failed try shows the retry button when the gold is above the next price.
        CanvasFallow.instance.FinishHacking(0, true, true, 15, 10, server);
        Assert.True(retry.gameObject.activeSelf);
        retry.onClick.Invoke();
        CanvasFallow.instance.FinishHacking(5, true, true, 15, 10, server);
        Assert.True(retry.gameObject.activeSelf);
        retry.onClick.Invoke();
        CanvasFallow.instance.FinishHacking(10, true, true, 15, 10, server);
        Assert.True(retry.gameObject.activeSelf);
        EncriptValue.SetInt("Gold", 8);
        CanvasFallow.instance.FinishHacking(10, true, true, 15, 10, server);
        Assert.False(retry.gameObject.activeSelf);
    }

    [Fact]
    public void RecordingEndsAndSavesWithARecorderAddedLate()
    {
        Host.Reset();
        string data = TestScene.NewDataFolder();
        TestScene.Add<RecordController>("RecordController").maxLenghtArray = 3;
        TestScene.Add<RecordMove>("Hero");
        Host.Step();
        TestScene.Add<RecordMove>("Guard");

        Assert.True(Host.RunUntil(() => File.Exists(Path.Combine(data, "record.dat")), 3f));
        Assert.Empty(Host.Errors);
    }
}
