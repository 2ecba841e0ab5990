/*
 * Posts a complaint about a chat player: "From" is the current player's ID, "Theme" is the
 * reported ID and "Message" is the chosen reason. When the request ends, whether it succeeded or
 * failed, UIChat's ok panel is shown and its loading image hidden. The static SetMessage relies on
 * the instance set in Awake.
 */
using UnityEngine;
using System.Collections;

namespace NetworkAsync.Chat
{
    public class Complaint : MonoBehaviour
    {
        public static Complaint instance;
        string setURL = "/Server/Chat/setComplaint.php?";

        void Awake()
        {
            instance = this;
        }

        public static void SetMessage(string uniqId, string message)
        {
            instance.Set(uniqId, message);
        }

        public void Set(string uniqId, string _message)
        {
            StartCoroutine(_SetMessage(uniqId, _message));
        }

        IEnumerator _SetMessage(string uniqId, string _message)
        {
            WWWForm form = new WWWForm();
            form.AddField("From", PlayerSave.GetString("PlayerID", false));
            form.AddField("Theme", uniqId);
            form.AddField("Message", _message);

            // The URL is the selected server host plus the fixed complaint path in setURL.
            WWW hs_post = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + setURL, form);
            yield return hs_post;

            Debug.Log(hs_post.error == null ? "Loaded! " + hs_post.text : "There was an error send message chat: " + hs_post.error);
            UIChat.instance.panelOk.SetActive(true);
            UIChat.instance.imgComplaintLoad.SetActive(false);
        }
    }
}
