/*
 * Integration tests that drive the game's menu and level components against a local game server
 * started for each test, and check what the UI shows, what the player save holds and what the
 * server stores. Each test calls Fresh first, then seeds the server with plain HTTP form posts
 * (Post, NewPlayer, NewBase) for what other players did. It then builds only the scene objects the
 * component under test reaches, and pumps frames with Host.Step or Host.RunUntil until its
 * asynchronous requests finish. Server-side effects are read back through getAllData.php. Static
 * fields such as ProfileBase.idEnemy, LoadScene.nameLoad and ControlGame._typeGame outlive a test,
 * so tests reset or set them before use.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using LitJson;
using NetworkAsync.Leaderboard;
using NetworkAsync.League;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test per ranking and raid feature: leaderboard, league and alliance
/// battles, finding a rival and attacking, attack log and revenge, the level run
/// and the level finish with its reward.
/// </summary>
public class RaidTests
{
    /// <summary>
    /// One client serves every helper request. The helpers block on Result or Wait, so seeding is
    /// finished before the component under test starts its own requests.
    /// </summary>
    static readonly HttpClient http = new HttpClient();

    // A clean player save in a fresh data folder, English texts.
    static void Fresh()
    {
        // The order matters: the host is reset and a new data folder made before LoadFile, so the
        // save that is loaded starts empty rather than from an earlier test's folder.
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        PlayerSave.SetString("SLanguageLL", "ENG");
        // These statics survive between tests. Clearing them keeps a later assertion on the enemy
        // id or the scene to load from passing on a value an earlier test left behind.
        ProfileBase.idEnemy = string.Empty;
        LoadScene.nameLoad = string.Empty;
    }

    // What other players (or the server itself) did before the test: a form posted to the server.
    static JsonData Post(GameServer.Server server, string path, params string[] fields)
    {
        List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
        // Fields come in name/value pairs, and an odd last field is dropped. For example
        // ("idPlayer", id, "Data", "Info,300;") makes two form entries.
        for (int i = 0; i + 1 < fields.Length; i += 2)
            form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
        // Blocks until the response arrives and parses its body with LitJson, so the endpoint must
        // answer with JSON for this to return.
        return JsonMapper.ToObject(http.PostAsync(server.Url + path, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
    }

    // A registered player with profile columns set ("Crypto,1000;Info,300;").
    static string NewPlayer(GameServer.Server server, string name, string values = "")
    {
        // createPlayer.php answers with the new player's id. setValue.php is only called when
        // columns are given, so the default makes a single request.
        string id = Post(server, "/Server/ProfilePlayer/createPlayer.php", "Name", name, "Device", "Android")["id"].ToString();
        if (values != "")
            Post(server, "/Server/ProfilePlayer/setValue.php", "idPlayer", id, "Data", values);
        return id;
    }

    // The player saved a base in the given scene, so others can find and raid it.
    static void NewBase(GameServer.Server server, string id, string scene)
    {
        // The base upload is multipart: player id, scene name and a three-byte file part named
        // data. The content of the base itself is not checked by any test here, only its scene.
        MultipartFormDataContent form = new MultipartFormDataContent();
        form.Add(new StringContent(id), "idPlayer");
        form.Add(new StringContent(scene), "Scene");
        form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "data", "file.dat");
        // Waits for the upload but never reads the response.
        http.PostAsync(server.Url + "/Server/ProfilePlayer/setBase.php", form).Wait();
    }

    /// <summary>
    /// Reads a field by reflection with the TestScene.Any binding flags, which lets the tests reach
    /// private serialized fields. A wrong name gives null from GetField and then a
    /// NullReferenceException, and a wrong T fails the cast.
    /// </summary>
    static T Field<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, TestScene.Any).GetValue(target);
    }

    static string TextOf(Component owner, string child)
    {
        // Find looks only below owner by child name; the child must carry a Text component.
        return owner.transform.Find(child).GetComponent<Text>().text;
    }

    /// <summary>
    /// Makes n separate Text objects named Text0 to Text(n-1), filling the arrays a screen writes
    /// its labels into.
    /// </summary>
    static Text[] Texts(int n)
    {
        Text[] texts = new Text[n];
        for (int i = 0; i < n; i++)
            texts[i] = TestScene.Add<Text>("Text" + i);
        return texts;
    }

    // The menu's profile object, which batches the setValue.php writes.
    static void Profile()
    {
        NetworkAsync.Profile.ProfilePlayer profile = TestScene.Add<NetworkAsync.Profile.ProfilePlayer>("ProfilePlayer");
        // Disabled, so Unity sends none of its update messages to the profile during the test.
        profile.enabled = false;
        profile.setValue = null;
    }

    static int Stat(Statistic.ListStat stat)
    {
        // Statistics live in the player save under "Statistics_" plus the enum's integer value.
        // Tests read the value before and after an action and compare the difference.
        return PlayerSave.GetInt("Statistics_" + (int)stat);
    }

    /// <summary>The Find Players screen of the menu with what it reaches: menu texts, profile, main menu.</summary>
    static FindEnemy FindScreen(params string[] scenes)
    {
        // Components added to an inactive GameObject get no Awake until it is activated, so
        // ControlGame.instance is set without ControlGame running its own startup.
        GameObject registries = new GameObject("Registries");
        registries.SetActive(false);
        ControlGame.instance = registries.AddComponent<ControlGame>();
        TestScene.MenuWithMessagePanel();
        Profile();
        TestScene.Add<ProfileBase>("ProfileBase");
        TestScene.Add<MainMenu>("MainMenu");
        foreach (string scene in scenes)
            Host.Prefabs["UI/PlanBase/FindEnemy/PlanBase_" + scene] = TestScene.Add<PlanBase>("PlanBase_" + scene).gameObject;
        FindEnemy find = TestScene.Add<FindEnemy>("FindEnemy");
        // Six Text objects for each of the rival's fields; the tests read index 0 as the name and
        // index 3 as a range.
        TestScene.SetField(find, "_text", Texts(6));
        TestScene.SetField(find, "aboutText", Texts(6));
        return find;
    }

    [Fact]
    public void LeaderboardPagesThroughThePlayersByInfo()
    {
        // Ten players with Info 100 to 1000. P4 holds 400, so in descending order it comes
        // seventh: P10 is rank 1, P5 rank 6, P4 rank 7.
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            for (int i = 1; i <= 10; i++)
            {
                string id = NewPlayer(server, "P" + i, "Info," + i * 100 + ";");
                // Only P4 becomes the local player, which is why the player's own panel shows P4
                // with rank 7.
                if (i == 4) PlayerSave.SetString("PlayerID", id);
            }
            new GameObject("Lang").AddComponent<LocalizationManager>();
            TestScene.Add<NetworkAsync.Leaderboard.Leaderboard>("Leaderboard");
            LeaderboardUI board = TestScene.Add<LeaderboardUI>("LeaderboardUI");
            TestScene.SetField(board, "prefabPanel", TestScene.Add<PanelRank>("PanelRank").gameObject);
            PanelRank mine = Host.Fill(Field<PanelRank>(board, "panelPlayer"));
            GameObject list = Field<GameObject>(board, "panel");
            Transform rows = Field<RectTransform>(board, "parentList");

            board.DefaultLenght();
            board.Open(false);
            // Open starts a server request; the list panel turns active once the first page is
            // drawn.
            Assert.True(Host.RunUntil(() => list.activeSelf));
            Assert.Equal("UIMenu_147", Field<Text>(board, "textLabel").text);
            // A page holds five rows: the first page covers 5 of the 10 players, starting at P10
            // with 1000 info.
            Assert.Equal("5 / 10", Field<Text>(board, "textCount").text);
            Assert.Equal(5, rows.childCount);
            Assert.Equal("P10", TextOf(rows.GetChild(0), "_name"));
            Assert.Equal("1000", TextOf(rows.GetChild(0), "info"));
            Assert.Equal("7", TextOf(mine, "rank"));
            Assert.Equal("P4", TextOf(mine, "_name"));

            // The second page replaces the rows rather than adding to them: still five children,
            // now starting at rank 6 with P5.
            board.Next();
            Assert.True(Host.RunUntil(() => list.activeSelf));
            Assert.Equal("10 / 10", Field<Text>(board, "textCount").text);
            Assert.Equal(5, rows.childCount);
            Assert.Equal("6", TextOf(rows.GetChild(0), "rank"));
            Assert.Equal("P5", TextOf(rows.GetChild(0), "_name"));
        }
    }

    [Fact]
    public void WonAllianceBattlePaysTheShareOnce()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            ImprovementPlayer.dataFeatures = JsonMapper.ToObject(http.GetStringAsync(server.Url + "/Server/Json/data.json").Result);
            // The battle has ended in a win for the alliance; the player holds 300 of its 400 info.
            string me = NewPlayer(server, "Leader", "Info,300;Batlle,1;");
            string alliance = Post(server, "/Server/Alliance/setAlliance.php", "nameAlliance", "Raiders", "idCreator", me)["check"].ToString();
            Post(server, "/Server/Alliance/joinToAlliance.php", "idAlliance", alliance, "idPlayer", NewPlayer(server, "Mate", "Info,100;"));
            PlayerSave.SetString("PlayerID", me);
            PlayerSave.SetString("PlayerAllianceID", alliance);
            // Both balances start at zero, so the values checked afterwards are the award alone.
            EncriptValue.SetInt("Crypto", 0);
            EncriptValue.SetInt("Gold", 0);
            new GameObject("Lang").AddComponent<LocalizationManager>();
            Profile();
            LeagueUI league = TestScene.Add<LeagueUI>("LeagueUI");
            Host.Step();

            // ProfilePlayer._GetAllData hands the menu data over.
            LeagueUI.jd = Post(server, "/Server/ProfilePlayer/getAllData.php", "idPlayer", me);
            league._Start();
            // Advances 2.1 seconds of frames so that the award shown after _Start is already paid
            // when the assertions run.
            Host.Step(2.1f);

            // 75 % of the battle award (1000 crypto, 100 gold in data.json).
            Assert.Equal("WinBatlleAlliance", TextOf(league, "labelAward"));
            // 75 % of 1000 crypto is 750 and 75 % of 100 gold is 75.
            Assert.Equal("750", TextOf(league, "cryptoAward"));
            Assert.Equal(750, EncriptValue.GetInt("Crypto"));
            Assert.Equal(75, EncriptValue.GetInt("Gold"));
            // The server's battle column returns to 0. That is what keeps the award from being
            // paid a second time.
            Assert.True(Host.RunUntil(() => Post(server, "/Server/ProfilePlayer/getAllData.php", "idPlayer", me)["battle"].ToString() == "0"));

            // The league's alliance table lists both alliances in it and counts them.
            Post(server, "/Server/Alliance/setAlliance.php", "nameAlliance", "Rivals", "idCreator", NewPlayer(server, "Rival"));
            TestScene.Add<League>("League");
            GameObject row = TestScene.Add<PanelRank>("PanelRank").gameObject;
            row.AddComponent<Image>();
            TestScene.SetField(league, "prefabPanel", row);
            TestScene.SetField(league, "prefabAward", TestScene.Add<PanelPlace>("PanelPlace").gameObject);
            // A single league image is given to the table.
            TestScene.SetField(league, "imgAllianceLeague", new[] { new GameObject("League0") });
            league.DefaultLenght();
            league.OpenAlliance();
            Assert.True(Host.RunUntil(() => Field<GameObject>(league, "panel").activeSelf));
            // Both alliances appear as rows, and the count reads 2 of 2.
            Assert.Equal(2, Field<RectTransform>(league, "parentList").GetComponentsInChildren<PanelRank>().Length);
            Assert.Equal("2 / 2", Field<Text>(league, "textCount").text);
        }
    }

    [Fact]
    public void BrowsingRivalsCostsAndTheAttackLoadsTheirBaseInGameMode()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            // The raider has no base of its own. First (scene 2, 1000 crypto) and Second (scene 3,
            // 2000 crypto) are the bases the search can find.
            PlayerSave.SetString("PlayerID", NewPlayer(server, "Raider"));
            NewBase(server, NewPlayer(server, "First", "Crypto,1000;"), "2");
            string second = NewPlayer(server, "Second", "Crypto,2000;");
            NewBase(server, second, "3");
            PlayerSave.SetInt("Energy", 5);
            EncriptValue.SetInt("Crypto", 200);
            EncriptValue.SetInt("Gold", 3);
            ControlGame._typeGame = ControlGame.TypeGame.Menu;
            // Zeroed so that the 1000 checked after the attack comes from the attack alone.
            ProfileBase.crypto = 0;
            FindEnemy find = FindScreen("2", "3");
            Text[] rival = Field<Text[]>(find, "_text");
            // Read before the attack so the check below is on the difference and does not depend
            // on earlier saves.
            int attacks = Stat(Statistic.ListStat.NumberAttack);

            find.Open();
            // Open only sends the request; the panel is shown after the list has arrived.
            Assert.True(Host.RunUntil(() => Field<JsonData>(find, "listEnemy") != null));
            find.OpenPanel();
            Assert.Equal("First", rival[0].text);
            Assert.Equal("150 - 500", rival[3].text);

            find.Next();
            // Moving to the next rival costs 150 crypto: 200 becomes 50.
            Assert.Equal(50, EncriptValue.GetInt("Crypto"));
            Assert.Equal("Second", rival[0].text);
            find.About();
            // Opening the rival's details costs 3 gold: 3 becomes 0.
            Assert.Equal(0, EncriptValue.GetInt("Gold"));
            Assert.True(Field<GameObject>(find, "panelAboutInfo").activeSelf);

            find.Attack();
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "load"));
            // The attack spends one energy, 5 becomes 4, and stamps EnergyTime with the current
            // Unix time in seconds. The check allows up to a minute of lag.
            Assert.Equal(4, PlayerSave.GetInt("Energy"));
            Assert.InRange(PlayerSave.GetInt("EnergyTime"), DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            Assert.Equal(second, ProfileBase.idEnemy);
            // Second holds 2000 crypto, and ProfileBase.crypto becomes 1000, half of that amount.
            Assert.Equal(1000, ProfileBase.crypto);
            Assert.Equal(attacks + 1, Stat(Statistic.ListStat.NumberAttack));
            // The base's scene "3" becomes the level to load, "Scene_3", and the game type
            // switches from Menu to Game.
            Assert.Equal("Scene_3", LoadScene.nameLoad);
            Assert.Equal(ControlGame.TypeGame.Game, ControlGame._typeGame);
        }
    }

    // The names the attack search (FindEnemy.Open -> getListEnemy.php) offers.
    static string Offered(FindEnemy find)
    {
        // The old list is cleared first, so the wait below ends on a new response and not on the
        // list from a previous search.
        TestScene.SetField(find, "listEnemy", null);
        find.Open();
        Assert.True(Host.RunUntil(() => Field<JsonData>(find, "listEnemy") != null));
        JsonData list = Field<JsonData>(find, "listEnemy");
        string names = "";
        for (int i = 0; i < list.Count; i++)
            names += list[i]["name"] + ";";
        return names;
    }

    [Fact]
    public void AShieldedBaseIsNotOfferedUntilTheShieldEnds()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            string shielded = NewPlayer(server, "Shielded");
            NewBase(server, shielded, "2");
            NewBase(server, NewPlayer(server, "Open"), "3");
            FindEnemy find = FindScreen("2", "3");
            // The shield is set while the shielded player is the local one, so it is written for
            // that player.
            PlayerSave.SetString("PlayerID", shielded);
            TestScene.Add<Shield>("Shield").SetShiled("0.1", false);
            // ShieldBase turns 1 once the shield request has gone through.
            Assert.True(Host.RunUntil(() => PlayerSave.GetInt("ShieldBase") == 1));

            // The search then runs as a third player, who owns neither base.
            PlayerSave.SetString("PlayerID", NewPlayer(server, "Raider"));
            // RunUntil calls Offered again on every try, so each try is a new server search.
            Assert.True(Host.RunUntil(() => Offered(find) == "Open;"));
            // The six-second shield ends on the server's clock: the base is offered again.
            Assert.True(Host.RunUntil(() => Offered(find) == "Shielded;Open;", 15f));
        }
    }

    [Fact]
    public void RevengeFromTheAttackLogGoesForTheSeenRaiderOnce()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            string me = NewPlayer(server, "Victim");
            string raider = NewPlayer(server, "Raider");
            NewBase(server, raider, "2");
            // A raid where the raider was seen, then one where nobody saw who it was.
            Post(server, "/Server/ProfilePlayer/setAfterHacking.php", "idPlayer", me, "Enemy", raider, "See", "1", "Crypto", "100");
            Post(server, "/Server/ProfilePlayer/setAfterHacking.php", "idPlayer", me, "Enemy", NewPlayer(server, "Ghost"), "See", "0", "Crypto", "50");
            PlayerSave.SetString("PlayerID", me);
            PlayerSave.SetInt("Energy", 5);
            // Cleared so the assertion after the button press shows that Attack set it.
            GameControllInLevel.afterListAttack = false;
            FindEnemy find = FindScreen("2");
            ListAttack log = TestScene.Add<ListAttack>("ListAttack");
            TestScene.SetField(log, "prefab", TestScene.Add<PanelAttack>("PanelAttack").gameObject);
            // Turned off here, so its being active after _Start shows the unseen raids switched it
            // on.
            Field<GameObject>(log, "imgNew").SetActive(false);
            Transform rows = Field<Transform>(log, "_parent");

            // ProfilePlayer._GetAllData hands the menu data over.
            log._Start(Post(server, "/Server/ProfilePlayer/getAllData.php", "idPlayer", me));
            Assert.True(Field<GameObject>(log, "imgNew").activeSelf);
            log.Open();
            Assert.Equal(2, rows.childCount);
            // The later raid, by the unseen Ghost, is the first row: its name shows as NotData and
            // it has no revenge button.
            Assert.Equal("NotData", TextOf(rows.GetChild(0), "nameText"));
            Assert.False(rows.GetChild(0).Find("buttonAttack").gameObject.activeSelf);
            // The seen raid names the raider and is the only row with an attack button.
            Assert.Equal("Raider", TextOf(rows.GetChild(1), "nameText"));
            Assert.True(rows.GetChild(1).Find("buttonAttack").gameObject.activeSelf);

            // Pressing revenge sets takeRevenge and afterListAttack and starts a search that
            // offers only the raider.
            rows.GetChild(1).GetComponent<PanelAttack>().Attack();
            Assert.True(find.takeRevenge && GameControllInLevel.afterListAttack);
            Assert.True(Host.RunUntil(() => Field<JsonData>(find, "listEnemy") != null));
            find.OpenPanel();
            Assert.Equal("Raider", Field<Text[]>(find, "_text")[0].text);
            find.Attack();

            // The raid is marked avenged and the log seen: the next list shows no revenge button.
            Assert.True(Host.RunUntil(() =>
            {
                JsonData data = Post(server, "/Server/ProfilePlayer/getAllData.php", "idPlayer", me);
                // After the attack the server marks the raid avenged (attack = 1) and the log as
                // seen (view_attack = 0).
                return data["attack"][0]["attack"].ToString() == "1" && data["view_attack"].ToString() == "0";
            }));
            Assert.Equal(raider, ProfileBase.idEnemy);
        }
    }

    [Fact]
    public void DeathSlowsTimeToTheLosePanelAndRestartReplaysTheBase()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            // Scene_2 is loaded first so that the restart has a level scene to reload.
            SceneManager.LoadScene("Scene_2");
            Host.Step();
            PlayerSave.SetString("PlayerID", NewPlayer(server, "Raider"));
            ProfileBase.idEnemy = NewPlayer(server, "Owner");
            ControlGame._typeGame = ControlGame.TypeGame.Game;
            GameControllInLevel.numRestart = 0;
            new GameObject("Lang").AddComponent<LocalizationManager>();
            GameObject screen = new GameObject("LevelUI");
            // Inactive, so LevelUI runs none of its startup. Only its fields, filled by Host.Fill,
            // are used.
            screen.SetActive(false);
            LevelUI.instance = Host.Fill(screen.AddComponent<LevelUI>());
            LevelUI.instance.panelLose.SetActive(false);
            FallowCamera camera = new GameObject("Camera").AddComponent<FallowCamera>();
            camera.enabled = false;
            // 30 seconds of human time on the camera. The restart adds exactly this to the
            // TimeHuman statistic.
            camera.timeHumam = 30f;
            LevelMenu menu = TestScene.Add<LevelMenu>("LevelMenu");
            menu.enabled = false;
            int restarts = Stat(Statistic.ListStat.NumberRestart), human = Stat(Statistic.ListStat.TimeHuman);

            menu.Pause(true);
            // Pause stops time fully; unpausing comes before the death so it starts from normal
            // speed.
            Assert.Equal(0f, Time.timeScale);
            menu.Pause(false);
            menu.DeadPlayer();
            // Death slows time to 0.3. The lose panel is still hidden after 4 seconds of steps and
            // shown after 5.1.
            Assert.Equal(0.3f, Time.timeScale);
            Host.Step(4f);
            Assert.False(LevelUI.instance.panelLose.activeSelf);
            Host.Step(1.1f);
            Assert.True(LevelUI.instance.panelLose.activeSelf);

            bool sent = false;
            // The complaint request is seen as sent when a log message starting with "Loaded!"
            // appears.
            Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Loaded!")) sent = true; };
            Application.logMessageReceived += log;
            menu.Complaint();
            LevelUI.instance._input.text = "Unfair base";
            menu.SendComplaint();
            Assert.True(Host.RunUntil(() => sent));
            // Removed again so the handler does not outlive this test.
            Application.logMessageReceived -= log;
            Assert.True(Field<GameObject>(LevelUI.instance, "panelOk").activeSelf);

            // Restart reloads through the load scene with the same level, counts one restart and
            // adds the camera's 30 seconds.
            menu.Restart();
            Host.Step();
            Assert.Equal("load", SceneManager.GetActiveScene().name);
            Assert.Equal("Scene_2", LoadScene.nameLoad);
            Assert.Equal(1, GameControllInLevel.numRestart);
            Assert.Equal(restarts + 1, Stat(Statistic.ListStat.NumberRestart));
            Assert.Equal(human + 30, Stat(Statistic.ListStat.TimeHuman));
        }
    }

    [Fact]
    public void FinishedRaidPaysTheLootReportsItAndGoesHome()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            ImprovementPlayer.dataFeatures = JsonMapper.ToObject(http.GetStringAsync(server.Url + "/Server/Json/data.json").Result);
            string me = NewPlayer(server, "Raider");
            string owner = NewPlayer(server, "Owner", "Crypto,1000;");
            PlayerSave.SetString("PlayerID", me);
            // SceneGamePlayer 4 decides where the finished raid goes home to, "Scene_4".
            PlayerSave.SetInt("SceneGamePlayer", 4);
            PlayerSave.SetInt("InfoLevelMax", 10000);
            PlayerSave.SetInt("ShadowSetToServer", 1);
            EncriptValue.SetInt("Crypto", 100);
            EncriptValue.SetDouble("InfoEncripted", 0);
            EncriptValue.SetInt("VIPInfoEncriptPC", 0);
            EncriptValue.SetInt("ShadowLevelVIP", 0);
            ProfileBase.idEnemy = owner;
            ControlGame._typeGame = ControlGame.TypeGame.Game;
            GameControllInLevel.afterListAttack = false;
            LevelMenu.afterGame = false;

            GameObject registries = new GameObject("Registries");
            registries.SetActive(false);
            // The same inactive-holder pattern as FindScreen: instances are set without their
            // Awake running.
            GameControllInLevel.instance = registries.AddComponent<GameControllInLevel>();
            Quest.instance = registries.AddComponent<Quest>();
            Quest.instance.listQuest.Add(new TypeQuest());
            GameObject screen = new GameObject("LevelUI");
            screen.SetActive(false);
            LevelUI.instance = Host.Fill(screen.AddComponent<LevelUI>());
            TestScene.MenuWithMessagePanel();
            TestScene.Add<Shield>("Shield");
            TestScene.Add<ProfileBase>("ProfileBase");
            new GameObject("Camera").AddComponent<FallowCamera>().enabled = false;
            LevelMenu menu = TestScene.Add<LevelMenu>("LevelMenu");
            menu.enabled = false;

            // The run: 300 crypto and 40 info hacked, 20 crypto and 5 info found, seen once; the
            // results screen has counted 250 points and 12 shadow.
            GameControllInLevel.instance.CryptoLevel = 300;
            GameControllInLevel.instance.InfoEncripted = 40;
            GameControllInLevel.instance.see = 1;
            EncriptValue.SetInt("CryptoLevelPC", 20);
            EncriptValue.SetInt("InfoEncriptPC", 5);
            // The results screen's total, which Next adds to LvlPlayerScore.
            TestScene.Add<ScoreLevel>("ScoreLevel").totalScore = 250;
            EncriptValue.SetInt("ShadowLevel", 12);
            int score = PlayerSave.GetInt("LvlPlayerScore"), shadow = PlayerSave.GetInt("ShadowScore");
            // Read before Next so the assertions check only what this run added.
            int stolen = Stat(Statistic.ListStat.StolenCrypto), loud = Stat(Statistic.ListStat.PassedAttack);

            menu.Next();
            // Crypto: 100 held + 300 hacked + 20 found = 420. Info: 0 + 40 + 5 = 45.
            Assert.Equal(420, EncriptValue.GetInt("Crypto"));
            Assert.Equal(45d, EncriptValue.GetDouble("InfoEncripted"));
            Assert.Equal(score + 250, PlayerSave.GetInt("LvlPlayerScore"));
            Assert.Equal(shadow + 12, PlayerSave.GetInt("ShadowScore"));
            Assert.Equal(stolen + 300, Stat(Statistic.ListStat.StolenCrypto));
            // see = 1 counts this run once as PassedAttack.
            Assert.Equal(loud + 1, Stat(Statistic.ListStat.PassedAttack));
            Assert.True(LevelMenu.afterGame);

            // After Next the game returns to the menu: the load scene with Scene_4 and the Menu
            // game type.
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "load"));
            Assert.Equal("Scene_4", LoadScene.nameLoad);
            Assert.Equal(ControlGame.TypeGame.Menu, ControlGame._typeGame);
            JsonData robbed = Post(server, "/Server/ProfilePlayer/getAllData.php", "idPlayer", owner);
            // The owner loses the 300 hacked crypto, 1000 becomes 700, and gets an unseen log
            // entry naming the raider with 300 crypto and 40 info.
            Assert.Equal("700", robbed["crypto"].ToString());
            Assert.Equal("1", robbed["view_attack"].ToString());
            Assert.Equal("Raider", robbed["attack"][0]["name"].ToString());
            Assert.Equal("300", robbed["attack"][0]["crypto"].ToString());
            Assert.Equal("40", robbed["attack"][0]["info"].ToString());
            JsonData raider = Post(server, "/Server/ProfilePlayer/getAllData.php", "idPlayer", me);
            // The raider's server profile holds the same totals as the local save: 420 crypto and
            // 45 info.
            Assert.Equal("420", raider["crypto"].ToString());
            Assert.Equal("45", raider["info_encript"].ToString());
        }
    }
}
