/*
 * Keeps one canvas-wide registry of world-following UI: each call loads a prefab from Resources,
 * parents it under this object's RectTransform and points its FallowImg at a world Transform.
 * Kinds that can appear many times (action panels, arrows, item buttons, hacking timers) live in
 * lists searched by target, while single-use kinds (invisibility panel, overheat warning, finish
 * button, server hacking panel) live in fields created only while null. Consoles, cameras and
 * doors call CreateHacking each frame during a countdown and DestroyHacking on finish or exit, and
 * the target lookup turns repeat calls into redraws. Callers reach it through the static instance,
 * which Awake assigns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class CanvasFallow : MonoBehaviour {
	/// <summary>
	/// The single panel used by CreateInvisible; its target and offset are fixed when it is
	/// created.
	/// </summary>
	private GameObject invisiblePanel;
	private GameObject finishButton;
	private GameObject hackingServer;
	private GameObject overheat;

	/// <summary>
	/// HackingDraw of the server panel, cached on creation so CreateHackingServer can read its
	/// range without another GetComponent.
	/// </summary>
	private HackingDraw hackingDraw;
	private HackingDraw invisibleDraw;
	/// <summary>
	/// PanelSelectAction instances, matched later by their FallowImg target.
	/// </summary>
	private List<GameObject> listObjs = new List<GameObject>();
	/// <summary>
	/// Holds the target objects, index-aligned with arrows which holds the spawned arrows; both
	/// lists must be added to and removed from together.
	/// </summary>
	private List<GameObject> arrowTargets = new List<GameObject>();
	private List<GameObject> arrows = new List<GameObject>();
	/// <summary>
	/// Shared by CreateButton and CreateButtonItem, so either destroy method closes any button
	/// following the given target, whichever method made it.
	/// </summary>
	private List<GameObject> listItemButton = new List<GameObject>();
	private List<GameObject> listFindPC = new List<GameObject>();

	// Timer hackere
	private List<HackingDraw> timerPanel = new List<HackingDraw>();
	/// <summary>
	/// Index-aligned with timerPanel and holds the target's GameObject, so entry i of both lists
	/// belongs to the same hacked object.
	/// </summary>
	private List<GameObject> timerPanelTarget = new List<GameObject>();

	/// <summary>
	/// Assigned in Awake, so a second CanvasFallow in the scene would replace the first as the one
	/// callers reach.
	/// </summary>
	public static CanvasFallow instance;
	/// <summary>
	/// Normalised progress of the server hacking bar, read back through ReturnValue.
	/// </summary>
	private float valueDelta;
	public Sprite[] _imageScan;

	/// <summary>
	/// Runs before any Start, so Start methods elsewhere can already use instance.
	/// </summary>
	void Awake () {
		instance = this;
	}

	public void PlayButton () {

	}

	/// <summary>
	/// There is no duplicate check, so two calls for one target create two panels that DestroyPanel
	/// matches by the same target.
	/// </summary>
	public void CreatePanel (Transform target) {
		GameObject obj = Instantiate (Resources.Load("UI/PanelSelectAction"), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent (GetComponent<RectTransform>());
		obj.GetComponent<FallowImg>().target = target;
		listObjs.Add(obj);
	}

	/// <summary>
	/// Panels are closed through AnimationMenu rather than destroyed here, and dropping them from
	/// listObjs keeps later calls from finding them again.
	/// </summary>
	public void DestroyPanel (Transform target) {
			for (int i = 0; i < listObjs.Count; i++) {
				if (listObjs[i].GetComponent<FallowImg>().target == target) {
					listObjs[i].GetComponent<AnimationMenu>().Close();
					listObjs.RemoveAt(i);

				}
			}
	}

	public void CreateArrow (Transform target, FallowImg.TypeImg _type) {
		// arrowTargets stores targets, so this allows at most one arrow per target object.
		int index = (arrowTargets.IndexOf(target.gameObject));
		if (index == -1) {
			Create(target, _type);
		}
	}

	/// <summary>
	/// The target recorded is read back from FallowImg after SetTarget, so arrowTargets holds
	/// whatever object the arrow ended up following.
	/// </summary>
	private void Create (Transform target, FallowImg.TypeImg _type) {
		GameObject obj = Instantiate (Resources.Load("UI/FallowArrow"), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent (GetComponent<RectTransform>());
		obj.GetComponent<FallowImg>().SetTarget(target, _type);
		arrowTargets.Add(obj.GetComponent<FallowImg>().target.gameObject);
		arrows.Add(obj);
	}

	/// <summary>
	/// Arrows are destroyed at once, with no closing animation; removing index i from both lists
	/// keeps arrows and arrowTargets aligned.
	/// </summary>
	public void DestroyArrow (Transform target) {
		for (int i = 0; i < arrowTargets.Count; i++) {
			if (arrowTargets[i].transform == target) {
				Destroy(arrows[i]);
				arrows.RemoveAt(i);
				arrowTargets.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Unlike the other prefabs this one is instantiated without a position or rotation, so it
	/// keeps the prefab's own before being reparented.
	/// </summary>
	public void CreateButton (Transform target, HackingObj _hacking) {
		GameObject obj = Instantiate (Resources.Load("UI/ButtonItem")) as GameObject;
		obj.transform.SetParent (GetComponent<RectTransform>());
		obj.GetComponent<FallowImg>().target = target;
		obj.GetComponent<ButtonItem>().hackingObj = _hacking;
		listItemButton.Add(obj);
		AudioManager.Play ("PanelOpen");
	}

	public void DestroyButton (Transform target) {
		for (int i = 0; i < listItemButton.Count; i++) {
			if (listItemButton[i].GetComponent<FallowImg>().target == target) {
				listItemButton[i].GetComponent<AnimationMenu>().Close();
				listItemButton.RemoveAt(i);

			}
		}
	}

	/// <summary>
	/// Same button prefab as CreateButton, but wired to an ItemFind instead of a HackingObj.
	/// </summary>
	public void CreateButtonItem (Transform target, ItemFind _itemFind) {
		GameObject obj = Instantiate (Resources.Load("UI/ButtonItem"), Vector3.zero, Quaternion.identity) as GameObject;
		obj.transform.SetParent (GetComponent<RectTransform>());
		obj.GetComponent<FallowImg>().target = target;
		obj.GetComponent<ButtonItem>().itemFind = _itemFind;
		listItemButton.Add(obj);
		AudioManager.Play ("PanelOpen");
	}

	public void DestroyButtonItem (Transform target) {
		for (int i = 0; i < listItemButton.Count; i++) {
			if (listItemButton[i].GetComponent<FallowImg>().target == target) {
				listItemButton[i].GetComponent<AnimationMenu>().Close();
				listItemButton.RemoveAt(i);
			}
		}
	}
		
	/// <summary>
	/// The first call for a target only instantiates and registers the panel and does not call
	/// Draw, so drawing starts on the next call. For example, a door counting down from 5 calls
	/// this each frame: frame one creates the panel, and later frames find the index and call
	/// Draw(5, remaining, name, false).
	/// </summary>
	public void CreateHacking (Transform target, float startTime, float timer, string nameHacking, float offeset) {
		if (timerPanelTarget.IndexOf(target.gameObject) == -1) {
				GameObject obj = Instantiate (Resources.Load("UI/PanelHacking"), Vector3.zero, Quaternion.identity) as GameObject;
				obj.transform.SetParent (GetComponent<RectTransform>());
				obj.GetComponent<FallowImg>().target = target;
				obj.GetComponent<FallowImg>().offset = offeset;
				timerPanel.Add(obj.GetComponent<HackingDraw>());
				timerPanelTarget.Add(target.gameObject);
		} else {
			timerPanel[timerPanelTarget.IndexOf(target.gameObject)].Draw ((startTime), timer, nameHacking, false);
		}

	}

	/// <summary>
	/// Null entries are skipped because a target's GameObject may already be destroyed. The
	/// matching panel is removed with CloseDestroy, and its two list entries go together.
	/// </summary>
	public void DestroyHacking (Transform target) {
		for (int i = 0; i < timerPanelTarget.Count; i++) {
			if (timerPanelTarget[i] != null) {	
				if (timerPanelTarget[i].transform == target) {
					timerPanel[i].gameObject.GetComponent<AnimationMenu>().CloseDestroy();
					timerPanel.RemoveAt(i);
					timerPanelTarget.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Unlike CreateHacking, Draw runs on every call, including the one that creates the panel, and
	/// the alpha flag is passed through.
	/// </summary>
	public void CreateInvisible (Transform target, float startTime, float timer, string nameHacking, float offeset, bool alpha) {
		if (invisiblePanel == null) {
			invisiblePanel = Instantiate (Resources.Load("UI/PanelHacking"), Vector3.zero, Quaternion.identity) as GameObject;
			invisiblePanel.transform.SetParent (GetComponent<RectTransform>());
			invisiblePanel.GetComponent<FallowImg>().target = target;
			invisiblePanel.GetComponent<FallowImg>().offset = offeset;
			invisibleDraw = invisiblePanel.GetComponent<HackingDraw>();
		} 
		invisibleDraw.Draw ((startTime), timer, nameHacking, alpha);
	}

	public void DestroyInvisible () {
		if (invisiblePanel != null) {
			invisiblePanel.GetComponent<AnimationMenu>().Close();
		}
	}

	/// <summary>
	/// The warning destroys itself after 2 seconds; until then further calls are ignored, and
	/// afterwards the field compares equal to null so a new one can be made.
	/// </summary>
	public void CreateOverhat (Transform target) {
		if (overheat == null) {
			overheat = Instantiate (Resources.Load("UI/PanelOverheat"), Vector3.zero, Quaternion.identity) as GameObject;
			overheat.transform.SetParent (GetComponent<RectTransform>());
			overheat.GetComponent<FallowImg>().target = target;
			Destroy(overheat, 2f);
		}
	}

	public void DestroyOverhat () {
		if (overheat != null) {
			Destroy(overheat);
		}
	}

	/// <summary>
	/// The click goes to Teleport.instance.Finish, so Teleport.instance must exist when the button
	/// is first created.
	/// </summary>
	public void CreateFinishButton (Transform target) {
		if (finishButton == null) {
			finishButton = Instantiate (Resources.Load("UI/ButtonFinish"), Vector3.zero, Quaternion.identity) as GameObject;
			finishButton.transform.SetParent (GetComponent<RectTransform>());
			finishButton.GetComponent<FallowImg>().target = target;
			finishButton.GetComponent<Button>().onClick.AddListener(Teleport.instance.Finish);
		}
	}

	public void DestroyFinishButton () {
		if (finishButton != null) {
			finishButton.GetComponent<AnimationMenu>().Close();
		}
	}

	/// <summary>
	/// The Hacking sound starts only when the panel is created. valueDelta is taken from the bar
	/// before DrawServer, so it reflects the previous draw: Value 30, Min 10, Max 110 gives (30 -
	/// 10) / 100 = 0.2. With Max equal to Min, float division yields NaN or infinity rather than an
	/// exception.
	/// </summary>
	public void CreateHackingServer (Transform target, float value, float percent, string nameHacking, float offset) {
		if (hackingServer == null) {
			AudioManager.Play ("Hacking");
			hackingServer = Instantiate (Resources.Load("UI/PanelHackingServer"), Vector3.zero, Quaternion.identity) as GameObject;
			hackingServer.transform.SetParent (GetComponent<RectTransform>());
			hackingServer.GetComponent<FallowImg>().target = target;
			hackingServer.GetComponent<FallowImg>().offset = offset;
			hackingDraw = hackingServer.GetComponent<HackingDraw>();
		}
		valueDelta = (hackingDraw.Value() - hackingDraw.Min()) / (hackingDraw.Max() - hackingDraw.Min());
		hackingDraw.DrawServer (value, percent, nameHacking);
	}

	/// <summary>
	/// Returns the value stored by the last CreateHackingServer call, or 0 before the first one.
	/// </summary>
	public float ReturnValue () {
		return valueDelta;
	}

	/// <summary>
	/// Ends a server or console hack on the shared panel and does nothing if no server panel
	/// exists. With _open false and PanelFalse hidden, it grants rewards for whichever of server or
	/// console is non-null. With _open true, it shows PanelFalse with the gold price and points its
	/// button at that object's Repeat. ControlConsole.Repeat calls this with _open false while
	/// PanelFalse is still showing, so no reward is given and the panel is closed.
	/// </summary>
	public void FinishHacking (int _gold, bool _open, bool _openRepeat, int _crypto, int _info, ServerEnemy server = null, ControlConsole console = null) {
		if (hackingServer == null) {return;}
		AudioManager.Stop("Hacking");
		// The prefab must have a child named PanelFalse, otherwise .gameObject throws.
		GameObject panelFalse = hackingServer.transform.Find("PanelFalse").gameObject;
		if (_open == false) {
			// A visible PanelFalse means the retry prompt is up, which blocks the reward branch.
			if (panelFalse.activeSelf == false) {
				if (server != null) {
					ScoreLevel.SetShadowScore (ScoreLevel.TypeShadowScore.HackingServer, false);
					ScoreLevel.SetLevelScore (ScoreLevel.TypeLevelScore.HackingServer, false);
					StartCoroutine (OpenServer(_crypto, _info, LocalizationManager.GetWord("Game_HackedServer"), server));
					DailyQuest.Set (23);
					Quest.Set (TypeQuest.Type.HackingServer, 1);
				}
				if (console != null) {
					ScoreLevel.SetShadowScore (ScoreLevel.TypeShadowScore.HackingControlConsole, true);
					ScoreLevel.SetLevelScore (ScoreLevel.TypeLevelScore.HackingControlConsole, true);
					StartCoroutine (OpenServer(_crypto, _info, LocalizationManager.GetWord("Game_HackedConsole"), console));
					DailyQuest.Set (21);
					Quest.Set (TypeQuest.Type.HackingControlConsole, 1);
				}
			}
		} else {
			panelFalse.SetActive (true);
			// The price text sits at PanelFalse/Panel/Panel/Text, next to the Button the following
			// line finds.
			panelFalse.transform.Find("Panel").transform.Find("Panel").transform.Find("Text").GetComponent<Text>().text = _gold.ToString();
			GameObject button = panelFalse.transform.Find("Panel").transform.Find("Panel").transform.Find("Button").gameObject;
			// The panel is reused, so the button's earlier Repeat listener is dropped first.
			button.GetComponent<Button>().onClick.RemoveAllListeners();
			// SetButton lets the server or console decide, from the player's gold, whether the
			// retry button is shown.
			if (server != null) {button.GetComponent<Button>().onClick.AddListener(server.Repeat); server.SetButton(button);}
			if (console != null) {button.GetComponent<Button>().onClick.AddListener(console.Repeat);	console.SetButton(button);}
			AudioManager.Play ("ErrorHacking");
		}
		// Passing _openRepeat false closes the retry prompt once this call is handled.
		if (_openRepeat == false) {
			print("Close");
			panelFalse.GetComponent<AnimationMenu>().Close();
		}
	}

	/// <summary>
	/// Crypto is added and shown as a type 1 popup at once; info follows one second later as a type
	/// 2 popup, both at the server's head.
	/// </summary>
	IEnumerator OpenServer (int _crypto, int _info, string _nameLabel, ServerEnemy value)
	{
		GameControllInLevel.instance.CryptoLevel += _crypto;
		CreateFindPC(value.head, 1, _crypto);
		yield return new WaitForSeconds (1f);
		GameControllInLevel.instance.InfoEncripted += _info;
		CreateFindPC(value.head, 2, _info);
	}

	/// <summary>
	/// Same timing as the server overload; in the Tutorial scene it also replaces the current hint
	/// with texts 7 and 8.
	/// </summary>
	IEnumerator OpenServer (int _crypto, int _info, string _nameLabel, ControlConsole value)
	{
		GameControllInLevel.instance.CryptoLevel += _crypto;
		CreateFindPC(value.head, 1, _crypto);
		yield return new WaitForSeconds (1f);
		GameControllInLevel.instance.InfoEncripted += _info;
		CreateFindPC(value.head, 2, _info);
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Tutorial") {
			Tutorial.Close();
			Tutorial.Open (LocalizationManager.GetWord("Tutorial_text_7"), 4f, false, -175f);
			Tutorial.Open (LocalizationManager.GetWord("Tutorial_text_8"), 4.5f, true, -175f);
		}
	}

	public void DestroyHackingServer () {
		if (hackingServer != null) {
			hackingServer.GetComponent<AnimationMenu>().Close();
		}
	}

	/// <summary>
	/// The popup is created directly under this canvas, and every popup plays HackingEnd and
	/// refreshes the level award display.
	/// </summary>
	public void CreateFindPC (Transform target, int type, int value) {
		AudioManager.Play ("HackingEnd");
		GameObject obj = Instantiate (Resources.Load("UI/FindPC"), GetComponent<RectTransform>()) as GameObject;
		obj.GetComponent<FindPC>().SetData(target, type, value);
		LevelUI.instance.UpdateLevelAward ();
	}


}
