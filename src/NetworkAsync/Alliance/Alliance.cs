/*
 * Sends alliance requests to a PHP server as POSTed WWWForms and routes each reply to the UI or to
 * local player state. Each public static method starts a coroutine on the one instance set in
 * Awake. That coroutine builds a form, posts it to a path appended to the host picked from
 * ServerData, and waits. It then either logs the error or parses the body with LitJson and passes
 * it to AllianceUI, AllianceControll, AllianceBank or ProfilePlayerUI. Create, join, change and
 * leave write the player's alliance name, id, creator, icon and type into PlayerSave. Later calls
 * read some of these back, such as the bank requests using PlayerAllianceID.
 */
#region
using System.Collections; using System.Collections.Generic; using LitJson; using UnityEngine;
#endregion

namespace NetworkAsync.Alliance
{
    public class Alliance : MonoBehaviour
    {
        /// <summary>
        /// Set only in Awake, and every static entry point dereferences it. Calling any of them
        /// before Awake has run throws a NullReferenceException.
        /// </summary>
        public static Alliance instance;

        /// <summary>
        /// Player ids gathered from getDataAlliance replies by GetListId. It only appends and never
        /// clears, so fetching the same alliance twice leaves each id in the list twice.
        /// </summary>
        public static List<string> listIdAlliance = new List<string>();

        /// <summary>
        /// Whichever Alliance component runs Awake last becomes the instance used by all static
        /// calls.
        /// </summary>
        private void Awake()
        {
            instance = this;
        }

        #region Create
        /// <summary>
        /// Returns at once. The server result shows up later through AllianceUI and PlayerSave once
        /// the coroutine finishes.
        /// </summary>
        public static void SetAlliance(string nameAlliance, string idCreator, string description, string symbol, string location, string type, string minInfo)
        {
            instance.StartCoroutine(instance._Set(nameAlliance, idCreator, description, symbol, location, type, minInfo));
        }

