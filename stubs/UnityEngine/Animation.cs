// Stand-in for the Unity engine: Animation and Animator. Nothing is animated; the Animator keeps the parameters set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        internal bool playing;

        // Starts the default animation; there are no clips to run, so it only records that it plays.
        public bool Play()
        {
            playing = true;
            return true;
        }
    }

    public struct AnimatorStateInfo
    {
        string m_Name;
        internal AnimatorStateInfo(string name) { m_Name = name; }

        // The stand-in has no state machine: no state is ever entered, so no name matches.
        public bool IsName(string name) { return m_Name != null && m_Name == name; }
    }

    public class Animator : Behaviour
    {
        // Not readonly, so that Instantiate copies them.
        internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Dictionary<string, int> ints = new Dictionary<string, int>();
        internal List<string> triggers = new List<string>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) { bools[name] = value; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public void SetTrigger(string name) { if (!triggers.Contains(name)) triggers.Add(name); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(null); }

        // No root motion: the root does not move and keeps the object's rotation.
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Quaternion rootRotation { get { return transform.rotation; } set { transform.rotation = value; } }
    }
}
