/*
 * Scales a UI object once at startup by a factor picked from the screen height in pixels, applied
 * either as the Canvas scale factor or as a uniform X/Y local scale, and keeps the chosen factor
 * in scaleFactor.
 */
using UnityEngine;
using UnityEngine.UI;

public class SizeContent : MonoBehaviour
{
    public enum Type { Canvas, Panel };

    /// <summary>
    /// Canvas changes the Canvas scaleFactor, while Panel scales the RectTransform; the matching
    /// component must be on this object.
    /// </summary>
    [SerializeField] private Type _type;
    /// <summary>
    /// Stays 1 until Start runs, then holds the factor last applied.
    /// </summary>
    public float scaleFactor = 1;
	
	/// <summary>
	/// The checks are separate ifs, so a later match overwrites an earlier one: height 1500 gets
	/// 1.4, then 1.6.
	/// </summary>
	private void Start () 
    {
        // Размеры а-ля Sony Xperia Z1
        if (Screen.height <= 955)
        {
            float factor = 0.82f;
            if (_type == Type.Canvas) GetComponent<Canvas>().scaleFactor = factor;
            else GetComponent<RectTransform>().localScale = new Vector3(factor, factor, 1);

            scaleFactor = factor;
        }
        // Размеры а-ля Samsung Galaxy S3
        if (Screen.height <= 1069 && Screen.height >= 956)
        {
            float factor = 1.0f;
            if (_type == Type.Canvas) GetComponent<Canvas>().scaleFactor = factor;
            else GetComponent<RectTransform>().localScale = new Vector3(factor, factor, 1);

            scaleFactor = factor;
        }
        // Размеры а-ля HTC One S
        if (Screen.height >= 1070)
        {
            float factor = 1.4f;
            if (_type == Type.Canvas) GetComponent<Canvas>().scaleFactor = factor;
            else GetComponent<RectTransform>().localScale = new Vector3(factor, factor, 1);

            scaleFactor = factor;
        }
        // Размеры а-ля HTC One M9
        if (Screen.height >= 1439)
        {
            float factor = 1.6f;
            if (_type == Type.Canvas) GetComponent<Canvas>().scaleFactor = factor;
            else GetComponent<RectTransform>().localScale = new Vector3(factor, factor, 1);

            scaleFactor = factor;
        }
        // Размеры а-ля Samsung Galaxy Y S5360
        if (Screen.height <= 475)
        {
            float factor = 0.5f;
            if (_type == Type.Canvas) GetComponent<Canvas>().scaleFactor = factor;
            else GetComponent<RectTransform>().localScale = new Vector3(factor, factor, 1);

            scaleFactor = factor;
        }
    }
}
