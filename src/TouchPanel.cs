/*
 * Forwards pointer events on this panel to the FallowCamera singleton. A press calls StartMove and
 * DownClick, each drag passes the pointer delta to Move and MoveLevel, and a release calls
 * UpClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchPanel : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    public static TouchPanel instance;
    RectTransform rectTransform;

    void Awake()
    {
        instance = this;
        rectTransform = GetComponent<RectTransform>();
    }

    public virtual void OnDrag(PointerEventData dat)
    {
        FallowCamera.instance.Move(dat.delta);
        FallowCamera.instance.MoveLevel(dat.delta);
    }

    public virtual void OnPointerDown(PointerEventData dat)
    {
        FallowCamera.instance.StartMove();
        FallowCamera.instance.DownClick();
    }

    public virtual void OnPointerUp(PointerEventData dat)
    {
        FallowCamera.instance.UpClick();
    }
}
