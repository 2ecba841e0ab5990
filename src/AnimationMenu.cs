/*
 * Drives a panel's open and close through an Animator bool "Reverse" and plays UI sounds. The
 * Close variants clear that bool. Reverse sets the reverse flag and activates the parentClose
 * objects. After that, Exit hides the panel and those objects, or this object when neither is set,
 * and Destroy removes this object; each of them clears the flag. Without the flag, Exit only plays
 * the open sound. In the Tutorial scene, Close does nothing until FirstTutorial allows the first
 * scanner to close.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AnimationMenu : MonoBehaviour
{
    Animator _anim;
    [HideInInspector]
    public bool reverse = false;

    [SerializeField]
    GameObject panel;
    [SerializeField]
    GameObject[] parentClose;

    [SerializeField]
    bool playSoundPanel = true;
    [SerializeField]
    bool playButton = true;
    public bool tutorial = false;

    void Start()
    {
        _anim = GetComponent<Animator>();
        // This overwrites any Inspector value of tutorial, because the active scene name decides
        // it.
        tutorial = SceneManager.GetActiveScene().name == "Tutorial";
    }

    public void Close()
    {
        if (!tutorial)
        {
            if (_anim != null)
                _anim.SetBool("Reverse", false);
            if (playSoundPanel)
                AudioManager.Play("PanelClose");
            if (playButton)
                AudioManager.Play("Button");
        }
        else
        {
            // Once closing is allowed, it also opens tutorial step 0.
            if (FirstTutorial.instance.closeFirstScanner)
            {
                if (_anim != null)
                    _anim.SetBool("Reverse", false);
                if (playSoundPanel)
                    AudioManager.Play("PanelClose");
                if (playButton)
                    AudioManager.Play("Button");
                FirstTutorial.instance.OpenTut(0);
            }
        }
    }

    /// <summary>
    /// Skips the tutorial check; playSound gates only the panel sound, not the button click.
    /// </summary>
    public void Close(bool playSound)
    {
        if (_anim != null)
            _anim.SetBool("Reverse", false);
        if (playSoundPanel && playSound)
            AudioManager.Play("PanelClose");
        if (playButton)
            AudioManager.Play("Button");
    }

    /// <summary>
    /// Starts the close animation without playing any sound.
    /// </summary>
    public void CloseDestroy()
    {
        if (_anim != null)
            _anim.SetBool("Reverse", false);
    }

    public void Reverse()
    {
        reverse = true;
        for (int a = 0; a < parentClose.Length; a++)
        {
            parentClose[a].SetActive(true);
        }
    }

    public void Exit()
    {
        if (reverse)
        {
            // With no panel and no parentClose entries, the whole object is deactivated instead.
            if (panel != null || parentClose.Length > 0)
            {
                if (panel != null)
                    panel.SetActive(false);
                for (int a = 0; a < parentClose.Length; a++)
                {
                    parentClose[a].SetActive(false);
                }
            }
            else
                gameObject.SetActive(false);

            reverse = false;
        }
        else
        {
            if (playSoundPanel)
                AudioManager.Play("PanelOpen");
        }
    }

    public void Destroy()
    {
        if (reverse)
        {
            Destroy(gameObject);
            reverse = false;
        }
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
