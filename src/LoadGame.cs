using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LitJson;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.Analytics;
using System.Xml;

public class LoadGame : MonoBehaviour
{
    public static bool debug, load = true, pingStart = true;

    private float timeLoad = 3;

    [SerializeField]
    private GameObject panelName, panelBeta, panelBetwenLevel;
    [SerializeField]
    private Button buttonOk;

    [SerializeField]
    private InputField inputName;

    [SerializeField]
    private Dropdown month, day, year, age;

    [SerializeField]
    private Text versionGame;

    [Space(20)]

    [SerializeField]
    private GameObject panel;

    [SerializeField]
    private Text panelText, panelLabel;
    [SerializeField]
    private GameObject[] buttonPanel;

    [SerializeField]
    private Text[] textLang;

    [SerializeField]
    private string updateAndroid, updateIos;

    [SerializeField]
    private GameObject panelLogo;
    [SerializeField]
    private GameObject imgLoad;

    [SerializeField]
    private GameObject panelStory;
    [SerializeField]
    private TextEffect story;

    [Space(20)]

    [Header("Help")]
    [SerializeField]
    private Text textLabelHelp;
    [SerializeField]
    private Text textHelp;
    [SerializeField]
    private Animator _animLoad;
    [SerializeField]
    private Image spriteLoad;


    [SerializeField]
    private GameObject butLog;
    [SerializeField]
    private GameObject imgLoadLog, okLog, butMenu;

    private string logScene;

    [System.Serializable]
    public class Ping
    {
        public float ping;
        public string url;
        public bool pingStart;
    }

    [SerializeField]
    private Image filledLoad;

    [SerializeField]
    private Text _textLoad;
    [SerializeField]
    private List<Ping> pingToServers = new List<Ping>();

    [SerializeField]
    private UpdateGameInfo updateGameInfo;

    private string namedataImprovement = "dataImp", hostMasterServer = "http://master.game-server.example/Server/masterConfig.php";
    private bool ping;
    public bool localhost;
    private Coroutine timerLoad;

    void Awake()
    {
        Time.timeScale = 1;
        PlayerSaveFile.LoadFile();
        _animLoad.enabled = false;

        DontDestroyOnLoad(this);
    }

    void Update()
    {
        if (ping == false || pingStart == false) { return; }

        for (int i = 0; i < pingToServers.Count; i++)
        {
            if (pingToServers[i].pingStart)
            {
                pingToServers[i].ping += Time.deltaTime;
            }
        }
    }

