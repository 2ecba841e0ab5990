// Stand-in for the third-party LoopScrollRect plugin: UnityEngine.UI.LoopScrollRect, the base class
// of src/UnityEngine/UI/LoopVerticalScrollRect.cs. Written from its callers only. It keeps a window
// of cells cloned from prefabSource for the list indices itemTypeStart..itemTypeEnd-1, lays them out
// along the scroll axis, reuses removed cells (SG.PoolObject.isPooled marks a pooled cell) and tells
// each cell its index by calling its ScrollCellIndex(int) method by name, as the
// ScrollIndexCallback components expect. Each LateUpdate it hands the view and content extents to
// UpdateItems, which the subclass implements. Unlike the plugin it derives from MonoBehaviour (no
// UIBehaviour, drag handling or inertia here), puts one cell per row and does not reorder siblings.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.UI
{
    public abstract class LoopScrollRect : MonoBehaviour
    {
        /// <summary>Template cloned for each cell.</summary>
        public GameObject prefabSource;

        /// <summary>Number of cells in the list.</summary>
        public int totalCount;

        /// <summary>How far the content may run past the view before an edge cell is removed.</summary>
        public float threshold = 0;

        /// <summary>Parent of the cells; it scrolls through its anchoredPosition.</summary>
        public RectTransform content;

        /// <summary>The visible area; this component's own RectTransform when unset.</summary>
        public RectTransform viewport;

        /// <summary>+1 or -1: the sign of the axis along which the cells follow one another.</summary>
        protected int directionSign = 0;

        protected GridLayoutGroup m_GridLayout = null;

        /// <summary>List index of the first shown cell, and the index after the last one.</summary>
        protected int itemTypeStart = 0;
        protected int itemTypeEnd = 0;

        // Distance along the scroll direction from the content origin to the first shown cell's
        // leading edge and to the last shown cell's trailing edge.
        private float startOffset;
        private float endOffset;

        private readonly List<RectTransform> items = new List<RectTransform>();
        private readonly Stack<GameObject> pool = new Stack<GameObject>();

        /// <summary>Spacing between two cells: the grid's spacing along the scroll axis.</summary>
        protected float contentSpacing
        {
            get { return m_GridLayout != null ? Mathf.Abs(GetDimension(m_GridLayout.spacing)) : 0f; }
        }

        protected virtual void Awake()
        {
            if (content != null)
                m_GridLayout = content.GetComponent<GridLayoutGroup>();
        }

        protected abstract float GetSize(RectTransform item);

        protected abstract float GetDimension(Vector2 vector);

        protected abstract Vector2 GetVector(float value);

        /// <summary>Adds or removes edge cells for the given extents; true when something changed.</summary>
        protected virtual bool UpdateItems(Bounds viewBounds, Bounds contentBounds)
        {
            return false;
        }

        protected virtual void LateUpdate()
        {
            UpdateBounds();
        }

        /// <summary>
        /// Calls UpdateItems until nothing changes (at most 100 times a frame), with the view and
        /// the shown cells as extents along the scroll axis in the content's space.
        /// </summary>
        protected void UpdateBounds()
        {
            if (content == null)
                return;
            RectTransform view = viewport != null ? viewport : GetComponent<RectTransform>();
            if (view == null)
                return;

            for (int i = 0; i < 100; i++)
            {
                float scroll = -directionSign * GetDimension(content.anchoredPosition);
                float viewSize = Mathf.Abs(GetDimension(new Vector2(view.rect.width, view.rect.height)));
                if (!UpdateItems(AxisBounds(scroll, scroll + viewSize), AxisBounds(startOffset, endOffset)))
                    break;
            }
        }

        /// <summary>Adds the cell before the first shown one; returns its size, 0 if there is none.</summary>
        protected float NewItemAtStart()
        {
            if (itemTypeStart <= 0 || content == null || prefabSource == null)
                return 0;
            itemTypeStart--;
            RectTransform item = CreateItem(itemTypeStart);
            items.Insert(0, item);
            float size = GetSize(item);
            startOffset -= size;
            Place(item, startOffset);
            return size;
        }

        /// <summary>Adds the cell after the last shown one; returns its size, 0 if there is none.</summary>
        protected float NewItemAtEnd()
        {
            if (itemTypeEnd >= totalCount || content == null || prefabSource == null)
                return 0;
            RectTransform item = CreateItem(itemTypeEnd);
            itemTypeEnd++;
            items.Add(item);
            float size = GetSize(item);
            Place(item, endOffset);
            endOffset += size;
            return size;
        }

        /// <summary>Removes the first shown cell; returns its size, 0 if no cell is shown.</summary>
        protected float DeleteItemAtStart()
        {
            if (items.Count == 0)
                return 0;
            RectTransform item = items[0];
            float size = GetSize(item);
            items.RemoveAt(0);
            itemTypeStart++;
            startOffset += size;
            Release(item.gameObject);
            return size;
        }

        /// <summary>Removes the last shown cell; returns its size, 0 if no cell is shown.</summary>
        protected float DeleteItemAtEnd()
        {
            if (items.Count == 0)
                return 0;
            RectTransform item = items[items.Count - 1];
            float size = GetSize(item);
            items.RemoveAt(items.Count - 1);
            itemTypeEnd--;
            endOffset -= size;
            Release(item.gameObject);
            return size;
        }

        private RectTransform CreateItem(int index)
        {
            GameObject cell = pool.Count > 0 ? pool.Pop() : Instantiate(prefabSource);
            cell.transform.SetParent(content);
            cell.SetActive(true);

            SG.PoolObject marker = cell.GetComponent<SG.PoolObject>();
            if (marker != null)
                marker.isPooled = false;

            // The plugin sends the "ScrollCellIndex" message; the cell scripts keep it private.
            MonoBehaviour[] behaviours = cell.transform.GetComponentsInChildren<MonoBehaviour>();
            for (int i = 0; i < behaviours.Length; i++)
            {
                if (behaviours[i].gameObject != cell)
                    continue;
                MethodInfo method = behaviours[i].GetType().GetMethod("ScrollCellIndex",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(int) }, null);
                if (method != null)
                    method.Invoke(behaviours[i], new object[] { index });
            }

            return cell.GetComponent<RectTransform>();
        }

        private void Release(GameObject cell)
        {
            SG.PoolObject marker = cell.GetComponent<SG.PoolObject>();
            if (marker != null)
                marker.isPooled = true;
            cell.SetActive(false);
            pool.Push(cell);
        }

        private void Place(RectTransform item, float offset)
        {
            if (item != null)
                item.anchoredPosition = GetVector(directionSign * offset);
        }

        private Bounds AxisBounds(float from, float to)
        {
            float a = directionSign * from;
            float b = directionSign * to;
            Vector2 min = GetVector(a < b ? a : b);
            Vector2 max = GetVector(a < b ? b : a);
            Bounds bounds = new Bounds();
            bounds.min = new Vector3(min.x, min.y, 0);
            bounds.max = new Vector3(max.x, max.y, 0);
            return bounds;
        }
    }
}
