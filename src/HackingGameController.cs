/*
 * Runs the hacking minigame. Each line holds a child Zone that `Update` slides up and down, using
 * the direction and speed stored per line in the bound `HackingObj`. `Click` steps a point between
 * lines: reaching the last line calls `Hacking.Finish`, and sitting inside the zone's band on a
 * middle line calls `Hacking.Lose` and stops movement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HackingGameController : MonoBehaviour {
    public static HackingGameController instance;
    [SerializeField] RectTransform[] lines;
    List<RectTransform> zones = new List<RectTransform>();
    HackingObj hackingObj;
    [SerializeField] RectTransform point;
    float lineHeight;
    bool move;
    public float speed = 150;

    void Awake() {
        instance = this;
    }

    void Start () {
        speed = ImprovementPlayer.GetData("SpeedHackingGame");
        // Speed is halved in the Tutorial scene; `Hacking` passes this value to `HackingObj.Set`
        // when opening.
        speed = SceneManager.GetActiveScene().name != "Tutorial" ? speed : speed / 2;
        for (int i = 0; i < lines.Length; i++){
            zones.Add(lines[i].transform.Find("Zone").GetComponent<RectTransform>());
        }
        // The first line's height bounds every zone's travel: zones turn around once past plus or
        // minus half of it.
        lineHeight = lines[0].sizeDelta.y;
    }

    public void SetDefault(){
        for (int i = 0; i < zones.Count; i++){
            zones[i].localPosition = Vector2.zero;
        }
    }

    public void Set(HackingObj obj){
        hackingObj = obj;
        SetParent(lines[obj.currentLine > lines.Length ? obj.currentLine - 1 : obj.currentLine]);
        // Movement starts 0.3 seconds after opening, and not at all if the object is already
        // hacked by then.
        StartCoroutine(StartMovingAfterDelay());
        for (int i = 0; i < lines.Length; i++){
            zones[i].sizeDelta = new Vector2(zones[i].sizeDelta.x, hackingObj.heightZone);
        }
    }

    IEnumerator StartMovingAfterDelay(){
        yield return new WaitForSeconds(0.3f);
        if(!hackingObj.hacked) move = true;
    }

    public void Close(){
        move = false;
    }

    void SetParent(RectTransform _parent){
        point.SetParent(_parent);
        point.localPosition = new Vector2(0, point.localPosition.y);
    }

    public void Click(bool right){
        if (!move) return;
        if (hackingObj.lose) return;
        if (hackingObj.hacked) return;
        AudioManager.Play("Button");
        if (right){
            // Stepping right never passes the last line. Reaching it finishes the hack, after
            // which the hacked check above blocks further clicks.
            if(hackingObj.currentLine < lines.Length - 1) hackingObj.currentLine++;
            if (hackingObj.currentLine < lines.Length) SetParent(lines[hackingObj.currentLine]);
            if (hackingObj.currentLine == lines.Length - 1) HackingFinish();
        } else {
            if (hackingObj.currentLine > 0){
                hackingObj.currentLine--;
                SetParent(lines[hackingObj.currentLine]);
            }
        }
    }

    void HackingFinish(){
        Hacking.instance.Finish();
    }

    public void Restart(){
        SetParent(lines[0]);
        hackingObj.lose = false;
        move = true;
        hackingObj.lose = false;
    }
    

    void Update () {
        if (!move) return;
        if (hackingObj.lose) return;
        if (hackingObj.hacked) return;
        for (int i = 0; i < zones.Count; i++){
            zones[i].Translate((hackingObj.upZone[i] ? Vector3.up : -Vector3.up) * Time.deltaTime * hackingObj.speedZone[i]);

            // Direction flips only after a zone has passed the bound, so it can overshoot by one
            // frame's step.
            if (zones[i].localPosition.y > lineHeight / 2) hackingObj.upZone[i] = false;
            else if (zones[i].localPosition.y < -(lineHeight / 2)) hackingObj.upZone[i] = true;

            if (hackingObj.currentLine < lines.Length){
                // A loss needs the point's y to lie strictly between the current zone's centre
                // minus and plus half of `heightZone`.
                if (point.localPosition.y < zones[hackingObj.currentLine].localPosition.y + hackingObj.heightZone / 2){
                    if (point.localPosition.y > zones[hackingObj.currentLine].localPosition.y - hackingObj.heightZone / 2){
                        if (hackingObj.currentLine != 0 && hackingObj.currentLine != lines.Length - 1){
                            Hacking.instance.Lose();
                            hackingObj.lose = true;
                            move = false;
                        }
                    }
                }
            }
        }
    }
}
