/*
 * Builds level-play fixtures and runs xUnit tests that drive level components through the Host
 * loop and check the save, the gold and the screen. Level must come first in a test, because it
 * resets the Host and the save; Hero, Guard, QuestsCount, Profile, PlayerEvent and Cells then add
 * their pieces to that fresh level. Most objects are made inactive while their fields are set and
 * then switched on, so their start-up code sees the finished set-up. Time moves only through
 * Host.Step, which tests call with or without a number of seconds, and assertions read PlayerSave,
 * EncriptValue, score rows and which UI objects are active.
 */
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test per part of level play: stealth, guards, hacking, loot,
/// timer bombs, the drone and the tutorial level.
/// </summary>
public class LevelPlayTests
{
    /// <summary>
    /// Empties a reference the scene leaves unset but Host.Fill filled (runtime links such as the
    /// door being hacked), removing the object made for it.
    /// </summary>
    internal static void Unset(object owner, string field)
    {
        // TestScene.Any lets private fields be found. A misspelt name gives a null FieldInfo and
        // the next line throws, and so does a field that holds null, because the method expects a
        // Component that Host.Fill put there.
        FieldInfo info = owner.GetType().GetField(field, TestScene.Any);
        Component made = (Component)info.GetValue(owner);
        // Destroy takes effect only at the end of the frame, so the object is switched off first;
        // until then it cannot be found or updated as part of the scene.
        made.gameObject.SetActive(false);
        Object.Destroy(made.gameObject);
        // Setting null leaves the owner with no link, as a level does before play starts.
        info.SetValue(owner, null);
    }

    /// <summary>
    /// A level in play with a fresh save: the ControlGame and GameControllInLevel registries (on an
    /// inactive object, so their scene set-up does not run), the English texts, a ScoreLevel with
    /// points 1..12 per row and the follow canvas with its timer panel prefab.
    /// </summary>
    internal static ScoreLevel Level(string scene = null)
    {
        // The reset comes first and drops every object and instance left by an earlier test. The
        // save is loaded after the new data folder is made, so it starts empty.
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        // With no scene name nothing is loaded. With one, a single Host.Step lets the load run
        // before the level's objects are added.
        if (scene != null)
        {
            SceneManager.LoadSceneAsync(scene);
            Host.Step();
        }
        ControlGame._typeGame = ControlGame.TypeGame.Game;
        ControlGame.miniGame = false;
        PlayerSave.SetInt("VIP", 0);

        // Because the shared object is inactive, the two components' Awake never runs, so their
        // static instance fields are set here by hand.
        GameObject registries = new GameObject("Registries");
        registries.SetActive(false);
        ControlGame.instance = registries.AddComponent<ControlGame>();
        GameControllInLevel.instance = registries.AddComponent<GameControllInLevel>();

        // The language is stored before the LocalizationManager is added, because on an active
        // object Awake runs inside AddComponent.
        PlayerSave.SetString("SLanguageLL", "ENG");
        new GameObject("Lang").AddComponent<LocalizationManager>();

        ScoreLevel score = TestScene.Add<ScoreLevel>("ScoreLevel");
        // The row at index i pays i + 1, so each row gives a different number and an assertion can
        // tell which row paid. For example, the alarm test expects 12 in the EnemyView shadow row,
        // and the door test in HeroTests expects 3 from HackingDoor.
        score.scoreDefault = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        score.scoreShadowDefault = new int[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };

        TestScene.Add<CanvasFallow>("CanvasFallow");
        // The timer panel is kept inactive and registered in Host.Prefabs under UI/PanelHacking,
        // so the template's own components never run.
        GameObject timer = new GameObject("PanelHacking");
        timer.SetActive(false);
        timer.AddComponent<FallowImg>();
        Host.Fill(timer.AddComponent<HackingDraw>());
        timer.AddComponent<AnimationMenu>();
        Host.Prefabs["UI/PanelHacking"] = timer;
        return score;
    }

