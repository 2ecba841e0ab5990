public class Lerp
{
    /// <summary>
    /// Steps a toward b by b*t; overshoot is not clamped.
    /// </summary>
    public static float Smooth(float a, float b, float t)
    {
        if (a > b)
        {
            a = a - (b * t);
        }

        if (a < b)
        {
            a = a + (b * t);
        }
        if (a == b)
        {
            return a;
        }
        return a;
    }
}
