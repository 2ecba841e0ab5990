/*
 * Drives the alliance screen as a scene-wide singleton. It switches panels and labels on
 * AllianceUI.instatnce, holds the form state for creating or changing an alliance (type, minimum
 * value, icon, location and name check), and passes requests to static Alliance methods.
 * Membership is read from PlayerSave on each call, and an empty "PlayerAllianceID" picks the
 * find/create flow over the my-alliance flow. A request to a closed alliance stays in the
 * "Invate..." keys until GetInvateAlliance settles it. RemovePlayerId must run before the removal
 * confirm and RemoveYes, which read the stored player.
 */
using NetworkAsync.Chat;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Events;
using NetworkAsync.Profile;

namespace NetworkAsync.Alliance
{
    public class AllianceControll : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and used by other code to reach the component, so a later Awake in another
        /// copy overwrites it.
        /// </summary>
        public static AllianceControll instance;
        /// <summary>
        /// Cost shown on the create form and compared with the encrypted "Crypto" balance before
        /// creating; a smaller balance sends the player to the shop instead.
        /// </summary>
        public int cryptoCreate;
        /// <summary>
        /// Minimum "LevelPlayer" value that enables creation in OpenTypePanel.
        /// </summary>
        public int levelCreate;
        /// <summary>
        /// Icon number sent with create and change; the sprite shown is "UI/Alliance/" plus this
        /// number.
        /// </summary>
        int icon;
        /// <summary>
        /// Type selector position, cycled from 1 to 3 by SetType; 0 is only a start value that is
        /// incremented before use.
        /// </summary>
        int typeNum;
        /// <summary>
        /// Minimum value sent with create and change: 0, 50000, 100000, 200000 or 500000, picked
        /// from minInfoNum by SetMinInfo.
        /// </summary>
        int minInfo;
        int minInfoNum;
        /// <summary>
        /// Location code sent with the alliance data and also used as a flag sprite name; reset to
        /// "ALL" each time the screen opens.
        /// </summary>
        string nameLocation;
        /// <summary>
        /// "open", "close" or "invite", derived from typeNum.
        /// </summary>
        string type;
        /// <summary>
        /// Alliance shown in the details panel, used by JoinAlliance.
        /// </summary>
        string idAlliance;
        /// <summary>
        /// Player picked by RemovePlayerId, read by the confirm panel and RemoveYes.
        /// </summary>
        string idRemovePlayer;
        string nameRemovePlayer;
        [HideInInspector]
        public string nameAlliance;
        [HideInInspector]
        public string idCreator;
        /// <summary>
        /// True after MoreAlliance has shown details, so the next OpenTypePanel keeps the loaded
        /// list instead of fetching it again.
        /// </summary>
        bool more;
        [HideInInspector]
        public string nameTrue;
        [HideInInspector]
        public string typeAlliance;

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            // Every character typed into the name field passes through ValidateInput, which needs
            // AllianceUI.instatnce to exist by Start.
            AllianceUI.instatnce.inputName.onValidateInput += ValidateInput;
        }

        #region ButtonMenu
        //open panek alliance
        public void OpenAlliance(bool _open)
        {
            Analytics.CustomEvent("Open alliance", new Dictionary<string, object>());
            AllianceUI.instatnce.panelAlliance.SetActive(_open);
            IconUpdate(0);
            // typeNum and minInfoNum are set one step below the wanted position because SetType
            // and SetMinInfo increment before mapping. Here 0 becomes 1, which gives type "open"
            // and a minimum of 0.
            typeNum = 0;
            SetType(true);
            minInfoNum = 0;
            SetMinInfo(true);
            nameLocation = "ALL";

            //my alliance
            if (PlayerSave.GetString("PlayerAllianceID") != string.Empty)
            {
                // With an alliance, the bank is shown, the first tab is marked and the own
                // alliance's details are loaded. The settings tab is visible only when PlayerID
                // equals CreatorID.
                AllianceUI.instatnce.buttonBank.SetActive(true);
                Buttons(0);
                MyAlliance();
                AllianceUI.instatnce.allianceButtons[0].transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("AllianceUI_MyAlliance");
                AllianceUI.instatnce.allianceButtons[2].transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("AllianceUI_Setting");
                AllianceUI.instatnce.allianceButtons[2].gameObject.SetActive(PlayerSave.GetString("PlayerID") != PlayerSave.GetString("CreatorID") ? false : true);
            }
            else //you dont have alliance
            {
                // Without an alliance, the bank is hidden, the find panel opens with the location
                // list, the second tab is marked and the third tab becomes the create tab.
                AllianceUI.instatnce.buttonBank.SetActive(false);
                OpenTypePanel(true);
                Buttons(1);
                AllianceUI.instatnce.allianceButtons[2].transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("AllianceUI_Create");
                AllianceUI.instatnce.allianceButtons[2].gameObject.SetActive(true);
            }
            // Camera movement stays off while the screen is open; Close turns it back on.
            FallowCamera.move = false;
            // The "Panel" child on the first tab is shown only when the player has no alliance.
            AllianceUI.instatnce.allianceButtons[0].transform.Find("Panel").gameObject.SetActive(PlayerSave.GetString("PlayerAllianceID") == string.Empty);
        }

        //close alliance
        public void Close(AnimationMenu obj)
        {
            // Pairs with OpenAlliance and OpenPanel, which stop the camera; closing by another
            // path leaves FallowCamera.move false.
            obj.Close();
            FallowCamera.move = true;
        }

        //close more alliance
        public void PanelActive(bool _active)
        {
            AllianceUI.instatnce.panelMoreAlliance.SetActive(_active);
        }

        //open panel
        public void OpenPanel(GameObject obj)
        {
            obj.SetActive(true);
            FallowCamera.move = false;
        }

        //change active button
        public void Buttons(int num)
        {
            // Enables every tab, then disables the one at num so it reads as selected. Buttons(1)
            // leaves tabs 0 and 2 clickable; a num outside the array throws
            // IndexOutOfRangeException.
            for (int i = 0; i < AllianceUI.instatnce.allianceButtons.Length; i++)
            {
                AllianceUI.instatnce.allianceButtons[i].interactable = true;
            }
            AllianceUI.instatnce.allianceButtons[num].interactable = false;
        }
        #endregion

        #region NEW
        //type panel if true open find alliance
        public void OpenTypePanel(bool _open)
        {
            // true shows the find panel and hides create; false does the reverse, and both then
            // share the setup below.
            AllianceUI.instatnce.panelFind.SetActive(_open);
            AllianceUI.instatnce.panelGreate.SetActive(!_open);
            // The list is fetched by the player's "CountryCode" unless details were just shown and
            // the list is not empty; an empty list is always fetched. more is then cleared, so the
            // next call fetches again.
            if (AllianceUI.instatnce.panelList.Count == 0)
            {
                more = false;
            }
            if (!more)
            {
                Alliance.GetAlliance("Location", PlayerSave.GetString("CountryCode"), false);
            }
            more = false;
            AllianceUI.instatnce.buttonFindAlliance.interactable = false;
            AllianceUI.instatnce.inputFindName.text = string.Empty;
            AllianceUI.instatnce.allianceButtons[0].transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("AllianceUI_MyAlliance");
            Text tabLabel = AllianceUI.instatnce.allianceButtons[2].transform.Find("Text").GetComponent<Text>();
            Text createButtonLabel = AllianceUI.instatnce.buttonGreateAlliance.transform.Find("Text").GetComponent<Text>();
            // No alliance gives a blank create form with the button off until a name passes, and
            // the cost shown. Creation is enabled only at levelCreate or above: with levelCreate
            // 5, a LevelPlayer of 4 stays disabled.
            if (PlayerSave.GetString("PlayerAllianceID") == string.Empty)
            {

                tabLabel.text = LocalizationManager.GetWord("AllianceUI_Create");
                createButtonLabel.text = LocalizationManager.GetWord("AllianceUI_Create");
                AllianceUI.instatnce.inputName.gameObject.SetActive(true);
                AllianceUI.instatnce.nameGreateAlliance.gameObject.SetActive(false);
                AllianceUI.instatnce.buttonGreateAlliance.interactable = false;
                AllianceUI.instatnce.inputName.text = string.Empty;
                AllianceUI.instatnce.panelChange.SetActive(true);
                AllianceUI.instatnce.imgLoadChange.SetActive(false);
                AllianceUI.instatnce.buttonUsers.SetActive(false);//Setting
                AllianceUI.instatnce.buttonListUser.SetActive(false);
                AllianceUI.instatnce.cryptoCreate.gameObject.SetActive(true);
                AllianceUI.instatnce.cryptoCreate.text = cryptoCreate.ToString();
                AllianceUI.instatnce.ActiveCreate(PlayerSave.GetInt("LevelPlayer") >= levelCreate);
                AllianceUI.instatnce.needLevel.text = LocalizationManager.GetWord("NeedLevel") + " " + levelCreate.ToString();
            }
            else
            {
                // A member gets the same panel as a change form. The name is fixed and shown as
                // text, current data are requested with GetDataAlliance, and the user-list buttons
                // appear.
                tabLabel.text = LocalizationManager.GetWord("AllianceUI_Setting");
                createButtonLabel.text = LocalizationManager.GetWord("AllianceUI_Change");
                AllianceUI.instatnce.buttonGreateAlliance.interactable = true;
                AllianceUI.instatnce.nameGreateAlliance.gameObject.SetActive(true);
                AllianceUI.instatnce.inputName.gameObject.SetActive(false);
                Alliance.GetDataAlliance(PlayerSave.GetString("PlayerAllianceID"));
                AllianceUI.instatnce.buttonUsers.SetActive(true);//Setting
                AllianceUI.instatnce.buttonListUser.SetActive(true);
                AllianceUI.instatnce.allianceButtons[2].gameObject.SetActive(PlayerSave.GetString("PlayerID") != PlayerSave.GetString("CreatorID") ? false : true);
                AllianceUI.instatnce.cryptoCreate.gameObject.SetActive(false);
                AllianceUI.instatnce.ActiveCreate(true);

            }
            // Clears an earlier banned result so it cannot block the next name.
            nameTrue = "false";
            AllianceUI.instatnce.allianceButtons[0].transform.Find("Panel").gameObject.SetActive(PlayerSave.GetString("PlayerAllianceID") == string.Empty);
        }
        #endregion

        #region SetChanegeDataAlliance
        //change data For create new alliance
        public void ChangeDataCreate(string _type, string _minInfo)
        {
            // Maps stored values to positions one step below the target, because SetType and
            // SetMinInfo increment first. "close" sets typeNum 1, which becomes 2 and type
            // "close"; "200000" sets 3, which becomes 4 and 200000. An unknown value keeps the old
            // position and steps it forward.
            if (_type == "open") typeNum = 0;
            if (_type == "close") typeNum = 1;
            if (_type == "invite") typeNum = 2;
            SetType(true);
            if (_minInfo == "0") minInfoNum = 0;
            if (_minInfo == "50000") minInfoNum = 1;
            if (_minInfo == "100000") minInfoNum = 2;
            if (_minInfo == "200000") minInfoNum = 3;
            if (_minInfo == "500000") minInfoNum = 4;
            SetMinInfo(true);
        }
        #endregion

        #region CreateOrChangeAlliance
        //create alliance
        public void CreatAlliance()
        {
            // An empty "PlayerAllianceID" means create; otherwise the player's own alliance is
            // changed.
            if (PlayerSave.GetString("PlayerAllianceID") == string.Empty)
            //create
            {
                // With too little Crypto, the shop opens and the alliance screen closes without
                // sending anything.
                if (cryptoCreate > EncriptValue.GetInt("Crypto"))
                {
                    UIMenu.OpenShop(UIMenu.ShopPanel.Crypto);
                    AllianceUI.instatnce.panelAlliance.GetComponent<AnimationMenu>().Close();
                    return;
                }
                string _name = AllianceUI.instatnce.inputName.text;
                // Names under 3 characters, or flagged by the last banned check, are not sent.
                if (_name.Length < 3 || nameTrue == "true")
                {
                    print("Min 3 ");
                    return;
                }
                // Type, minimum, icon and location come from the selector fields. The name is sent
                // only on create, because change passes no name.
                Alliance.SetAlliance(_name, PlayerSave.GetString("PlayerID"), AllianceUI.instatnce.inputDescription.text, icon.ToString(), nameLocation, type, minInfo.ToString());
            }
            else//change
            {
                Alliance.ChangeAlliance(PlayerSave.GetString("PlayerAllianceID"), AllianceUI.instatnce.inputDescription.text, icon.ToString(), nameLocation, type, minInfo.ToString());
                Analytics.CustomEvent("Change alliance", new Dictionary<string, object>());
            }
        }

        //after create alliance
        public void PanelOkCreate()
        {
            // Shows the details panel, restarts the chat and saves before OpenAlliance rebuilds
            // the screen. OpenAlliance picks the my-alliance view only if PlayerSave already holds
            // the new ID.
            AllianceUI.instatnce.panelMoreAlliance.SetActive(true);
            MyDebug.Log("GREATE ALLIANCE OPEN NEW WINDOW");
            NetworkAsync.Chat.Chat.instance.Start();
            PlayerSaveFile.SaveFile();
            OpenAlliance(true);
            AllianceUI.OkPanelClose();
        }
        #endregion

        #region SetTypeAndMinInfo
        /// <summary>
        /// Hides the details panel and reopens the screen, which takes the no-alliance branch once
        /// "PlayerAllianceID" is empty; the save file is written last.
        /// </summary>
        public void LeaveAllianceOk()
        {
            AllianceUI.instatnce.panelMoreAlliance.SetActive(false);
            MyDebug.Log("LEave alliance");
            OpenAlliance(true);
            AllianceUI.OkPanelClose();
            PlayerSaveFile.SaveFile();
        }

        /// <summary>
        /// Steps typeNum around 1 to 3 and maps it as 1 "open", 2 "close", 3 "invite". Forward from
        /// 3 wraps to 1 and back from 1 wraps to 3; the label key is "TypeAllianceCreate_" plus the
        /// number.
        /// </summary>
        public void SetType(bool _plus)
        {
            if (_plus)
            {
                typeNum++;
                if (typeNum >= 4) typeNum = 1;
            }
            else
            {
                typeNum--;
                if (typeNum <= 0) typeNum = 3;
            }
            if (typeNum == 1) type = "open";
            if (typeNum == 2) type = "close";
            if (typeNum == 3) type = "invite";
            AllianceUI.instatnce.type.text = LocalizationManager.GetWord("TypeAllianceCreate_" + typeNum);
        }

        //set min join to create alliance
        public void SetMinInfo(bool _plus)
        {
            // Same loop over 1 to 5: forward from 5 gives 1 (minimum 0), and back from 1 gives 5
            // (500000). The value is shown as plain digits.
            if (_plus)
            {
                minInfoNum++;
                if (minInfoNum >= 6) minInfoNum = 1;
            }
            else
            {
                minInfoNum--;
                if (minInfoNum <= 0) minInfoNum = 5;
            }
            if (minInfoNum == 1) minInfo = 0;
            if (minInfoNum == 2) minInfo = 50000;
            if (minInfoNum == 3) minInfo = 100000;
            if (minInfoNum == 4) minInfo = 200000;
            if (minInfoNum == 5) minInfo = 500000;
            AllianceUI.instatnce.minInfo.text = minInfo.ToString();
        }
        #endregion

        #region SetIcon
        public void OpenSelectIcon(bool _open)
        {
            AllianceUI.instatnce.panelSelectIcon.SetActive(_open);
        }

        /// <summary>
        /// Unlike IconUpdate, this also stores the number that create and change send.
        /// </summary>
        public void SelectIcon(int _icon)
        {
            icon = _icon;
            IconUpdate(_icon);
        }

        /// <summary>
        /// Loads the sprite from Resources by number and leaves the icon field as it is.
        /// </summary>
        void IconUpdate(int _num) => AllianceUI.instatnce.imgIcon.sprite = Resources.Load<Sprite>("UI/Alliance/" + _num);

        /// <summary>
        /// int.Parse throws FormatException if _num is not a whole number.
        /// </summary>
        public void SetIcon(string _num)
        {
            icon = int.Parse(_num);
            AllianceUI.instatnce.imgIcon.sprite = Resources.Load<Sprite>("UI/Alliance/" + _num);
        }
        #endregion

        #region SetLocation
        //open panel for select location
        public void OpenSelectLocation(bool _open)
        {
            AllianceUI.instatnce.panelSelectLocation.SetActive(_open);
        }

        // get all location
        public void OpenNameLocation(Transform _obj)
        {
            // Calls GetLocation on each active ButtonLocation on this object or its children.
            ButtonLocation[] buttonLocation = GetComponentsInChildren<ButtonLocation>();
            for (int j = 0; j < buttonLocation.Length; j++)
            {
                buttonLocation[j].GetLocation();
            }
        }

        /// <summary>
        /// Stores the button's location code and shows the flag "UI/Flags/" plus that code;
        /// SetLocation does the same from a string.
        /// </summary>
        public void SelectLocation(ButtonLocation _button)
        {
            nameLocation = _button.nameLocation;
            AllianceUI.instatnce.imgLocation.sprite = Resources.Load<Sprite>("UI/Flags/" + nameLocation);
        }

        public void SetLocation(string _name)
        {
            nameLocation = _name;
            AllianceUI.instatnce.imgLocation.sprite = Resources.Load<Sprite>("UI/Flags/" + nameLocation);
        }
        #endregion

        #region MoreAlliance
        /// <summary>
        /// Requests details for _id and stores it with its name for JoinAlliance and the
        /// pending-request keys; the name is empty when left out. It then marks the first tab,
        /// hides find and create, and sets more so OpenTypePanel reuses the list.
        /// </summary>
        public void MoreAlliance(string _id, string _nameAlliance = "")
        {
            AllianceUI.instatnce.panelMoreAlliance.SetActive(true);
            // more panel
            Alliance.GetMoreAlliance(_id, false);
            idAlliance = _id;
            nameAlliance = _nameAlliance;

            Buttons(0);
            AllianceUI.instatnce.allianceButtons[0].transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("AllianceUI_MoreAlliance");
            AllianceUI.instatnce.allianceButtons[2].transform.Find("Text").GetComponent<Text>().text =
                LocalizationManager.GetWord(PlayerSave.GetString("PlayerAllianceID") != string.Empty ? "AllianceUI_Setting" : "AllianceUI_Create");
            AllianceUI.instatnce.panelFind.SetActive(false);
            AllianceUI.instatnce.panelGreate.SetActive(false);
            more = true;
        }

        /// <summary>
        /// Does nothing without an alliance; otherwise shows the own alliance through MoreAlliance
        /// and relabels the first tab.
        /// </summary>
        public void MyAlliance()
        {
            if (PlayerSave.GetString("PlayerAllianceID") != string.Empty)
            {
                MoreAlliance(PlayerSave.GetString("PlayerAllianceID"), PlayerSave.GetString("PlayerAllianceName"));
                Buttons(0);
                AllianceUI.instatnce.panelFind.SetActive(false);
                AllianceUI.instatnce.allianceButtons[0].transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("AllianceUI_MyAlliance");
                AllianceUI.instatnce.allianceButtons[0].transform.Find("Panel").gameObject.SetActive(false);
            }
        }
        #endregion

        #region FIND

        public void FindAlliance()
        {
            Alliance.GetAlliance("Name", AllianceUI.instatnce.inputFindName.text, true);
        }

        /// <summary>
        /// Search needs at least one character.
        /// </summary>
        public void ChangeNameFind()
        {
            AllianceUI.instatnce.buttonFindAlliance.interactable = AllianceUI.instatnce.inputFindName.text.Length >= 1 ? true : false;
        }

        /// <summary>
        /// Each edit starts a banned-name check, and the button uses the current nameTrue until
        /// GetNameBanned recomputes it from the result. In change mode the name field is hidden and
        /// the button stays enabled.
        /// </summary>
        public void ChangeNameCreateAlliance()
        {
            if (PlayerSave.GetString("PlayerAllianceID") == string.Empty)
            {
                Alliance.GetBanned(AllianceUI.instatnce.inputName.text);
                AllianceUI.instatnce.buttonGreateAlliance.interactable = AllianceUI.instatnce.inputName.text.Length >= 3 && nameTrue == "false" ? true : false;
            }
            else
            {
                AllianceUI.instatnce.buttonGreateAlliance.interactable = true;
            }
        }

        public void EndName()
        {
            print(AllianceUI.instatnce.inputName.text);
            Alliance.GetBanned(AllianceUI.instatnce.inputName.text);
        }

        /// <summary>
        /// Any value other than "false" blocks creation. With "false", the name "Abc" enables the
        /// button, but "Ab" does not.
        /// </summary>
        public void GetNameBanned(string x)
        {
            MyDebug.Log("Name banned: " + x);
            nameTrue = x;
            AllianceUI.instatnce.buttonGreateAlliance.interactable = AllianceUI.instatnce.inputName.text.Length >= 3 && nameTrue == "false" ? true : false;
        }
        #endregion

        #region Join/Leave
        public void OpenProfilePlayer(string _id)
        {
            ProfilePlayerUI.instance.OpenProfilePlayer(_id);
        }

        /// <summary>
        /// A stored request comes first. The button then calls SetRequest for that alliance with a
        /// third argument of 1, clears the pending keys and restores the join or request label,
        /// without joining.
        /// </summary>
        public void JoinAlliance()
        {
            #region invate user 
            if (PlayerSave.GetString("InvateAllianceID") != string.Empty)
            {
                Alliance.SetRequest(PlayerSave.GetString("InvateAllianceID"), PlayerSave.GetString("PlayerID"), 1);
                PlayerSave.SetString("InvateAllianceID", string.Empty);
                PlayerSave.SetString("InvateAllianceName", string.Empty);
                PlayerSave.SetString("InvateCreatorID", string.Empty);
                PlayerSaveFile.SaveFile();
                AllianceUI.instatnce.buttonJoin.transform.Find("Text").GetComponent<Text>().text =
                    typeAlliance == "close" ? LocalizationManager.GetWord("AllianceUI_Request") : LocalizationManager.GetWord("AllianceUI_Join");
                return;
            }
            #endregion

            // Open alliances are joined at once.
            if (typeAlliance == "open")
            {
                Alliance.JoinAlliance(idAlliance, PlayerSave.GetString("PlayerID"));
            }

            // A closed alliance gets a request, and its ID, name and creator are saved as pending.
            // The creator is the exception and joins directly.
            if (typeAlliance == "close" && PlayerSave.GetString("InvateAllianceID") == string.Empty)
            {
                if (PlayerSave.GetString("PlayerID") != idCreator)
                {
                    Alliance.SetRequest(idAlliance, PlayerSave.GetString("PlayerID"));
                    PlayerSave.SetString("InvateAllianceID", idAlliance);
                    PlayerSave.SetString("InvateAllianceName", nameAlliance);
                    PlayerSave.SetString("InvateCreatorID", idCreator);
                    PlayerSaveFile.SaveFile();
                    AllianceUI.instatnce.buttonJoin.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("AllianceUI_RemoveRequest");
                }
                else
                {
                    Alliance.JoinAlliance(idAlliance, PlayerSave.GetString("PlayerID"));
                }
            }

            // Invite type also joins directly here.
            if (typeAlliance == "invite")
            {
                Alliance.JoinAlliance(idAlliance, PlayerSave.GetString("PlayerID"));
            }
            // Logged for every call that reaches this point, including when only a request was
            // sent.
            Analytics.CustomEvent("Join alliance", new Dictionary<string, object>());
        }

        #region Join to alliance after send invate
        /// <summary>
        /// "1" means approved and "2" rejected; any other value does nothing.
        /// </summary>
        public void GetInvateAlliance(string value)
        {
            if (value == "1")
            {
                JoinedAllianceAfterInvate();
            }
            else if (value == "2")
            {
                RejectedAllianceAfterInvate();
            }
        }

        /// <summary>
        /// Moves the pending keys into the membership keys, so "PlayerAllianceID" and "CreatorID"
        /// now refer to the approving alliance. It then clears pending data, restarts the chat,
        /// resets the profile "InvateAlliance" flag and saves; the panel's view button runs
        /// OpenOkPanelAlliance.
        /// </summary>
        public void JoinedAllianceAfterInvate()
        {
            UIMenu.PanelOk(LocalizationManager.GetWord("AllianceUI_YourApproved"), false, OpenOkPanelAlliance, UIMenu.OkPanelClose, LocalizationManager.GetWord("AllianceUI_View"));
            PlayerSave.SetString("PlayerAllianceName", PlayerSave.GetString("InvateAllianceName"));
            PlayerSave.SetString("PlayerAllianceID", PlayerSave.GetString("InvateAllianceID"));
            PlayerSave.SetString("CreatorID", PlayerSave.GetString("InvateCreatorID"));

            PlayerSave.SetString("InvateAllianceID", string.Empty);
            PlayerSave.SetString("InvateAllianceName", string.Empty);
            PlayerSave.SetString("InvateCreatorID", string.Empty);
            NetworkAsync.Chat.Chat.instance.Start();
            ProfilePlayer.Set("InvateAlliance", "0");
            PlayerSaveFile.SaveFile();
            Analytics.CustomEvent("Join alliance after invite", new Dictionary<string, object>());
        }

        /// <summary>
        /// Clears pending data without touching membership, so a new request can be sent later.
        /// </summary>
        public void RejectedAllianceAfterInvate()
        {
            UIMenu.PanelOk(LocalizationManager.GetWord("AllianceUI_YourReject"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
            PlayerSave.SetString("InvateAllianceID", string.Empty);
            PlayerSave.SetString("InvateAllianceName", string.Empty);
            PlayerSave.SetString("InvateCreatorID", string.Empty);
            NetworkAsync.Chat.Chat.instance.Start();
            ProfilePlayer.Set("InvateAlliance", "0");
            PlayerSaveFile.SaveFile();
            Analytics.CustomEvent("Reject alliamce after invite", new Dictionary<string, object>());
        }

        /// <summary>
        /// Uses the ID stored by JoinedAllianceAfterInvate; no name is passed, so nameAlliance
        /// becomes empty.
        /// </summary>
        public void OpenOkPanelAlliance()
        {
            AllianceUI.instatnce.panelAlliance.SetActive(true);
            instance.MoreAlliance(PlayerSave.GetString("PlayerAllianceID"));
        }
        #endregion
        #region Leave
        /// <summary>
        /// The chat button is hidden right away, when the leave request is sent.
        /// </summary>
        public void ToLeaveAlliance()
        {
            Alliance.LeaveAlliance(PlayerSave.GetString("PlayerAllianceID"), PlayerSave.GetString("PlayerID"));
            UIChat.instance.buttonChat.SetActive(false);
        }
        #endregion
        #endregion

        #region RemoveOrJoin
        /// <summary>
        /// Opens the shared user list and loads members for removal; the list is fetched even when
        /// _open is false.
        /// </summary>
        public void OpenUsersRemove(bool _open)
        {
            AllianceUI.instatnce.panelListUsers.SetActive(_open);
            Alliance.GetListUsers(PlayerSave.GetString("PlayerAllianceID"), true);
            Analytics.CustomEvent("Open remove user from alliance", new Dictionary<string, object>());
        }
        /// <summary>
        /// Same panel, filled with join requests instead of members.
        /// </summary>
        public void OpenUserJoin(bool _open)
        {
            AllianceUI.instatnce.panelListUsers.SetActive(_open);
            Alliance.GetListToJoin(PlayerSave.GetString("PlayerAllianceID"));
            Analytics.CustomEvent("Open join user from request", new Dictionary<string, object>());
        }


        /// <summary>
        /// The label is "YourAreSure", a line break and nameRemovePlayer, so RemovePlayerId must
        /// run first.
        /// </summary>
        public void RemovePlayerSurePanel(bool _open)
        {
            AllianceUI.instatnce.panelRemoveUserSure.SetActive(_open);
            AllianceUI.instatnce.panelRemoveUserSure.transform.Find("Panel").transform.Find("TextLabel").gameObject.GetComponent<Text>().text =
                LocalizationManager.GetWord("YourAreSure") + System.Environment.NewLine + nameRemovePlayer;
        }

        /// <summary>
        /// Stores the target for the confirm panel and RemoveYes; nothing is sent yet.
        /// </summary>
        public void RemovePlayerId(string _idRemove, string _namePlayer)
        {
            idRemovePlayer = _idRemove;
            nameRemovePlayer = _namePlayer;
        }

        /// <summary>
        /// Removes the stored player from the player's own alliance.
        /// </summary>
        public void RemoveYes()
        {
            Alliance.RemoveUserAlliance(PlayerSave.GetString("PlayerAllianceID"), idRemovePlayer, nameRemovePlayer);
            Analytics.CustomEvent("Remove user frrom alliance", new Dictionary<string, object>());
        }
        #endregion
        #region SOUND
        public void PlayButton()
        {
            AudioManager.Play("Button");
        }
        #endregion

        #region Validate

        /// <summary>
        /// Counts matches and reports whether there is at least one; empty text gives false.
        /// </summary>
        bool CheckChar(string _text, char _char)
        {
            int i = 0;
            for (int j = 0; j < _text.Length; j++)
            {
                if (_text[j] == _char)
                {
                    i++;
                }
            }
            return i > 0;
        }

        /// <summary>
        /// Returning '\0' makes the input field drop the character, so the listed symbols are
        /// always refused. Space, '-' and '_' match themselves only when the name already holds
        /// one; otherwise they are compared with '+', which is refused anyway, so only the first of
        /// each gets in. The check reads inputName.text, not the text argument: after "My Team",
        /// another space is dropped, but '-' is still accepted.
        /// </summary>
        public char ValidateInput(string text, int charIndex, char addedChar)
        {
            char newChar = addedChar;

            if (
            newChar == '*' ||
            newChar == '!' ||
            newChar == '@' ||
            newChar == '#' ||
            newChar == '$' ||
            newChar == ';' ||
            newChar == ':' ||
            newChar == '%' ||
            newChar == '&' ||
            newChar == '^' ||
            newChar == '?' ||
            newChar == ',' ||
            newChar == '{' ||
            newChar == '=' ||
            newChar == '+' ||
            newChar == '(' ||
            newChar == ')' ||
            newChar == '}' ||
            newChar == '[' ||
            newChar == ']' ||
            newChar == '|' ||
            newChar == '/' ||
            newChar == '.' ||
            newChar == '"' ||
            newChar == '№' ||
            newChar == '<' ||
            newChar == '>' ||
            newChar == (CheckChar(AllianceUI.instatnce.inputName.text, ' ') ? ' ' : '+') ||
            newChar == (CheckChar(AllianceUI.instatnce.inputName.text, '-') ? '-' : '+') ||
            newChar == (CheckChar(AllianceUI.instatnce.inputName.text, '_') ? '_' : '+')
             )
                newChar = '\0';
            return newChar;
        }
        #endregion
    }
}
