/*
 * Sets the cell label to Cell plus its index, when a text is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollIndexCallback3 : MonoBehaviour
{
	public Text text;

	void ScrollCellIndex(int idx)
	{
		var val = "Cell " + idx;

		if (text != null)
		{
			text.text = val;
		}
	}
}
