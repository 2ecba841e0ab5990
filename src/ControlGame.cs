/*
 * Controls a scene's setup. On Awake it loads the save file and writes default player parameters
 * on a fresh save, or tutorial parameters in the Tutorial scene. Start then shows the views for
 * the current mode, loads the base from the local file or from cloud data, and builds the
 * navigation mesh where needed. Scene objects register themselves through the Set methods into
 * lists kept here, and in menu mode Start trims them so only the current console, console camera
 * and save map remain. The mode is held in the static _typeGame, which is copied from the
 * inspector only when editor is true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;
using UnityEngine.Analytics;
using UnityEngine.AI;

public class ControlGame : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Awake after the save file loads; other code reaches this controller through it.
	/// </summary>
	public static ControlGame instance;
	
	public enum TypeGame{Menu, ChangeBase, Game, TestBase, WatchBase}
	
	[SerializeField]
	TypeGame typeGame;
	
	/// <summary>
	/// Static, so a mode set before this scene loads is kept whenever editor is false.
	/// </summary>
	public static TypeGame _typeGame;
	
	[SerializeField]
	bool _miniGame;
	
	public static bool miniGame;
	
	[SerializeField]
	GameObject menu;
	
	[SerializeField]
	GameObject game;
	
	[SerializeField]
	GameObject change;
	
	[SerializeField]
	GameObject watch;
	
	[SerializeField]
	GameObject[] gameObj;
	
	[SerializeField]
	NavMeshSurface[] surfaces;
	
	/// <summary>
	/// Forced false outside the Unity editor; when true, Awake reads the JSON data files and Start
	/// takes the local loading path.
	/// </summary>
	public bool editor = true;
	
	public ControlConsole controlConsole;
	
	public ConsoleCamera consoleCamera;
	
	[HideInInspector]
	public BaseObject baseObject;
	
	[HideInInspector]
	public List<EnemyController> enemyController = new List<EnemyController>();
	
	[HideInInspector]
	public List<Generator> generator = new List<Generator>();
	
	public List<ControlConsole> cc_list = new List<ControlConsole>();
	
	[HideInInspector]
	public List<ConsoleCamera> consoleCameraList = new List<ConsoleCamera>();
	
	[HideInInspector]
	public List<Door> door = new List<Door>();
	
	[HideInInspector]
	public List<CameraEnemy> camEnemy = new List<CameraEnemy>();
	
	[HideInInspector]
	public List<Laser> laser = new List<Laser>();
	
	[HideInInspector]
	public List<Turret> turret = new List<Turret>();
	
	public List<ServerEnemy> server = new List<ServerEnemy>();
	
	[HideInInspector]
	public List<Velcro> velcro = new List<Velcro>();
	
	[HideInInspector]
	public List<Pillar> pillar = new List<Pillar>();
	
	[HideInInspector]
	public List<Barrel> barrel = new List<Barrel>();
	
	[HideInInspector]
	public List<ObjectImgPosition> objsPos = new List<ObjectImgPosition>();
	
	[HideInInspector]
	public Teleport teleport;
	
	public SaveMap saveMap;
	
	public List<SaveMap> saveMapList = new List<SaveMap>();
	
	/// <summary>
	/// Inventory slot counts; cellVip applies when PlayerSave VIP equals 1.
	/// </summary>
	public static int cell = 5;
	
	public static int cellVip = 7;
	
	int current;
	
	private float attempts = 10.0f;
	
	private float chance = 5f;
	
	GameObject consoleGame;

    void Awake()
	{        
        // Only in the Unity editor with editor set are the improvement JSON files read from the
        // project folder; builds also switch off editor and the mini game flag.
        if (Application.isEditor)
		{	
			if(editor)
			{	
			    ImprovementPlayer.itemData = JsonMapper.ToObject (File.ReadAllText(Application.dataPath + "/Server system/Server/Json/dataImp.json"));
			    
				ImprovementPlayer.dataFeatures = JsonMapper.ToObject (File.ReadAllText(Application.dataPath + "/Server system/Server/Json/data.json"));
			}
		}
		else
		{
			editor = false;
			
			_miniGame = false;
		}
		
		// The save file is loaded first because the default checks below read PlayerSave.
		PlayerSaveFile.LoadFile();
		
		instance = this;
		
		if(editor)
		{
			_typeGame = typeGame;
			
			miniGame = _miniGame;
		}
		
		SmothCanvas sm = FindObjectOfType<SmothCanvas>();
		
		if(sm != null)
			sm.enabled = true;	
		
		// The tutorial scene always runs as Game and uses its own parameter set instead of the
		// defaults below.
		if(SceneManager.GetActiveScene().name == "Tutorial")
		{
			_typeGame = TypeGame.Game;
			
			SetStartGame();
		}
		else
		{
		// A zero RadiusTB_Sound is treated as a fresh save: all listed gameplay parameters get
		// their defaults and the file is written once.
		if(PlayerSave.GetFloat("RadiusTB_Sound") == 0)
		{
			PlayerSave.SetFloat("GrenadeRadius_1", 2f);
			
			PlayerSave.SetFloat("GrenadeRadius_2", 2f);
			
			PlayerSave.SetFloat("GrenadeRadius_3", 5f);
			
			PlayerSave.SetFloat("GrenadeRadius_4", 3f);
		
			PlayerSave.SetFloat("RadiusPlayerGrenade", 4);
			
			PlayerSave.SetFloat("CombatGrenadePower", 40);
			
			PlayerSave.SetFloat("PlayerLive", 100);
			
			PlayerSave.SetFloat("ShadowDetector", 0.05f);
			
			PlayerSave.SetFloat("RadiusTB_Sound", 4f);
			
			PlayerSave.SetFloat("PowerTB_Laser", 500f);
			
			List<float> percentItemYes = new List<float>();percentItemYes.Add(30);percentItemYes.Add(70);
			
			PlayerSave.SetArrayFloat("PercentItemYes", percentItemYes);
			
			PlayerSave.SetInt("CryptoItemValue", 16);
			
			PlayerSave.SetInt("InfoItemValue", 25);
			
			PlayerSave.SetFloat("TimeHacking", 1f);
			
			PlayerSave.SetFloat("InvisibleTime", 5);
			
			PlayerSave.SetFloat("DroneLife", 100);
			
			PlayerSave.SetFloat("PowerGunDrone", 5);
			
			PlayerSave.SetFloat("InaccuracyDrone", 0.3f);
			
			PlayerSave.SetFloat("SpeedFireDrone", 1);
			
			PlayerSave.SetFloat("RadiusFireDrone", 5f);
			
			PlayerSave.SetFloat("DroneShieldLife", 100f);
			
			PlayerSave.SetInt("Energy", 20);
			
			PlayerSave.SetInt("MaxEnergy", 20);
			
			PlayerSave.SetInt("EnergyGuard", 3);
			
			PlayerSave.SetFloat("PlayerDeltaSound", 5);
			
			PlayerSave.SetFloat("DroneDeltaSound", 5);
			
			PlayerSave.SetFloat("FastMoveSpeed", 8f);
			
			PlayerSave.SetInt("PlayerFeaturesUpdate", -1);
			
			PlayerSave.SetInt("EnergySpeed", 300);
			
			PlayerSave.SetInt("ShippingUpdate", -1);
			
			PlayerSave.SetInt("Room_0", 1);
			
			print("Default parametrs");
			
			PlayerSaveFile.SaveFile();
		}
		
		// InfoLevelMax is checked on its own, so saves that already hold the other defaults still
		// receive it.
		if(PlayerSave.GetInt("InfoLevelMax") == 0)
		{
			PlayerSave.SetInt("InfoLevelMax", 10000);
			
			print("Default max level");
			
			PlayerSaveFile.SaveFile();
		}
		}
    }

	/// <summary>
	/// Shows the views, waits to the end of the first frame, loads the base according to the mode,
	/// waits one second, trims duplicate registrations in menu mode, and after five more seconds
	/// destroys the smoothing canvas that Awake enabled.
	/// </summary>
	private IEnumerator Start () 
	{	
		if(Application.isEditor)
		{
			consoleGame = Instantiate(Resources.Load("CanvasConsoleEditor")) as GameObject;
			
			consoleGame.SetActive(false);
		}
		
		ShowViews();
		
		yield return new WaitForEndOfFrame();
		
		if (!editor)
	    {	
			if(!LoadGame.debug)
			{
				// Menu and ChangeBase pick the source from LoadBaseStart: 0 loads the local file,
				// while any other value loads the cloud data.
				if(_typeGame == TypeGame.Menu || _typeGame == TypeGame.ChangeBase)
				{
					ProfileBase.SetDefault();
					
					if(PlayerSave.GetInt("LoadBaseStart") == 0)
					{
						SaveLoadMenu.LoadBase();
						
						print("Load from file");
					}
					else
					{
						print("Load from server");
						
						SaveLoad.LoadBase(ProfileBase.cloudData);
					}
					
					ProfileBase.idEnemy = string.Empty;
				}
				else if(_typeGame == TypeGame.Game)
				{	
				    ProfileBase.SetDefault();
					
					// The tutorial loads no base here and builds the nav mesh directly.
					if(SceneManager.GetActiveScene().name != "Tutorial")
					{
						SaveLoad.LoadBase(ProfileBase.cloudData);
						
						Analytics.CustomEvent("Level: Attack", new Dictionary<string, object>());
					}
					else
					{
						BuildNavMesh();
					}

			    	GetComponent<AudioListener>().enabled = false;
				}
				else if(_typeGame == TypeGame.TestBase)
				{	
					if(PlayerSave.GetInt("LoadBaseStart") == 0)
					{
						SaveLoadMenu.LoadBase();
					}
					else
					{
						if(ProfileBase.idTestBase == string.Empty)
						{
							SaveLoad.LoadBase(ProfileBase.cloudData);
							
							Analytics.CustomEvent("Level: Test base", new Dictionary<string, object>());
							
							MyDebug.Log("My base test ");
						}
						else
						{
							SaveLoad.LoadBase(ProfileBase.cloudData);
							
							Analytics.CustomEvent("Level: Test base friend", new Dictionary<string, object>());
							
							MyDebug.Log("the base test Friend");
						}
					}
					
					ProfileBase.idEnemy = string.Empty;
					
					GetComponent<AudioListener>().enabled = false;
				}

				// WatchBase is checked in a separate if outside the chain and always loads cloud
				// data.
				if(_typeGame == TypeGame.WatchBase)
				{
					SaveLoad.LoadBase(ProfileBase.cloudData);
				}
			}
			else
			{
				// With LoadGame.debug set, the mode branches are skipped and cloud data is loaded.
				SaveLoad.LoadBase(ProfileBase.cloudData);
			}		
		}
		else
		{
			// Editor mode loads the local file except in the tutorial, always builds the nav mesh,
			// and tests the serialized typeGame rather than the static mode.
			if(SceneManager.GetActiveScene().name != "Tutorial")
			{
				SaveLoadMenu.LoadBase();
			}
			
			BuildNavMesh();
			
			if(typeGame == TypeGame.Game || typeGame == TypeGame.TestBase)
			{
				GetComponent<AudioListener>().enabled = false;
			}
		}
		
		yield return new WaitForSeconds(1f);
		
		if(SceneManager.GetActiveScene().name != "Tutorial")
		{
		if(!LoadGame.debug && _typeGame == TypeGame.Menu)
		{
			// Reports "1" to the profile when no control console was registered, otherwise "2".
			NetworkAsync.Profile.ProfilePlayer.Set("Tutorial", controlConsole == null ? "1" : "2", string.Empty);
		}
		
		if(_typeGame == TypeGame.Menu)
		{
			// Extras are destroyed only when two or more entries exist, keeping the console set
			// through SetControlConsole; i-- after RemoveAt rechecks the element that shifted into
			// index i. A single entry stays even if it differs.
			if(cc_list.Count >= 2)
			{
				for (int i = 0; i < cc_list.Count; i++)
				{
					if(cc_list[i] != controlConsole)
					{
						Destroy(cc_list[i].gameObject);
						
						cc_list.RemoveAt(i);
						
						i--;
					}
				}
			}
			
			// Same trim for console cameras, keeping the last one passed to SetConsoleCamera.
			if(consoleCameraList.Count >= 2)
			{
				for (int i = 0; i < consoleCameraList.Count; i++)
				{
					if(consoleCameraList[i] != consoleCamera)
					{
						Destroy(consoleCameraList[i].gameObject);
						
						consoleCameraList.RemoveAt(i);
						
						i--;
					}
				}
			}
			
			RemoveSaveMap();
			
			print("Save map: " + saveMapList.Count);
			
			PositionObject.instance.CheckAllFurnitures();
		}
		}
		
		yield return new WaitForSeconds(5f); 
		
		SmothCanvas sm = FindObjectOfType<SmothCanvas>();
		
		if(sm != null)
			Destroy(sm.gameObject);	
	}
	
	/// <summary>
	/// Keeps only saveMap, the most recently registered map; entries whose objects are already
	/// destroyed compare equal to null and are just removed from the list. With fewer than two
	/// entries the list is left as it is.
	/// </summary>
	public void RemoveSaveMap()
	{
		if(saveMapList.Count >= 2)
		{
			for (int i = 0; i < saveMapList.Count; i++)
			{
				if(saveMapList[i] != saveMap)
				{
					if(saveMapList[i] != null)
					{
						Destroy(saveMapList[i].gameObject);
						
						saveMapList.RemoveAt(i);
					}
					else
					{
						saveMapList.RemoveAt(i);
					}
					
					i--;
				}
			}
		}
	}
	
	/// <summary>
	/// Turns each view on only for its mode, and Game and TestBase share the game view and the
	/// gameObj array. gameObj[1] is then set by the drone inventory check, so the array needs at
	/// least two entries in those modes.
	/// </summary>
	void ShowViews()
	{
		menu.SetActive(_typeGame == TypeGame.Menu);
		
		game.SetActive(_typeGame == TypeGame.Game || _typeGame == TypeGame.TestBase);
		
		change.SetActive(_typeGame == TypeGame.ChangeBase);
		
		watch.SetActive(_typeGame == TypeGame.WatchBase);
		
		for (int i = 0; i < gameObj.Length;i++)
		{
			gameObj[i].SetActive(_typeGame == TypeGame.Game || _typeGame == TypeGame.TestBase);
		}
		
		if(_typeGame == TypeGame.Game || _typeGame == TypeGame.TestBase)
		{
			gameObj[1].SetActive(CheckForInventary("InventaryPlayer", "Drone", "Item10"));
		}
	}
	
	/// <summary>
	/// Returns true when a player inventory slot holds _item with a positive count stored under
	/// InventaryPlayer_{_nameItem}_{i}; e.g. Item10 in slot 2 with InventaryPlayer_Drone_2 equal to
	/// 1 is found. Any other inventory name returns false.
	/// </summary>
	public bool CheckForInventary(string _nameInventary, string _nameItem, string _item)
	{
		bool found = false;
		
		bool searching = true;
		
		if(_nameInventary == "InventaryPlayer")
		{
			for (int i = 0; i < (PlayerSave.GetInt("VIP") == 1 ? cellVip : cell); i++)
			{
				if(PlayerSave.GetString(_nameInventary + "_" + i) == _item && PlayerSave.GetInt(_nameInventary + "_" + _nameItem + "_" + i) > 0 && searching)
				{
					found = true;
					
					searching = false;
				}
			}
		}
		
		return found;
	}
	
	/// <summary>
	/// Runs the same scan but returns the first matching slot index, or -1; clearing searching
	/// stops later matches from replacing it.
	/// </summary>
	public int NumberForInventary(string _nameInventary, string _nameItem, string _item)
	{
		int slot = -1;
		
		bool searching = true;
		
		if(_nameInventary == "InventaryPlayer")
		{
			for (int i = 0; i < (PlayerSave.GetInt("VIP") == 1 ? cellVip : cell); i++)
			{
				if(PlayerSave.GetString(_nameInventary + "_" + i) == _item && PlayerSave.GetInt(_nameInventary + "_" + _nameItem + "_" + i) > 0 && searching)
				{
					slot = i;
					
					searching = false;
				}
			}
		}
		
		return slot;
	}
	
	public void Type(TypeGame _type)
	{
		_typeGame = _type;
		
		ShowViews();
	}
	
	/// <summary>
	/// Returns to the menu, refreshing menu data only when the mini game was opened, then clears
	/// that flag.
	/// </summary>
	public void CloseChange()
	{
		Type(TypeGame.Menu);
		
		if(CreateFurniture.instance.openMinig)
		{
			MainMenu.instance.GetAllData();
		}
		
		CreateFurniture.instance.openMinig = false;
	}
	
	/// <summary>
	/// Mini games skip baking; otherwise BuildEnd polls each frame until the first surface has nav
	/// mesh data, so surfaces must not be empty.
	/// </summary>
	public void BuildNavMesh()
	{
		if(!miniGame)
		{
			for (int i = 0; i < surfaces.Length; i++)
			{
				surfaces[i].BuildNavMesh();
			}
			
			StartCoroutine(BuildEnd());
		}
	}
	
	IEnumerator BuildEnd()
	{
		yield return new WaitForEndOfFrame();
		
		if(surfaces[0].navMeshData != null)
		{
			MyDebug.Log("Build nav mesh: Succesful");
		}
		else
		{
			MyDebug.Log("Build nav mesh: dont baked");
			
			StartCoroutine(BuildEnd());
		}
	}
	
	public void SetEnemyController(EnemyController enemy)
	{
		enemyController.Add(enemy);
	}
	
	public void SetGenerator(Generator value)
	{
		generator.Add(value);
	}
	
	/// <summary>
	/// Only sets the current console; SetCC adds it to the list, and the menu trim keeps the entry
	/// that equals this one.
	/// </summary>
	public void SetControlConsole(ControlConsole value)
	{
		controlConsole = value;
	}
	
	public void SetCC(ControlConsole value)
	{
		cc_list.Add(value);
	}
	
	/// <summary>
	/// Records the latest camera as current and appends it, so the last registered camera survives
	/// the menu trim; SetSaveMap works the same way.
	/// </summary>
	public void SetConsoleCamera(ConsoleCamera value)
	{
		consoleCamera = value;
		
		consoleCameraList.Add(value);
	}
	
	public void SetBaseObject(BaseObject value)
	{
		baseObject = value;
	}
	
	public void SetDoor(Door value)
	{
		door.Add(value);
	}
	
	public void SetCamera(CameraEnemy value)
	{
		camEnemy.Add(value);
	}
	
	public void SetLaser(Laser value)
	{
		laser.Add(value);
	}
	
	public void SetTurret(Turret value)
	{
		turret.Add(value);
	}
	
	public void SetServer(ServerEnemy value)
	{
		server.Add(value);
	}
	
	public void SetVelcro(Velcro value)
	{
		velcro.Add(value);
	}
	
	public void SetPillar(Pillar value)
	{
		pillar.Add(value);
	}
	
	public void SetBarrel(Barrel value)
	{
		barrel.Add(value);
	}
	
	public void SetObjImgPos(ObjectImgPosition value)
	{
		objsPos.Add(value);
	}
	
	public void SetSaveMap(SaveMap value)
	{
		saveMap = value;
		
		saveMapList.Add(value);
	}
	
	/// <summary>
	/// Clears the per-base lists; door, barrel and consoleCameraList are left as they are.
	/// </summary>
	public void ClearAllList()
	{
		enemyController.Clear();
		
		generator.Clear();
		
		camEnemy.Clear();
		
		laser.Clear();
		
		turret.Clear();
		
		server.Clear();
		
		velcro.Clear();
		
		objsPos.Clear();
		
		pillar.Clear();
		
		cc_list.Clear();
		
		saveMapList.Clear();
	}
	
	/// <summary>
	/// Until Tutorial is set, the first four inventory slots are emptied each time; the tutorial
	/// parameters, including InfoLevelMax, are written once, guarded by TutorialParam.
	/// </summary>
	void SetStartGame()
	{	
		if(PlayerSave.GetInt("Tutorial") == 0)
		{
		for (int i = 0; i < 4;i++)
		{	
			PlayerSave.SetString("InventaryPlayer_" + i, string.Empty);
			
			PlayerSave.SetInt("InventaryPlayer_Invisible_" + i, 0);
			
			PlayerSave.SetInt("InventaryPlayer_GrenadeType_1_" + i, 0);
			
			PlayerSave.SetInt("InventaryPlayer_GrenadeType_2_" + i, 0);
			
			PlayerSave.SetInt("InventaryPlayer_GrenadeType_3_" + i, 0);
		}
		}
		
		if(PlayerSave.GetInt("TutorialParam") == 0)
		{
			PlayerSave.SetFloat("GrenadeRadius_1", 7f);
			
			PlayerSave.SetFloat("GrenadeRadius_2", 4f);
			
			PlayerSave.SetFloat("GrenadeRadius_3", 20f);
			
			PlayerSave.SetFloat("GrenadeRadius_4", 7f);
		
			PlayerSave.SetFloat("RadiusPlayerGrenade", 7f);
			
			PlayerSave.SetFloat("CombatGrenadePower", 40);
			
			PlayerSave.SetFloat("PlayerLive", 100);
			
			PlayerSave.SetFloat("ShadowDetector", 0.05f);
			
			PlayerSave.SetInt("CryptoItemValue", 16);
			
			PlayerSave.SetInt("InfoItemValue", 25);
			
			PlayerSave.SetFloat("TimeHacking", 1f);
			
			PlayerSave.SetFloat("InvisibleTime", 5);
			
			PlayerSave.SetFloat("DroneLife", 100);
			
			PlayerSave.SetFloat("PowerGunDrone", 5);
			
			PlayerSave.SetFloat("InaccuracyDrone", 0.3f);
			
			PlayerSave.SetFloat("SpeedFireDrone", 1);
			
			PlayerSave.SetFloat("RadiusFireDrone", 5f);
			
			PlayerSave.SetFloat("DroneShieldLife", 100f);
			
			PlayerSave.SetInt("Energy", 20);
			
			PlayerSave.SetInt("MaxEnergy", 20);
			
			PlayerSave.SetFloat("PlayerDeltaSound", 5);
			
			PlayerSave.SetFloat("DroneDeltaSound", 5);
			
			PlayerSave.SetInt("PlayerFeaturesUpdate", -1);
			
			PlayerSave.SetInt("EnergySpeed", 300);
			
			PlayerSave.SetInt("ShippingUpdate", -1);
			
			PlayerSave.SetInt("Room_0", 1);
			
			print("Tutorial param");
			
			PlayerSave.SetInt("TutorialParam", 1);
			
			PlayerSave.SetInt("InfoLevelMax", 10000);
			
			PlayerSaveFile.SaveFile();
		}
	}
	
	/// <summary>
	/// In the Unity editor the backtick key toggles the console canvas created in Start.
	/// </summary>
	void Update()
	{
		if (Application.isEditor)
		{
			if(Input.GetKeyDown("`"))
			{
				if(consoleGame != null)
				{
					consoleGame.SetActive(!consoleGame.activeSelf);
				}
			}
		}
	}
}
