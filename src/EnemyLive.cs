/*
 * Shows `value` as a fill fraction of the start value that the first `SetValue` call latches;
 * later start values are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyLive : MonoBehaviour{
    [SerializeField] Image img;
    float startValue = -1f;

    public void SetValue(float _startValue, float value){
        if (startValue == -1f) startValue = _startValue;
        img.fillAmount = value / startValue;
    }

}