        IEnumerator _Set(string nameAlliance, string idCreator, string description, string symbol, string location, string type, string minInfo)
        {
            // Opens the ok panel with empty text and the flag true before sending. Every outcome
            // below calls PanelOk again with real text and false.
            AllianceUI.PanelOk(string.Empty, true, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            print("Set alliance");
            WWWForm form = new WWWForm();
            form.AddField("nameAlliance", nameAlliance);
            form.AddField("idCreator", idCreator);
            // Only description gets this substitution, so an empty description goes out as one
            // space. The other fields are sent exactly as passed, even when empty.
            if (description == string.Empty)
                description = " ";
            form.AddField("description", description);
            form.AddField("symbol", symbol);
            form.AddField("location", location);
            form.AddField("type", type);
            form.AddField("minInfo", minInfo);
            // The URL is scheme plus host plus path, so valueHost must be a valid index into
            // ServerData.hosts or this line throws. The trailing "?" adds no query; all data
            // travels in the form body.
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/setAlliance.php?";
            WWW hs_post = new WWW(USE, form);
            // Suspends the coroutine until the request completes. The rest of this method runs in
            // a later frame.
            yield return hs_post;
            // Only a transport or HTTP failure lands here. A reply body that is not JSON, or lacks
            // "check", makes the parsing below throw and end the coroutine without any panel
            // update.
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error create alliance: " + hs_post.error);
                AllianceUI.PanelOk(LocalizationManager.GetWord("AllianceUI_Create_Error"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
            else
            {
                // The "check" value decides the outcome. "false_name" gives the name-taken message
                // and "false" gives the generic error. Any other value is taken as the new
                // alliance id. For example, check "42" stores PlayerAllianceID "42". The body is
                // parsed again at each use.
                if (JsonMapper.ToObject(hs_post.text)["check"].ToString() != "false_name")
                {
                    if (JsonMapper.ToObject(hs_post.text)["check"].ToString() != "false")
                    {
                        // Saved before the chat message below, which reads PlayerAllianceName back
                        // from PlayerSave. The creating player also becomes CreatorID.
                        PlayerSave.SetString("PlayerAllianceName", nameAlliance, false);
                        PlayerSave.SetString("CreatorID", idCreator, false);
                        PlayerSave.SetString("PlayerAllianceID", JsonMapper.ToObject(hs_post.text)["check"].ToString(), false);
                        AllianceUI.PanelOk(LocalizationManager.GetWord("AllianceUI_Created"), false, AllianceControll.instance.PanelOkCreate, AllianceControll.instance.PanelOkCreate);
                        PlayerSave.SetString("TypeAlliance", type, false);
                        //cost
                        EncriptValue.MinusInt("Crypto", AllianceControll.instance.cryptoCreate);
                        UIMenu.instance.SetCrypto();
                        UIMenu.GetCrypto();

                        // Records a custom Unity Analytics event without parameters.
                        UnityEngine.Analytics.Analytics.CustomEvent("Create alliacne", new Dictionary<string, object>
                        {
						
                        });

                        // Posts the localized creation notice under the player's id, using the
                        // alliance name just written to PlayerSave.
                        Chat.Chat.SetMessage(PlayerSave.GetString("PlayerID", false), PlayerSave.GetString("PlayerAllianceName", false), LocalizationManager.GetWord("Chat_CreateAlliance"), true);

                    }
                    else AllianceUI.PanelOk(LocalizationManager.GetWord("AllianceUI_Create_Error"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
                }
                else AllianceUI.PanelOk(LocalizationManager.GetWord("AllianceUI_Nameemployed"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
        }
        #endregion

        #region Get List
        /// <summary>
        /// Starts one list request. Find=true is added to the form only when find is set; otherwise
        /// the field is left out entirely.
        /// </summary>
        public static void GetAlliance(string tableName, string location, bool find = false)
        {
            instance.StartCoroutine(instance.Get(tableName, location, find));
        }

        IEnumerator Get(string tableName, string location, bool find)
        {
            // Shows the loader, hides the mask and clears old panels before the request. Both
            // outcome branches switch the loader off and the mask back on.
            AllianceUI.instatnce.loadImg.SetActive(true);
            AllianceUI.instatnce.panelMask.SetActive(false);
            AllianceUI.instatnce.RemovePanels();
            WWWForm form = new WWWForm();
            form.AddField("TableName", tableName);
            form.AddField("Location", location);
            if (find)
            {
                form.AddField("Find", "true");
            }
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/get.php?";
            WWW hs_get = new WWW(USE, form);
            yield return hs_get;
            if (hs_get.error != null)
            {
                MyDebug.Log("There was an error getting the list alliance: " + hs_get.error);
                AllianceUI.instatnce.loadImg.SetActive(false);
                AllianceUI.instatnce.panelMask.SetActive(true);
            }
           
            else
            {
                // Clears again after the wait, because another Get coroutine may have added panels
                // meanwhile. Without this, panels from two replies could end up mixed.
                AllianceUI.instatnce.RemovePanels();
                AllianceUI.instatnce.ListAllianceUpdate(JsonMapper.ToObject(hs_get.text));
                AllianceUI.instatnce.loadImg.SetActive(false);
                AllianceUI.instatnce.panelMask.SetActive(true);
            }
        }

        /// <summary>
        /// GetMoreAlliance and GetListUsers both run GetM and differ only in the default for list.
        /// An explicit list argument makes either one take the other's path.
        /// </summary>
        public static void GetMoreAlliance(string _id, bool list = false)
        {
            instance.StartCoroutine(instance.GetM(_id, list));
        }
        public static void GetListUsers(string _id, bool list = true)
        {
            instance.StartCoroutine(instance.GetM(_id, list));
        }
        /// <summary>
        /// Opens the alliance details when list is false, and the member list in Remove mode when
        /// it is true. The loaders and panelM are restored after the if/else, so this also happens
        /// on a failed request.
        /// </summary>
        IEnumerator GetM(string _id, bool list)
        {
            AllianceUI.instatnce.imgLoadM.SetActive(true);
            AllianceUI.instatnce.imgListUserLoad.SetActive(true);
            AllianceUI.instatnce.panelM.SetActive(false);
           
            AllianceUI.instatnce.RemovePanelPlayer();
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", _id);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/getDataAlliance.php?";
            WWW hs_more = new WWW(USE, form);
            yield return hs_more;
            if (hs_more.error != null)
            {
                MyDebug.Log("There was an error getting the more alliance: " + hs_more.error);
            }
            else
            {
                // On a failure neither view is filled, yet panelM is shown again below.
                if (!list)
                    AllianceUI.instatnce.MoreInfoAlliance(JsonMapper.ToObject(hs_more.text), _id);
                else
                    AllianceUI.instatnce.ListUsers(JsonMapper.ToObject(hs_more.text), _id, AllianceUI.ListOpen.Remove);
            }
            AllianceUI.instatnce.imgListUserLoad.SetActive(false);
            AllianceUI.instatnce.imgLoadM.SetActive(false);
            AllianceUI.instatnce.panelM.SetActive(true);
        }

        public static void GetListIdAlliance(string _id)
        {
            instance.StartCoroutine(instance.GetListId(_id));
        }
        /// <summary>
        /// Uses the same endpoint as GetM but keeps only the member ids. It expects "id_players" to
        /// be an array of objects each holding "id"; if that key is missing, Count throws.
        /// </summary>
        public IEnumerator GetListId(string _id)
        {
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", _id);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/getDataAlliance.php?";
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error getting the list id alliance: " + hs_post.error);
            }
            else
            {
                JsonData reply = JsonMapper.ToObject(hs_post.text);
                // Example: a reply with id_players [{"id":"5"},{"id":"9"}] appends "5" and "9" to
                // listIdAlliance.
                for (int i = 0; i < reply["id_players"].Count; i++)
                {
                    listIdAlliance.Add(reply["id_players"][i]["id"].ToString());
                }
                // Called only after every id is appended, and never when the request fails.
                NetworkAsync.Profile.ProfilePlayerUI.instance.CheckButtonInvite();
            }
        }

        public static void GetListToJoin(string _id)
        {
            instance.StartCoroutine(instance.GettoJ(_id));
        }
        /// <summary>
        /// Same loader pattern as GetM, but it posts to getListToJoin and opens the user list in
        /// Join mode. Unlike GetM, it does not hide or show panelM.
        /// </summary>
        IEnumerator GettoJ(string _id)
        {
            AllianceUI.instatnce.imgLoadM.SetActive(true);
            AllianceUI.instatnce.imgListUserLoad.SetActive(true);
           
            AllianceUI.instatnce.RemovePanelPlayer();
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", _id);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/getListToJoin.php?";
            WWW hs_more = new WWW(USE, form);
            yield return hs_more;
            if (hs_more.error != null)
            {
                MyDebug.Log("There was an error getting the get list players to join: " + hs_more.error);
            }
            else
                AllianceUI.instatnce.ListUsers(JsonMapper.ToObject(hs_more.text), _id, AllianceUI.ListOpen.Join);

            AllianceUI.instatnce.imgListUserLoad.SetActive(false);
            AllianceUI.instatnce.imgLoadM.SetActive(false);
        }
        #endregion

        #region Change

        public static void GetDataAlliance(string _id)
        {
            instance.StartCoroutine(instance.GetD(_id));
        }
        /// <summary>
        /// Hides panelChange while loading and shows it again whether or not the request worked. On
        /// failure the panel reappears without LoadChangeData having filled it.
        /// </summary>
        IEnumerator GetD(string _id)
        {

            string getDataURL = "/Server/Alliance/getDataAlliance.php?";
            AllianceUI.instatnce.panelChange.SetActive(false);
            AllianceUI.instatnce.imgLoadChange.SetActive(true);
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", _id);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + getDataURL;
            WWW hs_change = new WWW(USE, form);
            yield return hs_change;
            if (hs_change.error != null)
            {
                MyDebug.Log("There was an error getting the get data for change: " + hs_change.error);
            }
            else
            {
                AllianceUI.instatnce.LoadChangeData(JsonMapper.ToObject(hs_change.text));
            }
            AllianceUI.instatnce.panelChange.SetActive(true);
            AllianceUI.instatnce.imgLoadChange.SetActive(false);
        }

        public static void ChangeAlliance(string idAlliance, string description, string symbol, string location, string type, string minInfo)
        {
            instance.StartCoroutine(instance._Change(idAlliance, description, symbol, location, type, minInfo));
        }
        /// <summary>
        /// Same form as creation, minus name and creator, with the same one-space substitution for
        /// an empty description.
        /// </summary>
        IEnumerator _Change(string idAlliance, string description, string symbol, string location, string type, string minInfo)
        {
            AllianceUI.PanelOk(string.Empty, true, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            string changeURL = "/Server/Alliance/changeAlliance.php?";
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", idAlliance);
            if (description == string.Empty)
                description = " ";
            form.AddField("description", description);
            form.AddField("symbol", symbol);
            form.AddField("location", location);
            form.AddField("type", type);
            form.AddField("minInfo", minInfo);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + changeURL;
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            // Any non-error response counts as success. The reply body is never read here.
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error changed alliance: " + hs_post.error);
                AllianceUI.PanelOk(LocalizationManager.GetWord("NotConnection"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
            else
            {
                AllianceUI.PanelOk(LocalizationManager.GetWord("AllianceUI_Changed"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
                // The symbol and type are stored locally only after the server answers. Of the
                // coroutines here, only this one then calls PlayerSaveFile.SaveFile.
                PlayerSave.SetString("IconAlliance", symbol, false);
                PlayerSave.SetString("TypeAlliance", type, false);
                PlayerSaveFile.SaveFile();
            }
        }
        #endregion

   

        #region Join

        public static void JoinAlliance(string idAlliance, string idPlayer)
        {
            instance.StartCoroutine(instance._Join(idAlliance, idPlayer));
        }
        /// <summary>
        /// Posts the join. Local alliance state is written only when idPlayer matches the current
        /// PlayerID. For any other player id, no second PanelOk call is made after the first one.
        /// </summary>
        IEnumerator _Join(string idAlliance, string idPlayer)
        {
            AllianceUI.PanelOk(string.Empty, true, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            string joinURL = "/Server/Alliance/joinToAlliance.php?";
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", idAlliance);
            form.AddField("idPlayer", idPlayer);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + joinURL;
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error join to alliance: " + hs_post.error);
                AllianceUI.PanelOk(LocalizationManager.GetWord("NotConnection"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
            else
            {
                if (idPlayer == PlayerSave.GetString("PlayerID", false))
                {

                    AllianceUI.PanelOk(LocalizationManager.GetWord("AllianceUI_Joined"), false, AllianceControll.instance.PanelOkCreate, AllianceControll.instance.PanelOkCreate);
                    // The name and creator are taken from AllianceControll.instance, so those
                    // fields must hold the joined alliance's values before JoinAlliance is called.
                    // Only the type comes from the reply's "check".
                    PlayerSave.SetString("PlayerAllianceName", AllianceControll.instance.nameAlliance, false);
                    PlayerSave.SetString("PlayerAllianceID", idAlliance, false);
                    PlayerSave.SetString("CreatorID", AllianceControll.instance.idCreator, false);
                    PlayerSave.SetString("TypeAlliance", JsonMapper.ToObject(hs_post.text)["check"].ToString(), false);

                    // Sent after the name is saved, since it reads PlayerAllianceName back from
                    // PlayerSave.
                    Chat.Chat.SetMessage(idPlayer, PlayerSave.GetString("PlayerAllianceName", false), LocalizationManager.GetWord("Chat_JoinedAlliance"), true);
                }
            }
        }

        /// <summary>
        /// invate is sent as the "invite" form field in its decimal text form; creator and add only
        /// choose the result message. Example: SetRequest(a, p, 1) sends invite "1" and, with
        /// creator false, shows AllianceUI_RequestRemove.
        /// </summary>
        public static void SetRequest(string idAlliance, string idPlayer, int invate = 0, bool creator = false, bool add = false)
        {
            instance.StartCoroutine(instance._Request(idAlliance, idPlayer, invate.ToString(), creator, add));
        }

        IEnumerator _Request(string idAlliance, string idPlayer, string invate, bool creator,bool add)
        {
            AllianceUI.PanelOk(string.Empty, true, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            string requestURL = "/Server/Alliance/setRequest.php?";
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", idAlliance);
            form.AddField("idPlayer", idPlayer);
            form.AddField("invite", invate);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + requestURL;
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error set request: " + hs_post.error);
                AllianceUI.PanelOk(LocalizationManager.GetWord("NotConnection"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
            else
            {
                // For a non-creator, invite "0" gives AllianceUI_RequesLeft and any other value
                // gives AllianceUI_RequestRemove. For a creator, add picks AllianceUI_AddedUser,
                // otherwise AllianceUI_RequestRemove.
                if (!creator)
                    AllianceUI.PanelOk(invate == "0" ? LocalizationManager.GetWord("AllianceUI_RequesLeft") : LocalizationManager.GetWord("AllianceUI_RequestRemove"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
                else
                    AllianceUI.PanelOk(add ? LocalizationManager.GetWord("AllianceUI_AddedUser") : LocalizationManager.GetWord("AllianceUI_RequestRemove"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
        }
        #endregion

    

        #region invite
        public static void SetInvite(string idAlliance, string idPlayer)
        {
            instance.StartCoroutine(instance._Invate(idAlliance, idPlayer));
        }
        /// <summary>
        /// Posts the alliance and player ids to setInvite. Any non-error reply shows the
        /// invite-sent message; the body is not read.
        /// </summary>
        IEnumerator _Invate(string idAlliance, string idPlayer)
        {
            AllianceUI.PanelOk(string.Empty, true, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            string inviteURL = "/Server/Alliance/setInvite.php?";
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", idAlliance);
            form.AddField("idPlayer", idPlayer);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + inviteURL;
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error set invate: " + hs_post.error);
                AllianceUI.PanelOk(LocalizationManager.GetWord("NotConnection"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
            else
            {
                AllianceUI.PanelOk(LocalizationManager.GetWord("AllianceUI_InviteSent"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
        }
        #endregion

        #region Leave
        public static void LeaveAlliance(string idAlliance, string idPlayer)
        {
            instance.StartCoroutine(instance._Leave(idAlliance, idPlayer));
        }

        /// <summary>
        /// Leaves on the server, then clears all five alliance keys in PlayerSave, but only if the
        /// request succeeds.
        /// </summary>
        IEnumerator _Leave(string idAlliance, string idPlayer)
        {
            AllianceUI.PanelOk(string.Empty, true, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            string leaveURL = "/Server/Alliance/leaveAlliance.php?";
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", idAlliance);
            form.AddField("idPlayer", idPlayer);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + leaveURL;
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error send message chat: " + hs_post.error);
                AllianceUI.PanelOk(LocalizationManager.GetWord("NotConnection"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
            else
            {
                AllianceUI.PanelOk(LocalizationManager.GetWord("AllianceUI_Leaved"), false, AllianceControll.instance.LeaveAllianceOk, AllianceControll.instance.LeaveAllianceOk);
                // Must run before the keys are cleared, because it reads PlayerAllianceName.
                // Moving the clearing above it would post the notice under an empty alliance name.
                Chat.Chat.SetMessage(PlayerSave.GetString("PlayerID", false), PlayerSave.GetString("PlayerAllianceName", false), LocalizationManager.GetWord("Chat_LeaveAlliance"), true);
                PlayerSave.SetString("PlayerAllianceID", string.Empty, false);
                PlayerSave.SetString("PlayerAllianceName", string.Empty, false);
                PlayerSave.SetString("CreatorID", string.Empty, false);
                PlayerSave.SetString("IconAlliance", string.Empty, false);
                PlayerSave.SetString("TypeAlliance", string.Empty, false);
            }
        }


        public static void RemoveUserAlliance(string idAlliance, string idPlayer, string _name)
        {
            instance.StartCoroutine(instance._Remove(idAlliance, idPlayer, _name));
        }

        /// <summary>
        /// Removes a member. The chat notice goes out under the removed player's id and the current
        /// player's alliance name, prefixed with _name.
        /// </summary>
        IEnumerator _Remove(string idAlliance, string idPlayer, string _name)
        {
            AllianceUI.PanelOk(string.Empty, true, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            string removeURL = "/Server/Alliance/setRemoveUser.php?";
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", idAlliance);
            form.AddField("idPlayer", idPlayer);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + removeURL;
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error remove user: " + hs_post.error);
                AllianceUI.PanelOk(LocalizationManager.GetWord("NotConnection"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
            else
            {

                Chat.Chat.SetMessage(idPlayer, PlayerSave.GetString("PlayerAllianceName", false), _name + " " + LocalizationManager.GetWord("Chat_RemoveAlliance"), true);
                // Reopens the member list in remove mode after the server confirms, so it reflects
                // the removal.
                AllianceControll.instance.OpenUsersRemove(true);
                AllianceUI.PanelOk(LocalizationManager.GetWord("AllianceUI_RemovedUser"), false, AllianceUI.OkPanelClose, AllianceUI.OkPanelClose);
            }
        }
        #endregion

        #region Name allliance
        public static void GetBanned(string word)
        {
            instance.StartCoroutine(instance.GetB(word));
        }
        /// <summary>
        /// Posts the candidate word as "Name" and passes the reply's "check" text unchanged to
        /// AllianceControll.GetNameBanned. How that value is read is decided there; on a request
        /// error nothing is passed on.
        /// </summary>
        IEnumerator GetB(string word)
        {
            WWWForm form = new WWWForm();
            form.AddField("Name", word);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/getBanName.php?";
            WWW hs_get = new WWW(USE, form);
            yield return hs_get;
            if (hs_get.error != null)
            {
                MyDebug.Log("There was an error getting the ban name: " + hs_get.error);
            }
            else
            {
                AllianceControll.instance.GetNameBanned(JsonMapper.ToObject(hs_get.text)["check"].ToString());
            }
        }

        #endregion

        #region in menu
        public static void GetMyInvite()
        {
            instance.StartCoroutine(instance._GetMyInvite());
        }

        /// <summary>
        /// Fetches invites for the current PlayerID. JsonToValue.Null on the raw text chooses
        /// between filling the profile list and closing its loader. On a request error neither
        /// happens.
        /// </summary>
        IEnumerator _GetMyInvite()
        {
            WWWForm form = new WWWForm();

            form.AddField("id", PlayerSave.GetString("PlayerID", false));

            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/getListInvite.php?";
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error getting the my list invite: " + hs_post.error);
            }
            else
            {
                if (!JsonToValue.Null(hs_post.text))
                {
                    NetworkAsync.Profile.ProfilePlayerUI.instance.SetList(JsonMapper.ToObject(hs_post.text));
                }
                else
                {
                    NetworkAsync.Profile.ProfilePlayerUI.instance.CloseLoad();
                }
            }
        }

        public static void SetListInviteRemove(string idAlliance)
        {
            instance.StartCoroutine(instance._ListRemove(idAlliance));
        }
       
        /// <summary>
        /// Posts the player id and alliance id to setListInvite. Only a failure is handled, by
        /// logging; a success does nothing further here.
        /// </summary>
        public IEnumerator _ListRemove(string idAlliance)
        {
            WWWForm form = new WWWForm();

            form.AddField("id", PlayerSave.GetString("PlayerID", false));
            form.AddField("idAlliance", idAlliance);

            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/setListInvite.php?";
            WWW hs_blob = new WWW(USE, form);
            yield return hs_blob;
            if (hs_blob.error != null)
            {
                MyDebug.Log("There was an error getting the get list id enemy: " + hs_blob.error);
            }
        }
        #endregion

        #region ALLIANCE BANK
        public static void GetBank()
        {
            instance.StartCoroutine(instance._GetBank());
        }
        /// <summary>
        /// Reads PlayerAllianceID from PlayerSave, so it depends on an earlier create or join
        /// having stored it. After leaving, that key is an empty string and is sent as such.
        /// </summary>
        IEnumerator _GetBank()
        {       
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", PlayerSave.GetString("PlayerAllianceID", false));
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/getBank.php?";
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error get alliance bank: " + hs_post.error);
            }
            else
            {
                AllianceBank.instance.GetData(JsonMapper.ToObject(hs_post.text));
            }
        }

        /// <summary>
        /// Both arguments are turned into text with ToString before the coroutine starts, so a null
        /// argument throws here.
        /// </summary>
        public static void SetItemToBank(object nameItem, object numItem)
        {
            instance.StartCoroutine(instance._SetItemToBank(nameItem.ToString(), numItem.ToString()));
        }

        /// <summary>
        /// Shares setBank.php with _SetItemToBase. Here Take is "false" and there it is "true";
        /// only the latter sends idCell and idPlayerTake. The reply always goes straight to
        /// AllianceBank.GetData.
        /// </summary>
        IEnumerator _SetItemToBank(string nameItem, string numItem)
        {
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", PlayerSave.GetString("PlayerAllianceID", false));
            form.AddField("idPlayer", PlayerSave.GetString("PlayerID", false));
            form.AddField("idItem", nameItem);
            form.AddField("NumItem", numItem);
            form.AddField("Take", "false");
      
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/setBank.php?";
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error set item alliance bank: " + hs_post.error);
            }
            else
            {
                AllianceBank.instance.GetData(JsonMapper.ToObject(hs_post.text));
   
            }
        }

        /// <summary>
        /// idTake is sent as idPlayerTake, separately from the current player's id, which is sent
        /// as idPlayer.
        /// </summary>
        public static void SetItemToBase(string idTake, object nameItem, object idCell, object numItem)
        {
            instance.StartCoroutine(instance._SetItemToBase(idTake, nameItem.ToString(), idCell.ToString(), numItem.ToString() ));
        }
        IEnumerator _SetItemToBase(string idTake, string nameItem, string idCell, string numItem)
        {
            WWWForm form = new WWWForm();
            form.AddField("idAlliance", PlayerSave.GetString("PlayerAllianceID", false));
            form.AddField("idPlayer", PlayerSave.GetString("PlayerID", false));
            form.AddField("idCell", idCell);
            form.AddField("NumItem", numItem);
            form.AddField("idItem", nameItem);
            form.AddField("Take", "true");
            form.AddField("idPlayerTake", idTake);
            string USE = ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Alliance/setBank.php?";
            WWW hs_post = new WWW(USE, form);
            yield return hs_post;
            if (hs_post.error != null)
            {
                MyDebug.Log("There was an error set item alliance bank: " + hs_post.error);
            }
            else
            {
                JsonData reply = JsonMapper.ToObject(hs_post.text);
                // When JsonNull reports true for "not_score", the reply loads the bank and
                // CreateInBase follows. Otherwise NotScoreBank is shown and GetData receives null
                // instead of the reply.
                if (JsonToValue.JsonNull(reply, "not_score"))
                {
                    AllianceBank.instance.GetData(reply);
                    AllianceBank.instance.CreateInBase();
                }
                else
                {

                    UIMenu.PanelOk(LocalizationManager.GetWord("NotScoreBank"));
                    AllianceBank.instance.GetData(null);
                }

            }
        }
        #endregion
    }
}