    /// <summary>
    /// The hero of the level, tagged Player, with his ten body capsules, his throw aim, the main
    /// camera following him and the stick at rest.
    /// </summary>
    internal static PlayerController Hero(Vector3 at)
    {
        // The camera is tagged MainCamera, so Camera.main finds it; HeroTests moves and turns it
        // through Camera.main after this method returns.
        GameObject main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        GameObject follow = new GameObject("FallowCamera");
        follow.SetActive(false);
        FallowCamera.instance = follow.AddComponent<FallowCamera>();
        GameObject stick = new GameObject("Joystik");
        stick.SetActive(false);
        Joystik.instance = stick.AddComponent<Joystik>();

        // The hero stays inactive until the end of the method, so PlayerController starts only
        // after its bones, aim, filled fields and cleared links are all in place.
        GameObject hero = new GameObject("Hero");
        hero.SetActive(false);
        hero.tag = "Player";
        hero.transform.position = at;
        hero.AddComponent<CharacterController>();
        hero.AddComponent<NavMeshAgent>();
        hero.AddComponent<Animator>();
        Host.Fill(hero.AddComponent<PlayerAnimator>());
        PlayerController player = hero.AddComponent<PlayerController>();
        // Each of the ten bones is a child of the hero with its own CapsuleCollider and Rigidbody;
        // the array goes into the private capsule field.
        CapsuleCollider[] capsule = new CapsuleCollider[10];
        for (int i = 0; i < capsule.Length; i++)
        {
            GameObject bone = new GameObject("Bone_" + i);
            bone.transform.SetParent(hero.transform, false);
            capsule[i] = bone.AddComponent<CapsuleCollider>();
            bone.AddComponent<Rigidbody>();
        }
        TestScene.SetField(player, "capsule", capsule);

        GameObject aim = new GameObject("Trajectory");
        aim.transform.SetParent(hero.transform, false);
        aim.AddComponent<LineRenderer>();
        Trajectory trajectory = aim.AddComponent<Trajectory>();
        GameObject ring = new GameObject("ProjectorRadius");
        ring.transform.SetParent(aim.transform, false);
        ring.AddComponent<Projector>();
        ring.AddComponent<EffectSmooth>();
        // The trajectory's projectorRadius is the ring made here, which carries an EffectSmooth as
        // well as the Projector.
        TestScene.SetField(trajectory, "projectorRadius", ring.GetComponent<Projector>());
        player.trajectory = Host.Fill(trajectory);

        Host.Fill(player);
        // Target, _doorHacking and _cameraHacking are links made during play, so the hero starts
        // with no target, no door and no camera being hacked.
        Unset(player, "target");
        Unset(player, "_doorHacking");
        Unset(player, "_cameraHacking");
        // radiusEffect is a GameObject that Host.Fill supplies; it gets a Projector and an
        // EffectSmooth here.
        player.radiusEffect.AddComponent<Projector>();
        player.radiusEffect.AddComponent<EffectSmooth>();
        // The follow camera starts on the hero; the drone test checks that it moves to the drone
        // and later comes back to the hero.
        FallowCamera.instance.target = hero.transform;
        hero.SetActive(true);
        return player;
    }

    /// <summary>The quest list, with a quest of the given type drawn in all three slots.</summary>
    internal static void QuestsCount(TypeQuest.Type type)
    {
        GameObject quests = new GameObject("Quest");
        quests.SetActive(false);
        Quest.instance = quests.AddComponent<Quest>();
        // There is one quest of the given type at index 0. Each slot draws index 0 and has its
        // progress reset to 0, so a finished task shows up as QuestValueToGo_0 becoming 1, as the
        // hack test expects.
        Quest.instance.listQuest.Add(new TypeQuest { _type = type });
        for (int i = 0; i < 3; i++)
        {
            PlayerSave.SetInt("QuestListDraw_" + i, 0);
            PlayerSave.SetInt("QuestValueToGo_" + i, 0);
        }
    }

