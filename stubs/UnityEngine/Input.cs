// Stand-in for the Unity engine: Input (no device here: plain values; the host sets the state) and the location service
// (disabled by the user unless the host enables it).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        // State set by the host. Key names as Unity's ("a", "escape", "`"). The Down/Up sets and flags last one frame.
        public static readonly HashSet<string> heldKeys = new HashSet<string>();
        public static readonly HashSet<string> downKeys = new HashSet<string>();
        public static readonly HashSet<string> upKeys = new HashSet<string>();
        public static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static Touch[] touches { get { return (Touch[])touchList.Clone(); } }
        public static int touchCount { get { return touchList.Length; } }
        public static LocationService location { get; } = new LocationService();

        /// <summary>
        /// An unknown key name gives false here; Unity throws an ArgumentException for a key name
        /// it does not know.
        /// </summary>
        public static bool GetKey(string name) { return heldKeys.Contains(name); }
        public static bool GetKeyDown(string name) { return downKeys.Contains(name); }
        public static bool GetKeyDown(KeyCode key) { return downKeys.Contains(key.ToString().ToLowerInvariant()); }
        public static bool GetKeyUp(string name) { return upKeys.Contains(name); }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && mouseHeld[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && mouseUp[button]; }
        /// <summary>
        /// An axis with no entry gives 0 here; Unity throws an ArgumentException for an axis that
        /// is not set up in the input manager.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        /// <summary>
        /// Gives the same value as GetAxis: Unity smooths GetAxis and not GetAxisRaw, while here
        /// both return the host's value unchanged.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        internal static void EndFrame()
        {
            downKeys.Clear();
            upKeys.Clear();
            for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
        }

        internal static void Reset()
        {
            EndFrame();
            heldKeys.Clear();
            axes.Clear();
            for (int i = 0; i < 3; i++) mouseHeld[i] = false;
            touchList = new Touch[0];
            mousePosition = Vector3.zero;
            mouseScrollDelta = Vector2.zero;
            location.Stop();
            location.isEnabledByUser = false;
        }
    }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }

    public struct LocationInfo
    {
        public float latitude { get { return 0f; } }
        public float longitude { get { return 0f; } }
    }

    // Location is disabled by the user unless the host enables it; starting the service fails.
    public class LocationService
    {
        public bool isEnabledByUser { get; set; }
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get { return new LocationInfo(); } }
        public void Start() { status = LocationServiceStatus.Failed; }
        public void Stop() { status = LocationServiceStatus.Stopped; }
    }
}
