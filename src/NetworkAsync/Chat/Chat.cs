/*
 * Posts and fetches alliance chat messages through form posts, using the alliance name as the
 * table name. Get asks for `lenght` messages, formats each message's time, updates UIChat's
 * counters and new-message marker, and, while the chat panel stays open, starts itself again to
 * poll after timeUpdate seconds. The last seen message text is kept in saved data and compared
 * against the newest message to decide whether to show the update marker.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace NetworkAsync.Chat
{
    public class Chat : MonoBehaviour
    {
        public enum FormatDate
        {
            None,
            Date,
            After
        }

        /// <summary>
        /// Set in Awake; the static SetMessage and GetChat run their coroutines on it.
        /// </summary>
        public static Chat instance;
        [SerializeField]
        private string id;
        public bool set, system;
        /// <summary>
        /// True once a follow-up poll has been scheduled, which makes the next Get wait timeUpdate
        /// seconds before requesting. It is cleared on a request error or when polling stops.
        /// </summary>
        bool update;
        [SerializeField]
        private float timeUpdate = 5;
        List<string> message = new List<string>();
        public FormatDate formatDate = FormatDate.After;

        void Awake()
        {
            instance = this;

        }

        /// <summary>
        /// The chat button shows only when a saved alliance name exists, and the first fetch uses
        /// ChatControl's current length.
        /// </summary>
        public void Start()
        {
            if (PlayerSave.GetString("PlayerAllianceName", false) != string.Empty)
            {
                GetChat(PlayerSave.GetString("PlayerAllianceName", false), ChatControl.instance.lenght);
                UIChat.instance.buttonChat.SetActive(true);
            }
            else
                UIChat.instance.buttonChat.SetActive(false);
        }

        public static void SetMessage(string uniqId, string tableName, string message, bool _system = false)
        {
            instance.StartCoroutine(instance._SetMessage(uniqId, tableName, message, _system));
        }

        IEnumerator _SetMessage(string uniqId, string _tableName, string _message, bool _system)
        {
            WWWForm form = new WWWForm();
            form.AddField("idPlayer", uniqId);
            // System messages go out with a leading '*'.
            form.AddField("Message", _system ? "*" + _message : string.Empty + _message);
            form.AddField("TableName", _tableName);

            WWW hs_post = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Chat/setMessage.php?", form);
            yield return hs_post;

            MyDebug.Log(hs_post.error == null ? "Loaded! " + hs_post.text : "There was an error send message chat: " + hs_post.error);
            // The sent text is saved as the last message, so a later poll whose newest message is
            // this text does not raise the update marker.
            PlayerSave.SetString("LastMessage", _message, false);
        }

        public static void GetChat(string tableName, object lenght)
        {
            instance.StartCoroutine(instance.Get(tableName, lenght));
        }

        IEnumerator Get(string tableName, object lenght)
        {
            if (UIChat.instance.openChat)
                UIChat.instance.RemovePanels();
            UIChat.instance.imgLoad.SetActive(message.Count == 0 ? true : false);

            if (update)
                yield return new WaitForSeconds(timeUpdate);

            List<string> dateMess = new List<string>();
            WWWForm form = new WWWForm();
            form.AddField("TableName", tableName);
            form.AddField("Current", lenght.ToString());
            form.AddField("Max", ChatControl.instance.max.ToString());
            WWW get = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Chat/get.php?", form);
            yield return get;
            if (get.error != null)
            {
                Debug.Log("There was an error getting the chat: " + get.error);
                UIChat.instance.imgLoad.SetActive(false);
                update = false;
                yield break;
            }
            JsonData data = JsonMapper.ToObject(get.text);
            // With After, the time is relative to the server's "time" field; with Date, it is
            // absolute local time; with None, it is an empty string. dateMess therefore stays
            // index-aligned with data["data"].
            for (int i = 0; i < data["data"].Count; i++)
            {
                if (formatDate == FormatDate.After)
                {
                    dateMess.Add(TimeMessageReverse(data["data"][i]["time"].ToString(), data["time"].ToString()));
                }
                else dateMess.Add(formatDate == FormatDate.Date ? TimeMessage(data["data"][i]["time"].ToString()) : string.Empty);
            }

            // Polling continues only while the chat panel is active and ChatControl.lenght is at
            // most max. Example: with max 20, paging forward to 40 stops further polls.
            if (UIChat.instance.panelChat.activeSelf && ChatControl.instance.lenght <= ChatControl.instance.max)
            {
                update = true;
                StartCoroutine(Get(tableName, lenght));
            }
            else
            {
                update = false;
            }

            ChatControl.instance.count = int.Parse(data["count"].ToString());
            UIChat.instance.ControlButoon(ChatControl.instance.count, (int)lenght);
            // data["data"][0] is treated as the newest message; the marker shows when it differs
            // from the saved last message.
            if (data["data"].Count != 0 && PlayerSave.GetString("LastMessage", false) != data["data"][0]["message"].ToString())
            {
                UIChat.instance.imgUpdate.SetActive(true);
            }
            if (!UIChat.instance.openChat)
            {
                UIChat.instance.RemovePanels();
            }

            if (data["data"].Count != 0)
                PlayerSave.SetString("LastMessage", data["data"][0]["message"].ToString(), false);
            UIChat.instance.ListenerUpdateChat(data["data"], dateMess);
        }

        string TimeMessage(string _time)
        {
            // Converts to local time; the parts are not zero-padded, so five minutes shows as 5
            // rather than 05.
            DateTime time = Convert.ToDateTime(_time).ToLocalTime();
            return string.Format("{0}-{1}-{2} {3}:{4}:{5}", time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second);
        }

        string TimeMessageReverse(string _time, string currentTime)
        {
            string time = string.Empty;
            DateTime dt = Convert.ToDateTime(_time);
            // The age is the server's current time minus the message time, in seconds, formatted
            // by UtcToTime.Seconds.
            time = UtcToTime.Seconds((int)Convert.ToDateTime(currentTime).Subtract(dt).TotalSeconds, false);
            for (int i = 0; i < time.Length; i++)
            {
                if (time[i] == '-')
                {
                    // Any '-' in the formatted age replaces the whole text with the "Chat_now"
                    // word; any other age gets the "Chat_ago" word after three spaces.
                    time = LocalizationManager.GetWord("Chat_now");
                }
            }
            return time == LocalizationManager.GetWord("Chat_now") ? LocalizationManager.GetWord("Chat_now") : time + "   " + LocalizationManager.GetWord("Chat_ago");
        }
    }
}
