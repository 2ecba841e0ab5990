using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial hint panel: a text at a vertical offset, optionally with an arrow pointing at a
/// target. Hints whose step is done are recorded in PlayerSave under their key (1 = done), so
/// GetSave(key) is true only while the hint still has to be shown.
/// Timed hints queue up: a timed hint waits for the timed hints opened before it, unless it is
/// opened with queue false, which replaces them. An untimed hint replaces every timed one.
/// </summary>
public class Tutorial : MonoBehaviour
{
    private static Tutorial instance;

    /// <summary>The hint panel: a child object, so hiding it does not stop this component's timers.</summary>
    public GameObject panel;
    public RectTransform panelRect;
    public Text text;
    public RectTransform arrow;
    [SerializeField]
    private float arrowOffsetY = 60f;

    private Transform target;

    private class Hint
    {
        public string text;
        public float seconds;
        public float y;
        public string saveKey;
    }

    private readonly Queue<Hint> queue = new Queue<Hint>();
    private IEnumerator timed;
    private Hint current;

    void Awake()
    {
        instance = this;
        Hide();
    }

    /// <summary>True while the hint `key` is not yet done.</summary>
    public static bool GetSave(string key)
    {
        return PlayerSave.GetInt(key) == 0;
    }

    /// <summary>Shows text at offset y with the arrow on target, until closed.</summary>
    public static void Open(string text, Transform target, float y = -175f)
    {
        if (instance == null) return;
        instance.StopTimed();
        instance.Show(text, y);
        instance.SetArrow(target);
    }

    /// <summary>Shows text at offset y without the arrow, until closed.</summary>
    public static void Open(string text, float y)
    {
        if (instance == null) return;
        instance.StopTimed();
        instance.Show(text, y);
        instance.SetArrow(null);
    }

    /// <summary>Shows text for `seconds` after the timed hints already waiting.</summary>
    public static void Open(string text, float seconds, float y)
    {
        Open(text, seconds, true, y);
    }

    /// <summary>
    /// Shows text for `seconds`. With queue false it replaces the running timed hints, with true
    /// it follows them.
    /// </summary>
    public static void Open(string text, float seconds, bool queue, float y)
    {
        if (instance == null) return;
        if (!queue) instance.StopTimed();
        instance.Enqueue(new Hint { text = text, seconds = seconds, y = y });
    }

    /// <summary>
    /// Shows text for `seconds` (replacing other timed hints), then closes it and records
    /// saveKey as done.
    /// </summary>
    public static void Open(string text, int seconds, string saveKey)
    {
        if (instance == null)
        {
            Done(saveKey);
            return;
        }
        instance.StopTimed();
        instance.Enqueue(new Hint { text = text, seconds = seconds, y = -175f, saveKey = saveKey });
    }

    /// <summary>Hides the hint and the arrow and drops the waiting timed hints.</summary>
    public static void Close()
    {
        if (instance == null) return;
        instance.StopTimed();
        instance.Hide();
    }

    /// <summary>Hides the hint and records `key` as done.</summary>
    public static void Close(string key)
    {
        Done(key);
        Close();
    }

    public static void CloseArrow()
    {
        if (instance == null) return;
        instance.SetArrow(null);
    }

    private static void Done(string key)
    {
        PlayerSave.SetInt(key, 1, true);
    }

    private void Enqueue(Hint hint)
    {
        queue.Enqueue(hint);
        if (timed == null)
        {
            timed = ShowTimed();
            StartCoroutine(timed);
        }
    }

    private IEnumerator ShowTimed()
    {
        while (queue.Count > 0)
        {
            current = queue.Dequeue();
            Show(current.text, current.y);
            SetArrow(null);
            yield return new WaitForSeconds(current.seconds);
            if (current.saveKey != null)
                Done(current.saveKey);
        }
        current = null;
        timed = null;
        Hide();
    }

    /// <summary>
    /// A hint with a save key counts as done once it has been shown, even if another hint cuts
    /// it short.
    /// </summary>
    private void StopTimed()
    {
        if (current != null && current.saveKey != null)
            Done(current.saveKey);
        current = null;
        queue.Clear();
        if (timed != null)
        {
            StopCoroutine(timed);
            timed = null;
        }
    }

    private void Show(string value, float y)
    {
        text.text = value;
        if (panelRect != null)
            panelRect.anchoredPosition = new Vector2(panelRect.anchoredPosition.x, y);
        panel.SetActive(true);
    }

    private void Hide()
    {
        if (panel != null) panel.SetActive(false);
        SetArrow(null);
    }

    private void SetArrow(Transform value)
    {
        target = value;
        if (arrow != null)
        {
            arrow.gameObject.SetActive(target != null);
            LateUpdate();
        }
    }

    /// <summary>
    /// The arrow follows its target: a UI element by its position, a world object by its place
    /// on the screen.
    /// </summary>
    void LateUpdate()
    {
        if (target == null || arrow == null)
            return;

        Vector3 point;
        if (target is RectTransform || Camera.main == null)
        {
            point = target.position;
        }
        else
        {
            Vector3 viewport = Camera.main.WorldToViewportPoint(target.position);
            point = new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, 0f);
        }
        arrow.position = point + new Vector3(0f, arrowOffsetY, 0f);
    }
}
