/*
 * Runs the black market shop UI: tab switching, a buy dialog prepared by OpenBuy and settled by
 * Buy, and delivery of the bought item in Finish. The saved integer ShippingUpdate is the shared
 * state. It holds the itemList index of the card being shipped, or -1 when nothing is in transit,
 * and Start, Buy, GetMinutes, GetTime and Finish all read it. A purchase with a shipping time
 * stores that index and starts a server timer, while one without finishes after a short coroutine
 * delay. ShipingBuy lets the player pay gold to end a shipment early, priced by goldToEnd from the
 * minutes last passed to GetMinutes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class BlackMarcket : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake, so it can be used by other scripts from their Start onward.
    /// </summary>
    public static BlackMarcket instance;

    /// <summary>
    /// The selected TypeShop decides how OpenBuy checks a purchase and how Finish delivers it.
    /// Warehouse items are saved under the member's name, so renaming a member changes what saved
    /// data matches.
    /// </summary>
    public enum   TypeShop { Grenade_Sound, Grenade_Combat, Grenade_Scan, Grenade_Electro, Anihilator, Invisible, ControlConsole, CameraConsole, Server, Generator, Camera, Laser, Turret, Enemy, Drone, Barrel_Explosion, DroneGun, EnemyGun, ShieldBase, FirstAidKit, Velcro, Pillar, FlashData  }
    private TypeShop _typeShop;

    [SerializeField]private GameObject panelMoreItem;
    [SerializeField]private GameObject panelBuy;
    [SerializeField]private Button buttonBuyExpander;
    [HideInInspector]public GameObject imgLoad;

    public GameObject panelOne;

    /// <summary>
    /// numberItem is the quantity chosen for stackable items. price is what Buy charges in Crypto:
    /// the unit price, or priceItem times numberItem on the quantity panel.
    /// </summary>
    int numberItem;
    int priceItem;
    int price;
    /// <summary>
    /// A timeShipping of 0 means instant delivery. goldShipping is the gold price for ShieldBase
    /// and FlashData, and it is the divisor for the shipping rate saved in Buy.
    /// </summary>
    int timeShipping;
    int goldEnd;
    int goldShipping;

    [SerializeField]private Text numberText;
    [SerializeField]private Text nameBuy;

    /// <summary>
    /// Remaining minutes of the current shipment, changed only by GetMinutes and read by goldToEnd.
    /// </summary>
    float minuteToEnd;

    /// <summary>
    /// Card currently being bought, set by OpenBuy or ShipingBuy and used by Buy, UpdateItem and
    /// the message in Finish.
    /// </summary>
    ItemBlackMarcket item;

    [SerializeField]private Inventary inventary;

    /// <summary>
    /// Both names must be set through SetNameItem and SetNameInventaryItem before NextNumber or
    /// BuyExpander runs, because those build cell lookups and save keys from them.
    /// </summary>
    string nameInventaryItem;
    string nameItem;

    /// <summary>
    /// Order matters: a card's index in this list is what ShippingUpdate and the NameItemBM profile
    /// field store.
    /// </summary>
    public List<ItemBlackMarcket> itemList = new List<ItemBlackMarcket>();

    [Space(15)][Header("Call reference")]
    public Transform panelReference;

    [HideInInspector]public bool drag;

    [Space(20)]

    [SerializeField]private GameObject[] panelsType;
    [SerializeField]private ItemBM[] itemBM;
    [SerializeField]private Button[] buttonsType;
    [SerializeField]private ScrollRect[] scroll;

    /// <summary>
    /// Parallel arrays for the drone gun sub-tabs, indexed by the value passed to OpenDroneGun.
    /// </summary>
    [SerializeField]private GameObject[] panelDroneGun;
    [SerializeField]private ItemBM[] itemDroneGun;
    [SerializeField]private Button[] buttonDroneGun;
    [SerializeField]private ScrollRect[] scrolDroneGun;

    /// <summary>
    /// Wraps one tab's cards so an array of card lists can be serialized in the inspector.
    /// </summary>
    [System.Serializable]public class ItemBM{
        public ItemBlackMarcket[] item;
    }

    void Awake() {
        instance = this;
    }

    void Start () {
        panelReference.gameObject.SetActive(false);

        // After a reload with a shipment in progress, the card at the saved index gets
        // AllCloseButton(true) again, the same call Buy makes when shipping starts.
        if(PlayerSave.GetInt("ShippingUpdate") != -1){
            itemList[PlayerSave.GetInt("ShippingUpdate")].AllCloseButton(true);
            MyDebug.Log("Shippnig start " + PlayerSave.GetInt("ShippingUpdate"));
        }
    }

    public void Open(){
        OpenType(0);
        Analytics.CustomEvent("Open black marcket", new Dictionary<string, object>{});
    }

    /// <summary>
    /// Shows only the chosen tab, scrolls it to the top (1 is the top of a vertical ScrollRect),
    /// refreshes its cards and disables that tab's own button.
    /// </summary>
    public void OpenType(int value){
        for(int i = 0; i < panelsType.Length; i++){
            panelsType[i].SetActive(false);
        }
        panelsType[value].SetActive(true);
        scroll[value].verticalNormalizedPosition = 1;

        for (int i = 0; i < itemBM[value].item.Length; i++) {
            itemBM[value].item[i].Open();
        }

        for(int i = 0; i < buttonsType.Length; i++){
            buttonsType[i].interactable = true;
        }
        buttonsType[value].interactable = false;
    }

    public void Close(){
        
    }

    /// <summary>
    /// Same tab logic as OpenType, applied to the drone gun sub-panels.
    /// </summary>
    public void OpenDroneGun(int value){
        for(int i = 0; i < panelDroneGun.Length; i++){
            panelDroneGun[i].SetActive(false);
        }
        panelDroneGun[value].SetActive(true);
        scrolDroneGun[value].verticalNormalizedPosition = 1;

        for (int i = 0; i < itemDroneGun[value].item.Length; i++) {
            itemDroneGun[value].item[i].Open();
        }

        for(int i = 0; i < buttonDroneGun.Length; i++){
            buttonDroneGun[i].interactable = true;
        }
        buttonDroneGun[value].interactable = false;
    }

    /// <summary>
    /// There are three check paths: stackable consumables, DroneGun, and every other type as
    /// warehouse furniture. A failed check shows a message and returns before panelBuy opens and
    /// before the fields at the end are stored.
    /// </summary>
    public void OpenBuy(TypeShop _type, int priceBuy, int gold, string _name, int _time, GameObject img, ItemBlackMarcket _item) {
        _typeShop = _type;
        MyDebug.Log("Type: " + _type);
        if (_typeShop == TypeShop.Grenade_Sound || _typeShop == TypeShop.Grenade_Combat || _typeShop == TypeShop.Grenade_Scan || _typeShop == TypeShop.Grenade_Electro || _typeShop == TypeShop.Anihilator || _typeShop == TypeShop.Invisible || _typeShop == TypeShop.FirstAidKit) {
            panelMoreItem.SetActive(true);
            panelOne        .SetActive(false);
            // Quantity starts at zero, so the buy button stays disabled until NextNumber raises
            // it.
            numberItem = 0;
            numberText.text   = numberItem.ToString();
            buttonBuyExpander.interactable = numberItem > 0;

            // The quantity panel is already shown at this point, but panelBuy stays closed when
            // the inventory has no free cell.
            if(!inventary.ChecFreeCell()){
                buttonBuyExpander.interactable = false;
                UIMenu.PanelOk(LocalizationManager.GetWord("FullInventaryBase"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
                return;
            }
        }else if(_typeShop == TypeShop.DroneGun ){
            if(!inventary.ChecFreeCell()){
                buttonBuyExpander.interactable = false;
                UIMenu.PanelOk(LocalizationManager.GetWord("FullInventaryBase"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
                return;
            }
            panelMoreItem.SetActive(false);
            panelOne        .SetActive(true);
            price = priceBuy;
        } else{
            buttonBuyExpander.interactable = true;

            // Counts occupied warehouse slots. At 10 or more the purchase is refused, whatever
            // maxWarehouse is.
            int number = 0;
            for(int i = 0; i < CreateFurniture.maxWarehouse; i++){
                if(PlayerSave.GetString("TypeFurniture_" + i) != string.Empty){
                    number++;
                }
            }

            if(number >= 10){
                UIMenu.PanelOk(LocalizationManager.GetWord("BM_FullWerehouse"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
                return;
            }

            panelMoreItem.SetActive(false);
            panelOne        .SetActive(true);
            price = priceBuy;
        }

        panelBuy.SetActive(true);

        // priceItem keeps the unit price so NextNumber and BackNumber can recompute price. On the
        // quantity path, price itself is set only there.
        priceItem = priceBuy;

        nameBuy.text = _name;
        timeShipping = _time;
        imgLoad = img;
        item = _item;
        goldShipping = gold;
    }

    public void Buy(){
        // A shipment in progress blocks every purchase, including the gold ones below.
        if (PlayerSave.GetInt("ShippingUpdate") != -1) {
            UIMenu.PanelOk(LocalizationManager.GetWord("BM_ShippingProduct"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
            panelOne.transform.parent.transform.parent.GetComponent<AnimationMenu>().Close();
            return;
        }

        // ShieldBase and FlashData are paid in gold and delivered at once, skipping shipping and
        // the Crypto check.
        if (item.type == TypeShop.ShieldBase) {
            if (goldShipping > EncriptValue.GetInt("Gold")) {
                UIMenu.OpenShop(UIMenu.ShopPanel.Gold);
                return;
            } else {
                EncriptValue.MinusInt("Gold", goldShipping);
                UIMenu.GetGold();
                UIMenu.instance.SetGold();

                Shield.instance.SetShiled("30", true);
                panelOne.transform.parent.transform.parent.GetComponent<AnimationMenu>().Close();
                Analytics.CustomEvent("Buy shield base", new Dictionary<string, object>{});
                UIMenu.PanelOk(LocalizationManager.GetWord("BM_ShippingBase"));
                return;
            }
        }

        if (item.type == TypeShop.FlashData) {
            if (goldShipping > EncriptValue.GetInt("Gold")) {
                UIMenu.OpenShop(UIMenu.ShopPanel.Gold);
                return;
            } else {
                EncriptValue.MinusInt("Gold", goldShipping);
                UIMenu.GetGold();
                UIMenu.instance.SetGold();

                inventary.CreateItem("Item20", 256);
                panelOne.transform.parent.transform.parent.GetComponent<AnimationMenu>().Close();
                Analytics.CustomEvent("Buy flash data", new Dictionary<string, object>{});
                UIMenu.PanelOk(LocalizationManager.GetWord("BM_ShippingBase"));
                return;
            }
        }

        // All other types are paid in Crypto using price.
        if (price > EncriptValue.GetInt("Crypto")) {
            UIMenu.OpenShop(UIMenu.ShopPanel.Crypto);
        } else {
            panelOne.transform.parent.transform.parent.GetComponent<AnimationMenu>().Close();

            EncriptValue.MinusInt("Crypto", price);
            UIMenu.GetCrypto();
            UIMenu.instance.SetCrypto();
            TutorialMainMenu.instance.CloseBuyControl();
            // A non-zero time starts a shipment: the card index is saved in ShippingUpdate and a
            // server timer is set. Delivery happens in a later Finish call.
            if(timeShipping != 0){
                imgLoad.SetActive(true);
                item.AllCloseButton(true);
                if(itemList.IndexOf(item) == -1){
                    Debug.LogError("Card black marcket not add to _ItemList_");
                }
                PlayerSave.SetInt("ShippingUpdate", itemList.IndexOf(item));
                MyDebug.Log("Shiping update: " + itemList.IndexOf(item));
                // Saves time units per gold coin for goldToEnd. For example, a time of 60 with a
                // gold price of 30 stores 2.
                PlayerSave.SetFloat("DeltaToEndShipping", (float)timeShipping/(float)goldShipping);
                ServerTimer.Set(PlayerSave.GetString("PlayerID"), timeShipping, ServerTimer.Type.BlackMarcket);
                NetworkAsync.Profile.ProfilePlayer.Set("NameItemBM", itemList.IndexOf(item).ToString(), string.Empty);

                PlayerSaveFile.SaveFile();
            } else {
                // Instant delivery: ShippingUpdate is still -1 here, so Finish takes its stackable
                // branch and fills the inventory through BuyExpander.
                StartCoroutine(_Finish());
            }
        

            Analytics.CustomEvent("Buy black marcket: " + _typeShop, new Dictionary<string, object>{});
        }
    }

    /// <summary>
    /// Pays gold to complete the current shipment at once. ShieldBase and FlashData return early
    /// because they are never shipped.
    /// </summary>
    public void ShipingBuy(ItemBlackMarcket _item){
        item = _item;
        if(item != null){
            if(item.type == TypeShop.ShieldBase || item.type == TypeShop.FlashData){
                return;
            }
        }

        // goldToEnd relies on minuteToEnd from the last GetMinutes call.
        goldEnd = goldToEnd();
        if(goldEnd > EncriptValue.GetInt("Gold")){
            UIMenu.OpenShop(UIMenu.ShopPanel.Gold);
        }else{
            EncriptValue.MinusInt("Gold", goldEnd);
            UIMenu.GetGold();
            UIMenu.instance.SetGold();

            StartCoroutine(_Finish());
            Analytics.CustomEvent("Shipping gold black marcket", new Dictionary<string, object>{});
        }
    }

    public void NextNumber () {    
        // The count rises by one per press, capped by the amount CheckInFreeCell reports for this
        // item.
        if(numberItem < inventary.CheckInFreeCell(nameItem, nameInventaryItem)){
            numberItem++;
        }
        numberText.text   = numberItem.ToString();
        price = priceItem * numberItem;
        buttonBuyExpander.interactable = numberItem > 0;
    }

    public void BackNumber () {    
        // The count never goes below zero, and zero disables the buy button.
        if(numberItem > 0){
            numberItem--;
        }
        numberText.text   = numberItem.ToString();
        price = priceItem * numberItem;
        buttonBuyExpander.interactable = numberItem > 0;
    }

    public void SetNameItem(string _name){
        nameItem = _name;
    }

    public void SetNameInventaryItem(string _name){
        nameInventaryItem = _name;
    }

    /// <summary>
    /// Besides storing the minutes, this refreshes the skip cost shown in text slot 1 of the
    /// shipping card. GetTime fills slot 2 the same way.
    /// </summary>
    public void GetMinutes(float min){
        minuteToEnd = min;
        if(PlayerSave.GetInt("ShippingUpdate") != -1){
            itemList[PlayerSave.GetInt("ShippingUpdate")]._text[1].text = goldToEnd().ToString();
        }
    }

    public void GetTime(string _time){
        if(PlayerSave.GetInt("ShippingUpdate") != -1){
            itemList[PlayerSave.GetInt("ShippingUpdate")]._text[2].text = _time;
        }
    }

    /// <summary>
    /// Converts remaining minutes to gold, rounding down, with a floor of 1. With 9 minutes left
    /// and a saved ratio of 2, cost is (9 + 1) / 2 = 5. With 0.5 minutes, (0.5 + 1) / 2 = 0.75
    /// truncates to 0 and is raised to 1.
    /// </summary>
    int goldToEnd(){
        int cost = 0;
        if(minuteToEnd <= 0){
            cost = 1;
        }else{
            cost = (int)((minuteToEnd + 1) / PlayerSave.GetFloat("DeltaToEndShipping"));
        }

        if(cost <= 0){
            cost = 1;
        }

        return cost;
    }

    public void UpdateItem(){
        // Does nothing until OpenBuy or ShipingBuy has set item.
        if(item != null){
            item.Open(); 
        }
    }

    /// <summary>
    /// For EnemyGun, the first enemy's gun is read before every enemy is re-armed with the card's
    /// gun, so typeGun and levelGun hold the replaced gun. After this card is reopened, every
    /// EnemyGun card matching that replaced gun is reopened too. For other types both stay 0, so
    /// EnemyGun cards with gun 0 and level 0 are the ones reopened.
    /// </summary>
    public void InstalGun(ItemBlackMarcket _item){
        int typeGun = 0;
        int levelGun = 0;

        if(_item.type == TypeShop.EnemyGun){
            if(ControlGame.instance.enemyController.Count > 0){
                typeGun = ControlGame.instance.enemyController[0].typeGun;
                levelGun = ControlGame.instance.enemyController[0].levelGun;
            }else{
                // With no enemies in the scene, nothing changes and no card is refreshed.
                UIMenu.PanelOk(LocalizationManager.GetWord("NotSceneEnemy"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok"); 
                return;
            }

            for (int i = 0; i < ControlGame.instance.enemyController.Count; i++) {
                ControlGame.instance.enemyController[i].typeGun = _item.typeGun;
                ControlGame.instance.enemyController[i].levelGun = _item.levelGun;
                ControlGame.instance.enemyController[i].SpawnRiffle();
            }

            UIMenu.PanelOk(LocalizationManager.GetWord("BM_GunEnemyInstal"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");

            SaveLoadMenu.SaveBase();
        }

        _item.AllCloseButton(false);
        _item.Open();

        for(int i = 0; i < itemList.Count; i++){
            if(itemList[i].type == TypeShop.EnemyGun && itemList[i].typeGun == typeGun && itemList[i].levelGun == levelGun){
                itemList[i].AllCloseButton(false);
                itemList[i].Open();
            }
        }
    }

    IEnumerator _Finish () {
        // Waits 0.1 seconds of scaled game time before delivering.
        yield return new WaitForSeconds(0.1f);
        Finish(); 
    }

    /// <summary>
    /// With a shipment pending, delivery works from the saved card. Otherwise it adds the chosen
    /// stackable count. Each call then shows the result, sets ShippingUpdate to -1, saves the file
    /// and clears the NameItemBM profile field.
    /// </summary>
    public void Finish () {
        MyDebug.Log("FInish BM");
        bool searching = true;

        if (PlayerSave.GetInt("ShippingUpdate") != -1) {
            var card = itemList[PlayerSave.GetInt("ShippingUpdate")];
            // Per-type purchase counter, so for example BM_Server goes from 2 to 3.
            PlayerSave.SetInt("BM_" + card.type, PlayerSave.GetInt("BM_" + card.type) + 1);

            if (card.type != TypeShop.Drone && card.type != TypeShop.DroneGun && card.type != TypeShop.EnemyGun) {

                // These two keys are overwritten to 1 right after the counter increment above, so
                // they end up as flags.
                if(card.type == TypeShop.ControlConsole){
                    PlayerSave.SetInt("BM_ControlConsole", 1);
                }

                if(card.type == TypeShop.CameraConsole){
                    PlayerSave.SetInt("BM_CameraConsole", 1);
                    MyDebug.Log("BM_CameraConsole: " + PlayerSave.GetInt("BM_CameraConsole"));
                }

                card.AllCloseButton(false);
                card.Open();

                for (int k = 0; k < CreateFurniture.maxWarehouse; k++) {
                    // searching makes the loop fill only one slot. If no slot is empty, the item is not
                    // stored.
                    if (PlayerSave.GetString("TypeFurniture_" + k) == string.Empty  && searching == true) {
                        PlayerSave.SetString("TypeFurniture_" + k, card.type.ToString());
                        print("Finish shipping " + card.type.ToString());
                        searching = false;
                    }
                }
            }

            if(card.type == TypeShop.Drone){
                print("Drone buy");

                PlayerSave.SetInt("DroneInGame", 1);
                card.AllCloseButton(false);
                card.Open();

                BuyItem("Drone", "Item10");
            }

            if(card.type == TypeShop.DroneGun){
                print("Gun drone buy");
                // The cell item name is built from the gun type: typeGun 0 gives Item11 and
                // typeGun 2 gives Item13. The stored value is levelGun + 1.
                BuyItem("DroneGun", "Item1" + (card.typeGun + 1), card.levelGun + 1);

                card.AllCloseButton(false);
                card.Open();
            }

            if(card.type == TypeShop.EnemyGun){
                print("Gun enemy buy");
                // EnemyGun is only unlocked here through a flag. Putting the gun on enemies is
                // done by InstalGun.
                PlayerSave.SetInt("EnemyGunBlackMarcket_" + card.typeGun + "_" + card.levelGun, 1);
                card.AllCloseButton(false);
                card.Open();
            }
        } else {
            if (_typeShop == TypeShop.Grenade_Sound || _typeShop == TypeShop.Grenade_Combat || _typeShop == TypeShop.Grenade_Scan || _typeShop == TypeShop.Grenade_Electro || _typeShop == TypeShop.Anihilator || _typeShop == TypeShop.Invisible || _typeShop == TypeShop.FirstAidKit) {
                BuyExpander();
            }
        }

        if (PlayerSave.GetInt("ShippingUpdate") != -1) {
            Analytics.CustomEvent("Buy black marcket end shipping: " + itemList[PlayerSave.GetInt("ShippingUpdate")].type, new Dictionary<string, object>{});
        }

        // Names the shipped card when a shipment was pending, otherwise the card from the last
        // OpenBuy. This must run before ShippingUpdate is reset below.
        UIMenu.PanelOk(LocalizationManager.GetWord("BM_ShippingBase") + System.Environment.NewLine + System.Environment.NewLine + (PlayerSave.GetInt("ShippingUpdate") != -1 ? LocalizationManager.GetWord(itemList[PlayerSave.GetInt("ShippingUpdate")].nameLang) : LocalizationManager.GetWord(item.nameLang)), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");

        PlayerSave.SetInt("ShippingUpdate", -1);
        PlayerSaveFile.SaveFile();

        CreateFurniture.instance.CheckNew();

        NetworkAsync.Profile.ProfilePlayer.Set("NameItemBM", string.Empty, string.Empty);
    }

    /// <summary>
    /// Adds the count to the matching cell. If the total would pass the cell's maxItem, the stored
    /// value is replaced by the bought count rather than added to it.
    /// </summary>
    void BuyExpander () {
        // The returned cell index also selects that cell's maxItem. With 3 stored, 4 bought and a
        // maxItem of 10, the cell holds 7. With 8 stored, the sum of 12 passes 10, so the cell
        // holds 4.
        int number = inventary.ChecNumberCell(nameInventaryItem,false);
        PlayerSave.SetString("InventaryBase_" + number, nameInventaryItem);
        PlayerSave.SetInt("InventaryBase_" + nameItem + "_" + number, numberItem + PlayerSave.GetInt("InventaryBase_" + nameItem + "_" + number) <= inventary.cellsBox.cells[number].maxItem ? PlayerSave.GetInt("InventaryBase_" + nameItem + "_" + number) + numberItem : numberItem);
    }

    void BuyItem(string _name, string _nameItem){
        // Puts one unit in the cell ChecNumberCell returns, keyed by the cell index and by _name.
        int number = inventary.ChecNumberCell(_nameItem,true);
        PlayerSave.SetString("InventaryBase_" + number, _nameItem);
        PlayerSave.SetInt("InventaryBase_" + _name + "_" + number, 1);
    }

    /// <summary>
    /// Same as the overload above, but stores value, which Finish passes as the drone gun level.
    /// </summary>
    void BuyItem(string _name, string _nameItem, int value){
        int number = inventary.ChecNumberCell(_nameItem,true);
        PlayerSave.SetString("InventaryBase_" + number, _nameItem);
        PlayerSave.SetInt("InventaryBase_" + _name + "_" + number, value);
    }
}
