using UnityEngine;

public class Lerp
{
    /// <summary>
    /// Steps a toward b by the size of b*t, stopping at b.
    /// </summary>
    public static float Smooth(float a, float b, float t)
    {
        if (a > b)
        {
            a = Mathf.Max(a - Mathf.Abs(b * t), b);
        }

        if (a < b)
        {
            a = Mathf.Min(a + Mathf.Abs(b * t), b);
        }
        if (a == b)
        {
            return a;
        }
        return a;
    }
}
