/*
 * Serves as the level's spawn and exit point. On start it moves the player and drone onto itself.
 * In the play modes it then runs a ten-second shield countdown, after which it switches on the
 * registered cameras through OnCameraAfterShield. Outside the tutorial, once the player first
 * leaves the trigger, re-entering it shows a finish button. Finish ends the level: it starts the
 * results screen, or in the tutorial creates the player.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Teleport : MonoBehaviour
{
    public static Teleport instance;
    [SerializeField]
    private GameObject zone = null;
    [SerializeField]
    private MeshRenderer mesh = null;

    [SerializeField]
    private AudioSource sound = null;
    [SerializeField]
    private GameObject effect = null;
    [SerializeField]
    private GameObject shield = null;
    [SerializeField]
    private GameObject meshShield = null;
    /// <summary>
    /// Set when the player first leaves the trigger, or by SetFinish; only then does entering the
    /// trigger offer the finish button.
    /// </summary>
    private bool fin;

    private bool startTimer;
    /// <summary>
    /// Seconds left on the spawn shield countdown.
    /// </summary>
    private float timer = 10;

    /// <summary>
    /// Cameras registered through AddListCamera and switched on when the shield drops.
    /// </summary>
    List<CameraEnemy> cameras = new List<CameraEnemy>();
    private void Awake()
    {
        instance = this;
    }
    IEnumerator Start()
    {
        ControlGame.instance.teleport = this;
        shield.SetActive(false);
        effect.SetActive(false);
        meshShield.SetActive(false);

        // Only x and z are copied, so the player keeps its height.
        PlayerController.instance.transform.position = new Vector3(transform.position.x, PlayerController.instance.transform.position.y, transform.position.z);

        // The drone's NavMeshAgent is off while the drone is moved and is then re-enabled. After
        // that the drone is stepped half a unit back from the way it faces.
        DroneController.instance.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
        DroneController.instance.transform.position = new Vector3(transform.position.x, DroneController.instance.transform.position.y, transform.position.z);
        DroneController.instance.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
        DroneController.instance.transform.position = DroneController.instance.transform.position - DroneController.instance.transform.forward * 0.5f;

        if (ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            sound.Play();
            effect.SetActive(true);
            shield.SetActive(true);
        }

        // The shield mesh appears after half a second in every mode, but the countdown starts only
        // in Game and TestBase.
        yield return new WaitForSeconds(0.5f);
        meshShield.SetActive(true);
        if (ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            startTimer = true;

        }
    }

    private void Update()
    {
        // The watch and change base modes never run the countdown.
        if (ControlGame._typeGame == ControlGame.TypeGame.WatchBase || ControlGame._typeGame == ControlGame.TypeGame.ChangeBase)
            return;
        if (startTimer)
        {
            if (timer >= 0)
            {
                timer -= Time.deltaTime;
                // The countdown display is refreshed each frame with 10 as the total and the
                // remaining time.
                CanvasFallow.instance.CreateHacking(this.transform, 10, timer, LocalizationManager.GetWord("TimerShieldStart"),-80);
            }
            else
            {
                // When time runs out, the display is removed, the shield is switched off and the
                // registered cameras are turned on.
                CanvasFallow.instance.DestroyHacking(this.transform);
                startTimer = false;
                shield.SetActive(false);
                OnCamera();
            }
        }
    }

    public void AddListCamera(CameraEnemy obj)
    {
        cameras.Add(obj);
    }
    private void OnCamera()
    {
        for (int i = 0; i < cameras.Count; i++)
        {
            cameras[i].OnCameraAfterShield();
        }
    }

    /// <summary>
    /// Opening shows the zone, hides the teleport mesh and asks the child FieldOfView to GetZone.
    /// Closing does the reverse, without that call.
    /// </summary>
    public void SetZone(bool _open)
    {
        zone.SetActive(_open);
        mesh.enabled = !_open;
        if (_open)
        {
            GetComponentInChildren<FieldOfView>().GetZone();
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (fin)
        {
            if (other.gameObject.CompareTag("PlayerEvent"))
            {
                CanvasFallow.instance.CreateFinishButton(transform);
                AudioManager.Play("PanelOpen");
            }
        }
    }
    void OnTriggerExit(Collider other)
    {
        if (fin)
        {
            if (other.gameObject.CompareTag("PlayerEvent"))
            {
                CanvasFallow.instance.DestroyFinishButton();
            }
        }
        else
        {
            // Outside the tutorial, the player's first exit arms the finish trigger; in the
            // tutorial, only SetFinish can arm it.
            if (SceneManager.GetActiveScene().name != "Tutorial")
            {
                if (other.gameObject.CompareTag("PlayerEvent"))
                {
                   fin = true;
                }
            }

        }
    }
    /// <summary>
    /// Hands audio to the follow camera's listener and deactivates the player and drone before the
    /// results or the tutorial ending.
    /// </summary>
    public void Finish()
    {

        FallowCamera.instance.gameObject.GetComponent<AudioListener>().enabled = true;
        AudioManager.Play("Button");
        PlayerController.instance.gameObject.SetActive(false);
        DroneController.instance.gameObject.SetActive(false);

        if (SceneManager.GetActiveScene().name != "Tutorial")
        {
            // The finish panel is activated first, and then ScoreLevel builds the results on it.
            LevelUI.instance.panelFinish.SetActive(true);
            ScoreLevel.instance.StartEffect();
            UnityEngine.Analytics.Analytics.CustomEvent("Finish button teleport",new Dictionary<string, object>());
        }
        else
        {
            UnityEngine.Analytics.Analytics.CustomEvent("Tutorial: Finish button", new Dictionary<string, object> { });
            UnityEngine.Analytics.Analytics.CustomEvent("Tutorial: Elapsed time (in seconds)", new Dictionary<string, object> { { "Time: ", FirstTutorial.instance.timeInScene } });
            EnterName.instance.CreatePlayer();
        }
    }

    /// <summary>
    /// Arms the finish trigger without waiting for the player to leave.
    /// </summary>
    public void SetFinish()
    {
        fin = true;
    }

}
