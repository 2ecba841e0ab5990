/*
 * Shows one chat message row: Set fills the name, alliance, text and date labels and keeps the
 * sender id, which the profile and complaint buttons later pass on to ProfilePlayerUI and
 * ChatControl.
 */
using UnityEngine;
using UnityEngine.UI;
using NetworkAsync.Profile;

namespace NetworkAsync.Chat
{
    public class PanelMessage : MonoBehaviour
    {
        public Text namePlayer;
        public Text nameAliance;
        public Text message;
        public Text date;
        /// <summary>
        /// Sender id from the last Set call, null before it; both ProfilePlayer and ComplaintPlayer
        /// use it.
        /// </summary>
        string id;
        [SerializeField]
        Color systemMessgaeColor;

        public void Set(string _namePlayer, string _nameAliance, string _message, string _date, string _id)
        {
            namePlayer.text = _namePlayer;
            nameAliance.text = _nameAliance;
            // Important strips asterisks from the text and, if it finds one, tints the message
            // label with systemMessgaeColor.
            message.text = Important(_message);
            date.text = _date;
            id = _id;
        }

        public void ProfilePlayer()
        {
            AudioManager.Play("Button");
            ProfilePlayerUI.instance.OpenProfilePlayer(id);
        }

        public void ProfileAliance()
        {
            print("Aliance");
        }

        public void ComplaintPlayer()
        {
            AudioManager.Play("Button");
            ChatControl.instance.idChatPlayer = id;
            ChatControl.instance.OpenComplaint(true);
        }

        string Important(string _text)
        {

            for (int a = 0; a < _text.Length; a++)
            {
                if (_text[a] == '*')
                {
                    _text = _text.Remove(a, 1);
                    message.color = systemMessgaeColor;
                }
            }
            return _text;
        }
    }
}
