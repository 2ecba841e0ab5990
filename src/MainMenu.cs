/*
 * Routes the main menu's buttons. It opens and closes panels while toggling FallowCamera.move,
 * switches feature and inventory tabs, and keeps one preview model loaded from Resources under one
 * of the parent anchors. Tab handlers re-enable every button in their group and then disable the
 * chosen one, so the pressed tab reads as selected. Most panels and data come from singletons such
 * as UIMenu, ControlGame and ImprovementPlayer, which must exist before these handlers run. It
 * also starts scene loads through the "load" scene, routes help, chat, alliance and cloud-save
 * actions, and turns the main camera off after a delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public static MainMenu instance;
    private GameObject objUI;
    [SerializeField]
    private Transform[] parent;
    [SerializeField]
    private GameObject quit;
    public Inventary inventary;
    [SerializeField]
    private InventoryArray[] arrayInventary;
    [SerializeField]
    private InventoryArray[] arrayInventaryPlayer;
    public GameObject[] butFlash;

    [SerializeField]
    private GameObject[] imgLoad;

    private int subtitle;

    [SerializeField]
    private GameObject roomEditor;
    private Camera _cam;
    private bool dontCamera;
    private Coroutine camSet;

    private void Awake()
    {
        instance = this;
        LoadGame.load = false;
    }
    private void Start()
    {
        _cam = Camera.main; 
    }
    /// <summary>
    /// OpenPanel and PanelOpen behave the same: both show the panel and set FallowCamera.move to
    /// false.
    /// </summary>
    public void OpenPanel(GameObject obj)
    {
        obj.SetActive(true);
        CameraButton(false);
    }
    public void ClosePanel(AnimationMenu obj)
    {
        obj.Close();
        CameraButton(true);
    }
    public void PanelOpen(GameObject obj)
    {
        obj.SetActive(true);
        CameraButton(false);
    }
    /// <summary>
    /// Unlike ClosePanel, this leaves FallowCamera.move unchanged.
    /// </summary>
    public void PanelClose(GameObject obj)
    {
        obj.SetActive(false);
    }

    public void ShopButtons(int index)
    {
        for (int i = 0; i < UIMenu.instance.shopButtons.Length; i++)
        {
            UIMenu.instance.shopButtons[i].interactable = true;
        }
        UIMenu.instance.shopButtons[index].interactable = false;
    }

    public void CharacterButtons(int index)
    {
        for (int i = 0; i < UIMenu.instance.featuresSelectPlayer.Length; i++)
        {
            UIMenu.instance.featuresSelectPlayer[i].interactable = true;
        }
        UIMenu.instance.featuresSelectPlayer[index].interactable = false;
        ImprovementPlayer.instance.SetFeatures(index);
        // Indices 10 to 14 pick a grenade option, with 11 and 12 sharing option 1; indices 20 and
        // 21 pick a furniture option. Other indices only change the selected feature.
        if (index == 10)
            UIMenu.instance.GrenadeActive(0);
        if (index == 11 || index == 12)
            UIMenu.instance.GrenadeActive(1);
        if (index == 13)
            UIMenu.instance.GrenadeActive(2);
        if (index == 14)
            UIMenu.instance.GrenadeActive(3);
        if (index == 20)
            UIMenu.instance.FurnitureActive(1);
        if (index == 21)
            UIMenu.instance.FurnitureActive(2);
    }
    public void CharacterAllTrue()
    {
        for (int i = 0; i < UIMenu.instance.featuresSelectPlayer.Length; i++)
        {
            UIMenu.instance.featuresSelectPlayer[i].interactable = true;
        }
    }

    public void GetAllData()
    {
        NetworkAsync.Profile.ProfilePlayer.GetAllData();
    }
    private void SetImgLoad(bool value)
    {
        for (int i = 0; i < imgLoad.Length; i++)
        {
            imgLoad[i].SetActive(value);
        }
    }
    /// <summary>
    /// The if on 0 is separate from the else-if chain, so index 0 also reaches the final else and
    /// activates the features panel.
    /// </summary>
    public void FeaturesButtons(int index)
    {
        for (int i = 0; i < UIMenu.instance.featuresButtons.Length; i++)
        {
            UIMenu.instance.featuresButtons[i].interactable = true;
        }
        UIMenu.instance.featuresButtons[index].interactable = false;
        ImprovementPlayer.instance.SetPanel(index);
        SetImgLoad(false);
        if (index == 0)
        {
            LoadObjUI("PlayerUI", 0);
        }
        // Each branch loads the model named for the feature into its own parent slot, for example
        // "EnemyUI" under parent[8] for index 4. The features panel is shown only when the scene
        // holds such objects.
        if (index == 1)
        {
            // Inside this branch index == 1 is always true, so both calls depend only on
            // DroneInGame being 1.
            UIMenu.instance.ActiveDronePanel(index == 1 && PlayerSave.GetInt("DroneInGame") == 1);
            UIMenu.instance.PanelFeaturesActive(index == 1 && PlayerSave.GetInt("DroneInGame") == 1);
            LoadObjUI("DroneUI", 1);
        }
        else if (index == 4)
        {
            UIMenu.instance.PanelFeaturesActive(ControlGame.instance.enemyController.Count != 0);
            LoadObjUI("EnemyUI", 8);
        }
        else if (index == 5)
        {
            UIMenu.instance.PanelFeaturesActive(ControlGame.instance.turret.Count != 0);
            LoadObjUI("TurretUI", 9);
        }
        else if (index == 6)
        {
            UIMenu.instance.PanelFeaturesActive(ControlGame.instance.laser.Count != 0);
            LoadObjUI("SideLaserUI", 10);
        }
        else if (index == 7)
        {
            UIMenu.instance.PanelFeaturesActive(ControlGame.instance.camEnemy.Count != 0);
            LoadObjUI("CameraUI", 11);
        }
        else if (index == 8)
        {
            UIMenu.instance.PanelFeaturesActive(ControlGame.instance.controlConsole);
            UIMenu.instance.SetFurniture(0, ControlGame.instance.controlConsole);
            // With create false, LoadObjUI only destroys the current model, so no preview appears
            // when there is no console.
            LoadObjUI("ControlConsoleUI", 3, ControlGame.instance.controlConsole != null);
        }
        else if (index == 9)
        {
            UIMenu.instance.PanelFeaturesActive(ControlGame.instance.generator.Count > 0);
            UIMenu.instance.SetFurniture(1, ControlGame.instance.generator.Count > 0);
            LoadObjUI("GeneratorUI", 6, ControlGame.instance.generator.Count > 0);
        }
        else if (index == 10)
        {
            // Teleport always shows its panel and model, whatever the scene holds.
            UIMenu.instance.PanelFeaturesActive(true);
            LoadObjUI("TeleportUI", 7);
            UIMenu.instance.SetFurniture(-1, true);
        }
        else if (index == 11)
            {
            // The panel needs both servers and a camera console, while the model needs only the
            // console.
            UIMenu.instance.PanelFeaturesActive(ControlGame.instance.server.Count > 0 && ControlGame.instance.consoleCamera != null);
            LoadObjUI("CameraConsoleUI", 4, ControlGame.instance.consoleCamera != null);
            UIMenu.instance.SetFurniture(-1, true);
        }
        else if (index == 12)
        {
            UIMenu.instance.PanelFeaturesActive(ControlGame.instance.velcro.Count > 0);
            LoadObjUI("VelcroUI", 13, ControlGame.instance.velcro.Count > 0);
        }
        else
        {
            UIMenu.instance.PanelFeaturesActive(true);
        }
    }
    private IEnumerator _LoadObj(string _nameObj, int _parent)
    {
        yield return new WaitForSeconds(0.0001f);
        SetImgLoad(false);
    }
    /// <summary>
    /// The stat view reuses the player model, under parent slot 12.
    /// </summary>
    public void OpenStat()
    {
        LoadObjUI("PlayerUI", 12);
    }
    public void LoadObjUI(string _nameObj, int _parent, bool create = true)
    {
        // The previous model is destroyed first, so this component holds at most one preview.
        DestroyUIObj();
        if (create)
            objUI = Instantiate(Resources.Load("UI/ModelUI/" + _nameObj), parent[_parent].position, parent[_parent].rotation,
                parent[_parent]) as GameObject;
    }
    public void DestroyUIObj()
    {
        if (objUI != null)
            Destroy(objUI);
    }
    public void OpenFurniture()
    {
        // Buttons 17 to 19 need the control console, 20 the camera console, 21 a server, and 22
        // and 23 a generator.
        UIMenu.instance.featuresSelectPlayer[17].gameObject.SetActive(ControlGame.instance.controlConsole != null);
        UIMenu.instance.featuresSelectPlayer[18].gameObject.SetActive(ControlGame.instance.controlConsole != null);
        UIMenu.instance.featuresSelectPlayer[19].gameObject.SetActive(ControlGame.instance.controlConsole != null);
        UIMenu.instance.featuresSelectPlayer[20].gameObject.SetActive(ControlGame.instance.consoleCamera != null);
        UIMenu.instance.featuresSelectPlayer[21].gameObject.SetActive(ControlGame.instance.server.Count != 0);
        UIMenu.instance.featuresSelectPlayer[22].gameObject.SetActive(ControlGame.instance.generator.Count != 0);
        UIMenu.instance.featuresSelectPlayer[23].gameObject.SetActive(ControlGame.instance.generator.Count != 0);
    }
    public void EnemyInScene()
    {
        UIMenu.instance.ActiveEnemyPanel(ControlGame.instance.enemyController.Count > 0,
            ControlGame.instance.turret.Count > 0,
            ControlGame.instance.laser.Count > 0,
            ControlGame.instance.camEnemy.Count > 0,
            ControlGame.instance.velcro.Count > 0);
    }
    public void CameraButton(bool _open)
    {
        FallowCamera.move = _open;
    }
    public void OpenHelp()
    {
        Help.instance.Open();
        UnityEngine.Analytics.Analytics.CustomEvent("Open Help from setting", new Dictionary<string, object>());
    }
    public void OpenHelpSubTitle(int value)
    {
        // The stored subtitle is used by OpenHelpTitle, so the subtitle button must be pressed
        // first.
        subtitle = value;
    }
    public void OpenHelpTitle(int value)
    {
        Help.instance.OpenTitleMenu(subtitle, value);
        UnityEngine.Analytics.Analytics.CustomEvent("Open Help from game", new Dictionary<string, object>());
    }
    public void OpenChat()
    {
        NetworkAsync.Chat.ChatControl.instance.Open();
    }
    public void OpenAlliance()
    {
        NetworkAsync.Alliance.AllianceControll.instance.OpenAlliance(true);
        // Without an alliance ID, the extra alliance panel is hidden after opening.
        if (PlayerSave.GetString("PlayerAllianceID") == string.Empty)
            NetworkAsync.Alliance.AllianceUI.instatnce.panelMoreAlliance.SetActive(false);
    }
    public void StartScene(string _name, ControlGame.TypeGame _type)
    {
        // The game type and scene name are stored in static fields before the "load" scene starts
        // loading, so they are already set when it runs.
        ControlGame._typeGame = _type;
        LoadScene.nameLoad = _name;
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("load");
    }
    public void ChangeBase()
    {
        PositionObject.instance.Change();
        PositionObject.instance.buttonClose.SetActive(true);
    }
    private void Update()
    {
        // Escape only shows the quit panel; nothing here quits.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            quit.SetActive(true);
        }
    }
    public void RestoreSave()
    {
        UnityEngine.Analytics.Analytics.CustomEvent("Restore save", new Dictionary<string, object>());
        // The restore runs only through OkRestore, after the player confirms.
        UIMenu.PanelOk(LocalizationManager.GetWord("YouAreRestore"), false, OkRestore, UIMenu.OkPanelClose, LocalizationManager.GetWord("Restore"));
    }
    public void OkRestore()
    {
        PlayerSaveCloud.LoadCloud(PlayerSave.GetString("PlayerID"));
    }
    
    public void RestartGame()
    {
        PlayerSaveCloud.CloudSaveFile();
    }
    public void PlayButton()
    {
        AudioManager.Play("Button");
    }

    public void OpenInventary(int value)
    {
        for (int i = 0; i < arrayInventary.Length; i++)
        {
            arrayInventary[i].gameObject.SetActive(false);
        }
        // The shared parent of the box arrays is shown, then only the chosen array, which becomes
        // the inventory's active box.
        arrayInventary[0].gameObject.transform.parent.gameObject.SetActive(true);
        arrayInventary[value].gameObject.SetActive(true);
        inventary.SetArrayBox(arrayInventary[value]);
        UIMenu.instance.OpenInventary();
        for (int i = 0; i < butFlash.Length; i++)
        {
            butFlash[i].SetActive(false);
        }
        // Tab 2 rebuilds the history list and refreshes the LockedInfo panel, and only that tab
        // shows the second flash button.
        if (value == 2)
        {
            LockedInfo.instance.ClearObjs();
            LockedInfo.instance.UpdateLockedFlash();
            LockedInfo.instance.Open();
        }
        butFlash[1].SetActive(value == 2);

    }

    public void SetInventaryArray(int value)
    {
        inventary.SetArrayBox(arrayInventary[value]);
    }

    public void CloseInventary()
    {
        inventary.SetSelectDefault();
        // The room check runs only while the room editor is open.
        if (roomEditor.activeSelf)
            BaseEditor.instance.CheckRoom();

        FindEnemy.instance.GetDataPlayer();
    }

    public void OpenInventaryPlayer(int value)
    {
        for (int i = 0; i < arrayInventaryPlayer.Length; i++)
        {
            arrayInventaryPlayer[i].gameObject.SetActive(false);
        }
        // Value 2 opens the alliance bank: it reuses player array 1 and box array 0, closes the
        // alliance control panel, and hides all box arrays and their parent.
        if (value != 2)
        {
            arrayInventaryPlayer[value].gameObject.SetActive(true);
            inventary.SetArrayPlayer(arrayInventaryPlayer[value]);
        }
        else
        {
            inventary.SetArrayBox(arrayInventary[0]);
            arrayInventaryPlayer[value - 1].gameObject.SetActive(true);
            inventary.SetArrayPlayer(arrayInventaryPlayer[value - 1]);
            UIMenu.instance.OpenInventary();
            NetworkAsync.Alliance.AllianceControll.instance.Close(NetworkAsync.Alliance.AllianceControll.instance.transform.Find("PanelControllAlliance").gameObject.GetComponent<AnimationMenu>());

            for (int i = 0; i < arrayInventary.Length; i++)
            {
                arrayInventary[i].gameObject.SetActive(false);
            }
            arrayInventary[0].gameObject.transform.parent.gameObject.SetActive(false);
            AllianceBank.instance.Open(inventary);
        }
        // The bank's panel mode is set on every call and is on only for value 2.
        AllianceBank.instance.SetPanel(value == 2);
    }
    public void DontOpenCamera(bool value)
    {
        dontCamera = value;
    }
    public void SetCamera(bool value)
    {
        // Turning the camera off waits 0.5 seconds in _CamSet. Turning it on is immediate unless
        // DontOpenCamera(true) was called, and it also stops a pending turn-off so that turn-off
        // cannot disable the camera afterwards.
        if (!value)
        {
            camSet = StartCoroutine(_CamSet());
        }
        else if (!dontCamera)
        {
            if (camSet != null)
                StopCoroutine(camSet);
            _cam.enabled = value;
        }
    }
    private IEnumerator _CamSet()
    {
        yield return new WaitForSeconds(0.5f);
        _cam.enabled = false;
    }
}
