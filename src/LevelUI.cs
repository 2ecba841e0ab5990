/*
 * Drives the in-level HUD. Awake sets a static instance that the static helpers read, loads the
 * player save file and hides the player button. Start expects ControlGame, LevelMenu and
 * GameControllInLevel instances to exist already; it shows the drone controls from an inventory
 * check, fills localized labels and switches buttons by whether the scene is the tutorial.
 * UpdateLevelAward shows collected crypto and info as numbers and fill bars. Other methods toggle
 * the loss, complaint, found and fast-move panels.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelUI : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake, so PanelOk, OkPanelClose and SetActiveItem work only after this object's
	/// Awake has run.
	/// </summary>
	public static LevelUI instance;
	public GameObject buttonAttack;
	public GameObject buttonDrone, buttonPlayer, panelPlayerButtons, panelDroneButtons, panelFinish, panelDroneControl, buttonPause, buttonRestartTut, panelCloseFastMove, buttonFastMove, butFastMove;
	public Image playerLiveImg, droneLifeImg, lifeShield, shielPlayer, lvlCryptoImg, lvlInfoImg;
	public GameObject buttonInvisible, buttonFisrtAidKit;
	public Toggle autoDrone, autoFire, shield;
	[SerializeField] private Text cryptoLevel, infoLevel;


	[Space (15F)]
	[Header("Menu game")]
	public GameObject panelLose;
	[SerializeField] private GameObject panelButton, imgLoad;

	[Space (15F)]
	[Header ("ItemEnemy")]
	public GameObject panelItemEnemy;
	public GameObject buttonCryptoEn, buttonKeyEn;
	public GameObject[] wardrobeButton, pcButton;
	public GameObject[] keyCardItem;
	public Text labelTextItem;
	[HideInInspector] public int keyNum;
		
	[Space (15F)]
	[Header ("Throw Grenade")]
	public GameObject panelThrow;
	public GameObject butttonThrow;
	public GameObject[] buttonGrenadeType;

	[Space (15F)]
	[Header ("Complaint")]
	public Dropdown _dropdown;
	public InputField _input;
	[SerializeField] private GameObject panelComplaint, panelForm, panelOk,imgComplaintLoad;
	[SerializeField] private GameObject _panelOk;
	//-------------------- Language ---------------------------------
	[SerializeField] private Text[] lang;
	[SerializeField] private GameObject foundPanel;
	[SerializeField] private AudioSource foundSound;
	private AnimationMenu foundPanelAnim;

	[SerializeField] private Image imgFastMove;
    [SerializeField] private GameObject panelShopHacking;

    private void Awake () {
		instance = this;

	    PlayerSaveFile.LoadFile();
        buttonPlayer.SetActive(false);
	}

	public static void SetActiveItem (bool _open) {
		instance.panelItemEnemy.SetActive (_open);
	}

	private void Start () {
        // One inventory check decides the drone button, the drone life bar's parent and the drone
        // control panel together.
        bool value = ControlGame.instance.CheckForInventary("InventaryPlayer", "Drone", "Item10");

        buttonDrone.SetActive(value);
		droneLifeImg.transform.parent.gameObject.SetActive(value);
		panelDroneControl.SetActive (value);
		
		for (int i=0; i<lang.Length; i++) {
			if (lang [i] != null) {
				lang [i].text = LocalizationManager.GetWord ("Game_" + i);
			}
		}

		// Dropdown options are relabeled by position, using "Chat_dd_0", "Chat_dd_1" and so on.
		for (int i=0; i<_dropdown.options.Count; i++) {
			_dropdown.options[i].text = LocalizationManager.GetWord ("Chat_dd_" + i);
		}

        lifeShield.transform.parent.gameObject.SetActive(false);

		LevelMenu.instance.CheckFirstAidKit ();
		UpdateLevelAward ();

		// The tutorial is recognized only by the active scene's name: it hides pause, fast move
		// and the hacking shop, and shows restart.
		bool tut = SceneManager.GetActiveScene().name == "Tutorial";

		buttonPause.SetActive (!tut);
		buttonRestartTut.SetActive (tut);
		butFastMove.SetActive (!tut);

        foundPanelAnim = foundPanel.GetComponent<AnimationMenu>();
        panelShopHacking.SetActive(!tut);

    }

	/// <summary>
	/// Shared dialog: with _load true the loading image shows and the message panel hides. Children
	/// are located by name ("Panel/PanelOk/Text", "Button", "PanelLabel/Close"), so renaming them
	/// in the hierarchy breaks these lookups.
	/// </summary>
	public static void PanelOk (string _text, bool _load, UnityEngine.Events.UnityAction clickEvent, UnityEngine.Events.UnityAction clickEventClose, string nameButton = "Ok") {
		instance._panelOk.SetActive (true);
		GameObject img = instance._panelOk.transform.Find ("Panel").transform.Find ("ImageLoad").gameObject;
		img.SetActive (_load);
		GameObject panel = instance._panelOk.transform.Find ("Panel").transform.Find ("PanelOk").gameObject;
		panel.SetActive (!_load);

		panel.transform.Find("Text").GetComponent<Text> ().text = _text;

		Button but = panel.transform.Find ("Button").GetComponent<Button> ();
		but.transform.Find ("Text").GetComponent<Text> ().text = nameButton;
		// Old listeners are cleared first so callbacks from an earlier call don't also fire on
		// this click; the close button is handled the same way.
		but.onClick.RemoveAllListeners ();
		but.onClick.AddListener (clickEvent);

		Button button_close = instance._panelOk.transform.Find ("Panel").transform.Find ("PanelLabel").transform.Find ("Close").GetComponent<Button>();
		button_close.onClick.RemoveAllListeners ();
		button_close.onClick.AddListener (clickEventClose);
	}

	public static void OkPanelClose () {
		instance._panelOk.GetComponent<AnimationMenu> ().Close ();
	}

	public void UpdateLevelAward () {
		// Each shown total adds the in-level amount to a stored value; for example 30 collected
		// plus 20 stored shows 50.
		cryptoLevel.text = (GameControllInLevel.instance.CryptoLevel + EncriptValue.GetInt ("CryptoLevelPC")).ToString ();
		infoLevel.text = (GameControllInLevel.instance.InfoEncripted + EncriptValue.GetInt ("InfoEncriptPC")).ToString ();

		// Both bars divide by the same InfoLevelMax; with 50 and a maximum of 100 the fill is 0.5.
		lvlCryptoImg.fillAmount = (float)(GameControllInLevel.instance.CryptoLevel + EncriptValue.GetInt ("CryptoLevelPC")) / (float)PlayerSave.GetInt ("InfoLevelMax", false);
		lvlInfoImg.fillAmount = (float)(GameControllInLevel.instance.InfoEncripted + EncriptValue.GetInt ("InfoEncriptPC")) / (float)PlayerSave.GetInt ("InfoLevelMax", false);
	}

	/// <summary>
	/// True shows the buttons and hides the loading image; false does the opposite.
	/// </summary>
	public void SetActiveNext (bool value) {
		panelButton.SetActive (value);
		imgLoad.SetActive (!value);
	}

	public void SetComplaint (bool value) {
		panelComplaint.SetActive (value);
		panelForm.SetActive (value);
		panelOk.SetActive (false);
		imgComplaintLoad.SetActive(false);
	}

	/// <summary>
	/// The form is always hidden; true shows the loading image, false shows the confirmation panel.
	/// </summary>
	public void SetLoadComplaint (bool value) {
		panelForm.SetActive (false);
		panelOk.SetActive (!value);
		imgComplaintLoad.SetActive (value);
	}
		
	public void SetFound(string key)
	{
		lang[27].text = LocalizationManager.GetWord(key);
		foundPanel.SetActive(true);
		// Each call starts its own coroutine that closes the panel through its AnimationMenu two
		// seconds later.
		StartCoroutine(CloseFoundLater());
		foundSound.Play();
	}

	private System.Collections.IEnumerator CloseFoundLater()
	{
		yield return new WaitForSeconds(2F);
		foundPanelAnim.Close();
	}

	/// <summary>
	/// With buttonActive the fast-move button is shown only for a value above zero; the fill is set
	/// in either case.
	/// </summary>
	public void SetImgFast(float value, bool buttonActive = true) {
		if (buttonActive) {
			butFastMove.SetActive (value > 0);
		}
		imgFastMove.fillAmount = value;
	}

}