    IEnumerator Start()
    {
        filledLoad.transform.parent.gameObject.SetActive(false);

        if (Application.isEditor == false)
        {
            debug = false;
            localhost = false;
        }

        if (debug == true)
        {
            WWW jsonImp2 = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Json/" + namedataImprovement + ".json");
            yield return jsonImp2;
            if (jsonImp2.error != null)
            {
                Debug.Log("There was an error getting the json data improvements: " + jsonImp2.error + ", url: " + ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Json/" + namedataImprovement + ".json");
            }
            else
            {
                ImprovementPlayer.itemData = JsonMapper.ToObject(jsonImp2.text);
            }

            SetLoad("Downloading files from server", 0.3f);
            WWW jsonImp = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Json/data.json");
            yield return jsonImp;
            if (jsonImp.error != null)
            {
                Debug.Log("There was an error getting the json data improvements: " + jsonImp.error);
            }
            else
            {
                ImprovementPlayer.dataFeatures = JsonMapper.ToObject(jsonImp.text);
            }
            LoadGameDebug();

            yield break;
        }

        if (load == false)
        {
            timerLoad = StartCoroutine(TimerLoad());
        }

        if (pingStart)
        {
            EncriptValue.key = Random.Range(0, 3);
            MyDebug.Log("Start connect to master server");

            WWWForm msForm = new WWWForm();
            WWW msWWW = new WWW(hostMasterServer);
            yield return msWWW;
            if (msWWW.error != null)
            {
                OpenPanel(LocalizationManager.GetWord("ServerRepair"), 3);
                yield break;
            }
            JsonData jdHosts = JsonMapper.ToObject(msWWW.text);

            if (JsonToValue.JsonNull(jdHosts, "leaderboard"))
            {
                OpenPanel(LocalizationManager.GetWord("ServerRepair"), 3, string.Empty);
                yield break;
            }

            int size = 0;
            for (int i = 0; i < jdHosts.Count; i++)
            {
                if (jdHosts[i].ToString() != jdHosts["leaderboard"].ToString())
                {
                    Ping ping = new Ping();
                    ping.url = jdHosts[i].ToString();
                    pingToServers.Add(ping);
                    size++;
                }
            }

            ping = true;

            yield return new WaitForSeconds(2);

            for (int i = 0; i < pingToServers.Count; i++)
            {
                pingToServers[i].pingStart = true;

                WWWForm PingForm = new WWWForm();
                WWW PingWWW = new WWW(ServerData.typeHost + pingToServers[i].url);
                yield return PingWWW;
                pingToServers[i].pingStart = false;
            }

            pingToServers.Sort(delegate (Ping us1, Ping us2) { return us1.ping.CompareTo(us2.ping); });
            
            if (!localhost)
            {
                ServerData.SetHost(pingToServers[0].url, jdHosts["leaderboard"].ToString());
            }
            pingStart = false;
        }

        MyDebug.Log("Host: " + ServerData.hosts[ServerData.valueHost]);

        SetHelp(Random.Range(0, 22));

        for (int i = 0; i < textLang.Length; i++)
        {
            textLang[i].text = LocalizationManager.GetWord("LoadGame_" + i);
        }

        versionGame.text = string.Empty;
        panelLogo.SetActive(load);
        imgLoad.SetActive(false);
        panelBetwenLevel.SetActive(!load);
        timeLoad = (load == true) ? 3 : 1;

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            OpenPanel(LocalizationManager.GetWord("NotConnection"), 1);

            print("Not connection");
            yield break;
        }
        SetLoad("Check for internet", 0.1f);

        if (PlayerSave.GetInt("LocationGPS") == 0)
        {
            if (Input.location.isEnabledByUser)
            {
                Input.location.Start();

                int maximumWait = 8;
                while (Input.location.status == LocationServiceStatus.Initializing && maximumWait > 0)
                {
                    yield return new WaitForSeconds(1);
                    maximumWait--;
                    print("Wait: " + maximumWait);
                }
                print("Next 1");

                if (maximumWait < 1 && Input.location.status == LocationServiceStatus.Failed)
                {
                    Input.location.Stop();
                    print("Error get location : " + (Input.location.status == LocationServiceStatus.Failed));
                }

                float currentLatitude = Input.location.lastData.latitude;
                float currentLongitude = Input.location.lastData.longitude;
                Input.location.Stop();
                print("Next 2");
                string url = "https://maps.googleapis.com/maps/api/geocode/xml?latlng=" + currentLatitude + "," + currentLongitude + "&sensor=true";

                WWW www = new WWW(url);
                yield return www;

                if (www.error != null)
                {
                    print("Error get location after connection site: " + www.error);
                }

                XmlDocument reverseGeocodeResult = new XmlDocument();
                reverseGeocodeResult.XmlResolver = null;

                string countryCode = null;
                bool countryFound = false;

                print("Next 3");
                try
                {
                    reverseGeocodeResult.LoadXml(www.text);
                    print("Xml node: " + reverseGeocodeResult.GetElementsByTagName("result").Item(0).ChildNodes.Count);

                    foreach (XmlNode node in reverseGeocodeResult.GetElementsByTagName("result").Item(0).ChildNodes)
                    {
                        if (node.Name == "address_component")
                        {
                            foreach (XmlNode node1 in node)
                            {
                                if (node1.Name == "short_name")
                                {
                                    countryCode = node1.FirstChild.Value;
                                }
                                if (node1.Name == "type" && node1.FirstChild.Value == "country")
                                {
                                    countryFound = true;
                                }
                            }
                            if (countryFound) break;
                        }
                    }

                    if (countryFound && countryCode != null)
                    {
                        PlayerSave.SetString("CountryCode", countryCode);
                        PlayerSave.SetInt("LocationGPS", 1);
                        WWWForm form1 = new WWWForm();
                        form1.AddField("NameTable", "Country");
                        form1.AddField("Value", PlayerSave.GetString("CountryCode"));
                        form1.AddField("idPlayer", PlayerSave.GetString("PlayerID"));
                        WWW hs_build = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setValue.php?", form1);
                    }
                }
                catch
                {
                    Debug.LogError("Xml Node: Error");
                }

                print("End GPS Location");
            }
        }

        if (ImprovementPlayer.itemData == null)
        {
            print("imp start");
            WWW jsonImp = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Json/" + namedataImprovement + ".json");
            yield return jsonImp;
            if (jsonImp.error != null)
            {
                MyDebug.Log("There was an error getting the json data improvements: " + jsonImp.error + ", url: " + ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Json/" + namedataImprovement + ".json");
            }
            else
            {
                ImprovementPlayer.itemData = JsonMapper.ToObject(jsonImp.text);
            }
            print("imp end");
        }

        SetLoad("Downloading files from server", 0.3f);
        if (ImprovementPlayer.dataFeatures == null)
        {
            print("data start");
            WWW jsonImp = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Json/data.json");
            yield return jsonImp;
            if (jsonImp.error != null)
            {
                MyDebug.Log("There was an error getting the json data improvements: " + jsonImp.error);
            }
            else
            {
                ImprovementPlayer.dataFeatures = JsonMapper.ToObject(jsonImp.text);
            }
            print("data end");
        }

        SetLoad("Downloading files from server", 0.45f);

        yield return new WaitForSeconds(timeLoad);
        print("wait time");

        if (PlayerSave.GetInt("PanelBeta") == 0)
        {
            panelBeta.SetActive(true);
            PlayerSave.SetInt("PanelBeta", 1, true);
        }
        else
        {
            updateGameInfo.Set();
        }

        while (panelBeta.activeSelf || updateGameInfo.panel.activeSelf)
        {
            yield return null;
        }

        if (PlayerSave.GetInt("Tutorial") == 0)
        {
            print("History view");
            yield return new WaitForSeconds(2);
            panelStory.SetActive(true);
            story.isPaused = true;
            StopTime();
            while (story.isPaused)
            {
                yield return null;
            }

            panelLogo.SetActive(false);
            imgLoad.SetActive(false);

            ControlGame._typeGame = ControlGame.TypeGame.Game;
            LoadTutorial();

            print("History view END");
            yield break;
        }

        string device = string.Empty;

        if (Application.isMobilePlatform)
        {
#if UNITY_ANDROID
            device = "Android";
#endif

#if UNITY_IOS
			device = "Ios";
#endif
        }
        else
        {
            device = "Android";
        }
        print("statrt load startgame");
        if (PlayerSave.GetString("PlayerID") == string.Empty)
        {

            yield return new WaitForSeconds(5);
            StartCoroutine(Start());
            yield break;
        }

        WWWForm form2 = new WWWForm();
        form2.AddField("Device", device);
        form2.AddField("id", PlayerSave.GetString("PlayerID"));

        WWW hs_blob = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/getStart.php?", form2);
        yield return hs_blob;
        if (hs_blob.error != null)
        {
            OpenPanel(LocalizationManager.GetWord("ServerRepair"), 3);
            yield break;
        }
        print("Loaded getStartж ");
        JsonData jd;

        jd = new JsonData();
        jd = JsonMapper.ToObject(hs_blob.text);
        print("getStart to data");

        if (Application.isEditor == false)
        {
            print("id player: " + PlayerSave.GetString("PlayerID") + " ---- ");
            print("jd null: " + (jd == null));

            for (int i = 0; i < jd.Count; i++)
            {
                print("from_data i-" + i + ": " + jd[i]);
            }

            List<string> keys = new List<string> (jd.Keys);

            for (int i = 0; i < keys.Count; i++) {
                print("from_data_key i-" + i + ": " + keys[i]);
            }
        }

        if (PlayerSave.GetString("CountryCode") != jd["Country"].ToString())
        {
            PlayerSave.SetString("CountryCode", jd["Country"].ToString(), true);
        }

        print("getStart after country");

        if (jd["Ban"].ToString() == "true")
        {
            OpenPanel(LocalizationManager.GetWord("YourBanned"), 3);
            yield break;
        }
        print("Load 1");
        if (Application.version != jd["Version"].ToString() && Application.version != jd["NextVersion"].ToString())
        {
            OpenPanel(LocalizationManager.GetWord("NewRealise"), 2);
            yield break;
        }
        print("Load 2");

        if (jd["Server"].ToString() == "false")
        {
            OpenPanel(LocalizationManager.GetWord("ServerRepair"), 3);
            yield break;
        }

        if (PlayerSave.GetString("PlayerID") != string.Empty)
        {
            if (jd["CurrentAttack"].ToString() == "true")
            {
                OpenPanel(LocalizationManager.GetWord("YourHacking"), 3);
                yield break;
            }
        }

        SetLoad("Downloading files from server", 0.65f);
        print("Checking in connection server: true");
        if (load == true)
        {
            versionGame.text = LocalizationManager.GetWord("Beta") + " " + LocalizationManager.GetWord("version") + ": " + Application.version;
            SetLoad("Downloading files from server", 0.7f);
            Load(true);
        }
        else
        {           
            Load(false);
        }
    }

    void Load(bool firstLoad)
    {
        print("LOAD GAME");
        Resources.UnloadUnusedAssets();


        if (firstLoad == true)
        {
            LoadScene.nameLoad = "Scene_" + PlayerSave.GetInt("SceneGamePlayer", true);
        }
        else
        {
            versionGame.text = string.Empty;
        }
        load = false;
        if (ControlGame._typeGame == ControlGame.TypeGame.Menu || ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            if (PlayerSave.GetInt("LoadBaseStart") == 1)
            {
                if (ProfileBase.idTestBase == string.Empty)
                {
                    GetSave(PlayerSave.GetString("PlayerID"), "1");
                }
                else
                {
                    GetSave(ProfileBase.idTestBase, "1");
                }
            }
            else
            {
                StopTime();
                GetComponent<LoadScene>().Load();
            }
        }
        if (ControlGame._typeGame == ControlGame.TypeGame.Game)
        {
            GetSave(ProfileBase.idEnemy);
        }

        if (ControlGame._typeGame == ControlGame.TypeGame.WatchBase) {
            GetSave(ProfileBase.idWatchBase);
        }
    }

    void LoadGameDebug()
    {
        print("LOAD SCENE DEBUG");
        GetSave(ProfileBase.idEnemy);
    }

    void LoadTutorial()
    {
        print("LOAD TUTORIAL");
        Resources.UnloadUnusedAssets();

        LoadScene.nameLoad = "Tutorial";

        load = false;

        GetComponent<LoadScene>().Load();
    }

    public void GetSave(string id, string attack = "0")
    {
        StartCoroutine(LoadSave(id, attack));
    }

    public IEnumerator LoadSave(string _id, string attack)
    {

        WWWForm form = new WWWForm();
        form.AddField("idPlayer", _id);
        form.AddField("attack", attack);

        WWW hs_blob = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/getBase.php?", form);
        yield return hs_blob;
        if (hs_blob.error != null)
        {
            MyDebug.Log("There was an error getting the blob base save: " + hs_blob.error);
            yield return new WaitForSeconds(5);
            StartCoroutine(LoadSave(ProfileBase.idEnemy, attack));
            yield break;
        }
        SetLoad("Downloading files from server", 0.85f);
        ProfileBase.cloudData = hs_blob.bytes;
        print("Load from server: " + (ProfileBase.cloudData != null) + ", lenght: " + ProfileBase.cloudData.Length);

        if (ProfileBase.cloudData.Length == 0)
        {
            butLog.SetActive(true);
            imgLoadLog.SetActive(false);
            butMenu.SetActive(true);
            OpenPanel(LocalizationManager.GetWord("ErrorLoadScene"), 4);
            yield break;
        }


        StopTime();
        GetComponent<LoadScene>().Load();
        SetLoad("Downloading files from server", 1);
    }

    void OpenPanel(string _text, int _button, string _label = "")
    {
        panel.SetActive(true);
        for (int i = 0; i < buttonPanel.Length; i++)
        {
            buttonPanel[i].SetActive(false);
        }
        if (_button != -1)
        {
            buttonPanel[_button].SetActive(true);
        }
        panelText.text = _text;
        panelLabel.text = _label;

        StopTime();
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void RestartInternet()
    {
        StartCoroutine(Start());
    }

    public void UpdateGame()
    {
        string urlStart = updateAndroid;
#if UNITY_IOS
        urlStart = updateIos;
#endif
        Application.OpenURL(urlStart);
    }

    void SetLoad(string _name, float fill)
    {
        filledLoad.transform.parent.gameObject.SetActive(!panelLogo.activeSelf);
        _textLoad.text = _name;
        filledLoad.fillAmount = fill;
    }

    void SetHelp(int value)
    {
        spriteLoad.sprite = Resources.Load<Sprite>("UI/LoadGame/" + Random.Range(0, 6));
        _animLoad.enabled = true;

        textLabelHelp.text = LocalizationManager.GetWord("LoadHelpLabel_" + value);
        textHelp.text = LocalizationManager.GetWord("LoadHelp_" + value);
    }

    IEnumerator TimerLoad()
    {
        yield return new WaitForSeconds(120);
        if (load == false && panelBeta.activeSelf == false && updateGameInfo.panel.activeSelf == false && panelStory.activeSelf == false)
        {
            butLog.SetActive(true);
            imgLoadLog.SetActive(false);
            butMenu.SetActive(true);
            OpenPanel(LocalizationManager.GetWord("ErrorLoadScene"), 4);
            yield break;
        }
    }

    public void StopTime()
    {
        if (timerLoad != null)
            StopCoroutine(timerLoad);
    }

    public void StartTime()
    {
        timerLoad = StartCoroutine(TimerLoad());
    }

    public void MainMenu()
    {
        Analytics.CustomEvent("Main mnenu from load scene", new Dictionary<string, object>());
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        LoadScene.nameLoad = "Scene_" + PlayerSave.GetInt("SceneGamePlayer");
        SceneManager.LoadSceneAsync("load");
    }

    public void SendReport()
    {
        StartCoroutine(SendLog());
    }

    IEnumerator SendLog()
    {
        butLog.SetActive(false);
        imgLoadLog.SetActive(true);
        okLog.SetActive(false);

        WWWForm form = new WWWForm();
        form.AddField("From", "Error load scene");
        form.AddField("Theme", "Error load scene");
        form.AddField("Message", logScene);

        WWW hs_post = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Chat/setComplaint.php?", form);
        yield return hs_post;

        if (hs_post.error != null)
        {
            Debug.Log("There was an error send complaint level: " + hs_post.error);
        }
        else
        {
            Debug.Log("Loaded! " + hs_post.text);
        }

        imgLoadLog.SetActive(false);
        okLog.SetActive(true);
    }

    void OnEnable()
    {
        Application.logMessageReceived += HandleLog;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= HandleLog;

    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        logScene += logString + "; ";
    }
}
