/*
 * Lets one slider scale a chosen UI element: SetObjScale picks the target and shows the slider's
 * images, each drag copies the slider value onto the target's scale, and releasing the pointer
 * calls SetPosition on the target's ButtonPosition.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScaleButton : MonoBehaviour, IPointerUpHandler, IDragHandler
{
    public static ScaleButton instance;
    private RectTransform objScale;
    private Slider _slider;
    private Image[] img;

    private void Awake()
    {
        instance = this;
        _slider = GetComponent<Slider>();
    }
    void Start ()
    {
        // Images stay hidden until SetObjScale assigns a target.
        if (objScale == null)
        {
            img = GetComponentsInChildren<Image>();
            for (int i = 0; i < img.Length; i++)
            {
                img[i].enabled = false;
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        objScale.gameObject.GetComponent<ButtonPosition>().SetPosition();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (objScale != null)
        {
            // The scale is uniform, so a value of 1.5 gives (1.5, 1.5).
            objScale.localScale = new Vector2(_slider.value, _slider.value);
        }
    }

    public void SetObjScale(RectTransform _obj, float _value)
    {
        objScale = _obj;
        _slider.value = _value;
        // This relies on Start having already filled img.
        for (int i = 0; i < img.Length; i++)
        {
            img[i].enabled = true;
        }
    }
}
