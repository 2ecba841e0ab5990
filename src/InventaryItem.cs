/*
 * Drag-and-drop inventory item. It stores its stack count in PlayerSave under the inventory name
 * plus item name plus cell number, or in an ItemFind object when the owning InventoryArray has
 * notSave set. One of the Set overloads must run first: it gathers the cell transforms, places the
 * item at the nearest active cell and reads cellNum from that cell's name. On pointer down the
 * item leaves its cell and buffers its count. While dragging it follows the pointer and clears the
 * old cell's entry. On pointer up it is placed, swapped, stacked through Plus or sent back, and
 * then the count is written for its final cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InventaryItem : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler {

	/// <summary>
	/// Assigned only in Set, so the pointer handlers depend on Set having run.
	/// </summary>
	private RectTransform myTransform;
	private Transform parentCell;
	/// <summary>
	/// Cell held at pointer down; rejected drops return here, and StartParent and swaps use it too.
	/// </summary>
	private Transform startParent;
	/// <summary>
	/// Only meaningful while busy is true; both are filled during OnDrag from the cell under the
	/// pointer.
	/// </summary>
	private Transform itemBusy;
	private bool busy = false;

	/// <summary>
	/// Used both as part of the save key and as an index into InventoryArray.cells, so cell
	/// GameObject names must be integers within that list.
	/// </summary>
	public int cellNum;
	[HideInInspector]
	public int numArray;
	private Inventary inventary;

	[HideInInspector]
	public InventoryArray inventaryArray;

	/// <summary>
	/// Set appends to these lists without clearing them.
	/// </summary>
	private List<Transform> cells = new List<Transform> ();
	private List<Transform> cellsBox = new List<Transform> ();  

	public bool lockedInLevel;

	[SerializeField]
	GameObject lockedImg;

	[HideInInspector]
	public bool locked;

	public string nameItem;

	private string nameCell;

	[SerializeField]
	private GameObject panelMore;

	[SerializeField]
	private Text numberItem;

	/// <summary>
	/// Count carried by the item between pointer down and drop, while its saved entry is cleared.
	/// </summary>
	public int buffer;

	private ItemFind itemFind;

	public bool gun;

	[SerializeField]
	private bool flash;

	[SerializeField]
	Text lvlGun;

	public bool dontRemove;

	[SerializeField]
	string nameCheck;

	public bool use;

	private CallReference callReference;

	/// <summary>
	/// True only after OnDrag has run, so a plain tap does not advance the tutorial flags.
	/// </summary>
	private bool drag;

	public void Set(InventoryArray _cells, InventoryArray _cellsBox, int _numArray, Inventary invent)
	{
		myTransform = GetComponent<RectTransform>();
		numArray = _numArray;
		inventary = invent;

		for (int i = 0; i < _cells.cells.Count; i++) 
		{
			cells.Add (_cells.cells [i].cell);
		}

		for (int i = 0; i < _cellsBox.cells.Count; i++) 
		{
			cellsBox.Add (_cellsBox.cells [i].cell);
		}

		// Picks the nearer of the two cell groups; on a tie, such as 3 and 3, cellsBox wins.
		if (GetDist (cells) < GetDist (cellsBox))
			parentCell = GetClosest (cells);
		else
			parentCell = GetClosest (cellsBox);

		// The item sits under a cell, which sits under the InventoryArray, so the array is the
		// grandparent.
		inventaryArray = transform.parent.transform.parent.GetComponent<InventoryArray>();

		// Int32.Parse throws if the cell name is not a plain integer.
		cellNum = Int32.Parse (parentCell.name);

		// A stored count of zero is raised to one, so a freshly placed item counts as a single
		// unit.
		if(PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum) == 0)
			PlayerSave.SetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum, 1, true);

		UpdateValue ();
		CheckInLocked ();
		CheckForInventary (nameCheck, gameObject.name);
	}

	/// <summary>
	/// Writes the given count and this item's name into the nearest cell's keys and saves the file
	/// immediately.
	/// </summary>
	public void Set(InventoryArray _cells, InventoryArray _cellsBox, int _numArray, Inventary invent, int value)
	{
		myTransform = GetComponent<RectTransform>();
		numArray = _numArray;
		inventary = invent;

		for (int i = 0; i < _cells.cells.Count; i++) 
		{
			cells.Add (_cells.cells [i].cell);
		}

		for (int i = 0; i < _cellsBox.cells.Count; i++) 
		{
			cellsBox.Add (_cellsBox.cells [i].cell);
		}

		if (GetDist (cells) < GetDist (cellsBox))
			parentCell = GetClosest (cells);
		else
			parentCell = GetClosest (cellsBox);

		inventaryArray = transform.parent.transform.parent.GetComponent<InventoryArray>();

		cellNum = Int32.Parse (parentCell.name);

		PlayerSave.SetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum, value, false);
		PlayerSave.SetString (inventaryArray.nameInventary + cellNum, gameObject.name, false);

		PlayerSaveFile.SaveFile ();

		UpdateValue ();
		CheckInLocked ();
		CheckForInventary (nameCheck, gameObject.name);
	}

	/// <summary>
	/// For arrays whose counts live in ItemFind: nothing is written to PlayerSave and the badge
	/// comes from ItemFind.
	/// </summary>
	public void Set(InventoryArray _cells, InventoryArray _cellsBox, int _numArray, Inventary invent, ItemFind _itemFind)
	{
		myTransform = GetComponent<RectTransform>();
		numArray = _numArray;
		inventary = invent;

		for (int i = 0; i < _cells.cells.Count; i++) 
		{
			cells.Add (_cells.cells [i].cell);
		}

		for (int i = 0; i < _cellsBox.cells.Count; i++) 
		{
			cellsBox.Add (_cellsBox.cells [i].cell);
		}

		if (GetDist (cells) < GetDist (cellsBox))
			parentCell = GetClosest (cells);
		else
			parentCell = GetClosest (cellsBox);

		inventaryArray = transform.parent.transform.parent.GetComponent<InventoryArray>();

		cellNum = Int32.Parse (parentCell.name);

		itemFind = _itemFind;

		UpdateValueOnLevel ();
		CheckInLocked ();
		CheckForInventary (nameCheck, gameObject.name);
	}

	public virtual void OnPointerDown(PointerEventData dat)
	{
		if (locked)
			return;
		
		// Re-read from the current parent, because swaps and merges may have moved the item since
		// Set.
		cellNum = Int32.Parse(transform.parent.gameObject.name);
		inventaryArray = transform.parent.transform.parent.GetComponent<InventoryArray>();

		if (!inventaryArray.notSave) {
			buffer = PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum);
		} else {
			if (itemFind == null)
				itemFind = inventary.itemFind;

			buffer = itemFind.numberItem;
		}

		// Restriction of the start cell; on pointer up a busy item may only be swapped in here if
		// it matches this name or the cell is unrestricted.
		nameCell = transform.parent.transform.parent.GetComponent<InventoryArray>().cells[cellNum].onlyName;

		startParent = transform.parent;
		// A tap without a drag drops the item back where it started.
		parentCell = startParent;

		// Lifting the item out of its cell means the child search in OnDrag finds only another
		// item, never this one.
		myTransform.SetParent (transform.parent.transform.parent);

		inventary.SetCurrentImg (transform, this);
		// Splitting is offered only when more than one unit is held.
		inventary.CheckDivide (inventaryArray, buffer > 1 ? true : false);

		if (itemFind != null)
			itemFind.taked = false;

		drag = false;
	}

	public virtual void OnDrag(PointerEventData dat)
	{
		if (locked)
			return;

		myTransform.position = dat.position;

		// The box group is only used when its container is active; otherwise the main cells are
		// used even if the box is nearer.
		if (GetDist (cells) < GetDist (cellsBox))
			parentCell = GetClosest (cells);
		else if (cellsBox[0].parent.gameObject.activeSelf)
			parentCell = GetClosest (cellsBox);
		else
			parentCell = GetClosest (cells);

		myTransform.SetParent (parentCell.parent.transform.parent);

		// Component to bool conversion: true when the target cell already has an InventaryItem
		// child.
		busy = parentCell.GetComponentInChildren<InventaryItem> ();

		if (busy)
			itemBusy = parentCell.GetComponentInChildren<InventaryItem> ().transform;

		// The start cell's entry is cleared on every drag frame. OnPointerUp rewrites it if the
		// item ends up back there.
		if (!inventaryArray.notSave) {
			PlayerSave.SetString (inventaryArray.nameInventary + cellNum, "", false);
			PlayerSave.SetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum, 0, false);
		} else {
			if (itemFind == null)
				itemFind = inventary.itemFind;

			itemFind.nameItem = "";
			itemFind.numberItem = 0;
		}

		if (callReference == null)
			callReference = GetComponent<CallReference> ();

		if (callReference != null)
			callReference.click = false;

		if (BlackMarcket.instance != null)
			BlackMarcket.instance.panelReference.gameObject.GetComponent<AnimationMenu> ().Close();

		drag = true;
	}

	public virtual void OnPointerUp(PointerEventData dat) 
	{
		if (locked)
			return;
		
		// Set to false when Plus takes over the merge, because Plus writes the counts itself and
		// may remove this item.
		bool notlastItemPlus = true;

		if (busy) {
			// Unrestricted target cell occupied by another item.
			if (parentCell.parent.GetComponent<InventoryArray> ().cells [Int32.Parse (parentCell.name)].onlyName == "") {
				// A different item is swapped only if the start cell accepts it and it is not
				// locked.
				if (itemBusy.GetComponent<InventaryItem> ().nameItem != nameItem) {
					if (nameCell == itemBusy.GetComponent<InventaryItem> ().nameItem || nameCell == "") {
						if (!itemBusy.GetComponent<InventaryItem> ().locked) {
							myTransform.SetParent (parentCell);
							itemBusy.GetComponent<InventaryItem> ().ChangeCell (startParent);
						} else {
							myTransform.SetParent (startParent);
						}
					} else {
						myTransform.SetParent (startParent);
					}
				} else {
					// Same item: stack it unless the target already holds its maximum; guns never
					// stack and are swapped instead.
					InventaryItem _itemBusy = itemBusy.GetComponent<InventaryItem>();

					// Example: maxItem 5 and 5 already stored in the target, so 5 >= 5 and the
					// item goes back.
					if (PlayerSave.GetInt (parentCell.parent.GetComponent<InventoryArray> ().nameInventary + _itemBusy.nameItem + "_" + parentCell.name) >= parentCell.parent.GetComponent<InventoryArray> ().cells [Int32.Parse (parentCell.name)].maxItem) {
						myTransform.SetParent (startParent);
					} else {
						if (!gun) {
							myTransform.parent = parentCell;
							_itemBusy.Plus (buffer, this);
							notlastItemPlus = false;
						} else {
							myTransform.parent = parentCell;
							itemBusy.GetComponent<InventaryItem> ().ChangeCell (startParent);
						}
					}
				}
			}
			else{
				// A restricted occupied cell only accepts the same item, for stacking.
				if (itemBusy.GetComponent<InventaryItem> ().nameItem != nameItem) {
					myTransform.SetParent (startParent);
				}
				else{
					InventaryItem _itemBusy = itemBusy.GetComponent<InventaryItem> ();

					if (PlayerSave.GetInt (parentCell.parent.GetComponent<InventoryArray> ().nameInventary + _itemBusy.nameItem + "_" + parentCell.name) >= parentCell.parent.GetComponent<InventoryArray> ().cells [Int32.Parse (parentCell.name)].maxItem) {
						myTransform.SetParent (startParent);
					} else {
						if (!gun) {
							myTransform.SetParent (parentCell);
							_itemBusy.Plus (buffer, this);
							notlastItemPlus = false;
						} else {
							myTransform.SetParent (parentCell);
							itemBusy.GetComponent<InventaryItem> ().ChangeCell (startParent);
						}
					}
				}
			}
		} else {
			// Empty target: an unrestricted cell always accepts, and a restricted one only when
			// onlyName equals nameItem.
			if (parentCell.parent.GetComponent<InventoryArray> ().cells [Int32.Parse (parentCell.name)].onlyName == "") {
				myTransform.SetParent (parentCell);
			} else {
				if (parentCell.parent.GetComponent<InventoryArray> ().cells [Int32.Parse (parentCell.name)].onlyName != nameItem)
					myTransform.SetParent (startParent);
				else {
					InventoryArray _invAr = parentCell.transform.parent.GetComponent<InventoryArray>();
					cellNum = Int32.Parse (parentCell.name);
					int maxItem = _invAr.cells [cellNum].maxItem;

					// Example: buffer 8 and maxItem 5 means a new item of 5 is created in the
					// target, and this one returns to its start cell holding 3.
					if (!gun) {
						if (buffer > maxItem) {
							myTransform.SetParent (startParent);
							inventary.CreateItem (gameObject.name, parentCell, maxItem);
							buffer -= maxItem;
						} else {
							myTransform.SetParent (parentCell);
						}
					}else{
						myTransform.SetParent (parentCell);
					}
				}
			}
		}

		// After reparenting, the array, position and cellNum are re-read from wherever the item
		// actually landed.
		inventaryArray = transform.parent.transform.parent.GetComponent<InventoryArray>();

		myTransform.localPosition = Vector3.zero;

		cellNum = Int32.Parse(myTransform.parent.name);

		// Persist the buffered count and name for the final cell, unless Plus handles it.
		if (notlastItemPlus) {
			if (!inventaryArray.notSave) {
				PlayerSave.SetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum, buffer, false);
				PlayerSave.SetString (transform.parent.transform.parent.GetComponent<InventoryArray> ().nameInventary + cellNum, gameObject.name, false);
				PlayerSaveFile.SaveFile ();
				UpdateValue ();
			} else {
				if (itemFind == null)
					itemFind = inventary.itemFind;

				itemFind.nameItem = gameObject.name;
				itemFind.numberItem = buffer;
				UpdateValueOnLevel ();
			}
		}

		busy = false;

		inventary.CheckDivide (inventaryArray, PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum) > 1 ? true : false);

		CheckForInventary (nameCheck, gameObject.name);

		// A flash item dropped while the box area is the locked-flash one opens the locked info
		// panel.
		if (flash && inventary.cellsBox.WordName == "LockedFlash")
		    LockedInfo.instance.Open ();

		// In the tutorial scene, dragging specific items sets the flags that advance its steps.
		if (SceneManager.GetActiveScene ().name == "Tutorial") {

			Tutorial.Close ();

			if (drag) {
				if (nameItem == "GrenadeType_3") {
					if (itemFind.numItem == 2 && itemFind.numTutorial == 0)
						FirstTutorial.instance.closeSecondScanner = true;

					if (!FirstTutorial.instance.closeFirstScanner)
						FirstTutorial.instance.closeFirstScanner = true;
				}

				if (nameItem == "GrenadeType_1" && FirstTutorial.instance.closeFirstScanner && !FirstTutorial.instance.closeFirstSound)
					FirstTutorial.instance.closeFirstSound = true;

				if (nameItem == "Invisible") {
                    Tutorial.CloseArrow();
					FirstTutorial.instance.closeInvisibleItem = true;
				}
			}
		}

		inventary.CheckForFlashData ();

		drag = false;

		// If the alliance bank panel is open, it is told the dropped item and its stored count.
		Transform allianceBank = inventary.transform.Find ("PanelAllianceBank");

		if (allianceBank != null && allianceBank.gameObject.activeSelf)
			AllianceBank.instance.ClickItemBase (gameObject.name, PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum), inventary);
	}

	/// <summary>
	/// Moves the displaced item of a swap into newParent, carrying over the count it had in its old
	/// cell.
	/// </summary>
	public void ChangeCell(Transform newParent)
	{
		if (locked)
			return;

		// Read before the move, while cellNum and inventaryArray still describe the old cell.
		int value = 0;

		if (!transform.parent.transform.parent.GetComponent<InventoryArray> ().notSave) {
			value = PlayerSave.GetInt(inventaryArray.nameInventary + nameItem + "_" + cellNum);
		} else {
			value = itemFind.numberItem;
		}
		

		myTransform.SetParent (newParent);
		myTransform.localPosition = Vector3.zero;

		// The item now sits exactly on newParent, so the nearest-cell search normally returns that
		// cell.
		if (GetDist (cells) < GetDist (cellsBox))
			parentCell = GetClosest (cells);
		else
			parentCell = GetClosest (cellsBox);

		cellNum = Int32.Parse(parentCell.name);

		inventaryArray = transform.parent.transform.parent.GetComponent<InventoryArray>();

		if (!inventaryArray.notSave) {
			PlayerSave.SetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum, value, false);
			PlayerSave.SetString (inventaryArray.nameInventary + cellNum, gameObject.name, false);
			PlayerSaveFile.SaveFile ();
		} else {
			inventary.itemFind.nameItem = gameObject.name;
			inventary.itemFind.numberItem = value;
		}
	}

	/// <summary>
	/// Returns a dropped item to its start cell with the given count; ItemPlus uses it for the
	/// overflow of a merge.
	/// </summary>
	public void StartParent(int value)
	{
		if (locked)
			return;

		myTransform.SetParent (startParent);
		myTransform.localPosition = Vector3.zero;

		cellNum = Int32.Parse(startParent.name);
		inventaryArray = transform.parent.transform.parent.GetComponent<InventoryArray>();

		if (!inventaryArray.notSave) {
			PlayerSave.SetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum, value, false);
			PlayerSave.SetString (transform.parent.transform.parent.GetComponent<InventoryArray> ().nameInventary + cellNum, gameObject.name, false);
			PlayerSaveFile.SaveFile ();

			UpdateValue ();
		} else {
			itemFind.numberItem = value;
			itemFind.nameItem = gameObject.name;

			UpdateValueOnLevel ();
		}
	}

	/// <summary>
	/// Merging is deferred by a coroutine so it runs at the end of the frame, after the drop's
	/// reparenting.
	/// </summary>
	public void Plus(int value, InventaryItem dropped)
	{
		StartCoroutine (ItemPlus (value, dropped));
	}

	IEnumerator ItemPlus(int value, InventaryItem dropped)
	{
		yield return new WaitForEndOfFrame ();

		// Example: 4 stored, value 3, max 5; 7 > 5, so the dropped item goes back with 2 and this
		// cell is set to 5.
		int max = inventaryArray.cells[cellNum].maxItem;

		if (!inventaryArray.notSave) {
			// When everything fits, the dropped item is removed and this one becomes the current
			// selection.
			if (PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum) + value <= max) {
				PlayerSave.SetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum, PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum) + value, false);

				inventary.SetCurrentImg (transform, this);
				inventary.RemoveFromInventory (dropped.gameObject);
			} else if (PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum) + value > max) {
				dropped.StartParent (PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum) + value - max);

				PlayerSave.SetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum, max, false);
			}

			inventary.CheckDivide (inventaryArray, PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum) > 1 ? true : false);

			UpdateValue ();
			PlayerSaveFile.SaveFile ();
		} else {
			if (itemFind.numberItem + value <= max) {
				itemFind.numberItem += value;
				inventary.SetCurrentImg (transform, this);
				inventary.RemoveFromInventory (dropped.gameObject);
			} else if (itemFind.numberItem + value > max) {
				dropped.StartParent (itemFind.numberItem + value - max);

				itemFind.numberItem = max;
			}

			inventary.CheckDivide (inventaryArray, itemFind.numberItem > 1 ? true : false);
			UpdateValueOnLevel ();
		}
	}

	/// <summary>
	/// Shows the stored count: for a plain item the badge appears only above one, a gun shows it as
	/// a level, and flash items show it with a "K" suffix.
	/// </summary>
	public void UpdateValue()
	{
		if (!gun) {
			cellNum = Int32.Parse (transform.parent.gameObject.name);

			panelMore.SetActive (PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum) > 1 ? true : false);

			if (PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum) > 1)
				numberItem.text = PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum).ToString ();
		} else {
			lvlGun.gameObject.SetActive (true);
			lvlGun.text = PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum).ToString () + " " + LocalizationManager.GetWord("Lvl");
			panelMore.SetActive (false);

			if (flash)
				lvlGun.text = PlayerSave.GetInt (inventaryArray.nameInventary + nameItem + "_" + cellNum).ToString () + "K";
		}
	}

	/// <summary>
	/// Same display, with the count taken from ItemFind instead of PlayerSave.
	/// </summary>
	public void UpdateValueOnLevel()
	{
		panelMore.SetActive (itemFind.numberItem > 1 ? true : false);

		if (itemFind.numberItem > 1)
			numberItem.text = itemFind.numberItem.ToString ();

		if (flash) {
			panelMore.SetActive (false);
			lvlGun.text = itemFind.numberItem.ToString () + "K";
		}
	}

	/// <summary>
	/// Items flagged lockedInLevel are locked only in the Game and TestBase modes, which blocks
	/// every pointer handler.
	/// </summary>
	void CheckInLocked()
	{
		if (lockedInLevel)
			if (ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase) 
			{
				lockedImg.SetActive (true);
				locked = true;
			}
	}

	/// <summary>
	/// Runs only when nameCheck equals this item's name; an empty nameCheck exits early.
	/// </summary>
	void CheckForInventary(string _nameCheck, string _Item)
	{
		if (_nameCheck == "")
			return;

		if (_nameCheck == nameItem)
			inventary.SetGunDrone (ControlGame.instance.CheckForInventary ("InventaryPlayer", nameItem, _Item));
	}

	/// <summary>
	/// Linear scan over active transforms; returns null for an empty list or when none is active.
	/// </summary>
	public Transform GetClosest (List<Transform> targets) 
	{
		Transform bestTarget = null;
		float closestDistance = Mathf.Infinity;
		float distance = 0;
		Vector3 currentPosition = transform.position;

		for (int i = 0; i < targets.Count; i++) 
		{
			if (targets [i].gameObject.activeSelf) {

				if (targets [i] != null)
					distance = Vector3.Distance (targets [i].transform.position, currentPosition);

				if (distance < closestDistance) {
					bestTarget = targets [i].transform;
					closestDistance = distance;
				}
			}
		}

		return bestTarget;
	}

	/// <summary>
	/// Same scan as GetClosest but returns the distance, which is Infinity when no target is
	/// active, so that group loses the comparison.
	/// </summary>
	public float GetDist (List<Transform> targets) 
	{
		float closestDistance = Mathf.Infinity;
		float distance = 0;
		Vector3 currentPosition = transform.position;

		for (int i = 0; i < targets.Count; i++) 
		{
			if (targets [i].gameObject.activeSelf) {

				if (targets [i] != null)
					distance = Vector3.Distance (targets [i].transform.position, currentPosition);

				if (distance < closestDistance) {
					closestDistance = distance;
				}
			}
		}

		return closestDistance;
	}
}
