/*
 * Lists an inventory's cells with each cell's item restriction and capacity, and shows each
 * capacity on the cell's label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryArray : MonoBehaviour {

	public string WordName;

	public string nameInventary;

	public bool notSave;

	[System.Serializable]
	public class Cell
	{
		public Transform cell;
		public Text numberCell;
		public string onlyName;
		/// <summary>
		/// Capacity against which InventaryItem checks stacking and splitting.
		/// </summary>
		public int maxItem = 5;
	}

	public List<Cell> cells = new List<Cell>();

	void Start()
	{
		for (int i = 0; i < cells.Count; i++) 
		{
			if (cells [i].numberCell != null) {
				cells [i].numberCell.text = cells [i].maxItem.ToString ();
			}
		}
	}

	public void SetMaxCell(int cell, int max)
	{
		cells [cell].maxItem = max;
		cells [cell].numberCell.text = max.ToString ();
	}
}
