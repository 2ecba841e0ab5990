using UnityEngine;

/// <summary>
/// The game's log calls, passed on to Unity's Debug.Log and Debug.LogError.
/// </summary>
public static class MyDebug
{
    public static void Log(string message)
    {
        Debug.Log(message);
    }

    public static void LogError(string message)
    {
        Debug.LogError(message);
    }
}
