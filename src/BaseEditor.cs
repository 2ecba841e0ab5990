/*
 * Runs the base-plan editor, where closed rooms are bought. ApplyRooms pushes room ids from server
 * JSON into ControlGame's saveMap, and OpenPanel builds the plan view once from the prefab loaded
 * in Start. OpenBuyRoom records the chosen room, prices it by how many rooms are already open and
 * points the inventory at that room's key prefix. CheckRoom then shows which key cards and
 * resources are stored and enables the open button. SetRoom spends Crypto, marks the room open in
 * PlayerSave and saveMap, and saves both locally and to the cloud.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class BaseEditor : MonoBehaviour
{
    public static BaseEditor instance;

    /// <summary>
    /// Crypto cost worked out by OpenBuyRoom and charged by SetRoom.
    /// </summary>
    int price;
    [Space(15)]
    [Header("Index")]
    [SerializeField]
    private float indexCrypto;
    [SerializeField]
    private float indexIron;
    [SerializeField]
    private float indexPowerPoint;
    [SerializeField]
    private float indexCoil;
    [SerializeField]
    private float indexNitrogen;

    [SerializeField]
    private GameObject buttonInventory;
    [Space(15)]

    [SerializeField]
    private Color roomCloseColor;
    [SerializeField]
    private Color roomOpenColor;

    /// <summary>
    /// Created lazily by OpenPanel; RoomActive needs it to exist already.
    /// </summary>
    PlanBase plan;

    [SerializeField]
    GameObject panelOpen;
    int numberRoom;
    [SerializeField]
    GameObject[] card;
    [SerializeField]
    GameObject[] other;
    [SerializeField]
    private Button buttonOpen;

    [SerializeField]
    Text cryptoText;


    GameObject baseImg;
    [SerializeField]
    private Transform parentImg;

    /// <summary>
    /// Prefix of the per-room inventory keys; with idRoom 4, every key starts "RoomOpen_4".
    /// </summary>
    private string nameInventary = "RoomOpen_";
    private int idRoom;
    [SerializeField]
    InventoryArray inventary;

    int metal;
    int powerUnit;
    int coil;
    int nitrogen;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // The plan prefab is chosen by the saved scene number, so each scene gets its own layout.
        baseImg = Resources.Load("UI/PlanBase/PlanBase_" + PlayerSave.GetInt("SceneGamePlayer")) as GameObject;
    }

    public void _Start(JsonData jd)
    {
        StartCoroutine(ApplyRooms(jd));
    }

    IEnumerator ApplyRooms(JsonData jd)
    {
        yield return new WaitForSeconds(1);
        for (int a = 0; a < jd["room"].Count; a++)
        {
            if (ControlGame.instance.saveMap != null)
                ControlGame.instance.saveMap.GetRoomServer(int.Parse(jd["room"][a].ToString()));
        }
        ControlGame.instance.saveMap.CheckRooms();
    }

    public void OpenPanel()
    {
        if (plan == null)
        {
            GameObject p = Instantiate(baseImg, parentImg);
            plan = p.GetComponent<PlanBase>();
        }
        plan.Set(roomCloseColor, roomOpenColor);
        panelOpen.SetActive(false);
        Analytics.CustomEvent("Open editor base", new Dictionary<string, object>{});
    }

    public void OpenBuyRoom(int valueRoom, int id)
    {
        numberRoom = valueRoom;
        // -1 means close the buy panel; it plays the close sound only if the panel was showing.
        if (valueRoom != -1)
        {
            panelOpen.SetActive(true);
            // _Open activates the panel again after the frame ends.
            StartCoroutine(_Open(valueRoom));
        }
        else
            panelOpen.GetComponent<AnimationMenu>().Close(panelOpen.activeSelf);
        // cost 
        int count = 0;
        // count is the number of rooms already open, marked by the value 1.
        for (int a = 0; a < ControlGame.instance.saveMap.openRoom.Length; a++)
        {
            if (ControlGame.instance.saveMap.openRoom[a] == 1)
                count++;
        }

        idRoom = id;
        // Points the inventory at this room's own stored items.
        inventary.nameInventary = nameInventary + idRoom;
        // Each requirement is (count × index)² cut to an int: with three open rooms and indexIron
        // 2, metal is (3·2)² = 36. With no open rooms, every cost is 0.
        metal = (int)Mathf.Pow(count * indexIron, 2);
        inventary.SetMaxCell((int)IDItem.Iron, metal);
        powerUnit = (int)Mathf.Pow(count * indexPowerPoint, 2);
        inventary.SetMaxCell((int)IDItem.PowerUnit, powerUnit);
        coil = (int)Mathf.Pow(count * indexCoil, 2);
        inventary.SetMaxCell((int)IDItem.MagnetoCoil, coil);
        nitrogen = (int)Mathf.Pow(count * indexNitrogen, 2);
        inventary.SetMaxCell((int)IDItem.Nitrogen, nitrogen);
        price = (int)Mathf.Pow(count * indexCrypto, 2);
        cryptoText.text = price.ToString();

        CheckRoom();
    }

    public void CheckRoom()
    {
        buttonInventory.SetActive(true);
        // A card slot shows if any of its four variants is stored with a count above zero.
        for (int a = 0; a < 4; a++)
        {
            bool searching = true;
            card[a].SetActive(false);
            for (int b = 0; b < 4; b++)
            {
                // searching stops the search at the first variant found for each card.
                if (PlayerSave.GetInt(nameInventary + idRoom + "KeyCardRoom_" + (a + 1) + "_" + b) > 0 && searching)
                {
                    card[a].SetActive(true);
                    searching = false;
                }
            }
        }

        // Each resource mark shows once the stored amount reaches the requirement.
        other[0].SetActive(PlayerSave.GetInt(nameInventary + idRoom + IDItem.Iron.ToString() + "_" + (int)IDItem.Iron) >= metal);
        other[1].SetActive(PlayerSave.GetInt(nameInventary + idRoom + IDItem.PowerUnit.ToString() + "_" + (int)IDItem.PowerUnit) >= powerUnit);
        other[2].SetActive(PlayerSave.GetInt(nameInventary + idRoom + IDItem.MagnetoCoil.ToString() + "_" + (int)IDItem.MagnetoCoil) >= coil);
        other[3].SetActive(PlayerSave.GetInt(nameInventary + idRoom + IDItem.Nitrogen.ToString() + "_" + (int)IDItem.Nitrogen) >= nitrogen);

        // The button needs, for card n, specifically variant n−1 (1_0, 2_1, 3_2, 4_3), which is
        // stricter than the card display above. It also needs all four resource amounts.
        if ((PlayerSave.GetInt(nameInventary + idRoom + "KeyCardRoom_1_0") > 0) &&
            (PlayerSave.GetInt(nameInventary + idRoom + "KeyCardRoom_2_1") > 0) &&
            (PlayerSave.GetInt(nameInventary + idRoom + "KeyCardRoom_3_2") > 0) &&
            (PlayerSave.GetInt(nameInventary + idRoom + "KeyCardRoom_4_3") > 0) &&
            (PlayerSave.GetInt(nameInventary + idRoom + IDItem.Iron.ToString() + "_" + (int)IDItem.Iron) >= metal) && 
            (PlayerSave.GetInt(nameInventary + idRoom + IDItem.PowerUnit.ToString() + "_" + (int)IDItem.PowerUnit) >= powerUnit) &&
            (PlayerSave.GetInt(nameInventary + idRoom + IDItem.MagnetoCoil.ToString() + "_" + (int)IDItem.MagnetoCoil) >= coil) &&
            (PlayerSave.GetInt(nameInventary + idRoom + IDItem.Nitrogen.ToString() + "_" + (int)IDItem.Nitrogen) >= nitrogen))
            buttonOpen.interactable = true;
        else
            buttonOpen.interactable = false;

    }

    IEnumerator _Open(int value)
    {
        yield return new WaitForEndOfFrame();
        if (value != -1)
            panelOpen.SetActive(true);
        else
            panelOpen.GetComponent<AnimationMenu>().Close();
    }

    public void SetRoom()
    {
        // With too little Crypto, the Crypto shop opens and nothing is bought.
        if (price > EncriptValue.GetInt("Crypto"))
        {
            UIMenu.OpenShop(UIMenu.ShopPanel.Crypto);
            return;
        }
        // Hidden while the purchase finishes on the next frame.
        buttonInventory.SetActive(false);
        StartCoroutine(_SetRoom());
    }

    IEnumerator _SetRoom()
    {
        yield return new WaitForEndOfFrame();

        // Charges the price and opens the room worked out by the most recent OpenBuyRoom call.
        EncriptValue.MinusInt("Crypto", price);
        UIMenu.GetCrypto();
        UIMenu.instance.SetCrypto();

        // The room state is written both to PlayerSave and to the in-memory saveMap array.
        PlayerSave.SetInt("Room_" + numberRoom, 1);
        ControlGame.instance.saveMap.openRoom[numberRoom] = 1;

        ControlGame.instance.saveMap.OpenedRooms();
        // Opening the panel again reapplies the room colours to the plan and hides the buy panel.
        OpenPanel();
        Analytics.CustomEvent("Set open room: Room_" + numberRoom, new Dictionary<string, object>{});
        SaveLoadMenu.SaveBase();
        // The local saves run before the cloud save, which is keyed by the stored PlayerID.
        PlayerSave.Save();
        ControlGame.instance.saveMap.OpenRoomsUpdate();
        PlayerSaveCloud.SaveCloud(PlayerSave.GetString("PlayerID"));
    }

    public void RoomActive(int value)
    {
        plan.RoomActive(value);
    }
}
