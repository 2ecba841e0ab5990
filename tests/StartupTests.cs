/*
 * Runs start-up and tooling flows end to end against the local server and the scene host: update
 * notes and the intro story on the load scene, the tutorial scene's controller, batched profile
 * writes, a restore from the main menu, the feedback survey, push registration, the height ban,
 * the debug scene's base round trip and a console command. Tests set the static flags each flow
 * reads before starting it. Most then wait with Host.RunUntil on a scene name, a UI text or a
 * value the server reports through its PHP endpoints, since these flows finish over several
 * frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Example;
using LitJson;
using NetworkAsync.Profile;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test per feature of start-up, sync and tooling: first-run notices and the intro
/// story, the base scene's bootstrap, profile writes, cloud restore from the menu,
/// the feedback survey, push notifications, anti-cheat bans and the debug console.
/// </summary>
public class StartupTests
{
    /// <summary>
    /// A single client is shared by every direct call to the server in the class.
    /// </summary>
    static readonly HttpClient http = new HttpClient();

    static JsonData Post(GameServer.Server server, string path, HttpContent content)
    {
        // Blocks on the request and then on the body, and parses the reply as JSON; a reply that
        // is not JSON makes JsonMapper throw.
        return JsonMapper.ToObject(http.PostAsync(server.Url + path, content).Result.Content.ReadAsStringAsync().Result);
    }

    static JsonData Post(GameServer.Server server, string path, string field, string value)
    {
        // The one-field form covers the endpoints that take a single key, such as idPlayer or id.
        return Post(server, path, new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>(field, value) }));
    }

    // The menu's profile object, which batches the setValue.php writes (its Start, the getAllData pull, is left out).
    static ProfilePlayer Profile()
    {
        ProfilePlayer profile = TestScene.Add<ProfilePlayer>("ProfilePlayer");
        // Unity never calls Start on a disabled component, which keeps the getAllData pull out of
        // the test.
        profile.enabled = false;
        // Clearing setValue means no batch is open when the test begins.
        profile.setValue = null;
        return profile;
    }

    [Fact]
    public void NewVersionNotesShowOnceThenTheStoryLeadsToTheTutorial()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        using (GameServer.Server server = TestScene.StartServer())
        {
            // These static flags are the state the load flow starts from, with no tutorial pending
            // from name entry.
            LoadGame.load = true;
            LoadGame.pingStart = true;
            EnterName.tutorial = false;
            PlayerSave.SetInt("PanelBeta", 1);
            // A stored version of 0.9 that differs from Application.version is what the notes are
            // expected to react to, after which the stored version must become
            // Application.version.
            PlayerSave.SetString("AplicationVersion", "0.9");
            PlayerSave.SetInt("Tutorial", 0);
            LoadSceneBuilder scene = new LoadSceneBuilder();
            // The builder is registered before LoadScene so that it can fill the load scene as it
            // loads.
            scene.Register();
            SceneManager.LoadScene("load");

            // The load scene gets up to 60 seconds to reach its first waiting panel.
            Assert.True(Host.RunUntil(() => scene.WaitingPanel() != null, 60f));
            Assert.Equal("update notes: UpdateLabel " + Application.version, scene.WaitingPanel());
            Assert.Equal(Application.version, PlayerSave.GetString("AplicationVersion"));
            // The notes' close button.
            scene.updateGameInfo.panel.SetActive(false);
            scene.updateGameInfo.StartTime();

            GameObject next = LoadSceneBuilder.Get<GameObject>(scene.story, "button");
            Text typed = LoadSceneBuilder.Get<Text>(scene.story, "textUI");
            Assert.True(Host.RunUntil(() => scene.WaitingPanel() == "story: Story_0"));
            // Story_0 was matched through the panel name; parts 1 to 4 each wait until the next
            // button shows before the typed text is compared and Next is pressed.
            for (int part = 1; part <= 4; part++)
            {
                Assert.True(Host.RunUntil(() => next.activeSelf));
                Assert.Equal("Story_" + part, typed.text);
                scene.story.Next();
            }
            // After the last part, the story must hand over to the Tutorial scene and record
            // StoryStart as 1.
            Assert.True(Host.RunUntil(() => scene.handedOver != null));
            Assert.Equal("Tutorial", scene.handedOver);
            Assert.Equal(1, PlayerSave.GetInt("StoryStart"));
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void TheTutorialSceneStartsAsALevelWithTheTutorialStats()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        // The async load needs one frame before Tutorial becomes the active scene.
        SceneManager.LoadSceneAsync("Tutorial");
        Host.Step();
        // Entering from the menu with the tutorial not yet started; the inventory slot and the
        // grenade count set here are expected to be cleared.
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        PlayerSave.SetInt("Tutorial", 0);
        PlayerSave.SetInt("TutorialParam", 0);
        PlayerSave.SetString("InventaryPlayer_1", "Item0");
        PlayerSave.SetInt("InventaryPlayer_GrenadeType_1_1", 3);

        // The scene's controller with its views, level UI (1: drone UI) and floor.
        GameObject root = new GameObject("ControlGame");
        // Components added to an inactive object get no Awake until it is activated, so all the
        // private fields are in place before the controller runs.
        root.SetActive(false);
        root.AddComponent<AudioListener>();
        ControlGame game = root.AddComponent<ControlGame>();
        GameObject[] views = { new GameObject("menu"), new GameObject("game"), new GameObject("change"), new GameObject("watch") };
        string[] names = { "menu", "game", "change", "watch" };
        for (int i = 0; i < views.Length; i++)
            TestScene.SetField(game, names[i], views[i]);
        GameObject[] levelUi = { new GameObject("LevelUI"), new GameObject("DroneUI") };
        TestScene.SetField(game, "gameObj", levelUi);
        NavMeshSurface floor = new GameObject("Floor").AddComponent<NavMeshSurface>();
        TestScene.SetField(game, "surfaces", new[] { floor });
        // Activating the root now starts the controller with every field already filled.
        root.SetActive(true);
        Host.Step();
        Host.Step();

        // The tutorial turns the menu type into Game, so only the game view stays shown.
        Assert.Equal(ControlGame.TypeGame.Game, ControlGame._typeGame);
        Assert.Equal(new[] { false, true, false, false }, Array.ConvertAll(views, v => v.activeSelf));
        Assert.True(levelUi[0].activeSelf);
        // Of the two level UI objects, the first is shown and the drone UI stays hidden.
        Assert.False(levelUi[1].activeSelf);
        // A NavMeshSurface only gets navMeshData once it has been built, so this shows that the
        // floor was baked.
        Assert.NotNull(floor.navMeshData);
        Assert.Equal(1, PlayerSave.GetInt("TutorialParam"));
        Assert.Equal(20f, PlayerSave.GetFloat("GrenadeRadius_3"));
        Assert.Equal(string.Empty, PlayerSave.GetString("InventaryPlayer_1"));
        Assert.Equal(0, PlayerSave.GetInt("InventaryPlayer_GrenadeType_1_1"));
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void ProfileWritesWithinTwoSecondsGoToTheServerTogether()
    {
        Host.Reset();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "sync-1");
            ProfilePlayer profile = Profile();

            ProfilePlayer.Set("Gold", "250");
            ProfilePlayer.Set("Crypto", "40");
            // Two steps add up to 1.5 seconds, inside the two-second window, so the server must
            // still report gold as 0.
            Host.Step(1f);
            Host.Step(0.5f);
            Assert.Equal("0", Post(server, "/Server/ProfilePlayer/getAllData.php", "idPlayer", "sync-1")["gold"].ToString());

            // Gold is polled until it reaches 250, and crypto, written in the same batch, must
            // arrive with it as 40.
            Assert.True(Host.RunUntil(() => Post(server, "/Server/ProfilePlayer/getAllData.php", "idPlayer", "sync-1")["gold"].ToString() == "250"));
            Assert.Equal("40", Post(server, "/Server/ProfilePlayer/getAllData.php", "idPlayer", "sync-1")["crypto"].ToString());
            // The batch is over: the next write starts a new one.
            Assert.Null(profile.setValue);
        }
    }

    [Fact]
    public void RestoreFromTheMenuAsksFirstThenRestartsWithTheCloudSave()
    {
        Host.Reset();
        string folder = TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "restore-1");
            PlayerSave.SetInt("LevelPlayer", 6);
            // SaveFile writes PlayerSave.dat in the current data folder, and those bytes are
            // uploaded as the cloud save.
            PlayerSaveFile.SaveFile();
            MultipartFormDataContent upload = new MultipartFormDataContent();
            upload.Add(new StringContent("restore-1"), "idPlayer");
            upload.Add(new ByteArrayContent(File.ReadAllBytes(Path.Combine(folder, "PlayerSave.dat"))), "data", "data.dat");
            Post(server, "/Server/ProfilePlayer/setSave.php", upload);
            // A local 9 written after the upload must survive until the restore is confirmed and
            // then give way to the uploaded 6.
            PlayerSave.SetInt("LevelPlayer", 9);
            UIMenu menu = TestScene.MenuWithMessagePanel();
            Transform ok = menu.panelOk.transform.Find("Panel/PanelOk");
            MainMenu main = TestScene.Add<MainMenu>("MainMenu");

            // RestoreSave only opens the confirmation panel; nothing changes until its button is
            // pressed.
            main.RestoreSave();
            Assert.Equal("YouAreRestore", ok.Find("Text").GetComponent<Text>().text);
            Assert.Equal("Restore", ok.Find("Button/Text").GetComponent<Text>().text);
            Assert.Equal(9, PlayerSave.GetInt("LevelPlayer"));

            // Invoking onClick stands in for the player pressing the panel's button.
            ok.Find("Button").GetComponent<Button>().onClick.Invoke();
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "load"));
            Assert.Equal(6, PlayerSave.GetInt("LevelPlayer"));
        }
    }

    [Fact]
    public void SecondSceneOfARunAsksOneQuestionAndSendsTheStars()
    {
        Host.Reset();
        using (GameServer.Server server = TestScene.StartServer())
        {
            Interview.firstOpen = false;
            Interview.once = false;
            // All nine feedback keys start at 0, so any question can be chosen.
            for (int i = 0; i < 9; i++)
                PlayerSave.SetInt("Feedback_" + i, 0);
            GameObject prefab = new GameObject("CanvasInterview");
            CanvasInterview survey = prefab.AddComponent<CanvasInterview>();
            Image[] stars = new Image[5];
            for (int i = 0; i < stars.Length; i++)
                (stars[i] = TestScene.Add<Image>("Star" + i)).transform.SetParent(prefab.transform);
            TestScene.SetField(survey, "buttons", stars);
            TestScene.SetField(survey, "defaultColor", Color.white);
            TestScene.SetField(survey, "clickedColor", Color.red);
            Host.Fill(survey);
            Host.Prefabs["UI/CanvasInterview"] = prefab;
            // The builder runs for each scene that loads, adding a LocalizationManager and an
            // Interview to it.
            Host.SceneBuilder = name =>
            {
                new GameObject("Lang").AddComponent<LocalizationManager>();
                new GameObject("Interview").AddComponent<Interview>();
            };
            bool sent = false;
            // The send is detected only through this exact log line.
            Application.LogCallback log = (text, stack, type) => { if (text == "Done! Quastion") sent = true; };
            Application.logMessageReceived += log;
            try
            {
                // The first scene of the run asks nothing; the next one does.
                SceneManager.LoadScene("Scene_2");
                // Six seconds pass after the first scene of the run, and still no survey may
                // appear.
                Host.Step(3f);
                Host.Step(3f);
                Assert.Null(UnityEngine.Object.FindObjectOfType<CanvasInterview>());
                SceneManager.LoadScene("Scene_2");
                Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<CanvasInterview>() != null));
                CanvasInterview asked = UnityEngine.Object.FindObjectOfType<CanvasInterview>();
                string question = LoadSceneBuilder.Get<Text>(asked, "textQuestion").text;
                Assert.StartsWith("Feedback_", question);

                // The third star, then Ok.
                asked.SetRaiting(2);
                // SetRaiting(2) counts from 0, so the third star and every star before it turn
                // red.
                Image[] shown = LoadSceneBuilder.Get<Image[]>(asked, "buttons");
                Assert.Equal(new[] { true, true, true, false, false }, Array.ConvertAll(shown, s => s.color == Color.red));
                asked.Ok();
                // Ok sets the asked question's key to 1.
                Assert.Equal(1, PlayerSave.GetInt(question));
                Assert.True(LoadSceneBuilder.Get<GameObject>(asked, "panelThanck").activeSelf);
                // The survey must both send its stars and destroy itself.
                Assert.True(Host.RunUntil(() => sent && asked == null, 10f, 0.5f));
            }
            finally { Application.logMessageReceived -= log; }
        }
    }

    [Fact]
    public void FirstStartOfTheSessionRegistersForPushAndUploadsThePushId()
    {
        Host.Reset();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "push-1");
            // AgeOneSignal 0 with inizializeNotifications true is the state of a first start in
            // the session.
            PlayerSave.SetInt("AgeOneSignal", 0);
            StatusPlayer.inizializeNotifications = true;
            OneSignal.initialized = false;
            // The ProfilePlayer created here is what is expected to carry id_Push to the server.
            Profile();

            TestScene.Add<ManagerNotifications>("ManagerNotifications");
            // One frame of ManagerNotifications must initialise OneSignal and clear the session
            // flag.
            Host.Step();

            Assert.True(OneSignal.initialized);
            Assert.False(StatusPlayer.inizializeNotifications);
            // The server has stored a push id for push-1 once id_Push is no longer empty.
            Assert.True(Host.RunUntil(() => server.PlayerValue("push-1", "id_Push") != string.Empty));
        }
    }

    [Fact]
    public void SecondHeightCheatBansThePlayerAndReturnsToTheMenu()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "cheat-1");
            PlayerSave.SetInt("SceneGamePlayer", 2);
            ControlGame._typeGame = ControlGame.TypeGame.Game;
            SceneManager.LoadScene("Scene_3");
            Host.Step();

            // PlayerController's report: banned at the second time.
            BanController.Set(BanController.Type.Player_high, 2);
            // The first report only counts: TypeBanePlayer_high becomes 1 and the level keeps
            // running.
            Host.Step();
            Assert.Equal(1, PlayerSave.GetInt("TypeBanePlayer_high"));
            Assert.Equal("Scene_3", SceneManager.GetActiveScene().name);

            // The second report reaches the count of 2 given in the call, which sends the player
            // back through the load scene to Scene_2 as a menu.
            BanController.Set(BanController.Type.Player_high, 2);
            Host.Step();
            Assert.Equal(2, PlayerSave.GetInt("TypeBanePlayer_high"));
            Assert.Equal("load", SceneManager.GetActiveScene().name);
            Assert.Equal("Scene_2", LoadScene.nameLoad);
            Assert.Equal(ControlGame.TypeGame.Menu, ControlGame._typeGame);
            // The server must report the ban through getStart.php.
            Assert.True(Host.RunUntil(() => Post(server, "/Server/getStart.php", "id", "cheat-1")["Ban"].ToString() == "true"));
        }
    }

    [Fact]
    public void DebugSceneLoadsAPlayersBaseAndSavesItBackToThatPlayer()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        using (GameServer.Server server = TestScene.StartServer())
        {
            // createPlayer.php answers with the new player's id.
            string id = Post(server, "/Server/ProfilePlayer/createPlayer.php", "Name", "Ann")["id"].ToString();
            MultipartFormDataContent form = new MultipartFormDataContent();
            form.Add(new StringContent(id), "idPlayer");
            // Scene 3 is stored with the base, and the debug scene is expected to turn it into
            // Scene_3.
            form.Add(new StringContent("3"), "Scene");
            form.Add(new ByteArrayContent(new byte[] { 1 }), "data", "file.dat");
            http.PostAsync(server.Url + "/Server/ProfilePlayer/setBase.php", form).Wait();
            SceneDebug debug = TestScene.Add<SceneDebug>("SceneDebug");
            debug.host = server.Url;
            // SceneDebug then uses the server URL as its host and this player's id.
            TestScene.SetField(debug, "id", id);
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "load"));
            // LoadGame.debug is static and stays set after the load; it is cleared at the end of
            // the test.
            Assert.True(LoadGame.debug);
            Assert.Equal("Scene_3", LoadScene.nameLoad);

            // Saved in the editor, the base goes back to that player.
            GameObject registries = new GameObject("Registries");
            registries.SetActive(false);
            // The inactive object keeps ControlGame from running Awake, and instance is set by
            // hand so SaveBase finds a controller.
            ControlGame.instance = registries.AddComponent<ControlGame>();
            TestScene.Add<ProfileBase>("ProfileBase");
            SaveLoadMenu.SaveBase();
            // The bytes the server returns for the player must equal SaveLoad.byteToServer, the
            // bytes SaveBase sent.
            Assert.True(Host.RunUntil(() => http.PostAsync(server.Url + "/Server/ProfilePlayer/getBase.php",
                new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("idPlayer", id) })).Result.Content.ReadAsByteArrayAsync().Result.AsSpan().SequenceEqual(SaveLoad.byteToServer)));
            // Clearing the static flag keeps later tests out of debug mode.
            LoadGame.debug = false;
        }
    }

    [Fact]
    public void ConsoleAddsAnItemToTheBaseInventory()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        new GameObject("Lang").AddComponent<LocalizationManager>();
        // All twelve base slots start empty, so the command's item must land in slot 0.
        for (int i = 0; i < 12; i++)
            PlayerSave.SetString("InventaryBase_" + i, string.Empty);
        PlayerSave.SetInt("InventaryBase_FlashData_0", 0);
        GameObject prefab = new GameObject("Item20");
        InventaryItem flash = Host.Fill(prefab.AddComponent<InventaryItem>());
        // The count key joins the array prefix, the item's nameItem and the slot, which gives
        // InventaryBase_FlashData_0.
        flash.nameItem = "FlashData";
        Host.Prefabs["UI/ItemInventary/Item20"] = prefab;

        // The menu's inventory: the player's array and the base's, one cell each.
        MainMenu main = TestScene.Add<MainMenu>("MainMenu");
        InventoryArray[] arrays = { TestScene.Add<InventoryArray>("Player"), TestScene.Add<InventoryArray>("Base") };
        // Only the second array is given the base prefix, so the command's item goes to the base
        // inventory and not the player's.
        arrays[1].nameInventary = "InventaryBase_";
        foreach (InventoryArray array in arrays)
        {
            Transform cell = new GameObject("0").transform;
            cell.SetParent(array.transform);
            array.cells.Add(new InventoryArray.Cell { cell = cell });
        }
        main.inventary.cells = arrays[0];
        main.inventary.cellsBox = arrays[1];
        ConsoleGame console = TestScene.Add<ConsoleGame>("CanvasConsoleEditor");
        // One frame lets the console start before input is sent.
        Host.Step();

        // The command adds 5 of Item20 to the base inventory.
        console._input.text = "add inventory_menu Item20 5";
        console.EndInput();

        Assert.Equal("Status: Ok!", console.status.text);
        Assert.Equal("Item20", PlayerSave.GetString("InventaryBase_0"));
        Assert.Equal(5, PlayerSave.GetInt("InventaryBase_FlashData_0"));
        Assert.Empty(Host.Errors);
    }
}
