/*
 * A scene-wide menu controller that registers itself as a static singleton in Awake. Other code
 * uses it to refresh the top bar (crypto, gold, energy), open shop tabs, show a reusable message
 * or loading dialog, and fill the improvement, feature, furniture and gun-stat panels. The static
 * methods all go through instance, so they only work once a UIMenu has woken. Currency comes from
 * EncriptValue and energy from PlayerSave, while SetCrypto and SetGold push the stored value to
 * the profile service. Many widgets are looked up by child name, so the prefab hierarchy must keep
 * names such as "Panel", "PanelOk" and "TextLabel".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

public class UIMenu : MonoBehaviour 
{
	public Text namePlayer;

	[Space(15)]
	[Header("Butttons")]
	[SerializeField]
	private string label;
	public Button[] shopButtons;

	public Button[] featuresButtons;
	public Button[] featuresSelectPlayer;

	public GameObject playerImprovementPanel;
	public GameObject panelLoadAnswer;

	[Space(15)]
	[Header("DescriptionPanel")]
	[SerializeField]
	private GameObject panelDes; 
	[SerializeField]
	private Image imgCurentLevel;
	[SerializeField]
	private Image imgNextLevel;
	[SerializeField]
	private Text nameImprovements;
	[SerializeField]
	private Text descriptionText;
	[SerializeField]
	private Text levelText;
	[SerializeField]
	private Text inprovementsText;
	[SerializeField]
	private Text priceStartText;
	[SerializeField]
	private Text priceEndText;
	[SerializeField]
	private Text timeText;
	[SerializeField]
	private Text textNeedLvl;

	[SerializeField]
	private GameObject buttonStart;
	[SerializeField]
	private GameObject buttonEnd;
	[SerializeField]
	private GameObject panelButtons;
	[SerializeField]
	private GameObject panelLocked;
	[SerializeField]
	private GameObject imgLoadImp;
	[SerializeField]
	private Transform parentCard;
	private GameObject cardDescription;

	[SerializeField]
	private GameObject[] furPanels;
	[SerializeField]
	private Text furnitureNot;

	private GameObject prefab;

	[Space(15)]
	[Header("TopPanel")]
	public Text cryptoText;
	public Text goldText;
	public Text energyText;
	public Text lvlPlayerText;
	public Text poitnLvlPlayerText;
	public Text vipTimerText;
	public Image imgEnergy;
	public Image imgLevel;
	[Space(15)]
	[Header("Features right")]
	[SerializeField]
	private GameObject[] panelFilled;
	[SerializeField]
	private RectTransform panelFeatures; 
	[SerializeField]
	private RectTransform panelToEnd;
	[SerializeField]
	private Text timeToEnd;
	[SerializeField]
	private Image imgToEnd;

	public GameObject panelFeaturesPlayer;
	public GameObject furniturePanel;
	public GameObject guardPanel;

	public GameObject buttonPlayerImprovement;
	public GameObject buttonFurnitureBase;
	public GameObject buttonBase;
	public GameObject buttonGuard;
	public GameObject buttonChangeBase;
	public GameObject buttonFind;

	[SerializeField]
	private GameObject panelImpDrone;
	[SerializeField]
	private GameObject panelDroneText;

	[SerializeField]
	private GameObject panelImpEnemy;
	[SerializeField]
	private GameObject panelEnemyText;
	[SerializeField]
	private GameObject panelImpTurret;
	[SerializeField]
	private GameObject panelTurretText;
	[SerializeField]
	private GameObject panelImpLaser;
	[SerializeField]
	private GameObject panelLaserText;
	[SerializeField]
	private GameObject panelImpCamera;
	[SerializeField]
	private GameObject panelCameraText;
	[SerializeField]
	private GameObject panelImpVelcro;
	[SerializeField]
	private GameObject panelVelcroText;

	public GameObject[] featuresPlayerPanel;
	private Vector2 posStartFeatPanel;

	[Space(15)]
	[Header("Gun drone")]
	[SerializeField]
	private Text[] gunFeatures;
	[SerializeField]
	private Text lvlGunDrone;
	[SerializeField]
	private Text lvlGunEnemy;
	[SerializeField]
	private GameObject[] iconGunFeatures;
	[SerializeField]
	private Text[] gunFeaturesEnemy;
	[SerializeField]
	private GameObject[] iconGunFeaturesEnemy;

	[Space(20)]
	[SerializeField]
	private Text[] _lang;

	public static UIMenu instance;
	[SerializeField]
	private GameObject panelInventary;
	[Header("Percent find")]
	[SerializeField]
	private List<float> percentItemYes = new List<float>();

	private void Awake () 
	{
		// Time.timeScale is global, so a pause left over from a previous scene is cleared here.
		// Without this, scaled-time waits such as the one in SendCrypto would never finish.
		Time.timeScale = 1;
		// The last UIMenu to wake becomes the instance, and every static helper below dereferences
		// it.
		instance = this;
	}

	void Start()
	{
		SetLang();
		// This must be captured before any call to SetFeatures, which puts the panel back at this
		// anchored position after reparenting it.
		posStartFeatPanel = panelFeatures.anchoredPosition;
		TranscriptInfo.instance.GetInfo();
		GetButtonBase();
	}

	public void SetLang()
	{
		// The key comes from the array index, so slot 3 gets "UIMenu_3". Null slots are skipped
		// but still use up their index, so reordering the array changes which word each Text
		// receives.
		for (int i = 0; i < _lang.Length; i++)
		{
			if (_lang[i] != null)
			{
				_lang[i].text = LocalizationManager.GetWord("UIMenu_" + i);
			}
		}
	}

	public static void GetCrypto()
	{
		instance.cryptoText.text = EncriptValue.GetInt("Crypto").ToString();
	}

	public void SetCrypto()
	{
		StartCoroutine(SendCrypto());
	}

	IEnumerator SendCrypto()
	{
		// The value is read after this short scaled-time wait, so a change made later in the same
		// frame is still sent.
		yield return new WaitForSeconds(0.01f);

		NetworkAsync.Profile.ProfilePlayer.Set("Crypto", EncriptValue.GetInt("Crypto").ToString(), string.Empty);
	}

	public static void GetGold()
	{
		instance.goldText.text = EncriptValue.GetInt("Gold").ToString();
	}

	public void SetGold()
	{
		// Unlike SetCrypto, this sends right away without waiting.
		NetworkAsync.Profile.ProfilePlayer.Set("Gold", EncriptValue.GetInt("Gold").ToString(), string.Empty);
	}

	IEnumerator SendGold()
	{
		yield return new WaitForSeconds(0.01f);

		NetworkAsync.Profile.ProfilePlayer.Set("Gold", EncriptValue.GetInt("Gold").ToString(), string.Empty);
	}

	public static void GetEnergy()
	{
		instance.energyText.text = PlayerSave.GetInt("Energy", false).ToString() + "/" + PlayerSave.GetInt("MaxEnergy", false).ToString();
		// Both values are cast to float so the ratio is fractional: 30 of 60 energy gives a fill
		// of 0.5 instead of the integer result 0.
		instance.imgEnergy.fillAmount = (float)PlayerSave.GetInt("Energy", false) / (float)PlayerSave.GetInt("MaxEnergy", false);
	}

	#region ShopPanel

	/// <summary>
	/// OpenShop casts these values to indexes into shopButtons, so their order must match the
	/// button array. Info and Sale have no panel of their own here, so opening either one hides all
	/// four content panels.
	/// </summary>
	public enum ShopPanel
	{
		Crypto,
		Gold,
		Vip,
		Info,
		Sale,
		Kit
	}
		
	public GameObject shopPanel;
	public GameObject cryptoShopPanel;
	public GameObject goldShopPanel;
	public GameObject vipShopPanel;
	public GameObject kitShopPanel;

	public static void OpenShop(ShopPanel _shop)
	{
		instance.shopPanel.SetActive(true);
		instance.cryptoShopPanel.SetActive(_shop == ShopPanel.Crypto);
		instance.goldShopPanel.SetActive(_shop == ShopPanel.Gold);
		instance.vipShopPanel.SetActive(_shop == ShopPanel.Vip);
		instance.kitShopPanel.SetActive(_shop == ShopPanel.Kit);

		for (int i = 0; i < instance.shopButtons.Length; i++)
		{
			instance.shopButtons[i].interactable = true;
		}
		// This greys out the current tab's button. Kit is 5, so shopButtons needs at least six
		// entries.
		instance.shopButtons[(int)_shop].interactable = false;
	}

	#endregion


	public GameObject panelOk;

	/// <summary>
	/// With _load true, only the loading image shows and the text and button are hidden. Both
	/// buttons have their listeners cleared before the new one is added, so handlers from earlier
	/// dialogs never pile up on the shared panel.
	/// </summary>
	public static void PanelOk(string _text, bool _load, UnityAction clickEvent, UnityAction clickEventClose, string nameButton = "Ok")
	{
		instance.panelOk.SetActive(true);

		GameObject loadPanel = instance.panelOk.transform.Find("Panel").transform.Find("ImageLoad").gameObject;
		loadPanel.SetActive(_load);

		GameObject okPanel = instance.panelOk.transform.Find("Panel").transform.Find("PanelOk").gameObject;
		okPanel.SetActive(!_load);

		okPanel.transform.Find("Text").GetComponent<Text>().text = _text;
		Button button = okPanel.transform.Find("Button").GetComponent<Button>();
		button.transform.Find("Text").GetComponent<Text>().text = nameButton;
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(clickEvent);

		Button buttonClose = instance.panelOk.transform.Find("Panel").transform.Find("PanelLabel").transform.Find("Close").GetComponent<Button>();
		buttonClose.onClick.RemoveAllListeners();
		buttonClose.onClick.AddListener(clickEventClose);
	}

	public static void PanelOk(string _text)
	{
		// Both the main button and the close button just close the dialog.
		PanelOk(_text, false, OkPanelClose, OkPanelClose);
	}
	public static void PanelOkText(string _text)
	{
		// This changes only the message, leaving visibility and listeners as they were, so text
		// can be replaced while the dialog is open.
		GameObject okPanel = instance.panelOk.transform.Find("Panel").transform.Find("PanelOk").gameObject;
		okPanel.transform.Find("Text").GetComponent<Text>().text = _text;
	}

	//Features

	public void SetTimeFeatures(string _time)
	{
		timeToEnd.text = _time;
	}

	public void SetTimeFeaturesPanel(RectTransform _parent, bool _open)
	{
		// When _parent is null, the panel stays under its current parent.
		panelToEnd.gameObject.SetActive(_open);

		if (_parent != null)
		{
			panelToEnd.parent = _parent;
		}

		// The position is set after reparenting, so (160, 0) is relative to whichever parent the
		// panel ends up with.
		panelToEnd.localPosition = new Vector2(160, 0);
	}

	public static void OkPanelClose()
	{
		// This relies on an AnimationMenu component on panelOk to do the hiding.
		instance.panelOk.GetComponent<AnimationMenu>().Close();
	}
		
	//Improvements

	[Serializable]
	public class Features
	{
		/// <summary>
		/// Each instance describes one row of the features panel. img becomes the row's fill
		/// amount, right flips the fill to start from the other side, and active decides whether
		/// the row is shown.
		/// </summary>
		public string name;
		public string level;
		public float img;
		public bool right;
		public bool active = true;
	}

	public void SetDescriptionImprovement(string _textDescription, int currentLevel, float _allImprov, string _inprovementsName, float _valueStart, float _valueFinish, int _priceStart, bool unlocked, 
		bool endImprovement, int typeCard, int lvlCard, bool minus = false)
	{
		// The card prefab is loaded from Resources once and cached for later calls.
		if (prefab == null)
		{
			prefab = (GameObject)Resources.Load("UI/Cards/Card");
		}

		panelDes.SetActive(true);
		nameImprovements.text = _inprovementsName;
		descriptionText.text = _textDescription;
		levelText.text = LocalizationManager.GetWord("Level") + " " + currentLevel.ToString();
		// With start 10 and step 5, this shows "10   >   15", or "10   >   5" when minus is set. A
		// finished improvement shows nothing.
		inprovementsText.text = (endImprovement) ? string.Empty : _valueStart.ToString() + "   >   " + ((!minus) ? (_valueStart + _valueFinish).ToString() : (_valueStart - _valueFinish).ToString());
		priceStartText.text = _priceStart.ToString();

		// Both branches compute the same fill, so minus only changes fillOrigin. With a total of
		// 100, start 10 and step 5, the bars fill to 0.1 and 0.15.
		imgCurentLevel.fillAmount = (!minus) ? (_valueStart / _allImprov) : (_valueStart / _allImprov);
		imgCurentLevel.fillOrigin = (!minus) ? 0 : 1;
		imgNextLevel.fillAmount = (!minus) ?  ((_valueStart + _valueFinish) / _allImprov) : ((_valueStart + _valueFinish) / _allImprov);
		imgNextLevel.fillOrigin = (!minus) ? 0 : 1;

		// A finished improvement hides both the buy buttons and the locked notice. Otherwise
		// exactly one of them shows, depending on unlocked.
		panelButtons.SetActive((endImprovement)? false : unlocked); 
		panelLocked.SetActive((endImprovement)? false : !unlocked); 
		textNeedLvl.text = LocalizationManager.GetWord("NeedCard");

		// The previous card is destroyed first, so only one card sits under parentCard at a time.
		if (cardDescription != null) Destroy(cardDescription);
		cardDescription = Instantiate(prefab, parentCard);
		cardDescription.GetComponent<ButtonCard>().Set(typeCard, lvlCard, -1, -1);
	}

	public void ImgLoadImprovement(bool x)
	{
		// Passing false shows the button panel and the locked panel together. Nothing here
		// restores the unlocked choice made by SetDescriptionImprovement.
		panelButtons.SetActive(!x); 
		panelLocked.SetActive(!x); 
		imgLoadImp.SetActive(x);
	}

	public void SetFeatures(Features[] _features, float height, Transform _parent)
	{
		// All rows are hidden first, then the first _features.Length rows are filled. Passing more
		// features than there are panelFilled rows throws an index error.
		for (int i = 0; i < panelFilled.Length; i++)
		{
			panelFilled[i].SetActive(false);
		}

		for (int i = 0; i < _features.Length; i++)
		{
			panelFilled[i].SetActive(_features[i].active);
			Text text = panelFilled[i].transform.Find("TextLabel").GetComponent<Text>();
			Text score = panelFilled[i].transform.Find("TextScore").GetComponent<Text>();
			Image img = panelFilled[i].transform.Find("Img").GetComponent<Image>();

			text.text = _features[i].name;
			score.text = _features[i].level;
			img.fillAmount = _features[i].img;
			img.fillOrigin = (!_features[i].right)? 0 : 1;
		}

		panelFeatures.sizeDelta = new Vector2(panelFeatures.sizeDelta.x, height);
		// SetParent keeps the world transform, so the anchored position and scale are reset
		// afterwards to keep the panel's layout and size under the new parent.
		panelFeatures.SetParent(_parent);
		panelFeatures.anchoredPosition = posStartFeatPanel;
		panelFeatures.localScale = Vector3.one;
	}

	public void PanelFeaturesActive(bool value)
	{ panelFeatures.gameObject.SetActive(value); }

	public void ActiveDronePanel(bool value)
	{
		panelImpDrone.SetActive(value);
		panelDroneText.SetActive(!value);
	}

	/// <summary>
	/// Each flag swaps between an improvement panel and its text panel, and they are set
	/// independently of one another.
	/// </summary>
	public void ActiveEnemyPanel(bool value, bool valueTurret, bool valueLaser, bool valueCamera, bool valueVelcro)
	{
		panelImpEnemy.SetActive(value);
		panelEnemyText.SetActive(!value);

		panelImpTurret.SetActive(valueTurret);
		panelTurretText.SetActive(!valueTurret);

		panelImpLaser.SetActive(valueLaser);
		panelLaserText.SetActive(!valueLaser);

		panelImpCamera.SetActive(valueCamera);
		panelCameraText.SetActive(!valueCamera);

		panelImpVelcro.SetActive(valueVelcro);
		panelVelcroText.SetActive(!valueVelcro);
	}

	public void GetButtonBase()
	{
		// The base and find buttons appear only when ControlGame holds a controlConsole.
		buttonBase.SetActive(ControlGame.instance.controlConsole != null);
		buttonFind.SetActive(ControlGame.instance.controlConsole != null);
	}

	public void GrenadeActive(int value)
	{
		// value is zero-based while the object names start at 1, so value 0 loads "Grenade_1".
		MainMenu.instance.LoadObjUI("Grenade_" + (value + 1), 2, true);
	}

	public void FurnitureActive(int value)
	{
		// Only values 1 and 2 load anything; any other value does nothing.
		if (value == 1)
			MainMenu.instance.LoadObjUI("CameraConsoleUI", 4, true);
		if (value == 2)
			MainMenu.instance.LoadObjUI("ServerUI", 5, true);
	}

	public void SetFurniture(int value, bool _active)
	{
		for (int i = 0; i < furPanels.Length; i++)
		{
			furPanels[i].SetActive(false);
		}

		// With -1, every furniture panel stays hidden and only the notice's visibility changes.
		// Otherwise the chosen panel shows when _active is true, and the notice gets the "Fur_" +
		// value text and shows only when it is not.
		if (value != -1)
		{
			furPanels[value].SetActive(_active);

			furnitureNot.text = LocalizationManager.GetWord("Fur_" + value);
		}
		furnitureNot.gameObject.SetActive(!_active);
	}

	public void SetPanelGunDrone(bool value)
	{
		// The drone gun block is the grandparent of the first icon, so this depends on that
		// hierarchy.
		iconGunFeatures[0].transform.parent.transform.parent.gameObject.SetActive(value);
	}

	public void SetGunFeatures(bool value, int type, int level)
	{
		// The whole block hides when DroneInGame is 0 or value is false.
		if (PlayerSave.GetInt("DroneInGame", false) == 0 || !value)
		{
			iconGunFeatures[0].transform.parent.transform.parent.gameObject.SetActive(false);
			return;
		}

		iconGunFeatures[0].transform.parent.transform.parent.gameObject.SetActive(true);

		for (int i = 0; i < iconGunFeatures.Length; i++)
		{
			iconGunFeatures[i].SetActive(false);
		}

		for (int i = 0; i < gunFeatures.Length; i++)
		{
			gunFeatures[i].gameObject.SetActive(false);
		}

		// The type decides which stats appear: types 0 and 1 show entries 0–2, type 2 shows
		// entries 0 and 4, and type 3 shows entries 3 and 4. For example, speed 1.5 displays 7 − 3
		// = 4, and innacuracy 0.1 displays (1 − 0.2) × 2 = "1.6".
		if (type == 0 || type == 1)
		{
			gunFeatures[0].gameObject.SetActive(true);
			gunFeatures[1].gameObject.SetActive(true);
			gunFeatures[2].gameObject.SetActive(true);

			DroneGun drone = FindObjectOfType<DroneGun>();
			gunFeatures[0].text = drone.power.ToString();
			gunFeatures[1].text = (7 - drone.speed / 0.5f).ToString();
			gunFeatures[2].text = ((1 - drone.innacuracy / 0.5f) * 2).ToString("F1");
		}
		if (type == 2)
		{
			gunFeatures[0].gameObject.SetActive(true);
			gunFeatures[4].gameObject.SetActive(true);

			DroneGun drone = FindObjectOfType<DroneGun>();
			gunFeatures[0].text = drone.power.ToString();
			gunFeatures[4].text = drone._overheat.ToString();
		}
		if (type == 3)
		{
			gunFeatures[3].gameObject.SetActive(true);
			gunFeatures[4].gameObject.SetActive(true);

			DroneGun drone = FindObjectOfType<DroneGun>();
			gunFeatures[3].text = drone.length.ToString();
			gunFeatures[4].text = drone._overheat.ToString();
		}

		lvlGunDrone.text = level + " " + LocalizationManager.GetWord("Lvl");

		iconGunFeatures[type].SetActive(true);
	}

	public void SetGunFeaturesEnemy(int level)
	{
		// This returns without changes when there is no EnemyController. An EnemyGun must also
		// exist, because it is looked up separately below.
		if (FindObjectOfType<EnemyController>() == null)
		{
			return;
		}

		int typeGun = FindObjectOfType<EnemyController>().typeGun;

		for (int i = 0; i < iconGunFeaturesEnemy.Length; i++)
		{
			iconGunFeaturesEnemy[i].SetActive(false);
		}

		EnemyGun enemy = FindObjectOfType<EnemyGun>();
		gunFeaturesEnemy[0].text = enemy.power.ToString();
		// speed 0.4 displays as 2.
		gunFeaturesEnemy[1].text = (enemy.speed * 5).ToString();
		gunFeaturesEnemy[2].text = ((1 - enemy.innacuracy / 0.5f) * 2).ToString("F1");
		// The level is shown one higher, so 0 appears as "1".
		lvlGunEnemy.text = (level + 1) + " " + LocalizationManager.GetWord("Lvl");

		iconGunFeaturesEnemy[typeGun].SetActive(true);
	}

	public void OpenInventary()
	{
		panelInventary.SetActive(true);
	}
}
