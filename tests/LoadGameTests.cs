/*
 * Runs the real load scene against a local game server for every test. The constructor starts the
 * server, points GAME_SERVER at it and GAME_DATA at a new temp folder, and puts the statics
 * LoadGame reads to fixed values. RegisteredPlayer creates a player through the server's HTTP
 * endpoints and stores the save flags for a returning player. Run loads the "load" scene and
 * returns either the scene it hands over to or the text of the waiting panel it shows. Tests
 * change the server or the save before Run to reach each outcome.
 */
using System;
using System.IO;
using System.Net.Http;
using Example;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Loading: LoadGame in the load scene, as the start builds it, against the game server stand-in.
/// </summary>
public class LoadGameTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for every test, so each test gets its own server, HTTP
    /// client and scene builder.
    /// </summary>
    readonly GameServer.Server server = GameServer.Server.Start(0);
    readonly HttpClient http = new HttpClient();
    readonly LoadSceneBuilder scene = new LoadSceneBuilder();

    public LoadGameTests()
    {
        Host.Reset();
        // GAME_SERVER sends the load code's requests to this server, and GAME_DATA gives
        // PlayerSaveFile.LoadFile a new temp folder for the save.
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        Environment.SetEnvironmentVariable("GAME_DATA", Directory.CreateTempSubdirectory("loadgame").FullName);
        PlayerSaveFile.LoadFile();
        // These are statics and keep their values across tests, so each one is set back to a fixed
        // value here.
        LoadGame.load = true;
        LoadGame.pingStart = true;
        ImprovementPlayer.itemData = null;
        ImprovementPlayer.dataFeatures = null;
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        ProfileBase.idTestBase = string.Empty;
        ProfileBase.cloudData = null;
    }

    public void Dispose()
    {
        server.Dispose();
        // Environment variables outlive the test, so GAME_SERVER is cleared. GAME_DATA is replaced
        // by the next constructor.
        Environment.SetEnvironmentVariable("GAME_SERVER", null);
    }

    string Post(string path, HttpContent content)
    {
        // .Result blocks until the reply body has been read, so the server has handled the request
        // before the test continues.
        return http.PostAsync(server.Url + path, content).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>A player who has registered, seen the notes of this version and finished the tutorial.</summary>
    string RegisteredPlayer()
    {
        // The new id comes from the server's JSON reply. SceneGamePlayer 2 is why the expected
        // hand-over target is Scene_2.
        string reply = Post("/Server/ProfilePlayer/createPlayer.php", new FormUrlEncodedContent(new[] {
            new System.Collections.Generic.KeyValuePair<string, string>("Name", "Tester"),
            new System.Collections.Generic.KeyValuePair<string, string>("Device", "Android") }));
        string id = JsonMapper.ToObject(reply)["id"].ToString();
        PlayerSave.SetString("PlayerID", id);
        PlayerSave.SetInt("Tutorial", 1);
        PlayerSave.SetInt("PanelBeta", 1);
        PlayerSave.SetString("AplicationVersion", Application.version);
        PlayerSave.SetInt("SceneGamePlayer", 2);
        return id;
    }

    string Run()
    {
        scene.Register();
        SceneManager.LoadScene("load");
        // Waits up to 60 s for either outcome. The return value is the scene handed over to, or
        // the waiting panel's text when there was no hand-over.
        Host.RunUntil(() => scene.handedOver != null || scene.WaitingPanel() != null, 60f);
        return scene.handedOver ?? scene.WaitingPanel();
    }

    [Fact]
    public void RegisteredPlayerIsHandedOverToItsSceneWithTheBaseLoaded()
    {
        string id = RegisteredPlayer();
        // LoadBaseStart is set to 1, and the five bytes uploaded through setBase.php must come
        // back as ProfileBase.cloudData.
        PlayerSave.SetInt("LoadBaseStart", 1);
        byte[] baseBytes = { 1, 2, 3, 4, 5 };
        MultipartFormDataContent form = new MultipartFormDataContent();
        form.Add(new StringContent(id), "idPlayer");
        form.Add(new StringContent("2"), "Scene");
        form.Add(new StringContent("1000000000"), "Room");
        form.Add(new StringContent("0,0,0,0,0,0"), "AboutBase");
        form.Add(new ByteArrayContent(baseBytes), "data", "file.dat");
        Post("/Server/ProfilePlayer/setBase.php", form);

        Assert.Equal("Scene_2", Run());
        Assert.Equal(baseBytes, ProfileBase.cloudData);
        Assert.NotNull(ImprovementPlayer.dataFeatures);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void BackToTheMenuThroughTheLoadSceneShowsNoLoadErrorLater()
    {
        RegisteredPlayer();
        Assert.Equal("Scene_2", Run());
        // handedOver is cleared so that the wait below can end only on the second hand-over.
        scene.handedOver = null;
        scene.loadGame.MainMenu();
        Host.RunUntil(() => scene.handedOver != null || scene.WaitingPanel() != null, 60f);
        Assert.Equal("Scene_2", scene.handedOver);

        // The second pass started the 120 s watchdog; the hand-over ended it.
        for (int i = 0; i < 30; i++)
            Host.Step(5f);
        // 30 steps of 5 s make 150 s, past the 120 s watchdog, so a watchdog still running would
        // have shown a panel by now.
        Assert.Null(scene.WaitingPanel());
    }

    [Fact]
    public void BannedPlayerSeesYourBanned()
    {
        string id = RegisteredPlayer();
        Post("/Server/ProfilePlayer/setBan.php", new FormUrlEncodedContent(new[] {
            new System.Collections.Generic.KeyValuePair<string, string>("idPlayer", id),
            new System.Collections.Generic.KeyValuePair<string, string>("Type", "Editor") }));

        Assert.Equal("panel: YourBanned", Run());
    }

    [Fact]
    public void OutdatedVersionSeesNewRealise()
    {
        RegisteredPlayer();
        // The server now reports version 2.0, with 2.1 as the next one.
        server.Version = "2.0";
        server.NextVersion = "2.1";

        Assert.Equal("panel: NewRealise", Run());
    }

    [Fact]
    public void MasterServerErrorPageShowsServerRepair()
    {
        RegisteredPlayer();
        // Every request reaches a path the server stand-in answers with a "Not found" page.
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url + "/missing");

        Assert.Equal("panel: ServerRepair", Run());
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FailedCountryLookupStillLoadsTheGame()
    {
        RegisteredPlayer();
        // The location flag is 0 and location is enabled by the user; after the load, the flag
        // must still read 0.
        PlayerSave.SetInt("LocationGPS", 0);
        Input.location.isEnabledByUser = true;

        // The geocoding request reaches the server stand-in, which does not serve it.
        Assert.Equal("Scene_2", Run());
        Assert.Equal(0, PlayerSave.GetInt("LocationGPS"));
    }

    [Fact]
    public void JsonNullValueReadsAsNullText()
    {
        // A JSON null read through JsonToValue.Get must be recognised by JsonToValue.Null.
        Assert.True(JsonToValue.Null(JsonToValue.Get(JsonMapper.ToObject("{\"name\":null}"), "name")));
    }

    [Fact]
    public void FirstStartShowsTheBetaNoticeOnce()
    {
        // RegisteredPlayer is not called, so the save is the constructor's empty one. After the
        // beta panel appears, PanelBeta is stored as 1.
        Assert.Equal("panelBeta", Run());
        Assert.Equal(1, PlayerSave.GetInt("PanelBeta"));
    }
}
