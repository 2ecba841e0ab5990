// The start: does Unity's part for the game's first scene. It starts the game server stand-in, builds the "load" scene
// as Unity would deserialize it, steps the frame loop and prints each change of the loading screen, until the game
// hands over to its next scene or a panel waits for the player.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>The load scene's part: the objects, components and field values the scene file would hold.</summary>
    public class LoadSceneBuilder
    {
        public LoadGame loadGame;
        public UpdateGameInfo updateGameInfo;
        public TextEffect story;
        public string handedOver;

        /// <summary>Makes the builder the host's scene builder; the "load" scene is built by it, any other is recorded.</summary>
        public void Register()
        {
            Host.SceneBuilder = name =>
            {
                if (name == "load") Build();
                else handedOver = name;
            };
        }

        public void Build()
        {
            new GameObject("LocalizationManager").AddComponent<LocalizationManager>();

            GameObject root = new GameObject("LoadGame");
            root.SetActive(false);
            loadGame = root.AddComponent<LoadGame>();
            root.AddComponent<LoadScene>();
            updateGameInfo = root.AddComponent<UpdateGameInfo>();

            // The load bar has a parent of its own: LoadGame shows and hides that parent.
            GameObject bar = new GameObject("LoadBar");
            bar.transform.SetParent(root.transform, false);
            Set(loadGame, "filledLoad", new GameObject("filledLoad").AddComponent<Image>());
            Get<Image>(loadGame, "filledLoad").transform.SetParent(bar.transform, false);

            GameObject panelStory = new GameObject("panelStory");
            panelStory.transform.SetParent(root.transform, false);
            panelStory.SetActive(false);
            GameObject storyObject = new GameObject("story");
            storyObject.transform.SetParent(panelStory.transform, false);
            storyObject.AddComponent<AudioSource>();
            story = Host.Fill(storyObject.AddComponent<TextEffect>());
            Set(loadGame, "panelStory", panelStory);
            Set(loadGame, "story", story);
            Set(loadGame, "updateGameInfo", updateGameInfo);

            GameObject[] buttonPanel = new GameObject[5];
            for (int i = 0; i < buttonPanel.Length; i++)
            {
                buttonPanel[i] = new GameObject("buttonPanel_" + i);
                buttonPanel[i].transform.SetParent(root.transform, false);
            }
            Set(loadGame, "buttonPanel", buttonPanel);
            Host.Fill(loadGame);

            UpdateGameInfo.Info[] info = { new UpdateGameInfo.Info(), new UpdateGameInfo.Info() };
            info[0].name = "English";
            info[1].name = "Russian";
            Set(updateGameInfo, "info", info);
            Host.Fill(updateGameInfo);

            // Panels that the scene holds hidden until the game opens them.
            foreach (string name in new[] { "panelName", "panelBeta", "panel" })
                Get<GameObject>(loadGame, name).SetActive(false);
            updateGameInfo.panel.SetActive(false);

            root.SetActive(true);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>The panel that waits for the player, with its text; null while none is open.</summary>
        public string WaitingPanel()
        {
            if (loadGame == null) return null;
            if (Get<GameObject>(loadGame, "panel").activeSelf) return "panel: " + Get<Text>(loadGame, "panelText").text;
            if (Get<GameObject>(loadGame, "panelBeta").activeSelf) return "panelBeta";
            if (updateGameInfo.panel.activeSelf) return "update notes: " + Get<Text>(updateGameInfo, "textLabel").text;
            if (Get<GameObject>(loadGame, "panelStory").activeSelf) return "story: " + Get<Text>(story, "text").text;
            return null;
        }

        /// <summary>What the loading screen shows now.</summary>
        public string Screen()
        {
            Image filled = Get<Image>(loadGame, "filledLoad");
            return "load: \"" + Get<Text>(loadGame, "_textLoad").text + "\" " + Mathf.RoundToInt(filled.fillAmount * 100) + "%"
                + (filled.transform.parent.gameObject.activeSelf ? "" : " (hidden)")
                + ", version: \"" + Get<Text>(loadGame, "versionGame").text + "\"";
        }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            using (GameServer.Server server = GameServer.Server.Start(0))
            {
                Environment.SetEnvironmentVariable("GAME_SERVER", server.Url);
                Console.WriteLine("Game server stand-in: " + server.Url);

                LoadSceneBuilder scene = new LoadSceneBuilder();
                scene.Register();
                SceneManager.LoadScene("load");
                Host.Step(0.1f);

                string last = null;
                Host.RunUntil(() =>
                {
                    string now = scene.Screen();
                    if (now != last) Console.WriteLine(last = now);
                    return scene.handedOver != null || scene.WaitingPanel() != null;
                }, 120f, 0.1f);

                if (scene.handedOver != null) Console.WriteLine("hand-over to scene: " + scene.handedOver);
                else if (scene.WaitingPanel() != null) Console.WriteLine("waits for the player at " + scene.WaitingPanel());
                else Console.WriteLine("no hand-over within the time limit");
                foreach (Exception e in Host.Errors) Console.WriteLine("error: " + e.Message);
                return Host.Errors.Count == 0 ? 0 : 1;
            }
        }
    }
}
