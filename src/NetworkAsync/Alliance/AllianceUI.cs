/*
 * Holds the alliance screen's UI references and builds its changing lists from server JSON:
 * alliance search results, the member list in the detail view, and member lists opened for
 * removing or accepting players. A static instance set in Awake lets the other alliance classes
 * call in. List rows are made from prefabs under a parent transform, tracked in a list, and
 * destroyed before each rebuild. The class also decides which join, leave and locked controls the
 * current player sees, fills the edit form, drives a shared ok or loading dialog, and filters
 * characters typed into the name and description fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Events;

namespace NetworkAsync.Alliance
{
    public class AllianceUI : MonoBehaviour
    {
        public enum ListOpen
        {
            None,
            Remove,
            Join
        }

        /// <summary>
        /// Set in Awake; the static PanelOk and OkPanelClose, and callers such as PanelPlayer,
        /// dereference it, so an instance must have woken first.
        /// </summary>
        public static AllianceUI instatnce;

        //*Panels
        public GameObject panelAlliance;
        [HideInInspector]
        public List<GameObject> panelList = new List<GameObject>();
        public GameObject panelFind;
        public GameObject panelGreate;
        public GameObject panelOk;
        public GameObject panelSelectIcon;
        public GameObject panelSelectLocation;
        public GameObject imgLoadChange;
        public GameObject panelChange;
        public GameObject buttonUsers;
        public GameObject buttonListUser;
        public GameObject panelListUsers;
        public GameObject imgListUserLoad;
        public GameObject panelRemoveUserSure;

        public Button buttonGreateAlliance;
        public Button[] allianceButtons;

        //*Greate alliance
        public Text location;
        public Text type;
        public Text minInfo;
        public Text nameGreateAlliance;
        public Image imgIcon, imgLocation;
        public InputField inputName, inputDescription;
        public ScrollRect _scrollbarListUsers;
        public Transform parentListUsers;
        /// <summary>
        /// Rows from both MoreInfoAlliance and ListUsers go into this one list, so building either
        /// list destroys the rows of the other.
        /// </summary>
        private List<GameObject> panelListPlayer = new List<GameObject>();
        [HideInInspector]
        public string idDestroyed;
        private ListOpen listOpen;

        //*Find alliance
        [Space(15)]
        [Header("Find alliance")]
        public GameObject loadImg;
        public GameObject prefabPanel;
        public GameObject panelMask;
        public Transform parentPanel;
        public Button buttonFindAlliance;
        public ScrollRect _scrollbar;
        public InputField inputFindName;

        //*More find alliance
        [Space(15)]
        [Header("More alliance")]
        public GameObject panelMoreAlliance;
        public GameObject panelM;
        public GameObject imgLoadM;
        public GameObject buttonJoin;
        public GameObject prefabPlayer;
        public GameObject buttonToLeave;
        public Image iconM;
        public Image imgLocationMore;
        public Text[] moreText;
        public ScrollRect _scrollbarMore;
        public Transform parentPanelPlayer;
        public Text cryptoCreate;
        public Text needLevel;
        [SerializeField]
        private GameObject panelLocked, buttonCreate;
        [SerializeField]
        private GameObject lockedJoin;
        public GameObject buttonBank;

        void Awake()
        {
            instatnce = this;
        }

        [SerializeField]
        private Text[] lang;
        /// <summary>
        /// Each lang entry gets the word "AllianceUI_" plus its array index, so the inspector order
        /// must match the localization keys.
        /// </summary>
        public void Start()
        {
            for (int i = 0; i < lang.Length; i++)
            {
                lang[i].text = LocalizationManager.GetWord("AllianceUI_" + i);
            }        
        }

        /// <summary>
        /// Appends one row per JSON entry without clearing, so RemovePanels must run first when the
        /// results replace an earlier search.
        /// </summary>
        public void ListAllianceUpdate(JsonData data)
        {
            for (int i = 0; i < data.Count; i++)
            {
                GameObject panel = Instantiate(prefabPanel);
                panel.transform.SetParent(parentPanel);
                panel.GetComponent<PanelAlliance>().SetStart(data[i]["id"].ToString(), Resources.Load<Sprite>("UI/Alliance/" + data[i]["icon"]), data[i]["name"].ToString(), data[i]["count"].ToString(), data[i]["info"].ToString());
                panelList.Add(panel);
            }
            StartCoroutine(Scroll(_scrollbar));
        }

        /// <summary>
        /// Waiting to the end of the frame lets the layout place the new rows before the scroll is
        /// set; 1 is the top of the list.
        /// </summary>
        IEnumerator Scroll(ScrollRect _scroll)
        {
            yield return new WaitForEndOfFrame();
            _scroll.verticalNormalizedPosition = 1;
        }

        public void RemovePanels()
        {
            for (int i = 0; i < panelList.Count; i++)
            {
                Destroy(panelList[i]);
            }
            panelList.Clear();
        }

        /// <summary>
        /// Fills the detail view for one alliance, stores its name, creator and type in
        /// AllianceControll for later actions, and rebuilds the member rows.
        /// </summary>
        public void MoreInfoAlliance(JsonData _data, string idAlliance)
        {
            RemovePanelPlayer();
            AllianceControll.instance.nameAlliance = _data["name"].ToString();
            AllianceControll.instance.idCreator = _data["id_creator"].ToString();
            moreText[0].text = _data["name"].ToString();
            moreText[1].text = _data["description"].ToString();
            moreText[2].text = _data["type"].ToString();
            moreText[3].text = _data["min_info"].ToString();
            moreText[4].text = _data["location"].ToString();
            moreText[5].text = _data["count"].ToString();
            moreText[6].text = _data["name_creator"].ToString();
            moreText[7].text = _data["info"].ToString();

            // Maps the type string to a localization index: "open" gives 1, "close" 2, "invite" 3,
            // and any other text 0.
            int type = 0;
            if (_data["type"].ToString() == "open")
                type = 1;
            if (_data["type"].ToString() == "close")
                type = 2;
            if (_data["type"].ToString() == "invite")
                type = 3;
            moreText[2].text = LocalizationManager.GetWord("TypeAllianceCreate_" + type);

            AllianceControll.instance.typeAlliance = _data["type"].ToString();
            iconM.sprite = Resources.Load<Sprite>("UI/Alliance/" + _data["icon"]);
            imgLocationMore.sprite = Resources.Load<Sprite>("UI/Flags/" + _data["location"]);
            // The member count is shown against a cap of 50, the same cap used for isJoin below
            // and in PanelAlliance.
            moreText[5].text = moreText[5].text + "/50";

            int minInfo = int.Parse(_data["min_info"].ToString());
            int count = int.Parse(_data["count"].ToString());
            // Join shows only when the player has no alliance and the count is below 50. For a
            // non-invite alliance, a player whose Info reaches min_info also needs level
            // levelToOpenLeague + 1 or more; otherwise only the creator sees it. For an invite
            // alliance, only the creator sees it. Example: levelToOpenLeague 5, min_info 100, Info
            // 150, count 49, open type: level 6 shows Join, level 5 hides it.
            bool isJoin = PlayerSave.GetString("PlayerAllianceID", false) == string.Empty && count < 50 ? _data["type"].ToString() != "invite" ? EncriptValue.GetDouble("Info") >= minInfo ? PlayerSave.GetInt("LevelPlayer", false) >= LvlManager.instance.levelToOpenLeague + 1 : PlayerSave.GetString("PlayerID", false) == _data["id_creator"].ToString() : PlayerSave.GetString("PlayerID", false) == _data["id_creator"].ToString() : false;
            buttonJoin.SetActive(isJoin);
            buttonToLeave.SetActive(PlayerSave.GetString("PlayerAllianceID", false) == idAlliance);
            // The locked notice shows when the player is below the required level and is not the
            // creator, and its text names that level.
            lockedJoin.SetActive(PlayerSave.GetInt("LevelPlayer", false) < LvlManager.instance.levelToOpenLeague + 1 && PlayerSave.GetString("PlayerID", false) != _data["id_creator"].ToString());
            lockedJoin.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("NeedLevel") + " " + (LvlManager.instance.levelToOpenLeague + 1);
            // The button text becomes "remove request" while a saved invitation ID exists. For a
            // "close" alliance a non-creator sees "request". Every other case sees "join".
            buttonJoin.transform.Find("Text").GetComponent<Text>().text = PlayerSave.GetString("InvateAllianceID", false) != string.Empty
                ? LocalizationManager.GetWord("AllianceUI_RemoveRequest")
                : _data["type"].ToString() == "close"
                    ? PlayerSave.GetString("PlayerID", false) != AllianceControll.instance.idCreator ? LocalizationManager.GetWord("AllianceUI_Request") : LocalizationManager.GetWord("AllianceUI_Join")
                    : LocalizationManager.GetWord("AllianceUI_Join");

            for (int i = 0; i < _data["id_players"].Count; i++)
            {
                GameObject panel = Instantiate(prefabPlayer);
                panel.transform.SetParent(parentPanelPlayer);
                panel.GetComponent<PanelPlayer>().SetData(_data["id_players"][i]["place"].ToString(), _data["id_players"][i]["name"].ToString(), _data["id_players"][i]["info"].ToString(), _data["id_players"][i]["id"].ToString(), ListOpen.None);
                panelListPlayer.Add(panel);
                // The current player's own row is tinted white.
                if (_data["id_players"][i]["id"].ToString() == PlayerSave.GetString("PlayerID", false))
                {
                    panel.GetComponent<PanelPlayer>().GetComponent<Image>().color = Color.white;
                }

            }
            instatnce.allianceButtons[0].transform.Find("Panel").gameObject.SetActive(false);
            StartCoroutine(Scroll(_scrollbarMore));
        }

        /// <summary>
        /// Returns without touching the rows when the JSON has no "id_players" key. Otherwise it
        /// rebuilds the rows with typeOpen choosing each row's buttons, skips idDestroyed, and then
        /// clears it.
        /// </summary>
        public void ListUsers(JsonData jd, string idAlliance, ListOpen typeOpen)
        {
            if (!JsonToValue.JsonDataContainsKey(jd, "id_players"))
                return;

            RemovePanelPlayer();
            for (int i = 0; i < jd["id_players"].Count; i++)
            {
                if (idDestroyed != jd["id_players"][i]["id"].ToString())
                {
                    GameObject panel = Instantiate(prefabPlayer);
                    panel.transform.SetParent(parentListUsers);
                    panel.GetComponent<PanelPlayer>().SetData(jd["id_players"][i]["place"].ToString(), jd["id_players"][i]["name"].ToString(), jd["id_players"][i]["info"].ToString(), jd["id_players"][i]["id"].ToString(), typeOpen);
                    panelListPlayer.Add(panel);
                    if (jd["id_players"][i]["id"].ToString() == PlayerSave.GetString("PlayerID", false))
                    {
                        panel.GetComponent<PanelPlayer>().GetComponent<Image>().color = Color.white;
                    }
                }
            }
            StartCoroutine(Scroll(_scrollbarListUsers));
            idDestroyed = string.Empty;
        }

        public void RemovePanelPlayer()
        {
            for (int i = 0; i < panelListPlayer.Count; i++)
            {
                Destroy(panelListPlayer[i]);
            }
            panelListPlayer.Clear();
        }

        /// <summary>
        /// Fills the edit form and also passes the type, min_info, location and icon to
        /// AllianceControll, so its create state matches what the form shows.
        /// </summary>
        public void LoadChangeData(JsonData _data)
        {
            nameGreateAlliance.text = _data["name"].ToString();
            inputDescription.text = _data["description"].ToString();
            AllianceControll.instance.ChangeDataCreate(_data["type"].ToString(), _data["min_info"].ToString());
            location.text = _data["location"].ToString();
            AllianceControll.instance.SetLocation(_data["location"].ToString());
            AllianceControll.instance.SetIcon(_data["icon"].ToString());
            imgIcon.sprite = Resources.Load<Sprite>("UI/Alliance/" + _data["icon"]);
        }

        /// <summary>
        /// Shows the create button when value is true, and the locked panel otherwise.
        /// </summary>
        public void ActiveCreate(bool value)
        {
            panelLocked.SetActive(!value);
            buttonCreate.SetActive(value);
        }

        /// <summary>
        /// With _load true, only the loading image shows; otherwise the message panel shows. Both
        /// buttons' listeners are removed before adding the new ones, so callbacks from earlier
        /// calls do not stack. The button text defaults to "Ok".
        /// </summary>
        public static void PanelOk(string _text, bool _load, UnityAction clickEvent, UnityAction clickEventClose, string nameButton = "Ok")
        {
            instatnce.panelOk.SetActive(true);
            GameObject img = instatnce.panelOk.transform.Find("Panel").transform.Find("ImageLoad").gameObject;
            img.SetActive(_load);
            GameObject panel = instatnce.panelOk.transform.Find("Panel").transform.Find("PanelOk").gameObject;
            panel.SetActive(!_load);
            panel.transform.Find("Text").GetComponent<Text>().text = _text;
            Button buttonOk = panel.transform.Find("Button").GetComponent<Button>();
            buttonOk.transform.Find("Text").GetComponent<Text>().text = nameButton;
            buttonOk.onClick.RemoveAllListeners();
            buttonOk.onClick.AddListener(clickEvent);
            Button buttonClose = instatnce.panelOk.transform.Find("Panel").transform.Find("PanelLabel").transform.Find("Close").GetComponent<Button>();
            buttonClose.onClick.RemoveAllListeners();
            buttonClose.onClick.AddListener(clickEventClose);
        }

        public static void OkPanelClose()
        {
            instatnce.panelOk.GetComponent<AnimationMenu>().Close();
        }

        void OnEnable()
        {
            // An onValidateInput handler that returns '\0' makes the InputField drop the typed
            // character, which is how both filters below reject input.
            inputName.onValidateInput += ValidateInput;
            inputDescription.onValidateInput += ValidateInputDescription;
        }

        /// <summary>
        /// Rejects the listed punctuation and symbols in alliance names; letters, digits, spaces
        /// and any character not listed pass unchanged.
        /// </summary>
        public char ValidateInput(string text, int charIndex, char addedChar)
        {
            char addChar = addedChar;
            if (addChar == '*' || addChar == '!' || addChar == '@' || addChar == '#' || addChar == '$' || addChar == ';' || addChar == ':' || addChar == '%' || addChar == '&' || addChar == '^' || addChar == '?' || addChar == ',' || addChar == '{' || addChar == '=' || addChar == '+' || addChar == '(' || addChar == ')' || addChar == '_' || addChar == '}' || addChar == '[' || addChar == ']' || addChar == '|' || addChar == '/' || addChar == '.' || addChar == '\"' || addChar == '№' || addChar == '<' || addChar == '>')
            {
                addChar = '\0';
            }
            return addChar;
        }

        /// <summary>
        /// Descriptions reject only '*', '^' and ';'; everything else passes.
        /// </summary>
        public char ValidateInputDescription(string text, int charIndex, char addedChar)
        {
            char addChar = addedChar;
            if (addChar == '*' || addChar == '^' || addChar == ';')
            {
                addChar = '\0';
            }
            return addChar;
        }
    }
}
