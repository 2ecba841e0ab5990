/*
 * Animation event handlers that set completion flags for the total score, shadow and info
 * animations and play a matching sound; nothing in this class clears the flags.
 */
using UnityEngine;

public class FinishAnimationEvent : MonoBehaviour{
    [HideInInspector] public bool totalScoreFinish;
    [HideInInspector] public bool totalShadowFinish;
    [HideInInspector] public bool infoFinish;

    public void SetTotalScore(){
        totalScoreFinish = true;
        AudioManager.Play("ScoreEffect");
    }

    public void SetTotalShadow(){
        totalShadowFinish = true;
        AudioManager.Play("ScoreEffect");
    }

    public void SetInfo(){
        infoFinish = true;
        AudioManager.Play("RightPanel");
    }
}
