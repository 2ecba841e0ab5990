/*
 * Lists the furniture held in saved warehouse slots ("TypeFurniture_" plus slot number), lets the
 * player pick one, shows it as a rotatable ghost in front of the camera, and installs it into the
 * scene. Open rebuilds the button list over many frames. Use records the chosen slot and type and
 * spawns the ghost. Update turns the ghost and checks the ground under it. Install raycasts again
 * and, on a valid hit, spawns the real object, removes its button and empties the slot a frame
 * later. Take removes a selected scene object from ControlGame's lists and destroys it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class CreateFurniture : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so other scripts reach the panel through this static and the last instance to
    /// wake is the one they get.
    /// </summary>
    public static CreateFurniture instance;
    /// <summary>
    /// Slot count scanned by every loop over "TypeFurniture_i" here (slots 0 to 99), and the length
    /// of buttonObj; a slot outside this range is never read.
    /// </summary>
    public static int maxWarehouse = 100;
    [SerializeField] private Transform parent;
    [SerializeField] private ScrollRect scroll;
    [SerializeField] private GameObject imgLoad;
    /// <summary>
    /// Indexed by save slot, not by position in the list, so buttonObj[i] is the button for slot i
    /// and slots without a button stay null.
    /// </summary>
    private ButCreateFurniture[] buttonObj;

    [SerializeField] private LayerMask layerCreate;
    [SerializeField] private LayerMask layerFloor;
    [SerializeField] private LayerMask layerWall;
    /// <summary>
    /// Slot chosen in Use; CreateGhost, SetObject and BoxPos read the slot's type name through it.
    /// </summary>
    private int index;

    [SerializeField] private GameObject imgNew;
    private bool changed = false;
    [SerializeField] private GameObject badPlace;
    [SerializeField] private GameObject butInstal;
    private BlackMarcket.TypeShop type;
    /// <summary>
    /// Created once and parented to the FallowCamera object, so the ghost moves with the camera.
    /// </summary>
    private GameObject parentGhost;
    private GameObject ghost;
    private ObjectImgPosition ghostImg;
    [SerializeField] private LayerMask layerShadow;
    /// <summary>
    /// Set by Use; while it is true and no ghost exists, Update calls CreateGhost every frame, for
    /// example when the camera was not aimed at the floor at first. CreateGhost clears it once a
    /// ghost is made.
    /// </summary>
    private bool create;
    private GameObject butPrefab;
    /// <summary>
    /// Set half a second after a Server is placed.
    /// </summary>
    [HideInInspector] public bool openMinig;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Icon prefab per type name, so Resources.Load runs once per type however many buttons share
    /// it.
    /// </summary>
    private Dictionary<string, GameObject> imgButtons = new Dictionary<string, GameObject>();
    private void Start()
    {
        // Allocated here, so Open and CheckWarehouseButton depend on Start having run first.
        buttonObj = new ButCreateFurniture[maxWarehouse];
        badPlace.GetComponent<Text>().text = LocalizationManager.GetWord("Change_BadPlace");
        CheckNew();
    }

    public void CheckNew()
    {
    }


    /// <summary>
    /// Shows the loading image and hides the list while buttons are built, and the reverse
    /// afterwards.
    /// </summary>
    private void ImageLoad(bool value)
    {
        imgLoad.SetActive(value);
        this.parent.gameObject.SetActive(!value);
    }

    public void Open()
    {
        PositionObject.instance.CheckAllFurnitures();
        StartCoroutine(_Open());
    }

    IEnumerator _Scroll()
    {
        // Waits for the end of the frame so the layout already holds the new buttons before the
        // list is scrolled to its left edge.
        yield return new WaitForEndOfFrame();
        scroll.horizontalNormalizedPosition = 0;
    }

    IEnumerator _Open()
    {
        ImageLoad(true);
        butInstal.SetActive(false);

        if(butPrefab == null)
        {
            butPrefab = (GameObject)Resources.Load("UI/CreateFurniture/ButCreate");
        }

        Analytics.CustomEvent("Open create furniture for base", new Dictionary<string, object>());

        changed = false;
        // Destroy is deferred, so the wait below is needed: only after it do the old entries
        // compare equal to null, and CheckWarehouseButton stops counting them.
        for (int i = 0; i < buttonObj.Length; i++)
        {
            if (buttonObj[i] != null)
            {
                Destroy(buttonObj[i].gameObject);
            }
        }
        yield return new WaitForEndOfFrame();
        // Yields one frame per slot, so a full rebuild takes maxWarehouse frames with the loading
        // image shown.
        for (int i = 0; i < maxWarehouse; i++)
        {
            if (PlayerSave.GetString("TypeFurniture_" + i, false) != string.Empty)
            {
                // The two consoles get a button only while none is shown for that type and the
                // matching console is absent from the scene.
                if(PlayerSave.GetString("TypeFurniture_" + i, false) == BlackMarcket.TypeShop.CameraConsole.ToString() || PlayerSave.GetString("TypeFurniture_" + i, false) == BlackMarcket.TypeShop.ControlConsole.ToString())
                {
                    if (PlayerSave.GetString("TypeFurniture_" + i, false) == BlackMarcket.TypeShop.ControlConsole.ToString() && CheckWarehouseButton(PlayerSave.GetString("TypeFurniture_" + i, false)) == 0 && ControlGame.instance.controlConsole == null)
                    {
                        CreateButton(i, butPrefab);
                    }
                    if(PlayerSave.GetString("TypeFurniture_" + i, false) == BlackMarcket.TypeShop.CameraConsole.ToString() && CheckWarehouseButton(PlayerSave.GetString("TypeFurniture_" + i, false)) == 0 && ControlGame.instance.consoleCamera == null)
                    {
                        CreateButton(i, butPrefab);
                    }
                }
                else
                {
                    if(PlayerSave.GetString("TypeFurniture_" + i, false) == "Server")
                    {
                        print("Server: " + i);
                    }

                    // A type gets buttons only while its button count is below its "BM_" value.
                    // Example: with "BM_Turret" at 2 and three slots holding "Turret", the first
                    // two slots get buttons and the third does not.
                    if (CheckWarehouseButton(PlayerSave.GetString("TypeFurniture_" + i, false)) < PlayerSave.GetInt("BM_" + PlayerSave.GetString("TypeFurniture_" + i, false), false))
                    {
                        CreateButton(i, butPrefab);
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }

        ImageLoad(false);
        StartCoroutine(_Scroll());
    }

    /// <summary>
    /// Makes a button under the list parent, adds the type's icon as a child, and registers the
    /// button at buttonObj[i]. The button is named after the type name, which CheckWarehouseButton
    /// and Use compare against. Enum.Parse throws if the saved name is not a TypeShop member.
    /// </summary>
    private void CreateButton(int i, GameObject _prefab)
    {
        GameObject but = Instantiate(_prefab, parent);

        if (!imgButtons.ContainsKey(PlayerSave.GetString("TypeFurniture_" + i, false)))
        {
            imgButtons.Add(PlayerSave.GetString("TypeFurniture_" + i, false), (GameObject)Resources.Load("UI/CreateFurniture/" + PlayerSave.GetString("TypeFurniture_" + i, false)));
        }

        GameObject photo = Instantiate(imgButtons[PlayerSave.GetString("TypeFurniture_" + i, false)], but.transform);
        
        buttonObj[i] = but.GetComponent<ButCreateFurniture>();
        buttonObj[i].gameObject.name = PlayerSave.GetString("TypeFurniture_" + i, false);
        buttonObj[i].SetValue(i, (BlackMarcket.TypeShop)System.Enum.Parse(typeof(BlackMarcket.TypeShop), PlayerSave.GetString("TypeFurniture_" + i, false)));
    }

    public void DeleteButton(int value)
    {

    }

    /// <summary>
    /// Writes nameType into the first empty slot only. If all slots are full, nothing is written,
    /// but Save still runs.
    /// </summary>
    public void CreateWarehouse(string nameType)
    {
        bool once = true;
        for (int i = 0; i < CreateFurniture.maxWarehouse; i++)
        {
            if (PlayerSave.GetString("TypeFurniture_" + i, false) == string.Empty && once)
            {
                PlayerSave.SetString("TypeFurniture_" + i, nameType, false);
                once = false;
            }
        }

        PlayerSave.Save();
    }

    /// <summary>
    /// Counts saved slots holding nameType, whether or not they have buttons.
    /// </summary>
    public int CheckWarehouse(string nameType)
    {
        int count = 0;
        for (int i = 0; i < CreateFurniture.maxWarehouse; i++)
        {
            if (PlayerSave.GetString("TypeFurniture_" + i, false) == nameType)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts live buttons by name, so it depends on CreateButton naming each button after its
    /// type.
    /// </summary>
    public int CheckWarehouseButton(string nameType)
    {
        int count = 0;
        for (int i = 0; i < buttonObj.Length; i++)
        {
            if (buttonObj[i] != null && buttonObj[i].gameObject.name == nameType)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the last slot holding nameType. It returns 0 when no slot does, which looks the same
    /// as a match in slot 0.
    /// </summary>
    public int CheckWarehouseValue(string nameType)
    {
        int slot = 0;
        for (int i = 0; i < CreateFurniture.maxWarehouse; i++)
        {
            if (PlayerSave.GetString("TypeFurniture_" + i, false) == nameType)
            {
                slot = i;
            }
        }
        return slot;
    }

    public void Take()
    {
        if (PositionObject.instance.obj != null)
        {
            if (PositionObject.instance.obj.name == "Server")
            {                
                ControlGame.instance.server.Remove(PositionObject.instance.obj.GetComponent<ServerEnemy>());
            }
            // Every other kind leaves its list too, so the warehouse counts the taken object at once.
            ControlGame.instance.enemyController.Remove(PositionObject.instance.obj.GetComponent<EnemyController>());
            ControlGame.instance.turret.Remove(PositionObject.instance.obj.GetComponent<Turret>());
            ControlGame.instance.camEnemy.Remove(PositionObject.instance.obj.GetComponent<CameraEnemy>());
            ControlGame.instance.laser.Remove(PositionObject.instance.obj.GetComponent<Laser>());
            ControlGame.instance.generator.Remove(PositionObject.instance.obj.GetComponent<Generator>());
            ControlGame.instance.velcro.Remove(PositionObject.instance.obj.GetComponent<Velcro>());
            ControlGame.instance.pillar.Remove(PositionObject.instance.obj.GetComponent<Pillar>());
            ControlGame.instance.barrel.Remove(PositionObject.instance.obj.GetComponent<Barrel>());

            // The object is destroyed after it has left ControlGame's lists, then the selection
            // panel closes.
            Destroy(PositionObject.instance.obj.gameObject);
            PositionObject.instance.ClosePanelInPanel(PositionObject.instance.panelSelect.GetComponent<AnimationMenu>());
        }
    }
    [SerializeField] private GameObject buttonTake;
    [SerializeField] private GameObject buttonAllTake;
    public void TakeAll()
    {
    }

    public void CheckForTake(bool value)
    {
        buttonTake.SetActive(value);
    }

    /// <summary>
    /// Only the chosen button keeps its highlight. The ghost is rebuilt only when its name differs
    /// from the slot's type, so picking another slot of the same type keeps the current ghost with
    /// its position and rotation.
    /// </summary>
    public void Use(int index, BlackMarcket.TypeShop _type)
    {
        this.index = index;
        type = _type;

        for (int i = 0; i < buttonObj.Length; i++)
        {
            if (buttonObj[i] != null)
            {
                buttonObj[i].SetImg(false);
            }            
        }

        // The chosen slot must have a live button, or this throws.
        buttonObj[index].SetImg(true);

        butInstal.SetActive(true);

        if (ghost != null)
        {
            if (ghost.name != PlayerSave.GetString("TypeFurniture_" + index, false))
            {
                CreateGhost();
            }
        }
        else
        {
            CreateGhost();
        }
        create = true;
    }
    
    private void CreateGhost()
    {
        RaycastHit hit;
        // Aims along the camera's view onto the floor layer, up to 2000 units; without a
        // Floor-tagged hit no ghost is made and create stays as it was.
        if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward * 200, out hit, 2000, layerFloor))
        {
            if (hit.collider.gameObject.CompareTag("Floor"))
            {
                if (parentGhost == null)
                {
                    parentGhost = new GameObject("ParentGhost");
                    parentGhost.transform.SetParent(FallowCamera.instance.transform);
                }
                // Destroys any earlier ghost before the new one is spawned.
                Close();
                MyDebug.Log("Type: " + type);
                // A Velcro ghost sits 0.42 above the hit point; every other type sits on it.
                Vector3 pos = new Vector3(hit.point.x, hit.point.y + (type == BlackMarcket.TypeShop.Velcro ? 0.42f : 0), hit.point.z);
                ghost = Instantiate(Resources.Load("SceneObjsGhost/" + PlayerSave.GetString("TypeFurniture_" + index, false)), pos, Quaternion.identity) as GameObject;
                ghost.name = PlayerSave.GetString("TypeFurniture_" + index, false);
                ghost.transform.SetParent(parentGhost.transform);
                ghostImg = ghost.GetComponentInChildren<ObjectImgPosition>();
                ghostImg.Active(true);

                create = false;

                // While a ghost exists, placed objects that have a _meshBox move to the
                // "Obstacle2" layer; Close and Install put them back on "Button".
                SetButton(false);
            }
        }
    }

    private void SetButton(bool value)
    {
        for(int i = 0; i < ControlGame.instance.objsPos.Count; i++)
        {
            if(ControlGame.instance.objsPos[i]._meshBox != null)
            {
                ControlGame.instance.objsPos[i].gameObject.layer = LayerMask.NameToLayer(value ? "Button" : "Obstacle2");
            }
        }
    }

    /// <summary>
    /// Refuses while ghostImg.saved is false, which Update sets when the ground under the ghost is
    /// not Floor; a ghost must have been created first, or ghostImg is null.
    /// </summary>
    public void Install()
    {
        if (!ghostImg.saved)
            return;

        // The teleport zone is switched on for the placement raycast, and SetObject switches it
        // off at the end.
        Teleport.instance.SetZone(true);
        StartCoroutine(SetObject(index, type));
        // Runs at once, before the coroutine's raycast a frame later.
        SetButton(true);
    }

    public void Close()
    {
        create = false;
        MyDebug.Log("Destroy close: " + ghost);
        if (ghost != null)
        {
            Destroy(ghost);
        }
        SetButton(true);
    }

    IEnumerator SetObject(int index, BlackMarcket.TypeShop _type)
    {
        yield return new WaitForEndOfFrame();
        Vector3 startPos = Vector3.zero;
        Vector3 direction = Vector3.zero;

        // A "Camera" ghost casts from its rayWall point instead of from the view, so it is placed
        // by what lies along that point's down direction.
        if (ghost.name != "Camera")
        {
            startPos = Camera.main.transform.position;
            direction = Camera.main.transform.forward * 200;
        }
        else
        {
            startPos = ghostImg.rayWall.position;
            direction = transform.TransformDirection(-ghostImg.rayWall.up);
        }

        RaycastHit hit;
        
        if(Physics.Raycast(startPos, direction, out hit, 2000, layerCreate))
        {
            // Generator, both consoles and Server may land on Floor or TeleportZone. Other types
            // need Floor, and a TeleportZone hit plays the error sound and shows badPlace. A hit
            // on any other tag does nothing, and no hit at all gives the error.
            if (_type == BlackMarcket.TypeShop.Generator || _type == BlackMarcket.TypeShop.ControlConsole || _type == BlackMarcket.TypeShop.Server || _type == BlackMarcket.TypeShop.CameraConsole)
            {
                if (hit.collider.gameObject.CompareTag("Floor") || hit.collider.gameObject.CompareTag("TeleportZone"))
                {
                    FallowCamera.instance.button = true;
                    Destroy(buttonObj[index].gameObject);
                    // Height is fixed at 0, or 0.42 for Velcro, instead of the hit's y; the
                    // rotation below is copied from the ghost.
                    Vector3 pos = new Vector3(hit.point.x, _type == BlackMarcket.TypeShop.Velcro ? 0.42f : 0, hit.point.z);
                    GameObject obj = Instantiate(Resources.Load("SceneObjs/" + PlayerSave.GetString("TypeFurniture_" + index, false)), pos, ghost.transform.rotation) as GameObject;
                    obj.name = PlayerSave.GetString("TypeFurniture_" + index, false);
                    Analytics.CustomEvent("Create furniture type: " + _type, new Dictionary<string, object>());
                    
                    if (obj.name == "Camera")
                    {
                        PositionObject.instance.PosCameraStart(obj.transform.GetComponentInChildren<ObjectImgPosition>());
                    }

                    if (obj.name == "Server")
                    {
                        StartCoroutine(_StartMining());
                    }

                    AudioManager.Play("AddFurniture");
                    // BoxPos runs a frame later, after Close here has destroyed the ghost; it is
                    // the step that empties the slot and saves.
                    StartCoroutine(BoxPos());
                    Close();
                    butInstal.SetActive(false);
                    PositionObject.instance.buttonClose.SetActive(false);
                    PositionObject.instance.buttonTest.SetActive(false);
                }
            }
            else
            {
                if (hit.collider.gameObject.CompareTag("Floor"))
                {
                    print("instal");
                    FallowCamera.instance.button = true;
                    Destroy(buttonObj[index].gameObject);
                    Vector3 pos = new Vector3(hit.point.x, _type == BlackMarcket.TypeShop.Velcro ? 0.42f : 0, hit.point.z);
                    GameObject obj = Instantiate(Resources.Load("SceneObjs/" + PlayerSave.GetString("TypeFurniture_" + index, false)), pos, ghost.transform.rotation) as GameObject;
                    obj.name = PlayerSave.GetString("TypeFurniture_" + index, false);
                    Analytics.CustomEvent("Create furniture type: " + _type, new Dictionary<string, object>());

                    if (obj.name == "Camera")
                    {
                        PositionObject.instance.PosCameraStart(obj.transform.GetComponentInChildren<ObjectImgPosition>());
                    }

                    if (obj.name == "Server")
                    {
                        StartCoroutine(_StartMining());
                    }

                    AudioManager.Play("AddFurniture");
                    StartCoroutine(BoxPos());
                    Close();
                    butInstal.SetActive(false);
                    PositionObject.instance.buttonClose.SetActive(false);
                    PositionObject.instance.buttonTest.SetActive(false);
                }
                else if (hit.collider.gameObject.CompareTag("TeleportZone"))
                {
                    AudioManager.Play("ErrorFurniture");
                    StartCoroutine(BadPlace());
                }
            }
        }
        else
        {
            print("Error");
            AudioManager.Play("ErrorFurniture");

            StartCoroutine(BadPlace());            
        }
        // Runs after every attempt, whether placement succeeded or failed.
        TutorialMainMenu.instance.InstalControl();
        Teleport.instance.SetZone(false);
    }

    /// <summary>
    /// Shows the bad-place message for 2 seconds; with overlapping calls, the first one to finish
    /// hides it.
    /// </summary>
    IEnumerator BadPlace()
    {
        badPlace.SetActive(true);
        yield return new WaitForSeconds(2.0f);
        badPlace.SetActive(false);
    }

    /// <summary>
    /// Reads the field index when it resumes, one frame after SetObject started it.
    /// </summary>
    IEnumerator BoxPos()
    {
        yield return new WaitForEndOfFrame();
        PositionObject.instance.Change();
        PositionObject.instance.changed = true;
        PositionObject.instance.buttonTest.SetActive(false);
        // Emptying the slot lets CreateWarehouse reuse it and leaves it out of the next list.
        PlayerSave.SetString("TypeFurniture_" + index, string.Empty, false);
        PlayerSaveFile.SaveFile();
        SaveLoadMenu.SaveBase();
    }

    IEnumerator _StartMining()
    {
        yield return new WaitForSeconds(0.5f);
        openMinig = true;
    }

    public void Save()
    {
       
    }
    
    private void Update()
    {
        if(ghost != null)
        {
            float rot = 0;
            // A "Camera" ghost keeps rot at 0, so its yaw is reset to 0 every frame.
            if(ghost.name != "Camera")
            {
                if (Application.isEditor)
                {
                    // Adds the wheel delta straight to yaw, so a scroll of 1 turns the ghost 1
                    // degree that frame.
                    rot = ghost.transform.eulerAngles.y + Input.mouseScrollDelta.y;
                }
                else
                {
                    rot = ghost.transform.eulerAngles.y + Calculate();
                }
            }
            
            ghost.transform.rotation = Quaternion.Euler(0, rot, 0);
            
            RaycastHit hit;
            // Casts down from a point 0.3 up and 0.2 forward of the ghost.
            if(Physics.Raycast(ghost.transform.position + ghost.transform.TransformDirection(new Vector3(0, 0.3f, 0.2f)), -ghost.transform.up, out hit, 2000, layerFloor))
            {
                // A Floor hit only sets floor; nothing here sets saved back to true. With no hit
                // at all, the ghost's state is left unchanged.
                if (hit.collider.gameObject.CompareTag("Floor"))
                {
                    ghostImg.floor = true;
                }
                else
                {
                    ghostImg.floor = false;
                    ghostImg.SetColor(ghostImg._red);
                    ghostImg.saved = false;
                }
            }
        }
        else
        {
            if (create)
            {
                CreateGhost();
                print("Creating a ghost from Update");
            }
        }
    }
    
    public void OpenPanel(GameObject obj)
    {
        obj.SetActive(true);
    }

    /// <summary>
    /// With both minimums at 0, any nonzero change passes, and a turn is scaled by π/2.
    /// </summary>
    const float pinchTurnRatio = Mathf.PI / 2;
    const float minTurnAngle = 0.0f;
    const float pinchRatio = 1;
    const float minPinchDistance = 0f;
    const float panRatio = 1f;
    const float minPanDistance = 0f;

    /// <summary>
    /// Static and reset to zero at the start of every Calculate call.
    /// </summary>
    public static float turnAngleDelta, turnAngle;
    public static float pinchDistanceDelta, pinchDistance;

    private float white;
    private float green;
    private float blue;
    private float red;

    /// <summary>
    /// Returns the negated twist of two fingers since the last frame, in degrees. Example: fingers
    /// move from (0,0),(100,0) to (0,0),(100,10); the angle goes from 0 to about 5.71, the delta
    /// times π/2 is about 8.97, and -8.97 is returned. Pinch values are computed but not returned.
    /// </summary>
    private float Calculate()
    {
        pinchDistance = pinchDistanceDelta = 0;
        turnAngle = turnAngleDelta = 0;

        // Two touches stop camera movement. Any other count turns it back on each time this runs,
        // which happens only while a non-Camera ghost exists outside the editor.
        if (Input.touchCount == 2)
        {
            var touchZero = Input.touches[0];
            var touchOne = Input.touches[1];

            if(touchZero.phase == TouchPhase.Moved || touchOne.phase == TouchPhase.Moved)
            {
                pinchDistance = Vector2.Distance(touchZero.position, touchOne.position);
                float prevTouchDeltaMag = Vector2.Distance(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);
                pinchDistanceDelta = pinchDistance - prevTouchDeltaMag;
                if (Mathf.Abs(pinchDistanceDelta) > minPinchDistance)
                {
                    pinchDistanceDelta *= pinchRatio;
                }
                else
                {
                    pinchDistance = pinchDistanceDelta = 0;
                }

                turnAngle = Angle(touchZero.position, touchOne.position);
                float prevTurn = Angle(touchZero.position - touchZero.deltaPosition, touchOne.position - touchOne.deltaPosition);
                turnAngleDelta = Mathf.DeltaAngle(prevTurn, turnAngle);
                if (Mathf.Abs(turnAngleDelta) > minTurnAngle)
                {
                    turnAngleDelta *= pinchTurnRatio;
                }
                else
                {
                    turnAngle = turnAngleDelta = 0;
                }
            }
            FallowCamera.move = false;
        }
        else
        {           
            FallowCamera.move = true;
        }

        return -turnAngleDelta;
    }

    /// <summary>
    /// Gives the direction from pos1 to pos2 as 0 to 360 degrees, counterclockwise from +x.
    /// Example: for a vector of (0,-1), Vector2.Angle gives 90, cross.z is 1, and the result is
    /// 270.
    /// </summary>
    private static float Angle(Vector2 pos1, Vector2 pos2)
    {
        Vector2 from = pos2 - pos1;
        Vector2 to = new Vector2(1, 0);

        float result = Vector2.Angle(from, to);
        Vector3 cross = Vector3.Cross(from, to);

        if (cross.z > 0)
        {
            result = 360f - result;
        }
        return result;
    }
}
