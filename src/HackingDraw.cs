/*
 * Renders progress panels. `Draw` fills an image by timer over start time, and `DrawServer` fills
 * by percent while easing an arrow toward a target x and recording where it reached. `Min` and
 * `Max` expose half the parent's width as the arrow range, and text is rewritten only when it
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HackingDraw : MonoBehaviour {
    [SerializeField] Image imgOpenDoor;
    [SerializeField] Text _text;
    string oldText;
    [SerializeField] RectTransform arrow;
    float width;
    float valueX;

    [SerializeField] CanvasGroup group;

    void Start(){
        width = imgOpenDoor.transform.parent.GetComponent<RectTransform>().sizeDelta.x / 2;
        AudioManager.Play("PanelOpen");
    }

    public void Draw(float startTime, float timer, string text, bool alpha = false){
        imgOpenDoor.fillAmount = timer / startTime;
        if (text != oldText){
            _text.text = text;
            oldText = text;
        }
        if(group != null) group.alpha = (alpha ? 0 : 1);
    }

    public void DrawServer(float value, float percent, string text){
        imgOpenDoor.fillAmount = percent / 100;
        // The arrow moves only part of the way each frame, so `Value` trails the requested x until
        // repeated calls catch up.
        arrow.anchoredPosition = new Vector2(Mathf.Lerp(arrow.anchoredPosition.x, value, Time.deltaTime * 0.5f), arrow.anchoredPosition.y);
        valueX = arrow.anchoredPosition.x;
        if (text != oldText){
            _text.text = text;
            oldText = text;
        }
    }

    public float Min(){
        return -width;
    }

    public float Max(){
        return width;
    }

    public float Value(){
        return valueX;
    }
}
