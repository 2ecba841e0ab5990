/*
 * Labels a cell and cycles its preferred width through 100, 150, 50 by index.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollIndexCallback2 : MonoBehaviour
{
	public Text text;
	public LayoutElement element;

	static float[] randomWidths = new float[] { 100f, 150f, 50f };

	void ScrollCellIndex(int idx)
	{
		var val = "Cell " + idx;

		if (text != null)
		{
			text.text = val;
		}

		// Abs keeps negative indices in range; -4 gives 4 % 3 = 1, width 150.
		element.preferredWidth = randomWidths[Mathf.Abs(idx) % 3];

		gameObject.name = val;
	}
}
