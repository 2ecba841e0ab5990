// Stand-in for the Unity engine: audio sources, listener and mixers. Nothing is heard; they hold their state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        bool m_Playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }

        // A source with no clip does not play. Clips have no length here, so a source plays until stopped.
        public bool isPlaying { get { return m_Playing && clip != null; } }
        public void Play() { m_Playing = clip != null; }
        public void Stop() { m_Playing = false; }
    }

    public class AudioListener : Behaviour { }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return parameters.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        AudioMixer m_Mixer;
        // A group always belongs to a mixer; one is made for a group that has none.
        public AudioMixer audioMixer { get { if (m_Mixer == null) m_Mixer = new AudioMixer(); return m_Mixer; } }
    }
}
