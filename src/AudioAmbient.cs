/*
 * Plays background music by game mode. In Game and TestBase it loads a random clip from Resources
 * "Music/Game/". Through the TiminigUpdate.myUpdate event, which it joins only while enabled, it
 * starts another clip whenever the current one ends. instance points to the copy that woke most
 * recently.
 */
using UnityEngine;

public class AudioAmbient : MonoBehaviour
{
    public static AudioAmbient instance;
    AudioSource source;

    void OnEnable()
    {
        // OnDisable unsubscribes, so a disabled or destroyed object stops receiving ticks.
        TiminigUpdate.myUpdate += _Update;
    }

    void OnDisable()
    {
        TiminigUpdate.myUpdate -= _Update;
    }

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        source = GetComponent<AudioSource>();
        if (ControlGame._typeGame == ControlGame.TypeGame.Game ||
            ControlGame._typeGame == ControlGame.TypeGame.TestBase)
            PlayInGame();
        if (ControlGame._typeGame == ControlGame.TypeGame.Menu)
            PlayInMenu();
    }

    void PlayInGame()
    {
        // Random.Range with integers excludes its upper bound, so the track index runs from 0 to
        // 5.
        source.clip = (AudioClip)Instantiate(Resources.Load("Music/Game/" + Random.Range(0, 6)));
        source.Play();
        print("Play music");
    }

    /// <summary>
    /// Starts a new random track whenever the current one ends. In Menu and ChangeBase this
    /// calls PlayInMenu, which plays nothing.
    /// </summary>
    void _Update()
    {
        if (ControlGame._typeGame == ControlGame.TypeGame.Game ||
            ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            if (!source.isPlaying)
                PlayInGame();
        }

        if (ControlGame._typeGame == ControlGame.TypeGame.Menu ||
            ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
        {
            if (!source.isPlaying)
                PlayInMenu();
        }
    }

    void PlayInMenu()
    {
    }
}
