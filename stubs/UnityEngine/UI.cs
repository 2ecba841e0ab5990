// Stand-in for the Unity engine: UnityEngine.UI components and RectTransformUtility. They hold their state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // With no camera (overlay canvas) screen points are world points; with one, the point is cast onto the rect's plane.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, 0f);
            if (cam != null)
            {
                Vector3 forward = cam.transform.rotation * Vector3.forward;
                // The point is placed at the rect's depth along the camera's view, which lies on
                // the rect's plane only when the rect faces the camera; Unity intersects the
                // screen ray with the plane itself.
                float depth = Vector3.Dot(rect.position - cam.transform.position, forward);
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            }
            localPoint = rect.InverseTransformPoint(world);
            // This always returns true, even where the screen ray would miss the rect's plane;
            // Unity returns false in that case.
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";

        // The scale factor of the canvas the text is on (1 without a canvas).
        public float pixelsPerUnit
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas canvas = t.GetComponent<Canvas>();
                    if (canvas != null) return canvas.scaleFactor;
                }
                return 1f;
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
        public int fillOrigin { get; set; }
        float m_FillAmount = 1f;
    }

    public class Outline : UIBehaviour { }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [System.Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [System.Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        /// <summary>
        /// Changing minValue or maxValue does not re-clamp the current value here; Unity re-applies
        /// the value when a bound changes, which can fire onValueChanged.
        /// </summary>
        public float minValue { get; set; } = 0f;
        public float maxValue { get; set; } = 1f;
        float m_Value;

        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (m_Value == v) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [System.Serializable] public class OnChangeEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public OnValidateInput onValidateInput { get; set; }
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        string m_Text = "";

        // As in Unity, a validator sees each character in turn and a returned '\0' drops it; the label shows the text.
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (onValidateInput != null)
                {
                    string result = "";
                    foreach (char c in v)
                    {
                        char r = onValidateInput(result, result.Length, c);
                        if (r != 0) result += r;
                    }
                    v = result;
                }
                if (textComponent != null) textComponent.text = v;
                if (m_Text == v) return;
                m_Text = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        [System.Serializable] public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public Text captionText { get; set; }
        int m_Value;

        public int value
        {
            get { return m_Value; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Max(0, System.Math.Min(value, options.Count - 1));
                if (m_Value == v) return;
                m_Value = v;
                if (captionText != null && options.Count > 0) captionText.text = options[v].text;
                onValueChanged.Invoke(v);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [System.Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        Vector2 m_Position = new Vector2(0f, 1f);

        public float horizontalNormalizedPosition
        {
            get { return m_Position.x; }
            set { SetPosition(new Vector2(value, m_Position.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_Position.y; }
            set { SetPosition(new Vector2(m_Position.x, value)); }
        }

        void SetPosition(Vector2 p)
        {
            if (p.x == m_Position.x && p.y == m_Position.y) return;
            // Only the stored position changes and the event fires; no content rect is moved,
            // unlike Unity, which shifts the content to match.
            m_Position = p;
            onValueChanged.Invoke(p);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        public Vector2 spacing { get; set; } = Vector2.zero;
        public Constraint constraint { get; set; } = Constraint.Flexible;
    }

    public class ContentSizeFitter : UIBehaviour { }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;
    }

    public static class LayoutUtility
    {
        // Nothing is laid out, so an element's preferred height is its current height.
        public static float GetPreferredHeight(RectTransform rect) { return rect.rect.height; }
    }
}
