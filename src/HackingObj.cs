/*
 * Puts a hackable console or server object into the level and records the outcome of hacking it.
 * Set(float) runs only once per object: it reads the zone height for the console's or the server's
 * hacking level, stores the base speed, and fills the per-zone speed and direction lists. Player
 * trigger events show or remove the interaction button. Finish reports the result to scores and
 * quests and, in the tutorial scene, moves on to the next tutorial text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HackingObj : MonoBehaviour {

    public int attempt;
    public int buffer;
    public int level;
    public int numOpen;
    public int info, crypto;
    [SerializeField]
    private bool server;
    [HideInInspector]
    public bool hacked;
    public float heightZone;
    float speed;
    public bool lose;
    public int currentLine;

    public List<float> speedZone = new List<float>();
    public List<bool> upZone = new List<bool>();
    /// <summary>
    /// Cleared after the first Set(float), so later calls neither re-read heightZone nor regenerate
    /// the zones.
    /// </summary>
    bool once = true;
    public int goldRestart;

    public void Set(float speed)
    {
        if (!once) return;

        heightZone = ImprovementPlayer.GetData("ControlConsole", "Hacking", server ? ControlGame.instance.server[0].hackingLevel : ControlConsole.instance.hackingLevel);
        this.speed = speed;

        SetStart();

        once = false;
    }

    #region DRAW
    public void SetStart()
    {
        HackingGameController.instance.SetDefault();
        // Appends 12 entries to each list without clearing them first. Each speed falls between
        // half and one and a half times the base, so a speed of 4 gives values from 2 to 6.
        for (int i = 0; i < 12; i++)
        {
            speedZone.Add(UnityEngine.Random.Range(speed - (speed / 2), speed + (speed / 2)));
            // The integer overload of Random.Range excludes its maximum, so this returns 0 or 1
            // and each direction is equally likely.
            upZone.Add(UnityEngine.Random.Range(0, 2) == 0 ? true : false);
        }
    }
    #endregion

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("PlayerEvent"))
        {
            CanvasFallow.instance.CreateButton(transform, this);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("PlayerEvent"))
        {
            CanvasFallow.instance.DestroyButton(transform);
        }
    }

    public void SetAttempt()
    {
        attempt++;
    }

    public void Set(int _level, int _crypto, int _info)
    {
        level = _level;
        crypto = _crypto;
        info = _info;
    }

    public void Finish()
    {
        if (!server)
        {
            ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.HackingControlConsole, true);
            ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.HackingControlConsole, true);
            DailyQuest.Set(21);
            Quest.Set(TypeQuest.Type.HackingControlConsole);
        }
        else
        {
            ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.HackingServer, false);
            ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.HackingServer, false);
            DailyQuest.Set(23);
            Quest.Set(TypeQuest.Type.HackingServer);
        }

        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            Tutorial.Close();
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_7"), 4f, false, -175);
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_8"), 4.5f, true, -175);

        }
    }
}
