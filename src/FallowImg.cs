/*
 * Keeps a UI marker over a world-space target by turning the target's viewport position into an
 * anchored position on the parent canvas each frame. Button kinds sit at that point plus a
 * vertical offset, while other kinds are clamped inside the screen edges. `SetTarget` picks the
 * marker sprite by kind or, for timers, keeps the `Image` that `SetTimer` fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class FallowImg : MonoBehaviour{
	[HideInInspector] public Transform target; 
	Camera cam;
	RectTransform panel;
    RectTransform canvasRect;
	public float offset;
    float maxY;
    float maxX;
    [SerializeField] Text lang;
    [SerializeField] string nameLang;
    [SerializeField] float offsetScreen = 15f;
    Image imgTimer;
    float sizeContent;

    public Type _type;
    public enum Type{
        Button,
        Arrow,
        ItemButton,
    }
    public TypeImg typeImg;
    public enum TypeImg{ Enemy, Item, Server, Timer }

	void Start () {
        if (lang != null)
            lang.text = LocalizationManager.GetWord(nameLang);

        cam = Camera.main;
		canvasRect = transform.parent.GetComponent<RectTransform>();
		panel = GetComponent<RectTransform>();
        // For button kinds, `target` must be assigned before `Start` runs, because its GameObject
        // is handed to `ButtonFallow` here.
        if (_type == Type.Button)
            GetComponent<ButtonFallow>().target = target.gameObject;
		maxY = Screen.height / 2;
		maxX = Screen.width / 2;
        // The parent's `SizeContent` scale factor divides the half-screen clamp bounds to convert
        // them into canvas units.
        sizeContent = canvasRect.GetComponent<SizeContent>().scaleFactor;
        Fallow();
    }

    public void SetTarget(Transform _target, TypeImg _typeImg){
        target = _target;
        if (_typeImg == TypeImg.Enemy) GetComponent<Image>().sprite = CanvasFallow.instance._imageScan[0];
        if(_typeImg == TypeImg.Item) GetComponent<Image>().sprite = CanvasFallow.instance._imageScan[1];
        if (_typeImg == TypeImg.Server) GetComponent<Image>().sprite = CanvasFallow.instance._imageScan[2];
        if(_typeImg == TypeImg.Timer) imgTimer = GetComponent<Image>();
    }
	
	void Update () { Fallow(); }

    void Fallow() {
        if (target != null){
            Vector2 screenPos = cam.WorldToViewportPoint(target.transform.position);
            // Viewport coordinates run from 0 to 1. Scaling by canvas size and subtracting half
            // centres them, so 0.5 maps to 0 and 1 maps to half the canvas width.
            Vector2 pos = new Vector2(screenPos.x * canvasRect.sizeDelta.x - canvasRect.sizeDelta.x * 0.5f, screenPos.y * canvasRect.sizeDelta.y - canvasRect.sizeDelta.y * 0.5f);

            if ((_type == Type.Button) || (_type == Type.ItemButton)){
                panel.anchoredPosition = (pos + new Vector2(0f, offset));
            }
            else{
                // Arrow kinds stay on screen. With `maxX` 400, `offsetScreen` 15 and scale 1, x
                // stays between -385 and 385, and `offset` is added to y before its clamp.
                Vector2 arrowpos = new Vector2(Mathf.Clamp(pos.x, (-maxX + offsetScreen)/ sizeContent, (maxX - offsetScreen) / sizeContent), 
                    Mathf.Clamp(pos.y + offset, (-maxY + offsetScreen) / sizeContent, (maxY - offsetScreen) / sizeContent));
                panel.anchoredPosition = arrowpos;
            }
        }
    }

    public void SetTimer(float startValue, float value){
        imgTimer.fillAmount = value / startValue;
    }
}