    /// <summary>The profile object that batches the setValue.php writes.</summary>
    static void Profile()
    {
        // The profile object is switched off and setValue is emptied, so setValue.php writes are
        // not sent during the tests.
        NetworkAsync.Profile.ProfilePlayer profile = TestScene.Add<NetworkAsync.Profile.ProfilePlayer>("ProfilePlayer");
        profile.enabled = false;
        profile.setValue = null;
    }

    /// <summary>The hero's interaction collider, as the triggers of the level meet it.</summary>
    static Collider PlayerEvent()
    {
        // The PlayerEvent tag is what the tests rely on when this collider is sent to a trigger's
        // OnTriggerEnter.
        GameObject body = new GameObject("PlayerEvent");
        body.tag = "PlayerEvent";
        return body.AddComponent<CapsuleCollider>();
    }

    [Fact]
    public void InvisibilityUsesOneChargeAndWearsOffAfterItsTime()
    {
        Level();
        LevelUI ui = TestScene.LevelScreen();
        // A Text under an Image under the invisibility button is where the button's charge count
        // goes.
        Transform count = new GameObject("Image").transform;
        count.SetParent(ui.buttonInvisible.transform);
        new GameObject("Text").AddComponent<Text>().transform.SetParent(count);
        // Inventory slot 1 holds Item5 with one invisibility charge, and invisibility lasts 3
        // seconds.
        PlayerSave.SetString("InventaryPlayer_1", "Item5");
        PlayerSave.SetInt("InventaryPlayer_Invisible_1", 1);
        PlayerSave.SetFloat("InvisibleTime", 3f);
        PlayerController hero = Hero(Vector3.zero);
        LevelMenu menu = TestScene.Add<LevelMenu>("LevelMenu");
        Host.Step();
        Assert.True(ui.buttonInvisible.activeSelf);

        // Using the only charge drops it to 0, empties slot 1 and hides the button at once.
        menu.Invisible();
        Assert.True(hero._invisible);
        Assert.Equal(0, PlayerSave.GetInt("InventaryPlayer_Invisible_1"));
        Assert.Equal(string.Empty, PlayerSave.GetString("InventaryPlayer_1"));
        Assert.False(ui.buttonInvisible.activeSelf);

        // After 2 seconds the hero is still invisible; after 3.5 seconds and one more step he is
        // not. The button stays hidden because no charge is left.
        Host.Step(2f);
        Assert.True(hero._invisible);
        Host.Step(1.5f);
        Host.Step();
        Assert.False(hero._invisible);
        Assert.False(ui.buttonInvisible.activeSelf);
    }

    /// <summary>
    /// A guard at the origin looking along +Z, with a 10-unit, 90-degree view and his rifle's
    /// prefab.
    /// </summary>
    internal static EnemyController Guard()
    {
        // The rifle prefab is registered under EnemyGun/Gun_0_0 before the guard is built.
        Host.Prefabs["EnemyGun/Gun_0_0"] = new GameObject("Gun_0_0");
        GameObject guard = new GameObject("Guard");
        guard.SetActive(false);
        guard.AddComponent<NavMeshAgent>();
        guard.AddComponent<Animator>();
        Host.Fill(guard.AddComponent<EnemyAnimator>());
        Host.Fill(guard.AddComponent<EnemyAI>());
        EnemyController enemy = guard.AddComponent<EnemyController>();
        // loadFeatures is set to false before Host.Fill, so the view length and angle set here are
        // the ones the guard uses.
        TestScene.SetField(enemy, "loadFeatures", false);
        enemy.lenghtView = 10f;
        enemy.viewAngle = 90f;
        Host.Fill(enemy);
        // The gun and _pathScript links are cleared so the guard starts unarmed and with no path.
        // The TriggerEvent and BackAttack children are added by name after that.
        Unset(enemy, "gun");
        Unset(enemy, "_pathScript");
        new GameObject("TriggerEvent").transform.SetParent(guard.transform, false);
        new GameObject("BackAttack").transform.SetParent(guard.transform, false);
        guard.SetActive(true);
        return enemy;
    }

