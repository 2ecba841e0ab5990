/*
 * Shows release notes once for each application version. Set does nothing while the "PanelBeta"
 * flag is 0; otherwise, when the saved version differs and no tutorial is running, it pauses
 * through LoadGame, opens the panel and saves the current version. StartTime resumes play.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using System.IO;

public class UpdateGameInfo : MonoBehaviour
{
    public GameObject panel;
    [SerializeField]
    private Text _text;
    [SerializeField]
    private Text textLabel;

    [SerializeField]
    private ScrollRect scroll;

    [SerializeField]
    private Info[] info;

    [System.Serializable]
    public class Info {
        public string name;
        [TextArea(40, 5)]
        public string updateInfo;
    }

    [System.Serializable]
    public class Test {
        public string _test;
    }

    public void Set()
    {
        if(PlayerSave.GetInt("PanelBeta") == 0)
            return;

        if(Application.version != PlayerSave.GetString("AplicationVersion") && !EnterName.tutorial) {
            GetComponent<LoadGame>().StopTime();
            textLabel.text = LocalizationManager.GetWord("UpdateLabel") + " " + Application.version;
            panel.SetActive(true);
            // LangToNum returns 1 for Russian and 0 for any other language, so info needs at least
            // two entries for Russian players.
            _text.text = info[LangToNum()].updateInfo;
            PlayerSave.SetString("AplicationVersion", Application.version);
            scroll.verticalNormalizedPosition = 1;
        }
    }

    public void StartTime()
    {
        GetComponent<LoadGame>().StartTime();
    }

    private int LangToNum()
    {
        int index = -1;

        if (Application.systemLanguage.ToString() != "English")
            index = 0;

        if (Application.systemLanguage.ToString() == "English")
            index = 0;

        if (Application.systemLanguage.ToString() == "Russian")
            index = 1;

        return index;
    }

    private void _Start() {
        JsonData js = JsonMapper.ToObject(File.ReadAllText(Application.dataPath + "/Resources/data.json"));
    }
}
