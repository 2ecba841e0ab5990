/*
 * Handles the chat panel's button actions and holds the paging state shared with Chat and UIChat.
 * max is the page step of 20; lenght is how many messages to request; count is the total reported
 * by the server and written by Chat.Get. Open, Next and ToBegin adjust lenght, update the
 * "shown/total" label and ask Chat for that many messages. The other methods send messages and
 * complaints, open panels and log Analytics events.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

namespace NetworkAsync.Chat
{
    public class ChatControl : MonoBehaviour
    {
        public static ChatControl instance;
        [HideInInspector]
        public string idChatPlayer;
        [HideInInspector]
        public bool chagedChat;
        [HideInInspector]
        public int count, max, lenght;

        void Awake()
        {
            instance = this;
            max = 20;
            lenght = max;
        }

        public void SendMessage()
        {
            // Empty input sends nothing.
            if (UIChat.instance._input.text == string.Empty)
                return;

            Chat.SetMessage(PlayerSave.GetString("PlayerID", false), PlayerSave.GetString("PlayerAllianceName", false), UIChat.instance._input.text);
            UIChat.instance._input.text = string.Empty;
            chagedChat = false;
            Analytics.CustomEvent("Send message chat", new Dictionary<string, object>() { });
        }

        public void Open()
        {
            lenght = max;
            // The label shows lenght when it is above max and max otherwise. Example: lenght 40
            // and count 95 give "40/95".
            UIChat.instance.lenghtMessage.text = (lenght - max > 0 ? lenght : max) + "/" + count;
            UIChat.instance.openChat = true;
            Analytics.CustomEvent("Open chat", new Dictionary<string, object>() { });
            UIChat.instance.chatPanel.SetActive(true);
            Chat.GetChat(PlayerSave.GetString("PlayerAllianceName", false), lenght);
            UIChat.instance.imgUpdate.SetActive(false);
            UIChat.instance.labelChat.text = PlayerSave.GetString("PlayerAllianceName", false);
            PlayerSaveFile.SaveFile();
            chagedChat = false;
        }

        /// <summary>
        /// Forward adds max but stops at count; back subtracts max but never goes below max.
        /// Example with max 20 and count 55: forward 20 goes to 40, then 40 goes to 55 because 60
        /// is not below 55. Back 55 goes to 35, then 35 goes to 20 because 15 is below 20.
        /// </summary>
        public void Next(bool _next)
        {
            if (_next)
            {
                if (lenght + max < count)
                {
                    lenght += max;
                }
                else
                    lenght = count;
            }
            else
            {
                if (lenght - max < max)
                {
                    lenght = max;
                }
                else
                {
                    lenght -= max;
                }
            }
            UIChat.instance.openChat = true;
            UIChat.instance.RemovePanels();
            UIChat.instance.ControlButoon(1, lenght);
            UIChat.instance.lenghtMessage.text = (lenght - max > 0 ? lenght : max) + "/" + count;
            Chat.GetChat(PlayerSave.GetString("PlayerAllianceName", false), lenght);
        }

        public void ToBegin()
        {
            UIChat.instance.openChat = true;
            UIChat.instance.RemovePanels();
            // ControlButoon gets the length from before the reset on the next line, and the
            // request then asks for max messages.
            UIChat.instance.ControlButoon(1, lenght);
            lenght = max;
            UIChat.instance.lenghtMessage.text = (lenght - max > 0 ? lenght : max) + "/" + count;
            Chat.GetChat(PlayerSave.GetString("PlayerAllianceName", false), max);
        }

        public void Close(AnimationMenu obj)
        {
            obj.Close();
        }

        public void OpenComplaint(bool _open)
        {
            UIChat.instance.panelComplaint.SetActive(_open);
            UIChat.instance.panelForm.SetActive(_open);
            UIChat.instance.panelOk.SetActive(false);
            UIChat.instance.imgComplaintLoad.SetActive(false);
            Analytics.CustomEvent("Open complaint chat", new Dictionary<string, object>() { });
        }

        public void SendComplaint()
        {
            // The complaint is sent about idChatPlayer with the dropdown's shown caption as the
            // message; the loading image stays until Complaint finishes.
            Complaint.SetMessage(idChatPlayer, UIChat.instance._dropdown.captionText.text);
            UIChat.instance.panelForm.SetActive(false);
            UIChat.instance.imgComplaintLoad.SetActive(true);
            Analytics.CustomEvent("Send complaint chat", new Dictionary<string, object>() { });
        }

        public void OpenInfoAlliance()
        {
            NetworkAsync.Alliance.AllianceControll.instance.OpenAlliance(true);
            Analytics.CustomEvent("Open profile alliance from chat", new Dictionary<string, object>() { });
        }

        public void ChangedChat()
        {
            chagedChat = true;
        }

        public void PlayButton()
        {
            AudioManager.Play("Button");
        }
    }
}
