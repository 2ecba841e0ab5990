/*
 * Fills a chat scroll list with message rows built from JSON data and a parallel list of date
 * strings, and also drives the paging buttons and filters typed characters. ListenerUpdateChat
 * picks one of two build paths: when openChat is set, a coroutine builds hidden rows one per frame
 * and then reveals them together; otherwise the rows are built at once. Either way openChat is
 * cleared afterwards. Every row goes into panelMessage, so RemovePanels can destroy them.
 * ControlButoon compares a total and a current length against ChatControl.instance.max to show or
 * hide navigation, and ValidateInput drops a few punctuation characters as they are typed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NetworkAsync.Alliance;
using NetworkAsync.Profile;

namespace NetworkAsync.Chat
{
    public class UIChat : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so if several UIChat objects exist, the last one to wake is the one other
        /// code reaches.
        /// </summary>
        public static UIChat instance;

        public GameObject prefabMessage;
        public GameObject panelChat;

        public GameObject imgUpdate;
        public GameObject imgLoad;

        public GameObject chatPanel;      

        [SerializeField]
        GameObject butNext;
        [SerializeField]
        GameObject butBack;
        [SerializeField]
        GameObject butBegin;

        public RectTransform parentPanel;
        public InputField _input;
        public ScrollRect _scrollbar;
        public Text labelChat;

        public GameObject panelComplaint;
        public GameObject panelForm;
        public GameObject panelOk;
        public GameObject imgComplaintLoad;
        public GameObject buttonChat;
        public Dropdown _dropdown;
        public Text lenghtMessage;
        [SerializeField]
        Text[] _lang;

        /// <summary>
        /// Holds the rows made by both load paths; RemovePanels destroys every entry and then
        /// empties the list.
        /// </summary>
        List<GameObject> panelMessage = new List<GameObject>();
        public bool openChat;

        /// <summary>
        /// Prefix for localization keys: label i reads key "Chat_" + i, and dropdown option i reads
        /// "Chat_dd_" + i.
        /// </summary>
        string nameLang = "Chat_";

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            imgUpdate.SetActive(false);
            // Labels are localized by array index, so _lang[2] gets the word for key "Chat_2".
            for (int a = 0; a < _lang.Length; a++) {
                _lang[a].text = LocalizationManager.GetWord(nameLang + a);
            }

            for (int a = 0; a < _dropdown.options.Count; a++) {
                _dropdown.options[a].text = LocalizationManager.GetWord(nameLang + "dd_" + a);
            }
        }







        /// <summary>
        /// data and _date are read with the same index, so _date needs at least data.Count entries
        /// or the indexer throws.
        /// </summary>
        public void ListenerUpdateChat(LitJson.JsonData data, List<string> _date)
        {
            if (openChat)
            {
                StartCoroutine(_Load(data, _date));
            }
            else
            {
                // In the immediate path the loading image is hidden before the rows are built, not
                // after.
                instance.imgLoad.SetActive(false);

                for (int a = 0; a < data.Count; a++)
                {     
                        GameObject gO = Instantiate(prefabMessage);
                        gO.transform.SetParent(parentPanel);
                        gO.GetComponent<PanelMessage>().Set(
                        data[a]["name"].ToString(),
                        string.Empty,
                        data[a]["message"].ToString(),
                        _date[a],
                        data[a]["id_player"].ToString()
                        );
                    panelMessage.Add(gO);
                }

                // Scrolls to the top a frame later, after layout has run; this is skipped while
                // ChatControl.instance.chagedChat is true.
                if (!ChatControl.instance.chagedChat) StartCoroutine(Scroll());
            }

            // Runs as soon as StartCoroutine returns, so the flag is already false while _Load is
            // still building rows on later frames.
            openChat = false;

        }

        /// <summary>
        /// Builds one hidden row per frame, then activates every row in panelMessage, including
        /// rows from earlier loads. It waits one more frame for layout, scrolls to the top and
        /// hides the loading image.
        /// </summary>
        IEnumerator _Load(LitJson.JsonData data, List<string> _date)
        {

            for (int a = 0; a < data.Count; a++)
            {
                GameObject ob = Instantiate(prefabMessage);
                ob.transform.SetParent(parentPanel);
                ob.GetComponent<PanelMessage>().Set(
                 data[a]["name"].ToString(),
                   string.Empty,
                 data[a]["message"].ToString(),
                 
                 _date[a],
                 data[a]["id_player"].ToString()
                );
                ob.SetActive(false);
                panelMessage.Add(ob);

                yield return new WaitForEndOfFrame();
            }

            for (int a = 0; a < panelMessage.Count; a++)
            {
                panelMessage[a].SetActive(true);
            }
            yield return new WaitForEndOfFrame();
            _scrollbar.verticalNormalizedPosition = 1;
            instance.imgLoad.SetActive(false);
        }

        /// <summary>
        /// If _count is at most max, every control is hidden. Example with max 10, _count 25,
        /// lenght 20: Next is shown because 20 &lt; 25, and Back and Begin are shown because 20
        /// &gt; 10.
        /// </summary>
        public void ControlButoon(int _count, int lenght)
        {
            if (_count <= ChatControl.instance.max)
            {
                butBack.SetActive(false);
                butNext.SetActive(false);
                butBegin.SetActive(false);

                lenghtMessage.enabled = false;
            }
            else
            {
                butNext.SetActive(lenght < _count ? true : false);
                lenghtMessage.enabled = true;
                butBack.SetActive(lenght > ChatControl.instance.max ? true : false);
                butBegin.SetActive(lenght > ChatControl.instance.max ? true : false);
            }
        }

        IEnumerator Scroll()
        {
            yield return new WaitForEndOfFrame();
            _scrollbar.verticalNormalizedPosition = 1;
        }

        public void RemovePanels()
        {

            for (int a = 0; a < panelMessage.Count; a++)
            {
                Destroy(panelMessage[a]);
            }
            panelMessage.Clear();
        }

        void OnEnable()
        {
            // Routes every typed character through ValidateInput before the field inserts it.
            _input.onValidateInput += delegate (string text, int charIndex, char addedChar) { return ValidateInput(text, charIndex, addedChar); };
        }

        /// <summary>
        /// InputField discards a returned '\0', so typing ':' inserts nothing. Any other character
        /// is returned unchanged.
        /// </summary>
        public char ValidateInput(string text, int charIndex, char addedChar)
        {
            var currentInput = addedChar;

            switch (addedChar)
            {
                case '*':
                case '^':
                case ';':
                case '"':
                case ':':
                    currentInput = '\0';
                    break;
            }

            return currentInput;
        }
    }
}
