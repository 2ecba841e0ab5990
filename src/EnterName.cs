using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;

/// <summary>
/// Name entry at the end of the tutorial (Teleport.Finish). The name creates the player on the
/// game server (createPlayer.php); on success the new id, the base scene and Tutorial = 1 are
/// saved and the game goes through the load scene to the player's base in the menu. A name that
/// is taken or shorter than 3 characters keeps the panel open.
/// </summary>
public class EnterName : MonoBehaviour
{
    public static EnterName instance;

    /// <summary>
    /// Set once the tutorial has just been finished with a new player, so the load scene that
    /// follows does not show the update notes (UpdateGameInfo).
    /// </summary>
    public static bool tutorial;

    public GameObject panel;
    public InputField inputName;
    public Button buttonOk;
    public Text textError;
    public GameObject imgLoad;

    /// <summary>Base layout (Scene_N, PlanBase_N) a new player starts with.</summary>
    [SerializeField]
    private int baseScene = 0;

    private bool sending;

    void Awake()
    {
        instance = this;
    }

    public void CreatePlayer()
    {
        panel.SetActive(true);
        if (textError != null)
            textError.text = string.Empty;
        if (imgLoad != null)
            imgLoad.SetActive(false);

        buttonOk.onClick.RemoveAllListeners();
        buttonOk.onClick.AddListener(Send);
    }

    private void Send()
    {
        if (sending)
            return;

        string name = inputName.text.Trim();
        if (name.Length < 3)
        {
            StartCoroutine(RedName());
            return;
        }

        StartCoroutine(_CreatePlayer(name));
    }

    private IEnumerator _CreatePlayer(string name)
    {
        sending = true;
        buttonOk.interactable = false;
        if (imgLoad != null)
            imgLoad.SetActive(true);

        WWWForm form = new WWWForm();
        form.AddField("Name", name);
        form.AddField("Device", Device());

        WWW www = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/createPlayer.php?", form);
        yield return www;

        sending = false;
        buttonOk.interactable = true;
        if (imgLoad != null)
            imgLoad.SetActive(false);

        if (www.error != null)
        {
            MyDebug.Log("There was an error creating the player: " + www.error);
            ShowError("ServerRepair");
            yield break;
        }

        JsonData jd = JsonMapper.ToObject(www.text);
        if (jd["status"].ToString() != "true")
        {
            ShowError("NameEmployed");
            yield break;
        }

        PlayerSave.SetString("PlayerID", jd["id"].ToString());
        PlayerSave.SetInt("SceneGamePlayer", baseScene);
        PlayerSave.SetInt("Tutorial", 1);
        PlayerSaveFile.SaveFile();
        tutorial = true;

        Analytics.CustomEvent("Tutorial: Player created", new Dictionary<string, object>());

        panel.SetActive(false);
        Time.timeScale = 1;
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        LoadScene.nameLoad = "Scene_" + PlayerSave.GetInt("SceneGamePlayer");
        SceneManager.LoadSceneAsync("load");
    }

    private void ShowError(string key)
    {
        if (textError != null)
            textError.text = LocalizationManager.GetWord(key);
    }

    private IEnumerator RedName()
    {
        inputName.textComponent.color = Color.red;
        yield return new WaitForSeconds(2);
        inputName.textComponent.color = Color.white;
    }

    private static string Device()
    {
        string device = "Android";
#if UNITY_IOS
        device = "Ios";
#endif
        return device;
    }
}