    [Fact]
    public void GuardThatSeesThePlayerRaisesTheAlarm()
    {
        ScoreLevel score = Level();
        TestScene.LevelScreen();
        // The hero stands 5 units along +Z from the guard, well inside the 10-unit view.
        Hero(new Vector3(0, 0, 5));
        GameObject droneObject = new GameObject("Drone");
        droneObject.SetActive(false);
        DroneController.instance = droneObject.AddComponent<DroneController>();
        // The guard looks away from the hero.
        Transform guard = Guard().transform;
        // Turned 180 degrees, the guard faces -Z with the hero straight behind him, so two steps
        // give no sighting.
        guard.rotation = Quaternion.Euler(0, 180, 0);
        Host.Step();
        Host.Step();
        Assert.Equal(0, GameControllInLevel.instance.see);

        // Facing +Z, the hero is 0 degrees off the guard's line of sight, inside the 90-degree
        // cone, so one step raises see to 1 and pays the EnemyView shadow row its default of 12.
        guard.rotation = Quaternion.identity;
        Host.Step();

        Assert.Equal(1, GameControllInLevel.instance.see);
        Assert.Equal(12, score.scoreShadow[(int)ScoreLevel.TypeShadowScore.EnemyView]);
    }

    [Fact]
    public void LostHackCostsGoldToRetryAndTheFinishedHackPaysItsLoot()
    {
        Level();
        TestScene.LevelScreen();
        ImprovementPlayer.dataFeatures = JsonMapper.ToObject("{\"HackingStart\":6,\"SpeedHackingGame\":100}");
        // Zones as high as the lines: standing on a middle line is always a hit.
        ImprovementPlayer.itemData = JsonMapper.ToObject("{\"ControlConsole\":{\"Hacking\":[1000],\"TimeHackingDoor\":[5],\"SpaceCrypto\":[200]}}");
        PlayerSave.SetInt("InfoLevelMax", 100);
        // With 10 gold and a HackingStart of 6, the first retry costs 6 and leaves 4.
        EncriptValue.SetInt("Gold", 10);
        EncriptValue.SetInt("CryptoLevel", 0);
        EncriptValue.SetInt("InfoEncriptLevel", 0);
        QuestsCount(TypeQuest.Type.HackingControlConsole);
        Profile();
        GameObject exit = new GameObject("Teleport");
        exit.SetActive(false);
        // The teleport and its instance are set up on an inactive object, so they take no part in
        // the test.
        Teleport.instance = exit.AddComponent<Teleport>();

        // The prefab's FallowImg is switched off; a ButtonItem made from this prefab is what the
        // player presses over the console.
        GameObject button = new GameObject("ButtonItem");
        button.AddComponent<FallowImg>().enabled = false;
        button.AddComponent<ButtonItem>();
        button.AddComponent<AnimationMenu>();
        Host.Prefabs["UI/ButtonItem"] = button;

        // The hacking panel: three lines, and the restart button holding the price label.
        GameObject panel = new GameObject("Hacking");
        panel.SetActive(false);
        HackingGameController game = panel.AddComponent<HackingGameController>();
        RectTransform[] lines = new RectTransform[3];
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = new GameObject("Line_" + i).AddComponent<RectTransform>();
            new GameObject("Zone").AddComponent<RectTransform>().SetParent(lines[i]);
        }
        TestScene.SetField(game, "lines", lines);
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

        // The console's loot is set here: 30 crypto and 20 info are what the finished hack should
        // pay.
        GameObject consoleObject = new GameObject("ControlConsole");
        ControlConsole console = consoleObject.AddComponent<ControlConsole>();
        console.crypto = 30;
        console.info = 20;
        HackingObj target = consoleObject.AddComponent<HackingObj>();
        Host.Step();

