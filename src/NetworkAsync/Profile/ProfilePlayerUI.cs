/*
 * Drives the popup that shows another player's profile and the panel listing alliance invitations.
 * OpenProfilePlayer records the viewed id and requests the profile through ProfilePlayer.GetMore.
 * ProfilePlayer then calls Panel and Profile on this singleton to toggle the loader and fill the
 * texts. Profile decides which buttons to show from locally saved alliance settings, the cached
 * Alliance.listIdAlliance and the viewed player's level. OpenPanelInvite clears old invite rows
 * and shows a loader, SetList adds rows and hides it, and Accept acts on the row remembered by
 * PanelSureOpen.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using NetworkAsync.Alliance;
using UnityEngine.SceneManagement;

namespace NetworkAsync.Profile
{
    public class ProfilePlayerUI : MonoBehaviour
    {
        public static ProfilePlayerUI instance;
        [Space(15)]
        [Header("Profile player")]
        [SerializeField] private GameObject panelProfile;
        /// <summary>
        /// Filled by index in Profile: 0 name, 1 level, 2 sum_info, 3 alliance name (its parent is
        /// hidden for "not_all"), 4 place_info, 5 place_shadow. At least six entries are required.
        /// </summary>
        [SerializeField] private Text[] dataPlayer;
        [SerializeField] private Text statusNetwork;
        [SerializeField] private Image imgFlag;
        [SerializeField] private Image iconAlliance;
        [SerializeField] private Color statusColor;
        /// <summary>
        /// Set by Profile and read by MoreAlliance, together with nameAlliance.
        /// </summary>
        private string idAlliance;
        [SerializeField] private GameObject panel;
        [SerializeField] private GameObject imgLoad;
        [SerializeField] private GameObject buttonInvite;
        private string nameAlliance;
        /// <summary>
        /// Id of the profile being viewed, stored before the request. Profile, Invite, WatchBase
        /// and TestBase read it.
        /// </summary>
        private string id;
        private int lvl;
        [SerializeField] private Text needLvl;

        [Space(20)]
        [SerializeField] private GameObject panelInvite;
        [SerializeField] private GameObject imgLoadInvite;
        [SerializeField] private GameObject panelInviteLoad;
        [SerializeField] private GameObject prefabInvite;
        [SerializeField] private GameObject panelSure;
        [SerializeField] private ScrollRect scrollInvite;
        [SerializeField] private Transform parentInvite;
        private string idAllianceInvite;
        [SerializeField] private Transform mapParent;
        private GameObject planBase;
        [SerializeField] private GameObject buttonWatch;
        [SerializeField] private GameObject buttonTest;
        /// <summary>
        /// Scene suffix from the profile reply; WatchBase and TestBase prefix it with "Scene_".
        /// </summary>
        string sceneProfile;
        PanelInvite pendingInvite;
        
        /// <summary>
        /// Invite rows created by SetList; OpenPanelInvite destroys them and clears the list.
        /// </summary>
        List<GameObject> objList = new List<GameObject>();

        void Awake ()
        {
            instance = this;
        }

        #region Main
        public void OpenProfilePlayer(string _id)
        {
            // The alliance id list is requested before the profile, because Profile reads
            // Alliance.listIdAlliance when deciding which buttons to show.
            if(PlayerSave.GetString("PlayerAllianceID", false) != string.Empty)
                Alliance.Alliance.GetListIdAlliance(PlayerSave.GetString("PlayerAllianceID", false));
            
            UnityEngine.Analytics.Analytics.CustomEvent("Open profile player", new Dictionary<string, object>());
            id = _id;
            ProfilePlayer.GetMore(_id, ProfilePlayer.Type.Profile);
            // Hides the level hint and base buttons so values from a previously viewed profile are
            // not shown before Profile decides again.
            CheckButtonInvite();
        }

        public void CheckButtonInvite()
        {
            needLvl.gameObject.SetActive(false);
            SetButtonBase(false);
        }
        #endregion

        #region Profile
        public void Profile(JsonData _data)
        {
            lvl = int.Parse(_data["level"].ToString());
            dataPlayer[3].transform.parent.gameObject.SetActive(_data["name_alliance"].ToString() != "not_all");
            nameAlliance = _data["name_alliance"].ToString();
            dataPlayer[0].text = _data["name"].ToString();
            dataPlayer[1].text = lvl.ToString();
            dataPlayer[2].text = _data["sum_info"].ToString();
            dataPlayer[3].text = _data["name_alliance"].ToString();
            dataPlayer[4].text = _data["place_info"].ToString();
            dataPlayer[5].text = _data["place_shadow"].ToString();
            // A status of "0" means offline; any other string counts as online.
            bool onlineSet = _data["status"].ToString() == "0" ? false : true;
            if(onlineSet)
            {
                statusNetwork.text = LocalizationManager.GetWord("AllianceUI_Online");
                statusNetwork.color = Color.green;
            }
            else
            {
                statusNetwork.text = LocalizationManager.GetWord("AllianceUI_Offline");
                statusNetwork.color = statusColor;
            }
            imgFlag.sprite = Flag(_data["country"].ToString());
            idAlliance = _data["id_alliance"].ToString();
            iconAlliance.sprite = Icon(_data["icon_alliance"].ToString());
            sceneProfile = _data["scene"].ToString();

            bool haveAllianceInvite = false;
            // True when the viewed id appears anywhere in the cached alliance id list.
            for (int i = 0; i < Alliance.Alliance.listIdAlliance.Count; i++)
            {
                if(Alliance.Alliance.listIdAlliance[i] == id)
                {
                    haveAllianceInvite = true;
                }
            }

            // The invite button requires that the local player is the creator of an invite-type
            // alliance, is not viewing themself, and the viewed id is not in the list. The viewed
            // level must also be at least levelToOpenLeague + 1. For example, with
            // levelToOpenLeague 9, level 10 passes, while level 9 hides the button and shows the
            // hint.
            buttonInvite.SetActive(PlayerSave.GetString("PlayerID", false) == PlayerSave.GetString("CreatorID", false) && PlayerSave.GetString("TypeAlliance", false) == "invite" && PlayerSave.GetString("PlayerAllianceID", false) != string.Empty && PlayerSave.GetString("PlayerID", false) != id && !haveAllianceInvite && !(lvl < LvlManager.instance.levelToOpenLeague + 1));
            
            needLvl.text = LocalizationManager.GetWord("NeedLevel") + " " + (LvlManager.instance.levelToOpenLeague + 1);
            needLvl.gameObject.SetActive(PlayerSave.GetString("TypeAlliance", false) == "invite" && lvl < LvlManager.instance.levelToOpenLeague + 1);
            
            // Watch/test buttons appear only for a listed id, while the local player is in an
            // alliance and viewing someone else.
            SetButtonBase(haveAllianceInvite && PlayerSave.GetString("PlayerAllianceID", false) != string.Empty && PlayerSave.GetString("PlayerID", false) != id);
        }

        private Sprite Icon(string code)
        {
            // Resources.Load returns null for an unknown code, leaving the image without a sprite.
            return Resources.Load<Sprite>("UI/Alliance/" + code);
        }

        private Sprite Flag(string code)
        {
            return Resources.Load<Sprite>("UI/Flags/" + code);
        }

        public void MoreAlliance()
        {
            // Does nothing for a player without an alliance. Otherwise it opens the alliance
            // panel, requests details and closes the profile.
            if(nameAlliance != "not_all")
            {
                AllianceUI.instatnce.panelAlliance.SetActive(true);
                AllianceControll.instance.MoreAlliance(idAlliance, string.Empty);
                panelProfile.GetComponent<AnimationMenu>().Close();
            }
        }

        public void Panel (bool _open)
        {
            // The popup itself is always activated; _open only switches between the content and
            // the loading image.
            panelProfile.SetActive(true);
            panel.SetActive(_open);
            imgLoad.SetActive(!_open);
        }
        #endregion

        #region Invite
        public void Invite()
        {
            Alliance.Alliance.SetInvite(PlayerSave.GetString("PlayerAllianceID", false), id);
            UnityEngine.Analytics.Analytics.CustomEvent("Invite player from profile", new Dictionary<string, object>());
        }

        public void OpenPanelInvite()
        {
            NetworkAsync.Alliance.Alliance.GetMyInvite();
            panelInvite.SetActive(true);
            imgLoadInvite.SetActive(true);
            panelInviteLoad.SetActive(false);

            for (int i = 0; i < objList.Count; i++)
            {
                Destroy(objList[i]);
            }
            objList.Clear();
        }

        public void SetList(JsonData jd)
        {
            for (int i = 0; i < jd.Count; i++)
            {
                // Invitations from the player's own alliance are skipped.
                if(PlayerSave.GetString("PlayerAllianceID", false) != jd[i]["id"].ToString())
                {
                    GameObject newObj = Instantiate(prefabInvite, parentInvite);
                    newObj.GetComponent<PanelInvite>().Set(jd[i]["id"].ToString(), jd[i]["icon"].ToString(), jd[i]["name"].ToString());
                    objList.Add(newObj);
                }
            }

            CloseLoad();
            // A value of 1 scrolls the list back to its top.
            scrollInvite.verticalNormalizedPosition = 1;
        }

        public void CloseLoad ()
        {
            panelInviteLoad.SetActive(true);
            imgLoadInvite.SetActive(false);
        }

        /// <summary>
        /// Stores the alliance id and row that Accept needs, so it must run before Accept.
        /// </summary>
        public void PanelSureOpen(string _id, PanelInvite _panel)
        {
            panelSure.SetActive(true);
            idAllianceInvite = _id;
            pendingInvite = _panel;
        }

        private void SetButtonBase(bool value)
        {
            buttonWatch.SetActive(value);
            buttonTest.SetActive(value);
        }
        
        public void Accept()
        {
            // The player leaves the current alliance, joins the invited one, and the invite is
            // removed from the list. The row is removed last.
            Alliance.Alliance.LeaveAlliance(PlayerSave.GetString("PlayerAllianceID", false), PlayerSave.GetString("PlayerID", false));
            Alliance.Alliance.JoinAlliance(idAllianceInvite, PlayerSave.GetString("PlayerID", false));
            Alliance.Alliance.SetListInviteRemove(idAllianceInvite);

            pendingInvite.RemovePanel();
        }
        #endregion

        public void WatchBase()
        {
            UIMenu.instance.panelLoadAnswer.SetActive(true);
            ProfileBase.idWatchBase = id;
            // Starts the viewed player's scene in watch mode. For example, sceneProfile "3" loads
            // "Scene_3", with the id left in ProfileBase.idWatchBase.
            MainMenu.instance.StartScene("Scene_" + sceneProfile, ControlGame.TypeGame.WatchBase);
        }

        public void TestBase()
        {
            UIMenu.instance.panelLoadAnswer.SetActive(true);
            ProfileBase.idTestBase = id;
            // Same as WatchBase, but in test mode, with the id stored in ProfileBase.idTestBase.
            MainMenu.instance.StartScene("Scene_" + sceneProfile, ControlGame.TypeGame.TestBase);
        }
    }
}
