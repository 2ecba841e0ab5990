using UnityEngine;

/// <summary>
/// Interface sounds by name ("Button", "PanelOpen", "Hacking", ...). The scene holds one
/// AudioManager with its clips; Awake gives every clip its own AudioSource so sounds can overlap
/// and a looping one ("Hacking") can be stopped by name.
/// </summary>
public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;

    [System.Serializable]
    public class Sound
    {
        public string name;
        public AudioClip clip;
        [Range(0f, 1f)]
        public float volume = 1f;
        /// <summary>Looping sounds play until Stop(name); Play does not restart one already playing.</summary>
        public bool loop;
        [HideInInspector]
        public AudioSource source;
    }

    public Sound[] sounds = new Sound[0];

    void Awake()
    {
        instance = this;

        for (int i = 0; i < sounds.Length; i++)
        {
            CreateSource(sounds[i]);
        }
    }

    private void CreateSource(Sound sound)
    {
        sound.source = gameObject.AddComponent<AudioSource>();
        sound.source.clip = sound.clip;
        sound.source.volume = sound.volume;
        sound.source.loop = sound.loop;
    }

    /// <summary>
    /// Scenes without an AudioManager (or with the name missing) play nothing.
    /// </summary>
    public static void Play(string name)
    {
        Sound sound = Find(name);
        if (sound == null)
            return;

        // A looping sound already running keeps going instead of starting over.
        if (sound.loop && sound.source.isPlaying)
            return;

        sound.source.Play();
    }

    public static void Stop(string name)
    {
        Sound sound = Find(name);
        if (sound == null)
            return;

        sound.source.Stop();
    }

    private static Sound Find(string name)
    {
        if (instance == null)
            return null;

        for (int i = 0; i < instance.sounds.Length; i++)
        {
            if (instance.sounds[i].name == name)
            {
                // Sounds added after Awake get their source on first use.
                if (instance.sounds[i].source == null)
                    instance.CreateSource(instance.sounds[i]);
                return instance.sounds[i];
            }
        }

        Debug.Log("AudioManager: no sound " + name);
        return null;
    }
}