        // The player walks up to the console and presses the button that comes up over it.
        Collider body = PlayerEvent();
        // The collider is sent to the console first and then to its HackingObj, because both take
        // part when the player walks up.
        TestScene.Send(console, "OnTriggerEnter", body);
        TestScene.Send(target, "OnTriggerEnter", body);
        Object.FindObjectOfType<ButtonItem>().Click();
        // Half a second and one more step pass before the first move in the hacking game.
        Host.Step(0.5f);
        Host.Step();

        // This click ends in a loss, so the restart button shows the next price, "6".
        game.Click(true);
        Host.Step();
        Assert.True(restart.gameObject.activeSelf);
        Assert.Equal("6", price.text);

        // Restart takes the 6 gold, 10 - 6 = 4, and the next two clicks finish the hack.
        hacking.Restart();
        Assert.Equal(4, EncriptValue.GetInt("Gold"));
        game.Click(true);
        game.Click(true);

        // The console's 30 crypto and 20 info are credited to the level, and the
        // HackingControlConsole quest moves from 0 to 1.
        Assert.Equal(30, GameControllInLevel.instance.CryptoLevel);
        Assert.Equal(20, GameControllInLevel.instance.InfoEncripted);
        Assert.Equal(1, PlayerSave.GetInt("QuestValueToGo_0"));
    }

    [Fact]
    public void ItemFoundInAWardrobeMovesToTheBaseForGold()
    {
        ScoreLevel score = Level();
        Profile();
        QuestsCount(TypeQuest.Type.FindLevelSound);
        EncriptValue.SetInt("Gold", 12);
        // All twelve player and base slots are emptied, so the found item lands in base slot 0.
        for (int i = 0; i < 12; i++)
        {
            PlayerSave.SetString("InventaryPlayer_" + i, string.Empty);
            PlayerSave.SetString("InventaryBase_" + i, string.Empty);
        }
        // Every container holds something, and a wardrobe always the first-aid kit.
        PlayerSave.SetArrayFloat("PercentItemYes", new System.Collections.Generic.List<float> { 1f, 0f });
        GameControllInLevel.instance.wardrobeItem = new[] { new GameControllInLevel.WardrobeItem { name = "Item19", percentChance = 1f } };

        GameObject kit = new GameObject("Item19");
        kit.AddComponent<RectTransform>();
        Host.Fill(kit.AddComponent<InventaryItem>()).nameItem = "FirstAidKit";
        Host.Prefabs["UI/ItemInventary/Item19"] = kit;

        // The in-level inventory: the player's five cells and the wardrobe's one.
        GameObject window = new GameObject("Inventary");
        window.SetActive(false);
        Inventary inventary = window.AddComponent<Inventary>();
        // The player's grid of five cells sits at x = 100, apart from the wardrobe's single cell
        // at the origin. The wardrobe grid is marked notSave, so its content is not written to the
        // save.
        inventary.cells = Cells("InventaryPlayer_", "Player", 5, new Vector3(100, 0, 0));
        inventary.cellsBox = Cells(string.Empty, "Wardrobe", 1, Vector3.zero);
        inventary.cellsBox.notSave = true;
        Host.Fill(inventary);
        window.SetActive(true);
        GameControllInLevel.instance.invenatry = inventary;

        LevelMenu menu = TestScene.Add<LevelMenu>("LevelMenu");
        menu.enabled = false;
        ItemFind wardrobe = TestScene.Add<ItemFind>("Wardrobe");
        Host.Step();
        // A step, then 2.1 seconds, pass before the wardrobe is opened.
        Host.Step(2.1f);

        // The wardrobe's button, then a tap on the kit and the Move-to-base button.
        menu.SendItemEnemy(wardrobe);
        Host.Step();
        InventaryItem found = inventary.cellsBox.cells[0].cell.GetComponentInChildren<InventaryItem>();
        // A press and release on the kit select it, and MoveToBase then sends it to the base.
        found.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
        found.OnPointerUp(new UnityEngine.EventSystems.PointerEventData());
        inventary.MoveToBase();

        // The kit ends up in base slot 0 with a count of 1, gold goes from 12 to 7 (a price of 5),
        // the FoundItem row counts 1 and the wardrobe is left empty.
        Assert.Equal("Item19", PlayerSave.GetString("InventaryBase_0"));
        Assert.Equal(1, PlayerSave.GetInt("InventaryBase_FirstAidKit_0"));
        Assert.Equal(7, EncriptValue.GetInt("Gold"));
        Assert.Equal(1, score.score[(int)ScoreLevel.TypeLevelScore.FoundItem]);
        Assert.Equal(string.Empty, wardrobe.nameItem);
    }

    /// <summary>An inventory grid whose cells are named by their index, as the game's are.</summary>
    static InventoryArray Cells(string save, string word, int count, Vector3 at)
    {
        // Each cell is a child named by its index, "0", "1" and so on; nameInventary sets the
        // save-key prefix, and an empty prefix goes with a notSave grid.
        InventoryArray grid = new GameObject(word).AddComponent<InventoryArray>();
        grid.nameInventary = save;
        grid.WordName = word;
        grid.transform.position = at;
        for (int i = 0; i < count; i++)
        {
            Transform cell = new GameObject(i.ToString()).transform;
            cell.SetParent(grid.transform, false);
            grid.cells.Add(new InventoryArray.Cell { cell = cell, onlyName = string.Empty });
        }
        return grid;
    }

    [Fact]
    public void TimerSoundBombIsDroppedAtTheHerosFeetAndLeavesTheInventory()
    {
        Level();
        LevelUI ui = TestScene.LevelScreen();
        ui.panelThrow.AddComponent<AnimationMenu>();
        // Slot 2 holds Item21 with one type-5 grenade, which is the number ThrowOpen gets below,
        // and its key ends in _5_2.
        PlayerSave.SetString("InventaryPlayer_2", "Item21");
        PlayerSave.SetInt("InventaryPlayer_GrenadeType_5_2", 1);
        PlayerSave.SetFloat("RadiusTB_Sound", 4f);
        Host.Prefabs["Grenade/TB_Sound"] = new GameObject("TB_Sound");
        // The hero stands 1 unit up, at (3, 1, 4).
        Hero(new Vector3(3, 1, 4));
        LevelMenu menu = TestScene.Add<LevelMenu>("LevelMenu");
        Host.Step();

        // The timer-bomb button, a tap on the floor, then the throw button.
        menu.ThrowOpen(5);
        Assert.True(ui.butttonThrow.activeSelf);
        menu.ThrowSetTarget();
        menu.Throw();

        GameObject bomb = GameObject.Find("TB_Sound(Clone)");
        Assert.NotNull(bomb);
        // The bomb lands under the hero's feet: same x and z as the hero, at y = 0. Its charge
        // drops to 0, slot 2 is emptied and the throw button is hidden.
        Assert.Equal(new Vector3(3, 0, 4), bomb.transform.position);
        Assert.Equal(0, PlayerSave.GetInt("InventaryPlayer_GrenadeType_5_2"));
        Assert.Equal(string.Empty, PlayerSave.GetString("InventaryPlayer_2"));
        Assert.False(ui.butttonThrow.activeSelf);
    }

    [Fact]
    public void DestroyedDroneHandsTheCameraBackToTheHero()
    {
        Level();
        LevelUI ui = TestScene.LevelScreen();
        // The shield image is moved under a ShieldBar parent, and the drone starts with 20 life
        // and no shield.
        ui.lifeShield.transform.SetParent(new GameObject("ShieldBar").transform);
        ui.panelDroneControl.AddComponent<AnimationMenu>();
        PlayerSave.SetFloat("DroneLife", 20f);
        PlayerSave.SetFloat("DroneShield", 0f);
        PlayerController hero = Hero(Vector3.zero);
        LevelMenu menu = TestScene.Add<LevelMenu>("LevelMenu");

        GameObject droneObject = new GameObject("Drone");
        droneObject.SetActive(false);
        droneObject.transform.position = new Vector3(2, 0, 0);
        droneObject.AddComponent<CharacterController>();
        droneObject.AddComponent<Rigidbody>();
        droneObject.AddComponent<NavMeshAgent>();
        droneObject.AddComponent<Animator>();
        droneObject.AddComponent<BoxCollider>();
        GameObject body = new GameObject("BodyObj");
        body.transform.SetParent(droneObject.transform, false);
        body.AddComponent<MeshCollider>();
        DroneController drone = Host.Fill(droneObject.AddComponent<DroneController>());
        // The drone's gun link is cleared, and the drone is switched on 2 units along x from the
        // hero.
        Unset(drone, "droneGun");
        droneObject.SetActive(true);
        Host.Step();

        // The drone button, then enemy fire on the drone.
        menu.SetTargetCamera(true);
        Assert.Equal(drone.transform, FallowCamera.instance.target);
        // 8 damage out of 20 life leaves (20 - 8) / 20 = 0.6 of the bar.
        drone.Life(8f);
        Assert.Equal(0.6f, ui.droneLifeImg.fillAmount, 3);
        // A further 15 takes the total to 23, past 20, so the drone is switched off and its button
        // is hidden.
        drone.Life(15f);
        Assert.False(drone.enabled);
        Assert.False(ui.buttonDrone.activeSelf);

        // The camera is still on the drone after 1 second and goes back to the hero after another
        // 1.1 seconds and a step, when the hero's buttons come back.
        Host.Step(1f);
        Assert.Equal(drone.transform, FallowCamera.instance.target);
        Host.Step(1.1f);
        Host.Step();
        Assert.Equal(hero.transform, FallowCamera.instance.target);
        Assert.True(ui.panelPlayerButtons.activeSelf);
        Assert.False(ui.panelDroneButtons.activeSelf);
    }

    [Fact]
    public void HackedCameraConsoleInTheTutorialUnlocksTheNextStep()
    {
        Level("Tutorial");
        // The console's hack time comes from the TimeHacking entry in the item data and the
        // TimeHacking save value.
        ImprovementPlayer.itemData = JsonMapper.ToObject("{\"Other\":{\"TimeHacking\":[2]}}");
        PlayerSave.SetFloat("TimeHacking", 1f);
        Tutorial hints = TestScene.Add<Tutorial>("Tutorial");
        FirstTutorial tutorial = TestScene.Add<FirstTutorial>("FirstTutorial");
        GameObject hero = new GameObject("Hero");
        hero.SetActive(false);
        PlayerController.instance = hero.AddComponent<PlayerController>();

        ConsoleCamera console = TestScene.Add<ConsoleCamera>("ConsoleCamera");
        TriggerCameraConsole power = new GameObject("TriggerCameraConsole").AddComponent<TriggerCameraConsole>();
        // The power trigger's private cc field points at this console.
        TestScene.SetField(power, "cc", console);
        Host.Step();

        // The generator's zone powers the console; then the hero steps onto it.
        GameObject zone = new GameObject("GeneratorZone");
        zone.tag = "GeneratorZone";
        zone.transform.SetParent(new GameObject("Generator").transform);
        TestScene.Send(power, "OnTriggerEnter", zone.AddComponent<CapsuleCollider>());
        TestScene.Send(console, "OnTriggerEnter", PlayerEvent());
        Host.Step(1f);
        // After 1 second the tutorial has not unlocked the step yet; after 2.1 seconds and one
        // more step it has, and the hint panel shows Tutorial_text_3.
        Assert.False(tutorial.cameraConsoleDisbale);
        Host.Step(1.1f);
        Host.Step();

        Assert.True(tutorial.cameraConsoleDisbale);
        Assert.Equal("Tutorial_text_3", hints.text.text);
        Assert.True(hints.panel.activeSelf);
    }
}
