/*
 * Turns touch drags on an on-screen circle into a movement vector on the XZ plane, falling back to
 * the keyboard axes when an axis has no touch input. InputJoystik and Speed read the single static
 * instance, so the last JoystikView to wake is the one used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class JoystikView : MonoBehaviour , IDragHandler , IPointerUpHandler , IPointerDownHandler
{
    Vector3 inputVector;

    public Image bgCircle;
    public Image joystikImg;

    static public JoystikView instance;

    int idTouch;
    int staticJoystic = 0;
    public Image bgImage;
    Vector2 dataPos;

    private void Awake()
    {
        instance = this;

        // With staticJoystic at 1, the circle is hidden until a press places it at the touch
        // point; otherwise it stays visible.
        if(staticJoystic == 1)
        {
            bgCircle.gameObject.SetActive(false);
            bgImage.enabled = true;
        }
        else
        {
            bgCircle.gameObject.SetActive(true);
            bgImage.enabled = false;
        }

    }

    public virtual void OnDrag(PointerEventData dat)
    {
        Vector2 pos;

        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(bgCircle.rectTransform, dat.position, dat.pressEventCamera, out pos))
        {
            // The local point is divided by the circle's size, doubled, then clamped to length 1.
            // Example: a 300-wide circle touched 150 units right of its pivot gives x = 1, and the
            // knob moves 100 units, a third of the width.
            pos.x = (pos.x / bgCircle.rectTransform.sizeDelta.x);
            pos.y = (pos.y / bgCircle.rectTransform.sizeDelta.y);

            inputVector = new Vector3((pos.x * 2), 0, (pos.y * 2));
            inputVector = (inputVector.magnitude) > 1 ? inputVector.normalized : inputVector;

            joystikImg.rectTransform.anchoredPosition = new Vector3((inputVector.x) * (bgCircle.rectTransform.sizeDelta.x / 3), (inputVector.z) * (bgCircle.rectTransform.sizeDelta.y / 3));
        }
    }

    public virtual void OnPointerDown(PointerEventData dat)
    {
        OnDrag(dat);

        if (staticJoystic == 1)
        {
            dataPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            bgCircle.rectTransform.position = dataPos;
            joystikImg.rectTransform.position = dataPos;
            inputVector = Vector3.zero;
            bgCircle.gameObject.SetActive(true);
        }
    }

    public virtual void OnPointerUp(PointerEventData dat)
    {
        inputVector = Vector3.zero;

        joystikImg.rectTransform.anchoredPosition = Vector3.zero;

        if (staticJoystic == 1)
        {
            bgCircle.gameObject.SetActive(false);
        }
    }

    public float Horizontal()
    {
        // Touch input is used whenever this component is non-zero; otherwise the raw "Horizontal"
        // axis is used.
        if (inputVector.x != 0)
            return inputVector.x;
        else
            return Input.GetAxisRaw("Horizontal");
    }

    public float Vertical()
    {
        if (inputVector.z != 0)
            return inputVector.z;
        else
            return Input.GetAxisRaw("Vertical");
    }

    public static Vector3 InputJoystik()
    {
        Vector3 _input = Vector3.zero;
        _input.x = instance.Horizontal();
        _input.z = instance.Vertical();
        // Clamps the combined touch and keyboard input, so a diagonal key press gives length 1
        // instead of about 1.41.
        if (_input.magnitude > 1)
            _input.Normalize();
        return _input;
    }

    public static float Speed()
    {
        // Reflects touch input only, so keyboard movement reports 0.
        return (instance.inputVector.magnitude);
    }
}
