using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The player's save file kept on the game server. SaveCloud uploads the local save file
/// (setSave.php); LoadCloud downloads the stored one (getSave.php) and hands it to CloudSaveFile,
/// which makes the downloaded file the local save and restarts the game from the loading scene so
/// every screen reads the restored values. The requests run as coroutines on a hidden object that
/// is kept across scenes.
/// </summary>
public class PlayerSaveCloud : MonoBehaviour
{
    static PlayerSaveCloud instance;

    // The save last downloaded by LoadCloud and not yet applied.
    static byte[] cloudFile;

    static PlayerSaveCloud Runner
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("PlayerSaveCloud");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PlayerSaveCloud>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public static void SaveCloud(string playerId)
    {
        if (string.IsNullOrEmpty(playerId))
        {
            MyDebug.Log("Cloud save skipped: no player id");
            return;
        }
        Runner.StartCoroutine(Runner._SaveCloud(playerId, PlayerSaveFile.FileBytes()));
    }

    public static void LoadCloud(string playerId)
    {
        if (string.IsNullOrEmpty(playerId))
        {
            MyDebug.Log("Cloud load skipped: no player id");
            return;
        }
        Runner.StartCoroutine(Runner._LoadCloud(playerId));
    }

    /// <summary>
    /// Makes the downloaded cloud save the local save (when one is waiting) and restarts the game.
    /// </summary>
    public static void CloudSaveFile()
    {
        if (cloudFile != null)
        {
            if (PlayerSaveFile.ReplaceFile(cloudFile))
                MyDebug.Log("Cloud save restored: " + cloudFile.Length + " bytes");
            else
                MyDebug.LogError("Cloud save is not a save file; the local save is kept");
            cloudFile = null;
        }

        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        LoadGame.load = true;
        SceneManager.LoadSceneAsync("load");
    }

    IEnumerator _SaveCloud(string playerId, byte[] data)
    {
        WWWForm form = new WWWForm();
        form.AddField("idPlayer", playerId);
        form.AddBinaryData("data", data);

        WWW hs_post = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setSave.php?", form);
        yield return hs_post;

        if (hs_post.error != null)
        {
            MyDebug.Log("There was an error saving to the cloud: " + hs_post.error);
        }
        else
        {
            MyDebug.Log("Cloud save: " + hs_post.text);
        }
    }

    IEnumerator _LoadCloud(string playerId)
    {
        if (UIMenu.instance != null)
            UIMenu.PanelOk(string.Empty, true, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");

        WWWForm form = new WWWForm();
        form.AddField("idPlayer", playerId);

        WWW hs_get = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/getSave.php?", form);
        yield return hs_get;

        if (hs_get.error != null || hs_get.bytes == null || hs_get.bytes.Length == 0)
        {
            MyDebug.Log("No cloud save to restore: " + (hs_get.error ?? "empty"));
            if (UIMenu.instance != null)
            {
                if (hs_get.error != null)
                    UIMenu.PanelOk(LocalizationManager.GetWord("NotConnection"));
                else
                    UIMenu.OkPanelClose();
            }
            yield break;
        }

        cloudFile = hs_get.bytes;
        CloudSaveFile();
    }
}
