using System.Collections.Generic;
using System.Net.Http;
using LitJson;
using NetworkAsync.League;
using NetworkAsync.Profile;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu: the state pulled from the server on menu entry and
/// fanned out to the menu, and the main-menu guided tutorial.
/// </summary>
public class MenuEntryTests
{
    static readonly HttpClient http = new HttpClient();

    // A clean player save in a fresh data folder.
    static void Fresh()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
    }

    static JsonData Post(GameServer.Server server, string path, string id, string data = null)
    {
        Dictionary<string, string> fields = new Dictionary<string, string> { { "idPlayer", id } };
        if (data != null)
            fields["Data"] = data;
        return JsonMapper.ToObject(http.PostAsync(server.Url + path, new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result);
    }

    // A menu singleton, awake with its fields filled, whose own OnEnable/Start stay out of the test.
    static T Quiet<T>(string name) where T : MonoBehaviour
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T c = Host.Fill(go.AddComponent<T>());
        c.enabled = false;
        go.SetActive(true);
        return c;
    }

    [Fact]
    public void MenuEntryPullsThePlayersServerStateIntoTheMenu()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            // What earlier play left on the server.
            Post(server, "/Server/ProfilePlayer/setValue.php", "menu-1",
                "Gold,120;Crypto,3400;Info,700;InfoLocked,25;InfoEncript,55;InfoTrans,30;Name,Shade");
            PlayerSave.SetString("PlayerID", "menu-1");
            PlayerSave.SetString("InvateAllianceID", string.Empty);
            PlayerSave.SetInt("InfoEncripted", 0);
            PlayerSave.SetInt("BufferInfo", 0);
            PlayerSave.SetString("NetworkTimeLeague", string.Empty);
            PlayerSave.SetInt("Energy", 20);
            PlayerSave.SetInt("MaxEnergy", 20);
            LevelMenu.afterGame = false;
            EncriptValue.SetInt("Gold", 5);
            EncriptValue.SetInt("Crypto", 9);
            EncriptValue.SetDouble("Info", 0);
            EncriptValue.SetDouble("InfoEncripted", 0);
            EncriptValue.SetDouble("InfoLocked", 0);

            // The menu's singletons that the pulled data goes to; the own base has no servers.
            UIMenu menu = Quiet<UIMenu>("UIMenu");
            TranscriptInfo transcript = Quiet<TranscriptInfo>("TranscriptInfo");
            TestScene.Add<DailyQuest>("DailyQuest");
            TestScene.Add<ListAttack>("ListAttack");
            Text[] card = new Text[7];
            for (int i = 0; i < card.Length; i++)
                card[i] = TestScene.Add<Text>("Text" + i);
            card[1].transform.SetParent(new GameObject("AllianceRow").transform);
            TestScene.SetField(TestScene.Add<Statistic>("Statistic"), "dataPlayer", card);
            Quiet<Settings>("Settings");
            Quiet<MiningCrypto>("MiningCrypto");
            Quiet<LeagueUI>("LeagueUI");
            Quiet<BaseEditor>("BaseEditor");
            TestScene.Add<LvlManager>("LvlManager");
            GameObject parked = new GameObject("Base");
            parked.SetActive(false);
            ControlGame.instance = parked.AddComponent<ControlGame>();
            TestScene.Add<ProfilePlayer>("ProfilePlayer").setValue = null;

            Assert.True(Host.RunUntil(() => menu.goldText.text != string.Empty));
            Assert.Empty(Host.Errors);
            Assert.Equal(120, EncriptValue.GetInt("Gold"));
            Assert.Equal(3400, EncriptValue.GetInt("Crypto"));
            Assert.Equal(700d, EncriptValue.GetDouble("Info"));
            Assert.Equal(55d, EncriptValue.GetDouble("InfoEncripted"));
            Assert.Equal(25d, EncriptValue.GetDouble("InfoLocked"));
            Assert.Equal("120", menu.goldText.text);
            Assert.Equal("3400", menu.cryptoText.text);
            Assert.Equal("20/20", menu.energyText.text);
            Assert.Equal("700", transcript.transform.Find("infoText").GetComponent<Text>().text);
            Assert.Equal("Shade", menu.namePlayer.text);
            Assert.Equal(30, PlayerSave.GetInt("BufferInfo"));
            Assert.Equal(Post(server, "/Server/ProfilePlayer/getAllData.php", "menu-1")["time_league"].ToString(), PlayerSave.GetString("NetworkTimeLeague"));
            Assert.Same(LeagueUI.jd, Purhaser.jd);
        }
    }

    [Fact]
    public void MenuTutorialLeadsToTheBlackMarketThenFromTheInstalledConsoleToItsSave()
    {
        Fresh();
        for (int hint = 18; hint <= 28; hint++)
            PlayerSave.SetInt("Tutorial_text_" + hint, 0);
        PlayerSave.SetInt("BM_ControlConsole", 0);
        PlayerSave.SetInt("TutInstalControl", 0);
        new GameObject("Lang").AddComponent<LocalizationManager>();
        Tutorial hints = TestScene.Add<Tutorial>("Tutorial");
        TutorialMainMenu guide = TestScene.Add<TutorialMainMenu>("TutorialMainMenu");
        guide.transform.Find("buttonControl").position = new Vector3(300, 40, 0);
        PositionObject editor = Quiet<PositionObject>("PositionObject");

        // Menu entry: hint 18 for a while, then hint 19 pointing at the black market.
        Assert.True(Host.RunUntil(() => hints.text.text == "Tutorial_text_18"));
        Assert.True(Host.RunUntil(() => hints.text.text == "Tutorial_text_19"));
        Assert.Equal(1, PlayerSave.GetInt("Tutorial_text_18"));
        Assert.True(hints.arrow.gameObject.activeSelf);

        // The black market opens: 19 is done, 20 points at the control console's card.
        guide.CloseBlackMarcket();
        Assert.Equal(1, PlayerSave.GetInt("Tutorial_text_19"));
        Assert.Equal("Tutorial_text_20", hints.text.text);
        Assert.Equal(new Vector3(300, 100, 0), hints.arrow.position);

        // The console is delivered (BlackMarcket.Finish); saving before it is installed goes nowhere.
        PlayerSave.SetInt("BM_ControlConsole", 1);
        editor.CloseTutorial(0);
        Assert.Equal(0, PlayerSave.GetInt("Tutorial_text_25"));

        // It is installed from the warehouse (CreateFurniture.Install's call): hint 25 points at Save.
        guide.InstalControl();
        Assert.Equal(1, PlayerSave.GetInt("Tutorial_text_24"));
        Assert.Equal(1, PlayerSave.GetInt("TutInstalControl"));
        Assert.Equal("Tutorial_text_25", hints.text.text);

        // The editor's save button: 25 is done, hint 26 follows a second later.
        editor.CloseTutorial(0);
        Assert.Equal(1, PlayerSave.GetInt("Tutorial_text_25"));
        Assert.False(hints.panel.activeSelf);
        Assert.True(Host.RunUntil(() => hints.text.text == "Tutorial_text_26"));

        // The next menu entry shows neither of the first hints again.
        Host.Reset();
        new GameObject("Lang").AddComponent<LocalizationManager>();
        hints = TestScene.Add<Tutorial>("Tutorial");
        TestScene.Add<TutorialMainMenu>("TutorialMainMenu");
        for (int i = 0; i < 6; i++)
            Host.Step(1f);
        Assert.Equal(string.Empty, hints.text.text);
        Assert.Empty(Host.Errors);
    }
}
