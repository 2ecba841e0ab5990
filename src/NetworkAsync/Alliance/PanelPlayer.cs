/*
 * One member row used in the alliance lists. SetData fills the texts and picks which buttons show
 * for the list mode, and the handlers pass the stored player ID to AllianceControll or to the
 * profile and alliance server calls.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NetworkAsync.Alliance
{
    public class PanelPlayer : MonoBehaviour
    {
        [SerializeField]
        private Text rank, namePlayer, info;
        private string id;
        private string _namePlayer;
        [SerializeField]
        private GameObject buttonRemove, buttonJoin;

        public void SetData(string _rank, string _name, string _info, string _id, AllianceUI.ListOpen type)
        {
            this.rank.text = _rank;
            this.namePlayer.text = _name;
            this.info.text = _info;
            this.id = _id;
            // Remove shows only in Remove mode and never on the current player's own row.
            this.buttonRemove.SetActive(type == AllianceUI.ListOpen.Remove ? _id != PlayerSave.GetString("PlayerID", false) : false);
            this.buttonJoin.SetActive(type == AllianceUI.ListOpen.Join);
            this._namePlayer = _name;
        }

        public void OpenProfile()
        {
            AllianceControll.instance.OpenProfilePlayer(id);
        }

        public void Remove()
        {
            AllianceControll.instance.RemovePlayerId(id, _namePlayer);
            AllianceControll.instance.RemovePlayerSurePanel(true);
        }

        /// <summary>
        /// A value of 1 accepts the request and any other value declines it. The answer is written
        /// to the target's profile and the request is recorded, and on accept the player joins the
        /// current alliance. The ID is then marked so the refreshed join list skips it, the list is
        /// reopened, and this row is destroyed.
        /// </summary>
        public void Join(int value)
        {
            NetworkAsync.Profile.ProfilePlayer.Set("InviteAlliance", value.ToString(), id);
            Alliance.SetRequest(PlayerSave.GetString("PlayerAllianceID", false), id, 1,true, value == 1);
            if (value == 1)
            {
                Alliance.JoinAlliance(PlayerSave.GetString("PlayerAllianceID", false), id);
            }
            AllianceUI.instatnce.idDestroyed = id;
            AllianceControll.instance.OpenUserJoin(true);
            Destroy(gameObject);
        }
    }
}
