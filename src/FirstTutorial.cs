using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

/// <summary>
/// Script of the "Tutorial" level. The level's objects (doors, containers, consoles, inventory,
/// camera, grenades) report the player's progress through the public flags and methods below;
/// this class shows the hints the hooks do not show themselves and counts the time spent in the
/// level (sent to Analytics when the tutorial is finished at the teleport).
/// Hints shown here (Tutorial_text_N): 1 take the scanner from the first container, 2 throw it,
/// 6 lure the guard with the sound grenade, 12 use the invisibility item, 15 after the first guard
/// is down.
/// </summary>
public class FirstTutorial : MonoBehaviour
{
    public static FirstTutorial instance;

    [Header("Progress")]
    public bool openFistDoor = true;
    public bool openSecondDoor = true;
    public bool firstDeadEnemy = true;
    public bool closeFirstScanner;
    public bool closeSecondScanner;
    public bool closeFirstSound;
    public bool closeInvisibleItem;
    public bool cameraConsoleDisbale;
    public bool useClose = true;
    public bool fingerMove = true;
    public bool posThrowGreande;
    public bool firstRotation;
    public bool usedScan2;
    public bool invisible;

    [Header("Scene")]
    public GameObject twoFingerPanel;
    public GameObject wardrobe;
    public Transform posThrow;
    public Transform consoleCamera;
    /// <summary>Arrow target of the invisibility hint (the level's invisibility button).</summary>
    public Transform buttonInvisible;
    /// <summary>Where the player restarts after being detected, by the room passed to EndTutorial.</summary>
    public Transform[] roomStart = new Transform[0];
    [SerializeField]
    private float restartDelay = 3f;

    [HideInInspector]
    public float timeInScene;

    private readonly HashSet<int> stepsShown = new HashSet<int>();
    private bool soundHint;
    private bool ending;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (twoFingerPanel != null)
            twoFingerPanel.SetActive(false);
    }

    void Update()
    {
        timeInScene += Time.deltaTime;

        // The second scanner has been taken: the scanner and rotation lessons are behind.
        if (closeSecondScanner && !usedScan2)
            usedScan2 = true;

        // The sound grenade taken after the camera console is down: lure the guard with it.
        if (closeFirstSound && cameraConsoleDisbale && !soundHint)
        {
            soundHint = true;
            Tutorial.Open(Word(6), 5f, false, -175f);
        }

        // The invisibility item dragged to the inventory unlocks the invisibility button.
        if (closeInvisibleItem && !invisible)
        {
            invisible = true;
            if (buttonInvisible != null)
                Tutorial.Open(Word(12), buttonInvisible, -175f);
            else
                Tutorial.Open(Word(12), -175f);
        }
    }

    /// <summary>
    /// A container of the room was opened. The first one holds the scanner, which has to be
    /// dragged into the inventory.
    /// </summary>
    public void OpenInventary(int room)
    {
        if (room == 0 && !closeFirstScanner)
            Tutorial.Open(Word(1), -320f);
    }

    /// <summary>Shows step hint `step` once (0: throw the scanner just taken).</summary>
    public void OpenTut(int step)
    {
        if (stepsShown.Contains(step))
            return;
        stepsShown.Add(step);

        if (step == 0)
        {
            Tutorial.Close();
            Tutorial.Open(Word(2), -175f);
        }
    }

    public void DeadEnemy()
    {
        Tutorial.Open(Word(15), 5f, false, -175f);
        Analytics.CustomEvent("Tutorial: First enemy dead", new Dictionary<string, object> { { "Time: ", timeInScene } });
    }

    /// <summary>
    /// The camera was turned with two fingers: the two-finger hint goes and the throw point is
    /// shown from now on instead.
    /// </summary>
    public void CloseRotation()
    {
        if (twoFingerPanel != null)
            twoFingerPanel.SetActive(false);
        posThrowGreande = true;
    }

    /// <summary>
    /// The player was detected: the text is shown, then the player goes back to the start of the
    /// room; without a start point for it the level starts over.
    /// </summary>
    public void EndTutorial(string text, int room)
    {
        if (ending)
            return;
        ending = true;

        Tutorial.Close();
        Tutorial.Open(text, -175f);
        StartCoroutine(Restart(room));
    }

    private IEnumerator Restart(int room)
    {
        yield return new WaitForSeconds(restartDelay);

        Tutorial.Close();
        if (room >= 0 && room < roomStart.Length && roomStart[room] != null && PlayerController.instance != null)
        {
            PlayerController.instance.transform.position = roomStart[room].position;
            ending = false;
        }
        else
        {
            SceneManager.LoadSceneAsync("Tutorial");
        }
    }

    private static string Word(int number)
    {
        return LocalizationManager.GetWord("Tutorial_text_" + number);
    }
}
