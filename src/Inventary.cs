/*
 * Runs an inventory screen with two cell grids and keeps them in step with PlayerSave: a player
 * grid (cells) and a second grid (cellsBox), which can be the base, a storage box or a found item.
 * Each cell's prefab name is saved under the grid's nameInventary plus the cell index. Its count
 * is saved under nameInventary plus the item's count name, an underscore and the index. _Start
 * rebuilds the item objects from those keys, and SetCurrentImg records the selected item that the
 * remove, divide, use and move-to-base actions then read and rewrite. Counts that arrive while the
 * base has no empty cell wait in ten BufferFlashData slots until CheckForFlashData turns them into
 * Item20 stacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// _Start must run, directly or through SetArrayBox or SetArrayPlayer, before any action, because
/// it builds the item list that every stored numArray index points into.
/// </summary>
public class Inventary : MonoBehaviour
{
    [SerializeField] Text textLabel;
    /// <summary>
    /// Player grid; when its WordName is not "Base", its last two cells are used only when VIP is
    /// 1.
    /// </summary>
    public InventoryArray cells;
    /// <summary>
    /// Second grid shown beside the player's; when its notSave flag is set, its content comes from
    /// itemFind instead of PlayerSave.
    /// </summary>
    public InventoryArray cellsBox;
    [HideInInspector]
    int currentItem;
    /// <summary>
    /// Capacity of one stack; CheckInFreeCell uses it to work out how many more units fit in a base
    /// cell.
    /// </summary>
    public int maxInCell = 5;
    /// <summary>
    /// Selection highlight; it is parented onto the selected item and moved back onto the cell
    /// before that item is destroyed.
    /// </summary>
    [SerializeField] Transform currentItemImg;
    /// <summary>
    /// Every item object created here, in creation order; each InventaryItem keeps its position in
    /// this list as numArray. Destroyed objects are not removed, so indices stay valid until _Start
    /// destroys and clears the whole list.
    /// </summary>
    List<GameObject> item = new List<GameObject>();
    /// <summary>
    /// Action buttons for the selected item; _Start hides them, SetCurrentImg and CheckDivide turn
    /// them on, and buttonUse may be unset.
    /// </summary>
    [SerializeField] GameObject buttonRemove, buttonDivide, buttonUse;
    /// <summary>
    /// Item last passed to SetCurrentImg; every action on the selected item acts on it, so a
    /// selection must exist first.
    /// </summary>
    InventaryItem inventoryItem;
    /// <summary>
    /// Grid recorded by CheckDivide that the next Divide splits into.
    /// </summary>
    InventoryArray arrayDivide;

    //Build info
    [SerializeField] Text nameInventary;
    /// <summary>
    /// Source of the item shown in a non-saving box; MoveToBase also reads it for wardrobe items.
    /// </summary>
    public ItemFind itemFind;
    /// <summary>
    /// Slot toggled by SetGunDrone; it is shown only while the player grid holds a drone with a
    /// positive count.
    /// </summary>
    [SerializeField] GameObject cellDroneGun;

    //MoveToBase

    [SerializeField] GameObject buttonMoveToBase;
    [Space(20)]
    [Header("Move to base")]
    [SerializeField] int priceMove = 5;
    [SerializeField] Text _priceMoveText;
    /// <summary>
    /// Shown for three seconds in place of the price when no base cell is free.
    /// </summary>
    [SerializeField] Text textNotCell;
    /*****************************/

    public void _Start()
    {
        // Hiding the highlight and buttons first leaves no stale item targeted after the rebuild.
        currentItemImg.gameObject.SetActive(false);
        buttonRemove.SetActive(false);
        buttonDivide.SetActive(false);
        if(buttonUse != null)
            buttonUse.SetActive(false);
        // The title comes from the box grid's WordName through the localization table.
        nameInventary.text = LocalizationManager.GetWord(cellsBox.WordName);
        // Move-to-base controls are optional; when the button is unset, its texts are left alone.
        if(buttonMoveToBase != null)
        {
            buttonMoveToBase.SetActive(false);
            _priceMoveText.text = priceMove.ToString();
            textNotCell.gameObject.SetActive(false);
            _priceMoveText.gameObject.SetActive(true);
        }
        SetGunDrone(false);

        // Objects from an earlier call are destroyed and the list emptied, so numArray indices
        // restart from zero.
        for (int i = 0; i < item.Count; i++)
            Destroy(item[i]);
        item.Clear();

        int countStart = 0;
        // Outside the base, players without VIP get two fewer cells; e.g. with 12 cells and VIP
        // not 1, only cells 0 to 9 are shown and loaded.
        if(cells.WordName != "Base")
            countStart = PlayerSave.GetInt("VIP") == 1 ? cells.cells.Count : cells.cells.Count - 2;
        else
            countStart = cells.cells.Count;

        // All cells are hidden first so that cells at or beyond countStart stay hidden.
        for (int i = 0; i < cells.cells.Count; i++)
            cells.cells[i].cell.gameObject.SetActive(false);

        for (int i = 0; i < countStart; i++)
        {
            cells.cells[i].cell.gameObject.SetActive(true);
            // An empty saved name marks an empty cell; otherwise the name is the prefab loaded
            // from Resources.
            if (PlayerSave.GetString(cells.nameInventary + i).ToString() != string.Empty)
            {
                GameObject newObj = Instantiate(Resources.Load("UI/ItemInventary/" + PlayerSave.GetString(cells.nameInventary + i)), cells.cells[i].cell) as GameObject;
                newObj.gameObject.name = PlayerSave.GetString(cells.nameInventary + i);
                item.Add(newObj);
                // IndexOf here returns item.Count - 1, the slot just added, which the item keeps
                // as its index into this list.
                newObj.GetComponent<InventaryItem>().Set(cells,cellsBox, item.IndexOf(newObj), this);
            }
        }

        //Check Temporary item
        if (!cellsBox.notSave)
            for (int i = 0; i < cellsBox.cells.Count; i++)
            {
                // A saving box is rebuilt from its own keys; a non-saving one only shows the
                // itemFind item in its first cell.
                if (PlayerSave.GetString(cellsBox.nameInventary + i).ToString() != string.Empty)
                {
                    GameObject newObj = Instantiate(Resources.Load("UI/ItemInventary/" + PlayerSave.GetString(cellsBox.nameInventary + i)), cellsBox.cells[i].cell) as GameObject;
                    newObj.gameObject.name = PlayerSave.GetString(cellsBox.nameInventary + i);
                    item.Add(newObj);
                    newObj.GetComponent<InventaryItem>().Set(cellsBox,cells, item.IndexOf(newObj), this);
                }
            }
        else
            if (itemFind.nameItem != string.Empty)
            {
                // The found item always goes to cell 0 and receives itemFind as well.
                GameObject newObj = Instantiate(Resources.Load("UI/ItemInventary/" + itemFind.nameItem), cellsBox.cells[0].cell) as GameObject;
                newObj.gameObject.name = itemFind.nameItem;
                item.Add(newObj);
                newObj.GetComponent<InventaryItem>().Set(cellsBox,cells, item.IndexOf(newObj), this, itemFind);
            }
        //
        SetGunDrone(CheckForInventary("InventaryPlayer","Drone","Item10"));
        
        //drone add
        if( PlayerSave.GetInt("DroneInGame") == 1 && ControlGame._typeGame == ControlGame.TypeGame.Menu )
        if( !CheckForInventary("InventaryPlayer","Drone","Item10") && !CheckForInventary("InventaryBase","Drone","Item10") )
        {
            // The free drone (Item10) is granted only in the menu, with DroneInGame set, when
            // neither the player nor the base holds one with a positive count, and only if the
            // open box is the base.
            if(cellsBox.nameInventary == "InventaryBase_")
            {
                // With onceItem true, CreateItem puts the drone into the first empty base cell.
                if ( ChecFreeCell() )
                    CreateItem("Item10",1, true);
            }
            else MyDebug.Log("Open inventary: " + cellsBox.nameInventary);
        }
        // _SetLang runs 0.2 seconds later and reads whether cellsBox is active at that moment.
        Invoke("_SetLang", 0.2f);
    }

    void _SetLang()
    {
        // The heading is chosen by whether the box grid is active.
        if (textLabel != null)
            textLabel.text = cellsBox.gameObject.activeSelf ? LocalizationManager.GetWord("UIMenu_165") : LocalizationManager.GetWord("BankOfAlliace");
    }

    //Intemporary item
    public void SetTemporaryItem(string nameValue, ItemFind _itemFind)
    {
        // Places the found item in the box's first cell without writing PlayerSave; an empty name
        // only records the source.
        if (nameValue != string.Empty)
        {
            GameObject newObj = Instantiate(Resources.Load("UI/ItemInventary/" + nameValue), cellsBox.cells[0].cell) as GameObject;
            newObj.gameObject.name = nameValue;
            item.Add(newObj);
            newObj.GetComponent<InventaryItem>().Set(cellsBox,cells, item.IndexOf(newObj), this, _itemFind);
        }
        itemFind = _itemFind;
    }

    public void SetTemporaryItem(ItemFind _itemFind)
    {
        // Records the source without creating any object.
        itemFind = _itemFind;
    }
    //
    public void CreateItem(string nameValue, Transform _parent, int value)
    {
        // The caller chooses the parent cell; CheckForFlashData uses this overload to place
        // buffered Item20 stacks.
        if (nameValue != string.Empty)
        {
            GameObject newObj = Instantiate(Resources.Load("UI/ItemInventary/" + nameValue), _parent) as GameObject;
            newObj.gameObject.name = nameValue;
            item.Add(newObj);
            newObj.GetComponent<InventaryItem>().Set(cells,cellsBox, item.IndexOf(newObj), this, value);
        }
    }

    public void CreateItem(string nameValue, int value)
    {
        bool searching = true;
        //FlashData TimeStart
        if (!ChecFreeCell())
        {
            // With no empty base cell, the value is parked in the first BufferFlashData slot that
            // holds 0; clearing searching makes one value take exactly one slot.
            UIMenu.PanelOk(LocalizationManager.GetWord("NotFreeCell"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
            for (int i = 0; i < 10; i++)
            {
                if (PlayerSave.GetInt("BufferFlashData_" + i.ToString()) == 0 && searching)
                {
                    PlayerSave.SetInt("BufferFlashData_" + i.ToString(), value);
                    searching = false;
                }
            }
            PlayerSave.Save();
        }
        else
            if (nameValue != string.Empty)
            {
                // With oneItem true, ChecNumberCell skips the stack search and returns the first
                // empty base cell, which ChecFreeCell has just confirmed exists.
                GameObject newObj = Instantiate(Resources.Load("UI/ItemInventary/" + nameValue), cellsBox.cells[ChecNumberCell("Item20", true)].cell) as GameObject;
                newObj.gameObject.name = nameValue;
                item.Add(newObj);
                newObj.GetComponent<InventaryItem>().Set(cells,cellsBox, item.IndexOf(newObj), this, value);
            }
        //FlashData TimeEnd
    }

    //Start Game Drone
    public void CreateItem(string nameValue, int value, bool onceItem)
    {
        if (onceItem)
        {
            // Items that don't stack need an empty base cell.
            if (!ChecFreeCell())
            {
                UIMenu.PanelOk(LocalizationManager.GetWord("NotFreeCell"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
            }
            else
                if (nameValue != string.Empty)
                {
                    GameObject newObj = Instantiate(Resources.Load("UI/ItemInventary/" + nameValue), cellsBox.cells[ChecNumberCell(nameValue, onceItem)].cell) as GameObject;
                    newObj.gameObject.name = nameValue;
                    item.Add(newObj);
                    newObj.GetComponent<InventaryItem>().Set(cells,cellsBox, item.IndexOf(newObj), this, value);
                }
        }
        else
        {
            // Stackable items need room either from an empty base cell or space left in a matching
            // stack, counted under the item's own count name.
            if (CheckInFreeCell((Resources.Load("UI/ItemInventary/" + nameValue) as GameObject).GetComponent<InventaryItem>().nameItem, nameValue) <= 0)
            {
                UIMenu.PanelOk(LocalizationManager.GetWord("NotFreeCell"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
            }
            else
                if (nameValue != string.Empty)
            {
                print("Create check free: " + ChecNumberCell(nameValue, onceItem));
                // With oneItem false, ChecNumberCell falls back to the first base cell that
                // already holds this prefab when none is empty.
                GameObject newObj = Instantiate(Resources.Load("UI/ItemInventary/" + nameValue), cellsBox.cells[ChecNumberCell(nameValue, onceItem)].cell) as GameObject;
                newObj.gameObject.name = nameValue;
                item.Add(newObj);
                newObj.GetComponent<InventaryItem>().Set(cells,cellsBox, item.IndexOf(newObj), this, value);
            }
        }
    }
    // End
    //Build

    public void SetArrayBox(InventoryArray _array)
    {
        // Replacing either grid rebuilds the whole screen through _Start.
        cellsBox = _array;
        _Start();
    }

    public void SetArrayPlayer(InventoryArray _array)
    {
        cells = _array;
        _Start();
    }

    // Remove from Inventary
    public void RemoveFromInventory() 
    {
        // Nothing is removed in the Tutorial scene.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial") return;
        // The count key comes from the grid two levels up (item, then cell, then grid); e.g.
        // prefix InventaryBase_, count name Annihilator and cell 4 give
        // InventaryBase_Annihilator_4.
        string key = item[inventoryItem.numArray].transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + inventoryItem.nameItem + "_" + inventoryItem.cellNum;
        // Stackable items lose one unit per call; gun items are removed whole whatever their
        // count.
        if (!inventoryItem.gun)
        {
            if (PlayerSave.GetInt(key) >= 1)
            {
                PlayerSave.SetInt(key, PlayerSave.GetInt(key) - 1);
                inventoryItem.UpdateValue();

                // The divide button stays possible only while more than one unit remains.
                CheckDivide(inventoryItem.inventaryArray, PlayerSave.GetInt(key) > 1);
            }
            // Checked after the decrement, so the last unit empties the cell in the same call.
            if (PlayerSave.GetInt(key) <= 0)
            {
                // The highlight is moved onto the cell first so that it is not destroyed with the
                // item if it sat under it.
                currentItemImg.parent = item[inventoryItem.numArray].transform.parent;
                currentItemImg.gameObject.SetActive(false);
                // Clearing the cell name marks the cell empty for every later scan of the saved
                // keys.
                PlayerSave.SetString(item[inventoryItem.numArray].transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + inventoryItem.cellNum, string.Empty);
                PlayerSave.SetInt(key, 0);
                Destroy(item[inventoryItem.numArray]);
                // A base cell freed here can be refilled at once from the flash data buffer.
                CheckForFlashData();
            }
        }
        else
        {
            currentItemImg.parent = item[inventoryItem.numArray].transform.parent;
            currentItemImg.gameObject.SetActive(false);
            PlayerSave.SetString(item[inventoryItem.numArray].transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + inventoryItem.cellNum, string.Empty);
            PlayerSave.SetInt(key, 0);
            Destroy(item[inventoryItem.numArray]);
            CheckForFlashData();
        }
        // The save file is written once per call, after all changes.
        PlayerSaveFile.SaveFile();
        AudioManager.Play("Button");
    }

    public void RemoveFromInventory(int value)
    {
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial") return;
        // Repeats the single-unit removal value times and rebuilds the key each pass; a value of 0
        // removes nothing but still saves, and unlike the other overload it plays no sound.
        for (int i = 0; i < value; i++)
        {
            string key = item[inventoryItem.numArray].transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + inventoryItem.nameItem + "_" + inventoryItem.cellNum;
            if (!inventoryItem.gun)
            {
                if (PlayerSave.GetInt(key) >= 1)
                {
                    PlayerSave.SetInt(key, PlayerSave.GetInt(key) - 1);
                    inventoryItem.UpdateValue();

                    CheckDivide(inventoryItem.inventaryArray, PlayerSave.GetInt(key) > 1);
                }
                if (PlayerSave.GetInt(key) <= 0)
                {
                    currentItemImg.parent = item[inventoryItem.numArray].transform.parent;
                    currentItemImg.gameObject.SetActive(false);
                    PlayerSave.SetString(item[inventoryItem.numArray].transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + inventoryItem.cellNum, string.Empty);
                    PlayerSave.SetInt(key, 0);
                    Destroy(item[inventoryItem.numArray]);
                    CheckForFlashData();
                }
            }
            else
            {
                currentItemImg.parent = item[inventoryItem.numArray].transform.parent;
                currentItemImg.gameObject.SetActive(false);
                PlayerSave.SetString(item[inventoryItem.numArray].transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + inventoryItem.cellNum, string.Empty);
                PlayerSave.SetInt(key, 0);
                Destroy(item[inventoryItem.numArray]);
                CheckForFlashData();
            }
        }
        PlayerSaveFile.SaveFile();
    }

    public void RemoveFromInventory(GameObject obj)
    {
        // Destroys the object without touching PlayerSave, then refills freed base cells from the
        // buffer.
        Destroy(obj);
        CheckForFlashData();
    }

    //
    //Divide
    public void CheckDivide(InventoryArray array, bool checkValue)
    {
        // A split needs at least one cell in the target grid with no saved name and an empty
        // onlyName.
        bool checkFree = false;
        buttonDivide.SetActive(false);
        if (array.nameInventary != "InventaryPlayer_")
        {
            for (int i = 0; i < array.cells.Count; i++)
                if (PlayerSave.GetString(array.nameInventary + i) == string.Empty && array.cells[i].onlyName == string.Empty)
                    checkFree = true;
        }
        else
        {
            // For players without VIP, the player grid skips its last two cells, matching the
            // cells _Start shows.
            int count = PlayerSave.GetInt("VIP") == 1 ? array.cells.Count : array.cells.Count - 2;
            for (int i = 0; i < count; i++)
                if (PlayerSave.GetString(array.nameInventary + i) == string.Empty && array.cells[i].onlyName == string.Empty)
                    checkFree = true;
        }

        // Saved here for Divide, so CheckDivide has to run before a divide.
        arrayDivide = array;
        if (checkFree)
            buttonDivide.SetActive(checkValue);
        // Gun items never split, even when a cell is free.
        if (inventoryItem.gun)
            buttonDivide.SetActive(false);

        // The use button follows the selected item's use flag.
        if (buttonUse != null)
            buttonUse.SetActive(inventoryItem.use);
    }

    /// <summary>
    /// Returns how many more units fit in the base: maxInCell if any of the first 12 base cells is
    /// empty, else the space left in the first cell holding nameCell, counted under nameItem, else
    /// 0. E.g. maxInCell 5, no empty cell and a first matching stack of 3 give 2; later matching
    /// cells are not checked.
    /// </summary>
    public int CheckInFreeCell(string nameItem ,string nameCell)
    {
        bool searching = true;
        int room = 0;
        for (int i = 0; i < 12; i++)
            if (PlayerSave.GetString("InventaryBase_" + i) == string.Empty && searching)
            {
                room = maxInCell;
                searching = false;
            }
        // The stack search runs only when no empty cell was found.
        if(room == 0)
            for (int i = 0; i < 12; i++)
                if (PlayerSave.GetString("InventaryBase_" + i) == nameCell && searching)
                {
                        room = maxInCell - PlayerSave.GetInt("InventaryBase_" + nameItem + "_" + i);
                        searching = false;
                }

        return room;
    }

    /// <summary>
    /// Index of the first empty base cell among 12, else, unless oneItem is set, the first cell
    /// holding nameCell. When nothing matches it returns 0, the same as a hit on cell 0, so callers
    /// check for room first.
    /// </summary>
    public int ChecNumberCell(string nameCell, bool oneItem = false)
    {
        bool searching = true;
        int cell = 0;
        for (int i = 0; i < 12; i++)
            if (PlayerSave.GetString("InventaryBase_" + i) == string.Empty && searching)
            {
                cell = i;
                searching = false;
            }

        //One cell Item
        if (searching && !oneItem)
            for (int i = 0; i < 12; i++)
                if (PlayerSave.GetString("InventaryBase_" + i) == nameCell && searching)
                {
                    cell = i;
                    searching = false;
                }
        return cell;
    }

    /// <summary>
    /// True if any of the first 12 base cells has no saved name; it reads the InventaryBase_ keys
    /// even while cellsBox is another grid.
    /// </summary>
    public bool ChecFreeCell()
    {
        bool searching = true, found = false;
        for (int i = 0; i < 12; i++)
            if (PlayerSave.GetString("InventaryBase_" + i) == string.Empty && searching)
            {
                found = true;
                searching = false;
                break;
            }

        return found;
    }

    public void Divide()
    {        
        // Splitting is blocked in the Tutorial scene.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial") return;
        bool searching = true;
        string key = item[inventoryItem.numArray].transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + inventoryItem.nameItem + "_" + inventoryItem.cellNum;
        // Integer halving: a stack of 5 moves 2 to the new cell and keeps 3.
        int divideNumber = PlayerSave.GetInt(key) / 2;

        GameObject newObj = null;
        // Only the first empty cell with no onlyName receives the copy; the loop does not break,
        // so searching stops later matches.
        for (int i = 0; i < arrayDivide.cells.Count; i++)
        {
            if (PlayerSave.GetString(arrayDivide.nameInventary + i) == string.Empty && searching && arrayDivide.cells[i].onlyName == string.Empty)
            {
                newObj = Instantiate(Resources.Load("UI/ItemInventary/" + inventoryItem.gameObject.name), arrayDivide.cells[i].cell) as GameObject;
                newObj.gameObject.name = inventoryItem.gameObject.name;
                item.Add(newObj);
                // The new item's partner grid is whichever of the two grids arrayDivide is not.
                newObj.GetComponent<InventaryItem>().Set(arrayDivide, arrayDivide == cells ? cellsBox : cells, item.IndexOf(newObj), this);        

                searching = false;
            }
        }

        PlayerSave.SetInt(key, PlayerSave.GetInt(key) - divideNumber);
        inventoryItem.UpdateValue();

        InventaryItem newItem = newObj.GetComponent<InventaryItem>();
        string newKey = newObj.transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + newItem.nameItem + "_" + newItem.cellNum;
        // The new cell's prefab name and count are written here, keyed by the grid two levels
        // above the new object.
        PlayerSave.SetString(newObj.transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + newItem.cellNum, newObj.gameObject.name);
        PlayerSave.SetInt(newKey, divideNumber);
        newItem.UpdateValue();
        // The button state is computed once the new cell is written, so a split into the last
        // free cell turns it off.
        CheckDivide(arrayDivide, PlayerSave.GetInt(key) > 1);

        PlayerSaveFile.SaveFile();
        AudioManager.Play("Button");
    }

    public void MoveToBase()
    {
        // A move needs an empty base cell and at least priceMove gold; too little gold opens the
        // shop, and no free cell shows the notice for three seconds.
        if (ChecFreeCell())
        {
            if (EncriptValue.GetInt("Gold") >= priceMove)
            {
                SetSelectDefault();
                EncriptValue.MinusInt("Gold", priceMove);
                // The new gold total is also sent to the player's network profile.
                NetworkAsync.Profile.ProfilePlayer.Set("Gold", EncriptValue.GetInt("Gold").ToString(), string.Empty);
                // The target is the first empty base cell, which ChecFreeCell has just confirmed.
                int itemNumber = ChecNumberCell(inventoryItem.gameObject.name, true);
                // Items in a grid whose WordName is Wardrobe take their count from itemFind and
                // clear it there; others copy their count from their source keys and then clear
                // them.
                if (inventoryItem.transform.parent.transform.parent.GetComponent<InventoryArray>().WordName == "Wardrobe")
                {
                    ///Wardrobe
                    PlayerSave.SetString("InventaryBase_" + itemNumber, inventoryItem.gameObject.name);
                    PlayerSave.SetInt("InventaryBase_" + inventoryItem.nameItem + "_" + itemNumber, itemFind.numberItem);
                    itemFind.SetNullWardrobe();
                }
                else
                {

                    PlayerSave.SetString("InventaryBase_" + itemNumber, inventoryItem.gameObject.name);
                    // Here the source cell index is the cell object's name, so cells must be named
                    // by their index for these keys to match.
                    PlayerSave.SetInt("InventaryBase_" + inventoryItem.nameItem + "_" + itemNumber, PlayerSave.GetInt(inventoryItem.inventaryArray.nameInventary + inventoryItem.nameItem + "_" + inventoryItem.transform.parent.gameObject.name));
                    PlayerSave.SetString(inventoryItem.inventaryArray.nameInventary + inventoryItem.transform.parent.gameObject.name, string.Empty);
                    PlayerSave.SetInt(inventoryItem.inventaryArray.nameInventary + inventoryItem.nameItem + "_" + inventoryItem.transform.parent.gameObject.name, 0);
                }

                PlayerSaveFile.SaveFile();
                // The destroyed object stays in the item list, as it does elsewhere.
                Destroy(inventoryItem.gameObject);
            }
            else
            {
                ShopLevel.instance.Open();
            }
        }
        else
        {
            StartCoroutine(NotBaseCell(false));
        }
    }

    /// <summary>
    /// Called with false, it hides the price and shows the no-cell text, then swaps them back after
    /// three seconds.
    /// </summary>
    IEnumerator NotBaseCell(bool value)
    {
        _priceMoveText.gameObject.SetActive(value);
        textNotCell.gameObject.SetActive(!value);
        yield return new WaitForSeconds(3f);
        _priceMoveText.gameObject.SetActive(!value);
        textNotCell.gameObject.SetActive(value);
    }

    /// <summary>
    /// True if a cell of the named grid holds prefab _item with a positive count under _nameItem.
    /// The keys add an underscore, so pass the grid name without one: InventaryPlayer reads
    /// InventaryPlayer_3 and InventaryPlayer_Drone_3. The player grid scans ControlGame.cellVip or
    /// ControlGame.cell slots by VIP; any other name scans as many slots as cellsBox has.
    /// </summary>
    public bool CheckForInventary(string _nameInventary, string _nameItem, string _item)
    {
        bool found = false;
        bool searching = true;
        if (_nameInventary == "InventaryPlayer")
        {
            for (int i = 0; i < (PlayerSave.GetInt("VIP") == 1 ? ControlGame.cellVip : ControlGame.cell); i++)
            {
                if (PlayerSave.GetString(_nameInventary + "_" + i) == _item && PlayerSave.GetInt(_nameInventary + "_" + _nameItem + "_" + i) > 0 && searching)
                {
                    found = true;
                    searching = false;
                }
            }
        }
        else
        {
            for (int i = 0; i < cellsBox.cells.Count; i++)
            {
                if (PlayerSave.GetString(_nameInventary + "_" + i) == _item && PlayerSave.GetInt(_nameInventary + "_" + _nameItem + "_" + i) > 0 && searching)
                {
                    found = true;
                    searching = false;
                }
            }
        }
        return found;
    }
    //

    //Use Item
    public void Use()
    {
        // Only a usable ChipSlot item does anything: its whole count is added to the ChipSlot
        // total and its cell is emptied as in a full removal. The click sound plays in every case.
        if (inventoryItem.use && inventoryItem.nameItem == "ChipSlot")
        {
            string key = item[inventoryItem.numArray].transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + inventoryItem.nameItem + "_" + inventoryItem.cellNum;
            print("Chip: " + PlayerSave.GetInt(key));
            PlayerSave.SetInt("ChipSlot", PlayerSave.GetInt("ChipSlot") + PlayerSave.GetInt(key));

            currentItemImg.parent = item[inventoryItem.numArray].transform.parent;
            currentItemImg.gameObject.SetActive(false);
            PlayerSave.SetString(item[inventoryItem.numArray].transform.parent.transform.parent.GetComponent<InventoryArray>().nameInventary + inventoryItem.cellNum, string.Empty);
            PlayerSave.SetInt(key, 0);
            Destroy(item[inventoryItem.numArray]);
            CheckForFlashData();
            PlayerSave.Save();
        }

        AudioManager.Play("Button");
    }
    //

    public void CheckForFlashData()
    {
        // Runs only while the open box is the base: each buffer slot with a positive value becomes
        // an Item20 in the first empty base cell, while ChecFreeCell reports one, and that slot is
        // then zeroed.
        if (cellsBox.nameInventary == "InventaryBase_")
        {
            for (int i = 0; i < 10; i++)
            {
                if (PlayerSave.GetInt("BufferFlashData_" + i.ToString()) > 0 && ChecFreeCell())
                {
                    CreateItem("Item20", cellsBox.cells[ChecNumberCell("Item20", true)].cell, PlayerSave.GetInt("BufferFlashData_" + i.ToString()));
                    PlayerSave.SetInt("BufferFlashData_" + i.ToString(), 0);
                }
            }
            PlayerSave.Save();
        }
    }

    //Current info of the item
    public void SetSelectDefault()
    {
        // Parks the hidden highlight under the player grid's parent, outside any item.
        currentItemImg.gameObject.SetActive(false);
        currentItemImg.SetParent(cells.transform.parent);
    }

    public void CloseInGame()
    {
        // Closing in game also refreshes the first-aid kit and invisibility state.
        SetSelectDefault();
        LevelMenu.instance.CheckFirstAidKit();
        PlayerController.instance.CheckInvisible();
    }

    public void SetCurrentImg(Transform tr, InventaryItem _item)
    {
        // Must run before any action on the selected item; the move button needs gold strictly
        // above priceMove.
        buttonRemove.SetActive(!_item.dontRemove);
        if(buttonMoveToBase != null)
        {
            buttonMoveToBase.SetActive(!_item.dontRemove && EncriptValue.GetInt("Gold") > priceMove);
        }
        currentItemImg.gameObject.SetActive(true);
        currentItemImg.SetParent(tr);
        currentItemImg.localPosition = Vector3.zero;
        inventoryItem = _item;
    }

    public void SetButtons(bool value)
    {
        buttonRemove.SetActive(value);
        buttonDivide.SetActive(value);
    }

    public void SetGunDrone(bool value)
    {
        cellDroneGun.SetActive(value);
    }

    public void DeleteAllInventary()
    {
        // Empties every player cell in PlayerSave, zeroing its count key first; item objects
        // already on screen are not destroyed here.
        print("CEll: " + cells);
        for (int i = 0; i < cells.cells.Count; i++)
            if (PlayerSave.GetString(cells.nameInventary + i).ToString() != string.Empty)
            {
                // The count name comes from NameItem; e.g. Item4 in cell 2 zeroes the grid prefix
                // plus Annihilator_2.
                PlayerSave.SetInt(cells.nameInventary + NameItem(PlayerSave.GetString(cells.nameInventary + i).ToString()) + "_" + i, 0);
                PlayerSave.SetString(cells.nameInventary + i, string.Empty);
            }
        PlayerSave.Save();
    }

    /// <summary>
    /// Maps prefab names Item0 to Item5 to their count names; any other name yields an empty
    /// string.
    /// </summary>
    string NameItem(string value)
    {
        string _item = string.Empty;
        if (value == "Item0")
        {
            _item = "GrenadeType_1";
        }
        if (value == "Item1")
        {
            _item = "GrenadeType_2";
        }
        if (value == "Item2")
        {
            _item = "GrenadeType_3";
        }
        if (value == "Item3")
        {
            _item = "GrenadeType_4";
        }
        if (value == "Item4")
        {
            _item = "Annihilator";
        }
        if (value == "Item5")
        {
            _item = "Invisible";
        }

        return _item;
    }
}



/// <summary>
/// Holds two grid references, arrayVip and array, and has no behaviour of its own.
/// </summary>
public class InventaryArraySelect : MonoBehaviour
{
    public InventoryArray arrayVip, array;
}
