/*
 * Labels a scroll cell with its index, tints its image by position and renames the object to
 * match.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollIndexCallback1 : MonoBehaviour
{
	public Image image;
	public Text text;

	void ScrollCellIndex(int idx)
	{
		var val = "Cell " + idx;

		if (text != null)
		{
			text.text = val;
		}

		if (image != null)
		{
			// Cells 0 to 50 cover the colour wheel once; later cells are clamped to its end.
			image.color = Rainbow(idx / 50f);
		}

		gameObject.name = val;
	}

	/// <summary>
	/// Walks six hue segments; 0.5 gives segment 3 with f 0, cyan, and 1.0 gives segment 6, which i
	/// % 6 wraps back to red.
	/// </summary>
	public static Color Rainbow(float progress)
	{
		progress = Mathf.Clamp01(progress);
		float r = 0;
		float g = 0;
		float b = 0;

		int i = (int)(progress * 6);
		float f = progress * 6.0f - i;
		var q = 1 - f;

		switch (i % 6)
		{
			case 0:
				r = 1;
				g = f;
				b = 0;
				break;
			case 1:
				r = q;
				g = 1;
				b = 0;
				break;
			case 2:
				r = 0;
				g = 1;
				b = f;
				break;
			case 3:
				r = 0;
				g = q;
				b = 1;
				break;
			case 4:
				r = f;
				g = 0;
				b = 1;
				break;
			case 5:
				r = 1;
				g = 0;
				b = q;
				break;
		}

		return new Color(r, g, b);
	}
}
