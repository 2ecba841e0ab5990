/*
 * Checks the save classes through their public calls and the scenes they run in: PlayerSave values
 * stored by PlayerSaveFile, defaults seeded when a ControlGame starts, a cloud round trip against
 * the local server, a base rebuilt from its saved bytes, upgrade values read from a data table,
 * and the shield timer. Each test starts with Host.Reset, and most give GAME_DATA a new empty
 * folder through TestScene.NewDataFolder, so one test's values cannot reach another. Tests that
 * switch folders point GAME_DATA back by hand and call PlayerSaveFile.LoadFile again, relying on
 * the load to read whichever folder the variable names at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rules of the save classes: the player save file, the cloud save, the base save, the data
/// tables and the server timers.
/// </summary>
public class SaveTests
{
    // A ControlGame with only its views set: no console, teleport or save map of its own.
    static ControlGame AddControlGame()
    {
        // The component goes on a new GameObject, and its private fields are then filled by
        // reflection.
        ControlGame game = new GameObject("ControlGame").AddComponent<ControlGame>();
        // Each of the four private view fields gets its own empty GameObject, so the controller
        // has distinct objects to show or hide.
        foreach (string view in new[] { "menu", "game", "change", "watch" })
            typeof(ControlGame).GetField(view, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, new GameObject(view));
        // The controller gets an empty array rather than null, so it has no level UI objects at
        // all.
        typeof(ControlGame).GetField("gameObj", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(game, new GameObject[0]);
        return game;
    }

    /// <summary>
    /// Writes one value of each kind and saves, then loads an empty folder and finally the first
    /// one again, proving that the values live in the file and not only in memory.
    /// </summary>
    [Fact]
    public void SavedValuesComeBackFromTheFile()
    {
        Host.Reset();
        // The first folder's path is kept because GAME_DATA is pointed back at it further down.
        string saved = TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        PlayerSave.SetInt("LevelPlayer", 7);
        PlayerSave.SetFloat("PlayerLive", 120.5f);
        PlayerSave.SetString("PlayerID", "42");
        PlayerSave.SetArrayFloat("PercentItemYes", new List<float> { 30, 70 });
        PlayerSaveFile.SaveFile();

        // Another save folder holds none of them; the first folder's file gives them back.
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        // Reading 0 in the empty folder shows that the load replaced the values held in memory.
        Assert.Equal(0, PlayerSave.GetInt("LevelPlayer"));
        // Only the variable changes; the LoadFile that follows reads the first folder's file.
        Environment.SetEnvironmentVariable("GAME_DATA", saved);
        PlayerSaveFile.LoadFile();

        Assert.Equal(7, PlayerSave.GetInt("LevelPlayer"));
        Assert.Equal(120.5f, PlayerSave.GetFloat("PlayerLive"));
        Assert.Equal("42", PlayerSave.GetString("PlayerID"));
        // List equality compares element by element, so 30 and 70 must come back in that order.
        Assert.Equal(new List<float> { 30, 70 }, PlayerSave.GetArrayFloat("PercentItemYes"));
    }

    [Fact]
    public void FirstRunReadsZeroAndSeedsTheDefaults()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        // The game type is set before the component is added, so the controller starts as a menu
        // one.
        ControlGame._typeGame = ControlGame.TypeGame.Menu;

        // No Host.Step follows: the defaults asserted below must already be there once the
        // component has been added.
        AddControlGame();

        Assert.Equal(4f, PlayerSave.GetFloat("RadiusTB_Sound"));
        Assert.Equal(20, PlayerSave.GetInt("MaxEnergy"));
        Assert.Equal(10000, PlayerSave.GetInt("InfoLevelMax"));
        // PlayerID gets no default and reads as the empty string in a fresh folder.
        Assert.Equal(string.Empty, PlayerSave.GetString("PlayerID"));
    }

    [Fact]
    public void TheSaveFlagWritesTheFileAtOnce()
    {
        Host.Reset();
        string saved = TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();

        // Settings.SetFps: no SaveFile follows the flagged write.
        PlayerSave.SetInt("30FPS", 1, true);

        // Nothing is left waiting for a write: another folder's save has no such value, and the
        // first folder's file has it.
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        // Reading 0 in the other folder shows that the flagged write was not simply kept in
        // memory.
        Assert.Equal(0, PlayerSave.GetInt("30FPS"));
        Environment.SetEnvironmentVariable("GAME_DATA", saved);
        PlayerSaveFile.LoadFile();
        // GetInt takes a second argument false here; the value read must still be the 1 written
        // with the flag.
        Assert.Equal(1, PlayerSave.GetInt("30FPS", false));
    }

    [Fact]
    public void RestoringTheCloudSaveBringsBackTheUploadedValues()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSaveFile.LoadFile();
            PlayerSave.SetString("PlayerID", "cloud-1");
            PlayerSave.SetInt("LevelPlayer", 5);
            bool uploaded = false;
            // The upload is detected only through a log line starting with "Cloud save:", so the
            // test waits on that message.
            Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Cloud save:")) uploaded = true; };
            Application.logMessageReceived += log;

            PlayerSaveCloud.SaveCloud("cloud-1");
            // Host.RunUntil returns whether its condition came true, and Assert.True fails the
            // test if it never did.
            Assert.True(Host.RunUntil(() => uploaded));
            // The handler is removed before the restore so that later log lines cannot touch the
            // captured flag.
            Application.logMessageReceived -= log;
            // A local 9 written after the upload must be replaced by the uploaded 5 once the
            // restore runs.
            PlayerSave.SetInt("LevelPlayer", 9);

            PlayerSaveCloud.LoadCloud("cloud-1");
            // The restore is expected to load the load scene, and LevelPlayer is only checked
            // after that.
            Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "load"));
            Assert.Equal(5, PlayerSave.GetInt("LevelPlayer"));
        }
    }

    [Fact]
    public void ABaseSavedInTheMenuIsRebuiltFromItsBytes()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        // ChangeBase puts the controller in base editing, where SaveLoadMenu.SaveBase is called.
        ControlGame._typeGame = ControlGame.TypeGame.ChangeBase;
        ControlGame game = AddControlGame();
        Barrel first = TestScene.Add<Barrel>("Barrel_Explosion");
        first.transform.position = new Vector3(1, 0, 2);
        first.transform.rotation = Quaternion.Euler(0, 90, 0);
        // Only the first barrel is set to Explosion; the second keeps its default type, which the
        // last assertion expects to be Normal.
        first._type = Barrel.Type.Explosion;
        Barrel second = TestScene.Add<Barrel>("Barrel_Explosion");
        second.transform.position = new Vector3(-3, 0, 4);
        GameObject prefab = new GameObject("Barrel_Explosion");
        Host.Fill(prefab.AddComponent<Barrel>());
        // The rebuild needs a prefab, registered under SceneObjs/ plus the name that both barrels
        // carry.
        Host.Prefabs["SceneObjs/Barrel_Explosion"] = prefab;
        // One frame lets the controller collect the two scene barrels into game.barrel.
        Host.Step();
        Assert.Equal(2, game.barrel.Count);

        SaveLoadMenu.SaveBase();
        // An edit that is then thrown away (PositionObject.SaveOrRevert reloads the saved base).
        first.transform.position = new Vector3(50, 0, 50);
        // SaveBase is expected to leave the saved bytes in ProfileBase.cloudData, and those bytes
        // are what get loaded back.
        SaveLoad.LoadBase(ProfileBase.cloudData);
        // Two frames pass before any checks, because Unity destroys objects only at the end of a
        // frame.
        Host.Step();
        Host.Step();

        // Unity's == reports a destroyed object as equal to null, so both original barrels must be
        // gone.
        Assert.True(first == null && second == null);
        Assert.Equal(2, game.barrel.Count);
        Barrel explosive = game.barrel.Find(b => b._type == Barrel.Type.Explosion);
        // The discarded move to (50, 0, 50) must not come back; the rebuilt barrel sits at the
        // saved (1, 0, 2).
        Assert.Equal(new Vector3(1, 0, 2), explosive.transform.position);
        // The angle is compared to 3 decimal places because it is read back from a rotation as a
        // float.
        Assert.Equal(90f, explosive.transform.eulerAngles.y, 3);
        Assert.Contains(game.barrel, b => b._type == Barrel.Type.Normal && b.transform.position == new Vector3(-3, 0, 4));
    }

    [Fact]
    public void UpgradeValuesComeFromTheDataTableAtTheObjectsLevel()
    {
        Host.Reset();
        // Each upgrade holds one value per level, indexed from 0: TimeHackingDoor at level 1 is
        // 7.5 and SpaceCrypto at level 2 is 400.
        ImprovementPlayer.itemData = JsonMapper.ToObject(
            "{\"ControlConsole\":{\"TimeHackingDoor\":[5,7.5,10],\"SpaceCrypto\":[200,300,400],\"Hacking\":[1,2,3]}}");
        ControlConsole console = new GameObject("ControlConsole").AddComponent<ControlConsole>();
        console.timeHackDoorLevel = 1;
        console.spaceCryptoLevel = 2;

        // _Start is called directly instead of waiting for a Unity frame.
        console._Start();

        Assert.Equal(7.5f, console.timeHackingDoor);
        Assert.Equal(400f, console.spaceCrypto);
    }

    [Fact]
    public void TheShieldTimerCountsDownAndEndsTheShield()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSaveFile.LoadFile();
            PlayerSave.SetString("PlayerID", "shield-1");
            PlayerSave.SetInt("ShieldBase", 0);
            UIMenu menu = TestScene.MenuWithMessagePanel();
            Transform ok = menu.panelOk.transform.Find("Panel/PanelOk");
            Shield shield = TestScene.Add<Shield>("Shield");

            // SalePack's shield: one minute, no purchase message.
            shield.SetShiled("1", false);
            // The timer text stays empty until the shield's countdown first writes it; from then
            // on ShieldBase must be 1 and the panel shown.
            Assert.True(Host.RunUntil(() => shield.transform.Find("timeText").GetComponent<Text>().text != string.Empty, 10f, 1f));
            Assert.Equal(1, PlayerSave.GetInt("ShieldBase"));
            Assert.True(shield.transform.Find("panelShield").gameObject.activeSelf);

            // With a one-minute shield, waiting for ShieldBase to fall back to 0 lets the timer
            // run out.
            Assert.True(Host.RunUntil(() => PlayerSave.GetInt("ShieldBase") == 0, 10f, 5f));
            Assert.False(shield.transform.Find("panelShield").gameObject.activeSelf);
            // The expected text is looked up through LocalizationManager, so it matches whatever
            // the current language gives for ShieldFinish.
            Assert.Equal(LocalizationManager.GetWord("ShieldFinish"), ok.Find("Text").GetComponent<Text>().text);
        }
    }
}
