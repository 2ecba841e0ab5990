using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>What the tests' scenes share: components with their fields filled, the data folder and the server.</summary>
static class TestScene
{
    public static readonly BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static T Add<T>(string name) where T : Component
    {
        return Host.Fill(new GameObject(name).AddComponent<T>());
    }

    public static void SetField(object target, string field, object value)
    {
        target.GetType().GetField(field, Any).SetValue(target, value);
    }

    /// <summary>The level screen; its Start (drone, texts, complaint list) is left out.</summary>
    public static LevelUI LevelScreen()
    {
        GameObject uiObject = new GameObject("LevelUI");
        uiObject.SetActive(false);
        LevelUI ui = Host.Fill(uiObject.AddComponent<LevelUI>());
        Text[] lang = new Text[28];
        for (int i = 0; i < lang.Length; i++)
            lang[i] = new GameObject("Lang_" + i).AddComponent<Text>();
        SetField(ui, "lang", lang);
        ui.enabled = false;
        uiObject.SetActive(true);
        return ui;
    }

    /// <summary>Delivers a message Unity's physics or a private timer would send.</summary>
    public static void Send(object target, string method, params object[] args)
    {
        target.GetType().GetMethod(method, Any).Invoke(target, args);
    }

    /// <summary>A fresh, empty persistent data folder.</summary>
    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-save-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA", dir);
        return dir;
    }

    /// <summary>Starts the server stand-in and points the game's host at it.</summary>
    public static GameServer.Server StartServer()
    {
        GameServer.Server server = GameServer.Server.Start(0);
        Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
        ServerData.SetHost(new Uri(server.Url).Authority, new Uri(server.Url).Authority);
        return server;
    }

    /// <summary>The menu's UIMenu with the message panel that PanelOk fills (its text: Panel/PanelOk/Text).</summary>
    public static UIMenu MenuWithMessagePanel()
    {
        new GameObject("Lang").AddComponent<LocalizationManager>();
        UIMenu menu = Add<UIMenu>("UIMenu");
        menu.enabled = false;
        Transform panel = new GameObject("Panel").transform;
        panel.SetParent(menu.panelOk.transform);
        new GameObject("ImageLoad").transform.SetParent(panel);
        Transform ok = new GameObject("PanelOk").transform;
        ok.SetParent(panel);
        Add<Text>("Text").transform.SetParent(ok);
        Button button = Add<Button>("Button");
        button.transform.SetParent(ok);
        Add<Text>("Text").transform.SetParent(button.transform);
        Transform label = new GameObject("PanelLabel").transform;
        label.SetParent(panel);
        Add<Button>("Close").transform.SetParent(label);
        return menu;
    }
}
