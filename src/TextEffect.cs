/*
 * Plays a typewriter-style story intro. Start shows Story_0 in a static label, waits
 * timeFirstText, then types Story_1 one character every speed seconds with a sound at each step,
 * and the continue button appears when typing ends. Next types Story_2 to Story_4 in turn, then
 * stores StoryStart, clears isPaused and hides the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TextEffect : MonoBehaviour 
{
    [SerializeField] Text textUI;
    [SerializeField] Text text;
    [SerializeField] GameObject button;
    AudioSource _audio;

    [HideInInspector]
    public bool isPaused;	

    [SerializeField] float speed = 0.05f;
    [SerializeField] float timeFirstText = 2;

    /// <summary>
    /// Index of the next story entry; showText increments it only after typing finishes.
    /// </summary>
    int current = 1;

	void Awake () 
    {
        _audio = GetComponent<AudioSource>();
        _audio.mute = true;
        textUI.text = string.Empty;
	}

    IEnumerator Start()
    {
        isPaused = true;
        button.SetActive(false);
        text.text = LocalizationManager.GetWord("Story_0");
        yield return new WaitForSeconds(timeFirstText);
        StartCoroutine(showText(LocalizationManager.GetWord("Story_1")));
    }

    public IEnumerator showText(string text)
    {
        _audio.mute = false;
        button.SetActive(false);
        int i = 0;
        // Runs Length + 1 steps, from the empty string to the full text; for example, 3 characters
        // take 4 steps.
        while (i <= text.Length)
        {            
            _audio.Play();
            textUI.text = text.Substring(0, i);
            i++;
            yield return new WaitForSeconds(speed);            
        }
        button.SetActive(true);
       current++;
    }

    public void Next()
    {
        // current reaches 5 after Story_4 is typed, which sends the next call to the else branch.
        if (current <= 4)
        {
            StartCoroutine(showText(LocalizationManager.GetWord("Story_" + current)));
        }
        else
        {
            PlayerSave.SetInt("StoryStart", 1, true);
            print("Load next");
            isPaused = false;
            gameObject.SetActive(false);
        }
        AudioManager.Play("Button");
    }
}
