/*
 * Runs the alliance bank screen. Open hides the panels behind a loading image and asks for the
 * bank through Alliance.GetBank; GetData later fills the local player's panel and one new panel
 * for each other member from the returned JSON. Clicking a local inventory item (ClickItemBase)
 * sets up a put, and clicking an item in another member's container (ClickItem) sets up a take and
 * records its cell and owner. Take or Put opens a quantity panel, NextItem changes the amount, and
 * Yes sends the request. The chosen and maximum counts are kept in EncriptValue as
 * "BankNumberItem" and "BankNumber", and the server flag set by Take or Put decides which request
 * Yes sends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using NetworkAsync.Alliance;

public class AllianceBank : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened bank is the one item entries call back into.
    /// </summary>
    public static AllianceBank instance;

    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private GameObject otherPanel;
    [SerializeField]
    private GameObject panelPlayer;
    [SerializeField]
    private GameObject panelOtherPlayer;
    [SerializeField]
    private GameObject imgLoad;
    [SerializeField]
    private GameObject imgSelect;

    [SerializeField]
    private AllianceBankPanel playerPanelBank;
    [SerializeField]
    private ScrollRect scroll;

    [SerializeField]
    private Transform parent;

    [SerializeField]
    private GameObject butPut;
    [SerializeField]
    private GameObject butTake;

    private Inventary inventary;

    [SerializeField]
    private GameObject panelSureNumber;
    [SerializeField]
    private Text textNumber;

    /// <summary>
    /// Written by both click handlers and read by Take, Put, Yes, NextItem and CreateInBase, so it
    /// always refers to the last clicked item.
    /// </summary>
    private string nameItem;

    /// <summary>
    /// True after Take and false after Put; Yes uses it to choose between taking from a member and
    /// putting into the bank.
    /// </summary>
    private bool server;

    /// <summary>
    /// Taken from the local player's "score_take". It keeps its old value when the data has no
    /// entry for the local player, and Yes refuses a take while it is zero or less.
    /// </summary>
    private float bankPoints;

    /// <summary>
    /// Set only by ClickItem and passed to Alliance.SetItemToBase when a take is confirmed.
    /// </summary>
    private int idCell;
    private string idPlayerTake;

    //All items
    public Dictionary<string, GameObject> listItem = new Dictionary<string, GameObject>();

    //All panel players
    private List<GameObject> objPanels = new List<GameObject>();

    /// <summary>
    /// The prefab is loaded from Resources on the first non-empty GetData and reused after that.
    /// </summary>
    private GameObject objPanelPlayer;

    /// <summary>
    /// Put refuses once the local panel reports this many used cells, for example 30 of 30.
    /// </summary>
    public int maxCell = 30;

    private void Awake() {
        instance = this;
    }

    public void SetPanel(bool value) {
        panel.SetActive(value);
        otherPanel.SetActive(!value);
    }

    /// <summary>
    /// Shows the loading state before the request is sent; GetData later turns the panels back on.
    /// </summary>
    public void Open(Inventary inventary) {
        SetSelectDefault(parent);
        SetActivePanel(false);
        Alliance.GetBank();
        this.inventary = inventary;
    }

    public void GetData(JsonData jd) {
        // With null data the loading state ends but the earlier member panels stay in place.
        if(jd == null) {
            SetActivePanel(true);
            return;
        }

        // Old member panels are destroyed before the rebuild, so repeated calls do not stack
        // duplicates.
        ClearObjPanels();

        SetActivePanel(true);

        // jd is keyed by player id, and each entry holds at least "name". The local player's entry
        // may also hold "score_take".
        if(jd.Count != 0) {
            if(JsonToValue.JsonNull(jd, PlayerSave.GetString("PlayerID")))
                playerPanelBank.Set(PlayerSave.GetString("PlayerID"), NetworkAsync.Profile.ProfilePlayer.namePlayer);
            else
            {
                playerPanelBank.Set(jd, PlayerSave.GetString("PlayerID"), NetworkAsync.Profile.ProfilePlayer.namePlayer);
                bankPoints = float.Parse(jd[PlayerSave.GetString("PlayerID")]["score_take"].ToString());
            }
            if(objPanelPlayer == null)
                objPanelPlayer = Resources.Load("UI/PanelPlayerBank") as GameObject;

            // The local player is skipped because that player has its own fixed panel. For keys
            // {A, me, B}, two panels are created, for A and then B.
            List<string> key = new List<string>(jd.Keys);
            for(int i = 0; i < jd.Count; i++) {
                if(key[i] != PlayerSave.GetString("PlayerID")) {
                    GameObject obj = Instantiate(objPanelPlayer, parent);
                    obj.GetComponent<AllianceBankPanel>().Set(jd, key[i], jd[key[i]]["name"].ToString());
                    objPanels.Add(obj);
                }
            }
        } else
            playerPanelBank.Set(PlayerSave.GetString("PlayerID"), NetworkAsync.Profile.ProfilePlayer.namePlayer);

        // Waits until the end of the frame so the scroll-to-top is applied after the new panels
        // have been added.
        StartCoroutine(_scroll());
    }

    IEnumerator _scroll() {
        yield return new WaitForEndOfFrame();
        scroll.verticalNormalizedPosition = 1;
    }

    //Player click item array array in base
    public void ClickItemBase(string nameItem, int number, Inventary inventary) {
        // Shows Put and hides Take, except for "Item10", where both stay hidden. The stack size
        // becomes the maximum amount.
        SetPutButton(true, nameItem);
        this.inventary = inventary;
        SetSelectDefault(parent);
        EncriptValue.SetInt("BankNumber", number);
        this.nameItem = nameItem;
    }

    //Container array of other players 
    public void ClickItem(Transform parent, string nameItem, int number, int idCell, string idPlayerTake) {
        // Moves the highlight onto the clicked entry and clears the inventory's own selection and
        // buttons, so only Take remains usable.
        SetSelect(parent);
        SetPutButton(false);
        inventary.SetSelectDefault();
        EncriptValue.SetInt("BankNumber", number);
        this.nameItem = nameItem;
        this.idCell = idCell;
        this.idPlayerTake = idPlayerTake;
        inventary.SetButtons(false);
    }

    public void Take() {
        // The five listed items always move as a whole, with their full count. Other items start
        // at 0 and are raised with NextItem.
        if(nameItem == "Item20" || nameItem == "Item11" || nameItem == "Item12" || nameItem == "Item13" || nameItem == "Item14")
            EncriptValue.SetInt("BankNumberItem", EncriptValue.GetInt("BankNumber"));
        else
            EncriptValue.SetInt("BankNumberItem", 0);
        PanelSure();
        server = true;
    }

    public void Put() {
        // Refuses a put into a full bank before the quantity panel opens.
        if(playerPanelBank.CountCell() >= maxCell) {
            UIMenu.PanelOk(LocalizationManager.GetWord("NotCellBank"));
            return;
        }
        if(nameItem == "Item20" || nameItem == "Item11" || nameItem == "Item12" || nameItem == "Item13" || nameItem == "Item14")
            EncriptValue.SetInt("BankNumberItem", EncriptValue.GetInt("BankNumber"));
        else
            EncriptValue.SetInt("BankNumberItem", 0);
        PanelSure();
        server = false;
    }

    /// <summary>
    /// For a take the checks run in this order: a free inventory cell, then an amount above zero,
    /// then bank points above zero. A zero amount returns silently and leaves the panel open.
    /// </summary>
    public void Yes() {
        if(!inventary.ChecFreeCell() && server) {
            UIMenu.PanelOk(LocalizationManager.GetWord("NotFreeCell"));
            return;
        }
        if(EncriptValue.GetInt("BankNumberItem") <= 0) {
            return;
        }
        if(bankPoints <= 0 && server) {
            UIMenu.PanelOk(LocalizationManager.GetWord("NotScoreBank"));
            return;
        }
        // Closes the panel and returns to the loading state until the bank reloads.
        panelSureNumber.GetComponent<AnimationMenu>().Close();
        SetActivePanel(false);
        SetSelectDefault(parent);
        if(server) {
            Alliance.SetItemToBase(idPlayerTake, nameItem, idCell, EncriptValue.GetInt("BankNumberItem"));
        } else {
            Alliance.SetItemToBank(nameItem, EncriptValue.GetInt("BankNumberItem"));
            // A put removes the items from the inventory at once. The listed items count as a
            // single entry, so putting 3 of a stack of 5 removes 3, but one of those items removes
            // 1.
            if(nameItem == "Item20" || nameItem == "Item11" || nameItem == "Item12" || nameItem == "Item13" || nameItem == "Item14")
                inventary.RemoveFromInventory(1);
            else
                inventary.RemoveFromInventory(EncriptValue.GetInt("BankNumberItem"));
        }
    }

    /// <summary>
    /// Creates the taken item using nameItem and the amount from the last Yes, so it has to run
    /// before another click replaces them.
    /// </summary>
    public void CreateInBase() {
        inventary.CreateItem(nameItem, EncriptValue.GetInt("BankNumberItem"), true);
        inventary._Start();
    }

    public void NextItem(bool value) {
        // The listed items have a fixed amount, so the arrows do nothing for them.
        if(nameItem == "Item20" || nameItem == "Item11" || nameItem == "Item12" || nameItem == "Item13" || nameItem == "Item14")
            return;

        if(value) {
            // Keeps the amount between 0 and BankNumber. With 5/5, pressing up again leaves it at
            // 5.
            if(EncriptValue.GetInt("BankNumberItem") < EncriptValue.GetInt("BankNumber"))
                EncriptValue.AddInt("BankNumberItem", 1);
            textNumber.text = (EncriptValue.GetInt("BankNumberItem")).ToString() + "/" + (EncriptValue.GetInt("BankNumber")).ToString();
        } else {
            if(EncriptValue.GetInt("BankNumberItem") > 0)
                EncriptValue.MinusInt("BankNumberItem", 1);
            textNumber.text = (EncriptValue.GetInt("BankNumberItem")).ToString() + "/" + (EncriptValue.GetInt("BankNumber")).ToString();
        }
    }

    private void PanelSure() {
		panelSureNumber.SetActive(true);
		// The listed items show "1/1" even though the stored amount is their full count.
		if(nameItem == "Item20" || nameItem == "Item11" || nameItem == "Item12" || nameItem == "Item13" || nameItem == "Item14")
			textNumber.text = (1).ToString() + "/" + (1).ToString();
		else
			textNumber.text = (EncriptValue.GetInt("BankNumberItem")).ToString() + "/" + (EncriptValue.GetInt("BankNumber")).ToString();
    }

    private void SetPutButton( bool value, string _nameItem )
    {
		if(_nameItem != "Item10") {
			butPut.SetActive(value);
			butTake.SetActive(!value);
		} else {
			butPut.SetActive(false);
			butTake.SetActive(!value);
		}
    }

    private void SetPutButton( bool value )
    {
        butPut.SetActive( value );
        butTake.SetActive( !value );
    }

    private void SetSelect( Transform _p )
    {
        imgSelect.SetActive( true );
        imgSelect.transform.SetParent( _p );
        imgSelect.transform.localPosition = Vector2.zero;
    }

    /// <summary>
    /// Hides the highlight and parents it back under the parent field whatever transform is passed
    /// in.
    /// </summary>
    private void SetSelectDefault( Transform _p )
    {
        imgSelect.SetActive( false );
        imgSelect.transform.SetParent( parent );
    }

    /// <summary>
    /// Hides both action buttons either way, so only a later click can show one again.
    /// </summary>
    private void SetActivePanel( bool value )
    {
        panelPlayer.SetActive( value );
        panelOtherPlayer.SetActive( value );
        imgLoad.SetActive( !value );
        butTake.SetActive( false );
        butPut.SetActive( false );
    }

    private void ClearObjPanels() {
        for(int i = 0; i < objPanels.Count; i++)
            Destroy(objPanels[i]);
        objPanels.Clear();
    }
}
