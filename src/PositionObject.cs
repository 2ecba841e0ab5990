/*
 * Runs the in-game base editor: the player picks a placed object, drags it across a floor layer or
 * turns it with the mouse wheel or a two-finger twist, and then saves or reverts the whole layout.
 * SelectObject records the chosen transform, its ObjectImgPosition and its starting pose.
 * SelectType switches Update into move mode (pos true) or rotate mode, and CloseType or DefaultObj
 * end that mode by keeping or restoring the pose. Close, OpenPanel and Save lead to SaveOrRevert,
 * which either writes the base after a nav-mesh path check or reloads it from local or cloud data.
 * CheckAllFurnitures matches scene and warehouse item counts to the purchase counts stored in
 * PlayerSave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.EventSystems;

public class PositionObject : MonoBehaviour {
	/// <summary>
	/// Awake stores the last awakened component here, so other scripts and the static PanelOk can
	/// reach it. PanelOk needs Awake to have run first.
	/// </summary>
	public static PositionObject instance;

	/// <summary>
	/// Selection panel that SelectObject shows; its FallowImg target is set to the selected object
	/// so it tracks it.
	/// </summary>
	public GameObject panelSelect;

	/// <summary>
	/// Move/rotate panel. Update does nothing unless this panel is active and an object is
	/// selected.
	/// </summary>
	[SerializeField] GameObject panel;
	[SerializeField] GameObject buttonSave;
	/// <summary>
	/// Generic message or loading dialog that PanelOk fills in and OkPanelClose closes.
	/// </summary>
	[SerializeField] GameObject _panelOk;
	public GameObject buttonClose;
	public GameObject buttonTest;
	/// <summary>
	/// Disabled by SelectObject whenever the selected object is named "Camera".
	/// </summary>
	[SerializeField] Button buttonRotation;

	[HideInInspector]
	public Transform obj;
	
	/// <summary>
	/// True means Update drags the object; false means Update turns it. DefaultObj restores only
	/// the position or only the rotation, depending on this flag.
	/// </summary>
	public bool pos = false;

	ObjectImgPosition imgObj;

	/// <summary>
	/// Raycast masks: layer picks the object under the cursor on press, and layerPosition supplies
	/// drag target points. layerWall feeds camera wall snapping, maskFloor feeds the floor check,
	/// and layerShadow feeds the ShadowMask probes in CheckForBan and CheckAfterInstal.
	/// </summary>
	[SerializeField] LayerMask layer, layerShadow, layerPosition, layerWall, maskFloor;

	/// <summary>
	/// Height of the object when it was selected. Dragging writes this Y back each frame, so the
	/// object slides only horizontally.
	/// </summary>
	float startY;
	/// <summary>
	/// Pose captured by SelectObject only when its pos argument is true. CheckAfterInstal and
	/// DefaultObj restore it. CloseType re-selects with false, so the pose from the first selection
	/// survives.
	/// </summary>
	Vector3 defaultPos;
	Vector3 defaultRot;
	/// <summary>
	/// Parent of the collider hit on mouse press. Dragging happens only while this equals obj, and
	/// a camera snap clears it.
	/// </summary>
	Transform objTrans;

	[SerializeField] GameObject buttonOk;
	/// <summary>
	/// Option buttons for enemy patrol type and camera type. Only the button at the chosen index
	/// has its child "Image" enabled.
	/// </summary>
	[SerializeField] GameObject[] butEnemy, butCamera;
	/// <summary>
	/// Distances from the object to the nearest hit in four directions. A hit on anything not named
	/// "Wall" stores 200, and a ray that hits nothing leaves the previous value in place.
	/// </summary>
	float white, green, blue, red;
	/// <summary>
	/// currentPatrol indexes butEnemy. cameraType indexes butCamera, where 0 means staticCamera
	/// true and 1 means false.
	/// </summary>
	int currentPatrol, cameraType;

	[Header("panelOk")]
	[SerializeField] GameObject panelSure;
	/// <summary>
	/// Set by OpenPanel. True means the pending confirmation writes the base; false means it
	/// discards the edits. Save and SaveOrRevert branch on it.
	/// </summary>
	bool savePanel;

	/// <summary>
	/// Reset to true by Change. CheckForBan clears it after its first positive probe, so
	/// BanController.Set runs at most once until Change runs again.
	/// </summary>
	bool onceShadow = true;

	[HideInInspector]
	public bool changed = false;
	/// <summary>
	/// Set by PointnerDown and cleared 0.5 s after ImageClose. While true, Update will not move the
	/// object.
	/// </summary>
	bool pointDown = false;
	/// <summary>
	/// Cleared by SelectObject and set by SaveObjPosition. While true, dragging is blocked, and
	/// CheckAfterInstal uses it as the condition for its BanController call.
	/// </summary>
	bool saveObj;

	/// <summary>
	/// Labels filled by Change from the localization keys "Change_0", "Change_1", and so on, by
	/// array index.
	/// </summary>
	[SerializeField] Text[] lang;

	#region panel2
	/// <summary>
	/// pinchTurnRatio multiplies every turn delta (π/2 ≈ 1.571). Because both minimums are 0, any
	/// nonzero delta passes the threshold tests in Calculate.
	/// </summary>
	const float pinchTurnRatio = Mathf.PI / 2;
	const float minTurnAngle = 0.0f;
	const float pinchRatio = 1f;
	const float minPinchDistance = 0.0f;
	const float panRatio = 1f;
	const float minPanDistance = 0.0f;
	/// <summary>
	/// Calculate zeroes these at the start of every call and then writes the latest gesture values.
	/// Only turnAngleDelta feeds the rotation.
	/// </summary>
	public static float turnAngleDelta;
	public static float turnAngle;
	public static float pinchDistanceDelta;
	public static float pinchDistance;
	#endregion

	[SpaceAttribute(20)]
	public Transform butWarehouse;
	public Transform butSave;

	/// <summary>
	/// Waiting panel that Save shows; LoadAnsewerServer or SaveOrRevert's revert branch close it.
	/// </summary>
	[SerializeField] GameObject panelLoadAnswer;
	[HideInInspector]
	public bool enemyPatrolStart = true;

	void Awake () {
		instance = this;
	}

	public void TutorialClose () {
        TutorialMainMenu.instance.CloseChangeBase();
	}

	/// <summary>
	/// Enters edit mode. It refreshes the localized labels, switches the game type to ChangeBase,
	/// hides both editor panels and resets their AnimationMenu reverse flags. It then shows every
	/// object's mesh box through ObjBox(true), clears changed, and re-arms onceShadow for the new
	/// session.
	/// </summary>
	public void Change () {
		panelLoadAnswer.SetActive(false);

		for (int i = 0; i < lang.Length; i++) {
			lang[i].text = LocalizationManager.GetWord("Change_" + i);
		}

		ControlGame.instance.Type(ControlGame.TypeGame.ChangeBase);
		panelSelect.SetActive(false);
		panel.SetActive(false);
		// The test button is recomputed only when there are no pending edits, and it is shown only
		// if a control console exists.
		if (!changed) {
			buttonTest.SetActive(ControlGame.instance.controlConsole != null);
		}
		panelSelect.GetComponent<AnimationMenu>().reverse = false;
		panel.GetComponent<AnimationMenu>().reverse = false;
		if (imgObj != null) {
			imgObj.Active(false);
		}
		ObjBox(true);
		changed = false;

		GetComponent<CreatePathEnemy>().SetButtonSave(true);

		onceShadow = true;
		
		CreateFurniture.instance.CheckForTake(false);
	}

	public void PlayButton () {
		AudioManager.Play("Button");
	}

	/// <summary>
	/// Zeroes five EncriptValue keys, then loads "Scene_" plus the stored scene number in TestBase
	/// mode. For example, a SceneGamePlayer value of 3 loads "Scene_3".
	/// </summary>
	public void TestBase () {
		EncriptValue.SetInt("VIPInfoEncriptPC", 0);
		EncriptValue.SetInt("InfoEncriptPC", 0);
		EncriptValue.SetInt("CryptoLevelPC", 0);
		EncriptValue.SetInt("ShadowLevel", 0);
		EncriptValue.SetInt("ShadowLevelVIP", 0);
		MainMenu.instance.StartScene("Scene_" + PlayerSave.GetInt("SceneGamePlayer", false), ControlGame.TypeGame.TestBase);
	}

	public void CloseTutorial (int num) {
		// Only 0 does anything; every other value is ignored.
		if (num == 0) {
            TutorialMainMenu.instance.CloseSave();
		}
	}

	/// <summary>
	/// Copies each enemy's typePatrolDefault into typePatrol and each camera's staticDefault into
	/// staticCamera. This applies the choices made through TypePatrolEnemy and TypeCameraEnemy. It
	/// then closes the menu, clears the selection and hides the mesh boxes.
	/// </summary>
	public void ClosePanel (AnimationMenu obj) {
		for (int i = 0; i < ControlGame.instance.enemyController.Count; i++) {
			ControlGame.instance.enemyController[i].typePatrol = ControlGame.instance.enemyController[i].typePatrolDefault;
		}
		for (int i = 0; i < ControlGame.instance.camEnemy.Count; i++) {
			ControlGame.instance.camEnemy[i].staticCamera = ControlGame.instance.camEnemy[i].staticDefault;
		}

		obj.Close();
		Closes();
		ObjBox(false);
	}

	/// <summary>
	/// ButtonActive(true) gives back every object's mesh box and "Button" layer that SelectObject
	/// had switched off, before the selection is cleared.
	/// </summary>
	public void ClosePanelInPanel (AnimationMenu obj) {
		obj.Close();
		ButtonActive(true);
		Closes();
	}

	/// <summary>
	/// Clears the selection and gives input back to FallowCamera. It leaves changed as it is, so
	/// pending edits still count.
	/// </summary>
	public void Closes () {
		if (imgObj != null) {
			imgObj.Active(false);
		}
		obj = null;
		FallowCamera.instance.button = true;
		CreateFurniture.instance.CheckForTake(false);
	}

	public void CloseSelect (AnimationMenu obj) {
		obj.Close();
	}

	/// <summary>
	/// With no pending edits, this leaves edit mode at once. Otherwise OpenPanel(false) sets
	/// savePanel to false, so a later Save reverts instead of writing.
	/// </summary>
	public void Close () {
		if (!changed) {
			ControlGame.instance.CloseChange();
			Closes();
			ObjBox(false);
		} else {
			OpenPanel(false);
		}
	}

	public void OpenPanel (bool saveMap) {
		panelSure.SetActive(true);
		if (saveMap) {
			// Both branches expect the child path Panel/Text under panelSure.
			panelSure.transform.Find("Panel").transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("YourAreSure");
		} else {
			panelSure.transform.Find("Panel").transform.Find("Text").GetComponent<Text>().text = LocalizationManager.GetWord("Change_UnsavedChange");
		}
		savePanel = saveMap;
	}

	/// <summary>
	/// When saving, the nav mesh is rebuilt first so that PathToTarget.CheckPath tests the new
	/// layout. A failed check shows the BadPathBase message and returns before anything is written.
	/// Reverting skips the check.
	/// </summary>
	public void Save () {
		if (savePanel) {
			ControlGame.instance.BuildNavMesh();

            if (!PathToTarget.instance.CheckPath()) {
				PanelOk(LocalizationManager.GetWord("BadPathBase"), false, OkPanelClose, OkPanelClose, "Ok");
				return;
			}
		}
		// ClosePoint runs for both save and revert, before the waiting panel appears.
		GetComponent<CreatePathEnemy>().ClosePoint();

		panelLoadAnswer.SetActive(true);

		StartCoroutine(SaveOrRevert());
	}

	/// <summary>
	/// With false, and only while the waiting panel is still up, this clears the edit state and
	/// stores every enemy's position. It then hides the boxes and leaves edit mode 0.5 s later
	/// through _Close.
	/// </summary>
	public void LoadAnsewerServer (bool value = false) {
		if (!value && panelLoadAnswer.activeSelf) {
			changed = false;
			obj = null;
			if (imgObj != null) {
				imgObj.Active(false);
			}
			for (int i = 0; i < ControlGame.instance.enemyController.Count; i++) {
				ControlGame.instance.enemyController[i].SavePosition();
			}
			FallowCamera.instance.button = true;
			ObjBox(false);
			StartCoroutine(_Close());
		}
		// False closes the panel through its close animation; true merely activates it.
		if (!value) panelLoadAnswer.GetComponent<AnimationMenu>().Close();
		else panelLoadAnswer.SetActive(value);
	}

	/// <summary>
	/// Delays CloseChange by 0.5 s of scaled time.
	/// </summary>
	IEnumerator _Close () {
		yield return new WaitForSeconds(0.5f);
		ControlGame.instance.CloseChange();
	}

	/// <summary>
	/// Closes both dialogs without touching the selection or changed, so the editor stays open.
	/// </summary>
	public void ServerSaveError () {
		_panelOk.GetComponent<AnimationMenu>().Close();
		panelLoadAnswer.GetComponent<AnimationMenu>().Close();
	}

	/// <summary>
	/// The 0.01 s wait defers the work to a later frame than Save. Saving copies the patrol and
	/// camera defaults into the live values, zeroes each camera's rotationObj, then saves furniture
	/// and then the base. Reverting closes the waiting panel, reloads the base, schedules
	/// CloseChange and clears the selection.
	/// </summary>
	IEnumerator SaveOrRevert () {
		yield return new WaitForSeconds(0.01f);
		if (savePanel) {
			for (int i = 0; i < ControlGame.instance.enemyController.Count; i++) {
				ControlGame.instance.enemyController[i].typePatrol = ControlGame.instance.enemyController[i].typePatrolDefault;
			}
			for (int i = 0; i < ControlGame.instance.camEnemy.Count; i++) {
				ControlGame.instance.camEnemy[i].staticCamera = ControlGame.instance.camEnemy[i].staticDefault;
				ControlGame.instance.camEnemy[i].rotationObj.localRotation = Quaternion.Euler(Vector3.zero);
			}
			
			CreateFurniture.instance.Save();

			SaveLoadMenu.SaveBase();
		} else {
			panelLoadAnswer.GetComponent<AnimationMenu>().Close();
			// A LoadBaseStart value of 0 reloads the locally saved base; any other value loads
			// ProfileBase.cloudData.
			if (PlayerSave.GetInt("LoadBaseStart", false) == 0) {
				SaveLoadMenu.LoadBase();
			} else {
				SaveLoad.LoadBase(ProfileBase.cloudData);
			}
			StartCoroutine(_Close());
			obj = null;
			if (imgObj != null) imgObj.Active(false);
			for (int i = 0; i < ControlGame.instance.enemyController.Count; i++) {
				ControlGame.instance.enemyController[i].SavePosition();
			}
			FallowCamera.instance.button = true;
			ObjBox(false);
		}

		// Runs after both save and revert. Type Editor with value 3 distinguishes this call from
		// CheckAfterInstal's value 4.
		CheckForBan(BanController.Type.Editor, 3);
	}

	/// <summary>
	/// Builds a list of probe points: the control console and camera console when present, then the
	/// teleport, every server and every generator. A point passes when two downward rays on
	/// layerShadow, each up to 2000 units long, both hit a collider tagged ShadowMask. The first
	/// passing point calls BanController.Set and clears onceShadow, so later points fail the
	/// onceShadow test.
	/// </summary>
	public void CheckForBan (BanController.Type _type, int value) {
		List<Transform> pointZones = new List<Transform>();

		if (ControlGame.instance.controlConsole != null) {
			pointZones.Add(ControlGame.instance.controlConsole.transform);
		}
		if (ControlGame.instance.consoleCamera != null) {
			pointZones.Add(ControlGame.instance.consoleCamera.transform);
		}
		pointZones.Add(Teleport.instance.transform);
		for (int i = 0; i < ControlGame.instance.server.Count; i++) {
			pointZones.Add(ControlGame.instance.server[i].transform);
		}
		for (int i = 0; i < ControlGame.instance.generator.Count; i++) {
			pointZones.Add(ControlGame.instance.generator[i].transform);
		}

		RaycastHit hit;
		for (int i = 0; i < pointZones.Count; i++) {
			// The rays start at local offsets (0, 0.2, 0) and (0.2, 0.2, 0.2) and point along -up.
			// Short-circuit order means each tag test reads the hit from the cast just before it.
			if (onceShadow && Physics.Raycast(pointZones[i].position + pointZones[i].TransformDirection(new Vector3(0, 0.2f, 0)), -pointZones[i].up, out hit, 2000, layerShadow) && hit.collider.gameObject.CompareTag("ShadowMask") && 
				Physics.Raycast(pointZones[i].position + pointZones[i].TransformDirection(new Vector3(0.2f, 0.2f, 0.2f)), -pointZones[i].up, out hit, 2000, layerShadow) && hit.collider.gameObject.CompareTag("ShadowMask")) {
					if (onceShadow) {
						BanController.Set(_type, value);
						print("Check shadow ban");
					}
					onceShadow = false;
				}
		}
	}

	/// <summary>
	/// Static, so it relies on instance. _load true shows only the ImageLoad child; false shows the
	/// PanelOk message with the given text and button label. The Panel, ImageLoad, PanelOk, Text,
	/// Button and PanelLabel/Close children must exist.
	/// </summary>
	public static void PanelOk (string _text, bool _load, UnityEngine.Events.UnityAction clickEvent, UnityEngine.Events.UnityAction clickEventClose, string nameButton = "Ok") {
		instance._panelOk.SetActive(true);

		GameObject loadPanel = instance._panelOk.transform.Find("Panel").transform.Find("ImageLoad").gameObject;
		loadPanel.SetActive(_load);

		GameObject panelOkMessage = instance._panelOk.transform.Find("Panel").transform.Find("PanelOk").gameObject;
		panelOkMessage.SetActive(!_load);

		panelOkMessage.transform.Find("Text").GetComponent<Text>().text = _text;
		Button button = panelOkMessage.transform.Find("Button").GetComponent<Button>();
		button.transform.Find("Text").GetComponent<Text>().text = nameButton;
		// Runtime listeners are removed before the new one is added, so repeated calls replace the
		// handler instead of stacking it. The close button gets the same treatment.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(clickEvent);
		
		Button panelLabelClose = instance._panelOk.transform.Find("Panel").transform.Find("PanelLabel").transform.Find("Close").GetComponent<Button>();
		panelLabelClose.onClick.RemoveAllListeners();
		panelLabelClose.onClick.AddListener(clickEventClose);
	}

	public void OkPanelClose () {
		_panelOk.GetComponent<AnimationMenu>().Close();
	}

	/// <summary>
	/// Turns every object's mesh box on or off, and toggles each enemy's Change with the opposite
	/// flag.
	/// </summary>
	void ObjBox (bool x) {
		for (int i = 0; i < ControlGame.instance.objsPos.Count; i++) {
			if (ControlGame.instance.objsPos[i]._meshBox != null) {
				ControlGame.instance.objsPos[i]._meshBox.enabled = x;
				// The layer is set to "Button" in both directions, unlike ButtonActive, which
				// picks the layer from its flag.
				ControlGame.instance.objsPos[i].gameObject.layer = LayerMask.NameToLayer("Button");
			}
		}
		for (int i = 0; i < ControlGame.instance.enemyController.Count; i++) {
			ControlGame.instance.enemyController[i].Change(!x);
		}
	}

	/// <summary>
	/// False disables mesh boxes and moves objects to "Obstacle2"; true restores the boxes and the
	/// "Button" layer. When target is given, that object is skipped, so the selected item stays
	/// pickable while the others are locked.
	/// </summary>
	void ButtonActive (bool value, ObjectImgPosition target = null) {
		for (int i = 0; i < ControlGame.instance.objsPos.Count; i++) {
			if (target == null) {
				if (ControlGame.instance.objsPos[i]._meshBox != null) {
					ControlGame.instance.objsPos[i]._meshBox.enabled = value;
					ControlGame.instance.objsPos[i].gameObject.layer = LayerMask.NameToLayer(value ? "Button" : "Obstacle2");
				}
			} else {
				if (target != ControlGame.instance.objsPos[i]) {
					if (ControlGame.instance.objsPos[i]._meshBox != null) {
						ControlGame.instance.objsPos[i]._meshBox.enabled = value;
						ControlGame.instance.objsPos[i].gameObject.layer = LayerMask.NameToLayer(value ? "Button" : "Obstacle2");
					}
				}
			}
		}
	}

	public void PointnerDown () {
		pointDown = true;
	}

	/// <summary>
	/// The pos parameter hides the field of the same name and only decides whether the default pose
	/// is captured. Every call resets saveObj and startY, points both panels at the object, and
	/// blocks FallowCamera input.
	/// </summary>
	public void SelectObject (Transform _obj, ObjectImgPosition _img, bool pos = true) {
		saveObj = false;

		panelSelect.GetComponent<FallowImg>().target = _obj;
		panel.GetComponent<FallowImg>().target = _obj;

		panelSelect.SetActive(true);

		obj = _obj;

		imgObj = _img;

		FallowCamera.instance.button = false;

		startY = obj.position.y;

		if (pos) {
			defaultPos = obj.position;
			defaultRot = obj.eulerAngles;
		}
		
		buttonRotation.interactable = obj.gameObject.name != "Camera";

		// For an object named "Enemy", the agent is re-enabled and the current patrol is stored as
		// the default. The patrol value also indexes butEnemy, so it must be below
		// butEnemy.Length.
		if (obj.gameObject.name == "Enemy") {
			obj.gameObject.GetComponent<NavMeshAgent>().enabled = true;
			if (enemyPatrolStart) {
				obj.GetComponent<EnemyController>().typePatrolDefault = obj.GetComponent<EnemyController>().typePatrol;
				currentPatrol = obj.GetComponent<EnemyController>().typePatrol;
				for (int i = 0; i < butEnemy.Length; i++) {
					butEnemy[i].SetActive(true);
					butEnemy[i].transform.Find("Image").GetComponent<Image>().enabled = false;
				}
				butEnemy[currentPatrol].transform.Find("Image").GetComponent<Image>().enabled = true;
			}
		} else {
			for (int i = 0; i < butEnemy.Length; i++) {
				butEnemy[i].SetActive(false);
			}
		}

		// A camera with staticCamera true lights button 0; otherwise button 1 is lit.
		if (obj.gameObject.name == "Camera") {
			obj.GetComponent<CameraEnemy>().staticDefault = obj.GetComponent<CameraEnemy>().staticCamera;
			cameraType = obj.GetComponent<CameraEnemy>().staticCamera ? 0 : 1;
			for (int i = 0; i < butCamera.Length; i++) {
				butCamera[i].SetActive(true);
				butCamera[i].transform.Find("Image").GetComponent<Image>().enabled = false;
			}
			butCamera[cameraType].transform.Find("Image").GetComponent<Image>().enabled = true;
		} else {
			for (int i = 0; i < butCamera.Length; i++) {
				butCamera[i].SetActive(false);
			}
		}

		// Locks every other object so that clicks land only on this one.
		ButtonActive(false, _img);
		// Teleport and ControlConsole objects do not trigger CheckForTake(true).
		if (obj.gameObject.name != "Teleport" && obj.gameObject.name != "ControlConsole") {
			CreateFurniture.instance.CheckForTake(true);
		}
	}

	public void SaveObjPosition (bool value) {
		saveObj = value;
	}

	/// <summary>
	/// If the first ray from 0.2 above the object hits ShadowMask, the object snaps back to the
	/// stored default pose. A second probe is then taken at that restored pose. If it also hits
	/// ShadowMask, BanController.Set(Editor, 4) runs only when saveObj is set, and saveObj is
	/// cleared either way.
	/// </summary>
	void CheckAfterInstal (Transform obj) {
		RaycastHit hit;
		if (Physics.Raycast(obj.position + obj.TransformDirection(new Vector3(0, 0.2f, 0)), -obj.up, out hit, 2000, layerShadow) && hit.collider.gameObject.CompareTag("ShadowMask")) {
			obj.position = defaultPos;
			obj.eulerAngles = defaultRot;

			if (Physics.Raycast(obj.position + obj.TransformDirection(new Vector3(0.2f, 0.2f, 0.2f)), -obj.up, out hit, 2000, layerShadow) && hit.collider.gameObject.CompareTag("ShadowMask")) {
				if (saveObj) {
					BanController.Set(BanController.Type.Editor, 4);
					print("Check shadow ban");
				}
				saveObj = false;
			}
		}
	}

	/// <summary>
	/// Needs obj and imgObj from SelectObject. It disables the NavMeshAgent on enemies and shows
	/// the range zones for the item type: its own field, the shared FieldOfView for guns, every
	/// generator zone for electro items, or its parent generator's zone. It also hides a laser's
	/// line.
	/// </summary>
	public void SelectType (bool _pos) {
		pos = _pos;
		panel.SetActive(true);

		FallowCamera.instance.button = false;

		imgObj.Active(true);

		if (obj.gameObject.name == "Enemy") {
			obj.gameObject.GetComponent<NavMeshAgent>().enabled = false;
		}

		if (imgObj.field != null) {
			imgObj.field.gameObject.SetActive(true);
			imgObj.field.GetZone();
		}
		if (imgObj.gun) {
			FieldOfView.instance.gameObject.SetActive(true);
			FieldOfView.instance.GetZone();
		}
		if (imgObj.electro) {
			for (int i = 0; i < ControlGame.instance.generator.Count; i++) {
				ControlGame.instance.generator[i]._projectorZone.gameObject.SetActive(true);
			}
		}
		if (imgObj.generator) {
			imgObj.transform.parent.GetComponent<Generator>()._projectorZone.gameObject.SetActive(true);
		}
		if (obj.name == "Laser") {
			obj.GetComponent<Laser>().SetLine(false);
		}

		CreateFurniture.instance.CheckForTake(false);
	}

	/// <summary>
	/// Checks the new pose with CheckAfterInstal, then re-selects with pos false, so the default
	/// pose from the first selection is kept for later restores.
	/// </summary>
	public void CloseType (AnimationMenu obj) {
		CheckAfterInstal(this.obj);
		obj.Close();
		SelectObject(this.obj, imgObj, false);
		if (this.obj.gameObject.name != "Teleport" && this.obj.gameObject.name != "ControlConsole") {
			CreateFurniture.instance.CheckForTake(true);
		}
	}

	/// <summary>
	/// Hides the zones and laser line changes that SelectType made and lets the camera move again.
	/// pointDown is cleared only after 0.5 s.
	/// </summary>
	public void ImageClose () {
		if (imgObj != null) {
			imgObj.Active(false);
		}
		if (imgObj.field != null) {
			imgObj.field.gameObject.SetActive(false);
		}
		if (imgObj.gun) {
			FieldOfView.instance.gameObject.SetActive(false);
		}
		if (imgObj.electro) {
			for (int i = 0; i < ControlGame.instance.generator.Count; i++) {
				ControlGame.instance.generator[i]._projectorZone.gameObject.SetActive(false);
			}
		}
		if (imgObj.generator) {
			imgObj.transform.parent.GetComponent<Generator>()._projectorZone.gameObject.SetActive(false);
		}

		StartCoroutine(_PointDown());

		if (obj.name == "Laser") {
			obj.GetComponent<Laser>().SetLine(true);
		}
		FallowCamera.move = true;
	}

	IEnumerator _PointDown () {
		yield return new WaitForSeconds(0.5f);
		pointDown = false;
	}

	/// <summary>
	/// Restores only the axis being edited: the position in move mode, the rotation in rotate mode.
	/// </summary>
	public void DefaultObj () {
		if (obj != null) {
			if (pos) {
				obj.position = defaultPos;
			} else {
				obj.eulerAngles = defaultRot;
			}
		}
		ImageClose();
	}

	/// <summary>
	/// _typePatrol must be a valid butEnemy index. It is written only to typePatrolDefault;
	/// ClosePanel or SaveOrRevert later copies it into typePatrol.
	/// </summary>
	public void TypePatrolEnemy (int _typePatrol) {
		currentPatrol = _typePatrol;
		for (int i = 0; i < butEnemy.Length; i++) {
			butEnemy[i].transform.Find("Image").GetComponent<Image>().enabled = false;
		}
		butEnemy[currentPatrol].transform.Find("Image").GetComponent<Image>().enabled = true;
		if (obj.GetComponent<EnemyController>() != null) {
			obj.GetComponent<EnemyController>().typePatrolDefault = currentPatrol;
		}
	}

	/// <summary>
	/// Type 0 makes the camera static and zeroes its rotationObj; any other type sets staticDefault
	/// to false and leaves the rotation as it is.
	/// </summary>
	public void TypeCameraEnemy (int _typeCam) {
		cameraType = _typeCam;
		for (int i = 0; i < butCamera.Length; i++) {
			butCamera[i].transform.Find("Image").GetComponent<Image>().enabled = false;
		}
		butCamera[cameraType].transform.Find("Image").GetComponent<Image>().enabled = true;
		if (obj.GetComponent<CameraEnemy>() != null) {
			obj.GetComponent<CameraEnemy>().staticDefault = cameraType == 0 ? true : false;
			if (cameraType == 0) {
				obj.GetComponent<CameraEnemy>().rotationObj.localRotation = Quaternion.Euler(Vector3.zero);
			}
		}
	}

	/// <summary>
	/// Applies the same wall snap as Update's release branch to a given object, measuring from its
	/// parent's position. Distances are re-measured only in ChangeBase mode. The snap itself runs
	/// whenever _camera is set, using whatever distances the fields already hold.
	/// </summary>
	public void PosCameraStart (ObjectImgPosition imgObjPos) {
		if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && imgObjPos._camera) {
			RaycastHit hit;
			// Each ray direction is one of rayWall's world axes passed through this component's
			// TransformDirection.
			if (Physics.Raycast(imgObjPos.rayWall.position, transform.TransformDirection(imgObjPos.rayWall.forward), out hit, 2000, layerWall)) {
				if (hit.collider.gameObject.name == "Wall") {
					imgObjPos.posWhite = hit.point;
					Debug.DrawLine(imgObjPos.rayWall.position, hit.point, Color.white);
					white = (hit.point - imgObjPos.transform.parent.position).magnitude;
				} else {
					// 200 marks a hit that is not a wall, so that direction loses the nearest-wall
					// comparison unless the others are larger.
					white = 200;
				}
			}
			if (Physics.Raycast(imgObjPos.rayWall.position, transform.TransformDirection(-imgObjPos.rayWall.forward), out hit, 2000, layerWall)) {
				if (hit.collider.gameObject.name == "Wall") {
					imgObjPos.posGreen = hit.point;
					Debug.DrawLine(imgObjPos.rayWall.position, hit.point, Color.green);
					green = (hit.point - imgObjPos.transform.parent.position).magnitude;
				} else {
					green = 200;
				}
			}
			if (Physics.Raycast(imgObjPos.rayWall.position, transform.TransformDirection(imgObjPos.rayWall.right), out hit, 2000, layerWall)) {
				if (hit.collider.gameObject.name == "Wall") {
					imgObjPos.posBlue = hit.point;
					Debug.DrawLine(imgObjPos.rayWall.position, hit.point, Color.blue);
					blue = (hit.point - imgObjPos.transform.parent.position).magnitude;
				} else {
					blue = 200;
				}
			}
			if (Physics.Raycast(imgObjPos.rayWall.position, transform.TransformDirection(-imgObjPos.rayWall.right), out hit, 2000, layerWall)) {
				if (hit.collider.gameObject.name == "Wall") {
					imgObjPos.posRed = hit.point;
					Debug.DrawLine(imgObjPos.rayWall.position, hit.point, Color.red);
					red = (hit.point - imgObjPos.transform.parent.position).magnitude;
				} else {
					red = 200;
				}
			}
		}

		objTrans = null;

		if (imgObjPos._camera) {
			// The direction with the strictly smallest distance wins, and Y is set to 0. Example:
			// white 5, green 3, blue 8, red 10 gives the green branch, which turns the object 180°
			// and moves it to posGreen. With white = green = 3 and the other two larger, no branch
			// matches and nothing moves.
			if (white < green && white < red && white < blue) {
				imgObjPos.transform.parent.position = new Vector3(imgObjPos.posWhite.x, 0, imgObjPos.posWhite.z);
			} else if (white > green && green < red && green < blue) {
				imgObjPos.transform.parent.rotation = Quaternion.Euler(0, imgObjPos.transform.parent.eulerAngles.y + 180, 0);
				imgObjPos.transform.parent.position = new Vector3(imgObjPos.posGreen.x, 0, imgObjPos.posGreen.z);
			} else if (blue < red && blue < white && blue < green) {
				imgObjPos.transform.parent.rotation = Quaternion.Euler(0, imgObjPos.transform.parent.eulerAngles.y + 90, 0);
				imgObjPos.transform.parent.position = new Vector3(imgObjPos.posBlue.x, 0, imgObjPos.posBlue.z);
			} else if (red < blue && red < white && red < green) {
				imgObjPos.transform.parent.rotation = Quaternion.Euler(0, imgObjPos.transform.parent.eulerAngles.y - 90, 0);
				imgObjPos.transform.parent.position = new Vector3(imgObjPos.posRed.x, 0, imgObjPos.posRed.z);
			}
		}
	}

	/// <summary>
	/// Update works only while an object is selected and the move/rotate panel is open. The OK and
	/// save buttons follow imgObj.saved every frame.
	/// </summary>
	void Update () {
		if (obj != null && panel.activeSelf) {
			buttonOk.SetActive(imgObj.saved);
			buttonSave.SetActive(imgObj.saved);
			if (pos) {
				RaycastHit hit;
				// Wall distances are recomputed every frame in move mode, measured from
				// obj.position.
				if (ControlGame._typeGame == ControlGame.TypeGame.ChangeBase && imgObj._camera) {
					if (Physics.Raycast(imgObj.rayWall.position, transform.TransformDirection(imgObj.rayWall.forward), out hit, 2000, layerWall)) {
						if (hit.collider.gameObject.name == "Wall") {
							imgObj.posWhite = hit.point;
							Debug.DrawLine(imgObj.rayWall.position, hit.point, Color.white);
							white = (hit.point - obj.position).magnitude;
						} else {
							white = 200;
						}
					}
					if (Physics.Raycast(imgObj.rayWall.position, transform.TransformDirection(-imgObj.rayWall.forward), out hit, 2000, layerWall)) {
						if (hit.collider.gameObject.name == "Wall") {
							imgObj.posGreen = hit.point;
							Debug.DrawLine(imgObj.rayWall.position, hit.point, Color.green);
							green = (hit.point - obj.position).magnitude;
						} else {
							green = 200;
						}
					}
					if (Physics.Raycast(imgObj.rayWall.position, transform.TransformDirection(imgObj.rayWall.right), out hit, 2000, layerWall)) {
						if (hit.collider.gameObject.name == "Wall") {
							imgObj.posBlue = hit.point;
							Debug.DrawLine(imgObj.rayWall.position, hit.point, Color.blue);
							blue = (hit.point - obj.position).magnitude;
						} else {
							blue = 200;
						}
					}
					if (Physics.Raycast(imgObj.rayWall.position, transform.TransformDirection(-imgObj.rayWall.right), out hit, 2000, layerWall)) {
						if (hit.collider.gameObject.name == "Wall") {
							imgObj.posRed = hit.point;
							Debug.DrawLine(imgObj.rayWall.position, hit.point, Color.red );
							red = (hit.point - obj.position).magnitude;
						} else {
							red = 200;
						}
					}
				}

				// After a drag sets posCamera, releasing the mouse snaps a camera to its nearest
				// wall, using the same rules as PosCameraStart.
				if (Input.GetMouseButtonUp(0) && imgObj.posCamera) {
					objTrans = null;
					if (imgObj._camera) {
						if (white < green && white < red && white < blue) {
							obj.position = new Vector3(imgObj.posWhite.x, 0, imgObj.posWhite.z);
						} else if (white > green && green < red && green < blue) {
							obj.rotation = Quaternion.Euler(0, obj.eulerAngles.y + 180, 0);
							obj.position = new Vector3(imgObj.posGreen.x, 0, imgObj.posGreen.z);
						} else if (blue < red && blue < white && blue < green) {
							obj.rotation = Quaternion.Euler(0, obj.eulerAngles.y + 90, 0);
							obj.position = new Vector3(imgObj.posBlue.x, 0, imgObj.posBlue.z);
						} else if (red < blue && red < white && red < green) {
							obj.rotation = Quaternion.Euler(0, obj.eulerAngles.y - 90, 0);
							obj.position = new Vector3(imgObj.posRed.x, 0, imgObj.posRed.z);
						}
					}
					imgObj.posCamera = false;
				}

				// Dragging moves the object only if this press hit the selected object itself,
				// since objTrans must equal obj.
				if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 2000)) - Camera.main.transform.position, out hit, 2000, layer)) {
					objTrans = hit.collider.transform.parent;
				}
				if (Input.GetMouseButton(0)) {
					if (Physics.Raycast(Camera.main.transform.position, Camera.main.ScreenToWorldPoint(Input.mousePosition + new Vector3(0, 0, 2000)) - Camera.main.transform.position, out hit, 2000, layerPosition)) {
						// The hit point supplies X and Z only; Y is forced back to startY.
						// Example: a hit at (4, 0.1, 7) with startY 0.5 places the object at (4,
						// 0.5, 7).
						if (objTrans == obj && !pointDown && !saveObj) {
							obj.position = hit.point;
							obj.position = new Vector3(obj.position.x, startY, obj.position.z);
							imgObj.posCamera = true;
							FallowCamera.move = false;
						}
						// This runs whenever the held ray hits layerPosition, even if no movement
						// happened this frame.
						changed = true;
						if (buttonTest.activeSelf) {
							buttonTest.SetActive(false);
						}
					}
					if (imgObj.field != null) {
						imgObj.field.GetZone();
					}
					// floor
					if (Physics.Raycast(obj.position + obj.TransformDirection(new Vector3(0, 0.3f, 0.2f)), -obj.up, out hit, 2000, maskFloor)) {
						// The probe starts at local (0, 0.3, 0.2). A hit on anything not tagged
						// Floor turns the marker red and clears saved, which hides OK and save on
						// the next frame. A miss leaves the floor flag unchanged.
						if (hit.collider.gameObject.CompareTag("Floor")) {
							imgObj.floor = true;
						} else {
							imgObj.floor = false;
							imgObj.SetColor(imgObj._red);
							imgObj.saved = false;
						}
					}
				}
			} else {
				// Rotation is only about Y. In the editor, each frame adds the wheel delta in
				// degrees; on devices Calculate supplies the twist. changed is set even when the
				// delta is 0.
				float angle = 0;
                if (Application.isEditor) {
					angle = obj.eulerAngles.y + Input.mouseScrollDelta.y;
					// The camera is frozen only on frames where the wheel moved.
					FallowCamera.move = Input.mouseScrollDelta.y == 0 ? true : false;
				} else {
					angle = obj.eulerAngles.y + Calculate();
				}
				obj.rotation = Quaternion.Euler(0, angle, 0);
				changed = true;
				if (buttonTest.activeSelf) {
					buttonTest.SetActive(false);
				}
			}

			// Releasing the mouse always lets the camera move again, in either mode.
			if (Input.GetMouseButtonUp(0)) {
				FallowCamera.move = true;
			}
		}
	}

	/// <summary>
	/// Returns the negated two-finger twist in degrees, multiplied by π/2, or 0 unless exactly two
	/// touches exist and at least one moved. Example: the finger line goes from 350° to 10°,
	/// DeltaAngle gives 20, times 1.571 is about 31.4, and the method returns −31.4. Two touches
	/// also freeze FallowCamera.
	/// </summary>
	float Calculate () {
		pinchDistance = pinchDistanceDelta = 0f;
		turnAngle = turnAngleDelta = 0f;
		
		if (Input.touchCount == 2) {
			Touch touchZero = Input.touches[0];
			Touch touchOne = Input.touches[1];
			if (touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved) {
				// Pinch
				pinchDistance = Vector2.Distance(touchZero.position, touchOne.position);
				float prevPinchDistance = Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);
				pinchDistanceDelta = pinchDistance - prevPinchDistance;
				// With a threshold of 0, only an exactly zero change is dropped.
				if (Mathf.Abs(pinchDistanceDelta) > minPinchDistance) {
					pinchDistanceDelta *= pinchRatio;
				} else {
					pinchDistance = pinchDistanceDelta = 0f;
				}

				// Turn
				turnAngle = Angle(touchZero.position, touchOne.position);
				float prevTurnAngle = Angle(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);
				// DeltaAngle wraps across 0/360, so 350° to 10° counts as +20 rather than −340.
				turnAngleDelta = Mathf.DeltaAngle(prevTurnAngle, turnAngle);
				if (Mathf.Abs(turnAngleDelta) > minTurnAngle)  {
					turnAngleDelta *= pinchTurnRatio;
				} else {
					turnAngle = turnAngleDelta = 0f;
				}
			}
			FallowCamera.move = false;
		} else {
			FallowCamera.move = true;
		}
		
		return -turnAngleDelta;
	}

	/// <summary>
	/// Gives the counterclockwise angle from +X to the vector pos1→pos2, in the range [0, 360).
	/// With to = (1, 0), cross.z equals −from.y, so a downward vector folds into the upper half.
	/// Example: from (0, −1) gives Vector2.Angle 90, cross.z 1, and a result of 270.
	/// </summary>
	static float Angle (Vector2 pos1, Vector2 pos2) {
		Vector2 from = pos2 - pos1;
		Vector2 to = new Vector2(1, 0);
		float result = Vector2.Angle(from, to);
		Vector3 cross = Vector3.Cross(from, to);
		if (cross.z > 0) {
			result = 360f - result;
		}
		return result;
	}

	/// <summary>
	/// Treats each index from 0 to the member count minus 1 as a TypeShop value and skips the
	/// consumable types. Every counted type is compared with its "BM_" purchase count. Example:
	/// bought 5, 2 in scene, 0 in the warehouse gives 3 new warehouse entries. Bought 3, 2 in
	/// scene, 2 in the warehouse clears 1 entry. Scene objects beyond the purchase count are
	/// destroyed afterwards.
	/// </summary>
	public void CheckAllFurnitures () {
		for (int i = 0; i < System.Enum.GetNames(typeof(BlackMarcket.TypeShop)).Length; i++) {
			BlackMarcket.TypeShop typeShop = (BlackMarcket.TypeShop)System.Enum.ToObject(typeof(BlackMarcket.TypeShop), i);
			
			string typeShopString = typeShop.ToString();
			if (typeShopString == BlackMarcket.TypeShop.Grenade_Sound.ToString() ||
				typeShopString == BlackMarcket.TypeShop.Grenade_Scan.ToString() ||
				typeShopString == BlackMarcket.TypeShop.Grenade_Combat.ToString() ||
				typeShopString == BlackMarcket.TypeShop.Grenade_Electro.ToString() ||
				typeShopString == BlackMarcket.TypeShop.Anihilator.ToString() ||
				typeShopString == BlackMarcket.TypeShop.FirstAidKit.ToString() ||
				typeShopString == BlackMarcket.TypeShop.ShieldBase.ToString() ||
				typeShopString == BlackMarcket.TypeShop.FlashData.ToString() ||
				typeShopString == BlackMarcket.TypeShop.EnemyGun.ToString() ||
				typeShopString == BlackMarcket.TypeShop.DroneGun.ToString() ||
				typeShopString == BlackMarcket.TypeShop.Drone.ToString() ||
				typeShopString == BlackMarcket.TypeShop.Invisible.ToString()) {
					continue;
				}

			#region BM
			// For the two consoles, a stored value of 1 counts as bought. An entry is added only
			// when the console is absent from both the scene and the warehouse.
			if (PlayerSave.GetInt("BM_" + typeShopString, false) == 1) {
				if (BlackMarcket.TypeShop.ControlConsole.ToString() == typeShopString && ControlGame.instance.controlConsole == null && CreateFurniture.instance.CheckWarehouse(typeShopString) == 0) {
					CreateFurniture.instance.CreateWarehouse(typeShopString);
				}
			}

			if (PlayerSave.GetInt("BM_" + typeShopString, false) == 1) {
				if (BlackMarcket.TypeShop.CameraConsole.ToString() == typeShopString && ControlGame.instance.consoleCamera == null && CreateFurniture.instance.CheckWarehouse(typeShopString) == 0) {
					CreateFurniture.instance.CreateWarehouse(typeShopString);
				}
			}

			if (BlackMarcket.TypeShop.Camera.ToString() == typeShopString) {
				// The shortfall is re-evaluated on each loop test, but scene counts do not change
				// here, so the loop runs exactly "bought minus scene" times.
				if (ControlGame.instance.camEnemy.Count < PlayerSave.GetInt("BM_" + typeShopString, false) && CreateFurniture.instance.CheckWarehouse(typeShopString) < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.camEnemy.Count) {
					for (int j = 0; j < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.camEnemy.Count; j++) {
						CreateFurniture.instance.CreateWarehouse(typeShopString);
					}
				}
				// Excess is removed by blanking the key "TypeFurniture_" plus the suffix that
				// CheckWarehouseValue returns on each pass.
				if (CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.camEnemy.Count > PlayerSave.GetInt("BM_" + typeShopString, false)) {
					int c = CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.camEnemy.Count - PlayerSave.GetInt("BM_" + typeShopString, false);
					for (int j = 0; j < c; j++) {
						PlayerSave.SetString("TypeFurniture_" + CreateFurniture.instance.CheckWarehouseValue(typeShopString), string.Empty, false);
					}
				}
			}
			if (BlackMarcket.TypeShop.Server.ToString() == typeShopString) {
				if (ControlGame.instance.server.Count < PlayerSave.GetInt("BM_" + typeShopString, false) && CreateFurniture.instance.CheckWarehouse(typeShopString) < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.server.Count) {
					for (int j = 0; j < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.server.Count; j++) {
						CreateFurniture.instance.CreateWarehouse(typeShopString);
					}
				}
				if (CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.server.Count > PlayerSave.GetInt("BM_" + typeShopString, false)) {
					int c = CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.server.Count - PlayerSave.GetInt("BM_" + typeShopString, false);
					for (int j = 0; j < c; j++) {
						PlayerSave.SetString("TypeFurniture_" + CreateFurniture.instance.CheckWarehouseValue(typeShopString), string.Empty, false);
					}
				}
			}
			if (BlackMarcket.TypeShop.Turret.ToString() == typeShopString) {
				if (ControlGame.instance.turret.Count < PlayerSave.GetInt("BM_" + typeShopString, false) && CreateFurniture.instance.CheckWarehouse(typeShopString) < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.turret.Count) {
					for (int j = 0; j < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.turret.Count; j++) {
						CreateFurniture.instance.CreateWarehouse(typeShopString);
					}
				}
				if (CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.turret.Count > PlayerSave.GetInt("BM_" + typeShopString, false)) {
					int c = CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.turret.Count - PlayerSave.GetInt("BM_" + typeShopString, false);
					for (int j = 0; j < c; j++) {
						PlayerSave.SetString("TypeFurniture_" + CreateFurniture.instance.CheckWarehouseValue(typeShopString), string.Empty, false);
					}
				}
			}
			if (BlackMarcket.TypeShop.Velcro.ToString() == typeShopString) {
				if (ControlGame.instance.velcro.Count < PlayerSave.GetInt("BM_" + typeShopString, false) && CreateFurniture.instance.CheckWarehouse(typeShopString) < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.velcro.Count) {
					for (int j = 0; j < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.velcro.Count; j++) {
						CreateFurniture.instance.CreateWarehouse(typeShopString);
					}
				}
				if (CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.velcro.Count > PlayerSave.GetInt("BM_" + typeShopString, false)) {
					int c = CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.velcro.Count - PlayerSave.GetInt("BM_" + typeShopString, false);
					for (int j = 0; j < c; j++) {
						PlayerSave.SetString("TypeFurniture_" + CreateFurniture.instance.CheckWarehouseValue(typeShopString), string.Empty, false);
					}
				}
			}
			if (BlackMarcket.TypeShop.Pillar.ToString() == typeShopString) {
				if (ControlGame.instance.pillar.Count < PlayerSave.GetInt("BM_" + typeShopString, false) && CreateFurniture.instance.CheckWarehouse(typeShopString) < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.pillar.Count) {
					for (int j = 0; j < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.pillar.Count; j++) {
						CreateFurniture.instance.CreateWarehouse(typeShopString);
					}
				}
				if (CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.pillar.Count > PlayerSave.GetInt("BM_" + typeShopString, false)) {
					int c = CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.pillar.Count - PlayerSave.GetInt("BM_" + typeShopString, false);
					for (int j = 0; j < c; j++) {
						PlayerSave.SetString("TypeFurniture_" + CreateFurniture.instance.CheckWarehouseValue(typeShopString), string.Empty, false);
					}
				}
			}
			if (BlackMarcket.TypeShop.Generator.ToString() == typeShopString) {
				if (ControlGame.instance.generator.Count < PlayerSave.GetInt("BM_" + typeShopString, false) && CreateFurniture.instance.CheckWarehouse(typeShopString) < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.generator.Count) {
					for (int j = 0; j < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.generator.Count; j++) {
						CreateFurniture.instance.CreateWarehouse(typeShopString);
					}
				}
				if (CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.generator.Count > PlayerSave.GetInt("BM_" + typeShopString, false)) {
					int c = CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.generator.Count - PlayerSave.GetInt("BM_" + typeShopString, false);
					for (int j = 0; j < c; j++) {
						PlayerSave.SetString("TypeFurniture_" + CreateFurniture.instance.CheckWarehouseValue(typeShopString), string.Empty, false);
					}
				}
			}

			if (BlackMarcket.TypeShop.Laser.ToString() == typeShopString) {
				if (ControlGame.instance.laser.Count < PlayerSave.GetInt("BM_" + typeShopString, false) && CreateFurniture.instance.CheckWarehouse(typeShopString) < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.laser.Count) {
					for (int j = 0; j < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.laser.Count; j++) {
						CreateFurniture.instance.CreateWarehouse(typeShopString);
					}
				}
				if (CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.laser.Count > PlayerSave.GetInt("BM_" + typeShopString, false)) {
					int c = CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.laser.Count - PlayerSave.GetInt("BM_" + typeShopString, false);
					for (int j = 0; j < c; j++) {
						PlayerSave.SetString("TypeFurniture_" + CreateFurniture.instance.CheckWarehouseValue(typeShopString), string.Empty, false);
					}
				}
			}
			if (BlackMarcket.TypeShop.Enemy.ToString() == typeShopString) {
				if (ControlGame.instance.enemyController.Count < PlayerSave.GetInt("BM_" + typeShopString, false) && CreateFurniture.instance.CheckWarehouse(typeShopString) < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.enemyController.Count) {
					for (int j = 0; j < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.enemyController.Count; j++) {
						CreateFurniture.instance.CreateWarehouse(typeShopString);
					}
				}
				if (CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.enemyController.Count > PlayerSave.GetInt("BM_" + typeShopString, false)) {
					int c = CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.enemyController.Count - PlayerSave.GetInt("BM_" + typeShopString, false);
					for (int j = 0; j < c; j++) {
						PlayerSave.SetString("TypeFurniture_" + CreateFurniture.instance.CheckWarehouseValue(typeShopString), string.Empty, false);
					}
				}
			}
			if (BlackMarcket.TypeShop.Barrel_Explosion.ToString() == typeShopString) {
				if (ControlGame.instance.barrel.Count < PlayerSave.GetInt("BM_" + typeShopString, false) && CreateFurniture.instance.CheckWarehouse(typeShopString) < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.barrel.Count) {
					for (int j = 0; j < PlayerSave.GetInt("BM_" + typeShopString, false) - ControlGame.instance.barrel.Count; j++) {
						CreateFurniture.instance.CreateWarehouse(typeShopString);
					}
				}
				if (CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.barrel.Count > PlayerSave.GetInt("BM_" + typeShopString, false)) {
					int c = CreateFurniture.instance.CheckWarehouse(typeShopString) + ControlGame.instance.barrel.Count - PlayerSave.GetInt("BM_" + typeShopString, false);
					for (int j = 0; j < c; j++) {
						PlayerSave.SetString("TypeFurniture_" + CreateFurniture.instance.CheckWarehouseValue(typeShopString), string.Empty, false);
					}
				}
			}
			#endregion
		}

		// Scene objects over the purchase count are destroyed from the front of each list.
		// RemoveAt(0) shifts the next one to index 0. Example: 4 servers with 2 bought destroys
		// the first two.
		if (ControlGame.instance.server.Count > PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Server.ToString(), false)) {
			int c = ControlGame.instance.server.Count - PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Server.ToString(), false);
			for (int i = 0; i < c; i++) {
				Destroy(ControlGame.instance.server[0].gameObject);
				ControlGame.instance.server.RemoveAt(0);
			}
		}

		if (ControlGame.instance.barrel.Count > PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Barrel_Explosion.ToString(), false)) {
			int c = ControlGame.instance.barrel.Count - PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Barrel_Explosion.ToString(), false);
			for (int i = 0; i < c; i++) {
				Destroy(ControlGame.instance.barrel[0].gameObject);
				ControlGame.instance.barrel.RemoveAt(0);
			}
		}

		if (ControlGame.instance.camEnemy.Count > PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Camera.ToString(), false)) {
			int c = ControlGame.instance.camEnemy.Count - PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Camera.ToString(), false);
			for (int i = 0; i < c; i++) {
				Destroy(ControlGame.instance.camEnemy[0].gameObject);
				ControlGame.instance.camEnemy.RemoveAt(0);
			}
		}

		if (ControlGame.instance.laser.Count > PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Laser.ToString(), false)) {
			int c = ControlGame.instance.laser.Count - PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Laser.ToString(), false);
			for (int i = 0; i < c; i++) {
				Destroy(ControlGame.instance.laser[0].gameObject);
				ControlGame.instance.laser.RemoveAt(0);
			}
		}

		if (ControlGame.instance.pillar.Count > PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Pillar.ToString(), false)) {
			int c = ControlGame.instance.pillar.Count - PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Pillar.ToString(), false);
			for (int i = 0; i < c; i++) {
				Destroy(ControlGame.instance.pillar[0].gameObject);
				ControlGame.instance.pillar.RemoveAt(0);
			}
		}

		if (ControlGame.instance.velcro.Count > PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Velcro.ToString(), false)) {
			int c = ControlGame.instance.velcro.Count - PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Velcro.ToString(), false);
			for (int i = 0; i < c; i++) {
				Destroy(ControlGame.instance.velcro[0].gameObject);
				ControlGame.instance.velcro.RemoveAt(0);
			}
		}

		if (ControlGame.instance.generator.Count > PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Generator.ToString(), false)) {
			int c = ControlGame.instance.generator.Count - PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Generator.ToString(), false);
			for (int i = 0; i < c; i++) {
				Destroy(ControlGame.instance.generator[0].gameObject);
				ControlGame.instance.generator.RemoveAt(0);
			}
		}

		if (ControlGame.instance.turret.Count > PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Turret.ToString(), false)) {
			int c = ControlGame.instance.turret.Count - PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Turret.ToString(), false);
			for (int i = 0; i < c; i++) {
				Destroy(ControlGame.instance.turret[0].gameObject);
				ControlGame.instance.turret.RemoveAt(0);
			}
		}

		if (ControlGame.instance.enemyController.Count > PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Enemy.ToString(), false)) {
			int c = ControlGame.instance.enemyController.Count - PlayerSave.GetInt("BM_" + BlackMarcket.TypeShop.Enemy.ToString(), false);
			for (int i = 0; i < c; i++) {
				Destroy(ControlGame.instance.enemyController[0].gameObject);
				ControlGame.instance.enemyController.RemoveAt(0);
			}
		}
	}
}
