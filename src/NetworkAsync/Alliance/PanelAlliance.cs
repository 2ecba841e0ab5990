/*
 * One alliance search-result row. SetStart fills the icon, name, member count out of 50 and info,
 * and keeps the alliance ID, which OpenInfoPanel passes to AllianceControll.MoreAlliance after
 * playing the button sound.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NetworkAsync.Alliance
{
    public class PanelAlliance : MonoBehaviour
    {
        public Image icon;
        public Text nameAlliance;
        public Text players;
        public Text info;
        private string id;


        public void SetStart(string _id, Sprite _sprite, string _nameAlliance, string _players, string _info)
        {
            icon.sprite = _sprite;
            nameAlliance.text = _nameAlliance;
            players.text = _players + "/50";
            info.text = _info;
            id = _id;
        }

        public void OpenInfoPanel()
        {
            AudioManager.Play("Button");
            AllianceControll.instance.MoreAlliance(id, string.Empty);
        }
    }
}
