/*
 * Sizes a GridLayoutGroup's cells so a fixed number of columns and rows exactly fills this
 * RectTransform. It recalculates in Awake and whenever the rect changes, in edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
[ExecuteInEditMode]
public class GridRescale : MonoBehaviour
{
    public int column = 1;
    public int row = 1;

    RectTransform parent;
    GridLayoutGroup grid;

    /// <summary>
    /// Clamps the public field itself to at least 1, so a 0 typed in the inspector is rewritten and
    /// never used as a divisor.
    /// </summary>
    int Column
    {
        get
        {
            if (column < 1) column = 1;
            return column;
        }
    }

    int Row
    {
        get
        {
            if (row < 1) row = 1;
            return row;
        }
    }


    void Awake()
    {
        parent = gameObject.GetComponent<RectTransform>();
        grid = gameObject.GetComponent<GridLayoutGroup>();
        OnRectTransformDimensionsChange();
    }

    void OnRectTransformDimensionsChange()
    {
        // Fetched here as well in case this callback runs before Awake has cached them.
        if (parent == null)
            parent = gameObject.GetComponent<RectTransform>();
        if (grid == null)
            grid = gameObject.GetComponent<GridLayoutGroup>();


        grid.constraint = GridLayoutGroup.Constraint.Flexible;

        // Width less spacing and padding, shared per column: width 300, 3 columns, spacing 10 and
        // padding 5 and 5 give 100 − 6.67 − 1.67 − 1.67 = 90, and 3×90 + 2×10 + 10 = 300.
        float sizeX = parent.rect.width / Column - grid.spacing.x *(Column-1) / Column - (float)grid.padding.left / (float)Column - (float)grid.padding.right / (float)Column;
        float sizeY = parent.rect.height / Row - grid.spacing.y * (Row-1) / Row -  (float)grid.padding.top / (float)Row  - (float)grid.padding.bottom / (float)Row ;

        // If either size comes out NaN or infinite, cells are set to zero size instead.
        if (float.IsInfinity(sizeX) || float.IsNaN(sizeX) || float.IsInfinity(sizeY) || float.IsNaN(sizeY))
        {
            grid.cellSize = Vector2.zero;
            return;
        }

        grid.cellSize = new Vector2(sizeX, sizeY);
    }
}
