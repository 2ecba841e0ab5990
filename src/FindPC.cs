/*
 * Keeps a label over a world target each frame by converting the target's viewport position to a
 * canvas-centred anchored position plus a vertical offset. `SetData` binds the target, shows one
 * of two icons by type code and writes the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class FindPC : MonoBehaviour {
    [HideInInspector] public Transform target;
    Camera cam;
    RectTransform panel;
    RectTransform canvasRect;
    public float offset;
    float maxY;
    float maxX;
    [SerializeField] GameObject img1;
    [SerializeField] GameObject img2;
    [SerializeField] Text _text;
    [SerializeField] float offsetScreen = 15f;

    void Start() {
        cam = Camera.main;
        canvasRect = transform.parent.GetComponent<RectTransform>();
        panel = GetComponent<RectTransform>();
        maxY = Screen.height / 2;
        maxX = Screen.width / 2;
        Fallow();
    }

    public void SetData(Transform _target, int typeGameObj, int value){
        target = _target;
        img1.SetActive(typeGameObj == 1);
        img2.SetActive(typeGameObj == 2);
        // A value of zero or less shows an ellipsis instead of a number.
        _text.text = value > 0 ? value.ToString() : "...";
    }

    void Update() { Fallow(); }

    void Fallow(){
        if (target != null){
            Vector2 screenPos = cam.WorldToViewportPoint(target.transform.position);
            Vector2 pos = new Vector2(screenPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f,
                                      screenPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);

            panel.anchoredPosition = (pos + new Vector2(0f, offset));
        }
    }

    /// <summary>
    /// The label is removed by destroying its whole GameObject.
    /// </summary>
    public void Close() {
        Destroy(gameObject);
    }
}
