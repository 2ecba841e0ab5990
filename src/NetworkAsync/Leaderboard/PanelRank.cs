/*
 * Shows one leaderboard row. SetData fills the texts, icon and flags, and keeps the id and
 * alliance flag. Profile uses those two to open either the alliance details or the player profile
 * for that id.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using NetworkAsync.Alliance;

namespace NetworkAsync.Leaderboard
{
    public class PanelRank : MonoBehaviour
    {
        [SerializeField]
        Text rank;
        [SerializeField]
        Text _name;
        [SerializeField]
        Text info;
        [SerializeField]
        Image icon;
        string id;
        bool _alliance;
        [SerializeField]
        GameObject infoIcon;
        [SerializeField]
        GameObject shadowIcon;
        [SerializeField]
        GameObject imgBeginner;

        public void SetData(string _rank, string _name, string _info, string _id, Sprite _sprite, bool alliance, bool shadow, string beginner)
        {
            this.rank.text = _rank;
            this._name.text = _name;
            this.info.text = _info;
            id = _id;
            // The icon is visible only on alliance rows.
            this.icon.enabled = alliance;
            this.icon.sprite = _sprite;
            _alliance = alliance;

            // A shadow row shows shadowIcon in place of infoIcon.
            infoIcon.SetActive(!shadow);
            shadowIcon.SetActive(shadow);

            // imgBeginner may be left unassigned; when present it shows only for the string "1".
            if(imgBeginner != null)
                imgBeginner.SetActive(beginner == "1");
        }
        

        /// <summary>
        /// For the user's own row, SetYourPanel passes an empty id, so this call receives
        /// string.Empty.
        /// </summary>
        public void Profile()
        {
            AudioManager.Play("Button");
            if (_alliance)
            {
                AllianceControll.instance.MoreAlliance(id, string.Empty);
                AllianceUI.instatnce.panelAlliance.SetActive(true);
            }
            else
            {
                AllianceControll.instance.OpenProfilePlayer(id);
            }
        }
    }
}
