/*
 * Vertical form of LoopScrollRect. It measures items by height, maps scroll values to y, and in
 * UpdateItems adds or removes items at either end as the viewport edges approach or leave the
 * content edges. Awake sets directionSign to -1 and expects any grid layout to use a fixed column
 * count.
 */
namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Loop Vertical Scroll Rect", 51), DisallowMultipleComponent]
    public class LoopVerticalScrollRect : LoopScrollRect
    {
        protected override float GetSize(RectTransform item)
        {
            // The size includes spacing. With a grid, every item counts as one cell; for example,
            // spacing 10 and cell height 100 give 110.
            float preferredHeight = contentSpacing;
            if (m_GridLayout != null)
            {
                preferredHeight += m_GridLayout.cellSize.y;
            }
            else
            {
                preferredHeight += LayoutUtility.GetPreferredHeight(item);
            }
            return preferredHeight;
        }

        protected override float GetDimension(Vector2 vector)
        {
            return vector.y;
        }

        protected override Vector2 GetVector(float value)
        {
            return new Vector2(0, value);
        }


        protected override void Awake()
        {
            base.Awake();

            directionSign = -1;
            GridLayoutGroup layout = content.GetComponent<GridLayoutGroup>();
            // Other grid constraints are only logged, not blocked.
            if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount)
            {
                Debug.LogError("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
            }
        }

        protected override bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            bool changed = false;
            // An item is added at the end once the view's bottom is within 1 unit of the content's
            // bottom; a positive returned size counts as a change.
            if (viewBounds.min.y < contentBounds.min.y + 1.0f)
            {

                float size = NewItemAtEnd();
                if (size > 0)
                {

                    // threshold grows to 110% of the largest item added so far, which keeps a gap
                    // between the add and remove limits. Example: size 100 with threshold 50 sets
                    // threshold to 110.
                    if (threshold < size)
                        threshold = size * 1.1f;

                    changed = true;
                }

            }
            else if (viewBounds.min.y > contentBounds.min.y + threshold)
            {
                // End items are removed only when the view's bottom sits more than threshold above
                // the content's bottom.
                float size = DeleteItemAtEnd();
                if (size > 0)
                    changed = true;


            }

            // The top edge mirrors the bottom: items are added at the start within 1 unit, and
            // removed once the gap exceeds threshold.
            if (viewBounds.max.y > contentBounds.max.y - 1.0f)
            {
                float size = NewItemAtStart();
                if (size > 0)
                {

                    if (threshold < size)
                        threshold = size * 1.1f;
                    changed = true;
                }

            }
            else if (viewBounds.max.y < contentBounds.max.y - threshold)
            {
                float size = DeleteItemAtStart();
                if (size > 0)
                    changed = true;

            }
            // True tells the caller that items were added or removed in this pass.
            return changed;
        }
    }
}
