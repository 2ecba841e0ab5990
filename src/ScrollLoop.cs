/*
 * Shows or hides the entries of a scrolling list by their vertical distance from a center marker.
 * Open takes the items and starts a coroutine that enables the first ones, waits 0.35 s, then sets
 * the active gate and records each item's hidden state and start position. Only after that does
 * the ScrollRect's value-changed listener run UpdateList. Each item's setActive field serves as a
 * "currently hidden" marker, so SetActive is called only when an item crosses the distance limit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollLoop : MonoBehaviour, IDragHandler, IPointerUpHandler
{
    [SerializeField] BlackMarcket blackMarcket;
    ItemBlackMarcket[] itemList;

    /// <summary>
    /// Cutoff distance along y in world units. Start replaces the serialized value with
    /// Screen.height / 1.4, e.g. 1920 / 1.4 ≈ 1371.4.
    /// </summary>
    [SerializeField] float distanceOff = 450;

    ScrollRect scrollRect;
    [SerializeField] RectTransform center;
    RectTransform panelRect;
    /// <summary>
    /// Last measured distance of each item from center; Open sizes it to the list.
    /// </summary>
    float[] distance;

    [SerializeField] GridLayoutGroup group;
    [SerializeField] ContentSizeFitter contentSize;

    /// <summary>
    /// Gates ListenerMethod. It is false from Open until the setup coroutine finishes, and again
    /// after Close.
    /// </summary>
    bool active;
    float height;

    void Start()
    {

        scrollRect = GetComponent<ScrollRect>();
        scrollRect.onValueChanged.AddListener(ListenerMethod);
        panelRect = GetComponent<RectTransform>();
        // With the grid and size fitter disabled, they no longer rearrange the content while items
        // are toggled.
        group.enabled = false;
        contentSize.enabled = false;
        height = Screen.height;
        distanceOff = height / 1.4f;
    }

    public void Open(int lenght, List<ItemBlackMarcket> list)
    {
        // Clearing the gate first keeps scroll events from running UpdateList against the arrays
        // being rebuilt here.
        active = false;
        itemList = new ItemBlackMarcket[list.Count];
        distance = new float[list.Count];
        StartCoroutine(_Active(lenght, list));
    }

    IEnumerator _Active(int lenght, List<ItemBlackMarcket> list)
    {

        for (int item = 0; item < list.Count; item++)
        {
            itemList[item] = list[item];
        }


        // Only the first lenght entries are enabled and opened up front; the rest keep their
        // current active state until UpdateList reaches them.
        for (int item = 0; item < lenght; item++)
        {
            itemList[item].gameObject.SetActive(true);
            if (itemList[item].gameObject.activeSelf)
                itemList[item].Open();
        }
        yield return new WaitForSeconds(0.35f);
        active = true;

        // After the delay each item's setActive is the inverse of its active state, so true marks
        // an item that is hidden and may be shown later.
        for (int item = 0; item < itemList.Length; item++)
        {
            itemList[item].setActive = !itemList[item].gameObject.activeSelf;
            itemList[item].startPos = itemList[item].transform.localPosition;
        }

    }

    public void Close()
    {
        active = false;
    }

    public void ListenerMethod(Vector2 value)
    {

        if (!active) return;
        UpdateList();

    }


    private void UpdateList()
    {
        for (int item = 0; item < itemList.Length; item++)
        {
            // Only world-space y is compared, so horizontal offset has no effect.
            distance[item] = Mathf.Abs(center.transform.position.y - itemList[item].transform.position.y);
            // Example with distanceOff 1000: an item 800 from center is shown if it is flagged
            // hidden, and one 1200 away is hidden if it is flagged shown. The flag keeps SetActive
            // from being repeated on every scroll event.
            if (distance[item] < distanceOff)
            {
                if (itemList[item].setActive)
                {
                    itemList[item].gameObject.SetActive(true);
                    itemList[item].setActive = false;
                }
            }
            else
            {
                if (!itemList[item].setActive)
                {
                    itemList[item].gameObject.SetActive(false);
                    itemList[item].setActive = true;
                }
            }

            // Open runs on every visible item on each scroll change, not only on items that just
            // became visible.
            if (itemList[item].gameObject.activeSelf)
                itemList[item].Open();
        }
    }

    public virtual void OnDrag(PointerEventData dat)
    {
        // A drag counts only when the vertical delta exceeds 1 pixel in either direction; a delta
        // of exactly 1 sets drag to false.
        BlackMarcket.instance.drag = dat.delta.y > 1 || dat.delta.y < -1 ? true : false;
    }

    public virtual void OnPointerUp(PointerEventData dat) { }
}
