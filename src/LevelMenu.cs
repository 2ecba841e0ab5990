/*
 * Handles the button actions of a running level. It pauses and restarts the level, returns to the
 * menu, plays the death slow motion, and on finishing adds the level's counters to the saved
 * totals. It also loots enemies and containers, selects and throws grenades while taking them from
 * the inventory, switches the camera between player and drone, posts complaints to a server, and
 * uses first-aid kits. Start zeroes the per-level EncriptValue counters, pickups add to them, and
 * Next folds them into the totals. ThrowOpen sets typeGrenade and numberCell, which
 * ThrowSetTarget, Throw and MinusGrenade then read, so it must run before them. itemEnemy and
 * itemFind are set by the SendItemEnemy overloads and read by the loot buttons.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Analytics;

/// <summary>
/// Each Awake overwrites the static instance, so it points at the LevelMenu that awoke most
/// recently.
/// </summary>
public class LevelMenu : MonoBehaviour
{
    public static LevelMenu instance = null;

    /// <summary>
    /// Time scale used while the death plays: 0.3 runs the game at 30% speed until the lose panel
    /// appears.
    /// </summary>
    [SerializeField] float speedLose = 0.3f;
    PlayerController playerController;

    /// <summary>
    /// Static, so the true value set in Next outlives the scene change that follows.
    /// </summary>
    public static bool afterGame;

    /// <summary>
    /// Toggled by ThrowOpen and ThrowCloseMove and passed to PlayerController.OpenThrow as the aim
    /// state.
    /// </summary>
    bool trajectoryOpen;
    /// <summary>
    /// Grenade type chosen in ThrowOpen: 1–4 are thrown along the trajectory, 5 and 6 are placed at
    /// the player's feet, and ThrowCloseMove sets it back to 0.
    /// </summary>
    int typeGrenade;

    ItemEnemy itemEnemy;
    ItemFind itemFind;

    /// <summary>
    /// Mirrors the on/off state last sent to the drone's shield by OpenShield.
    /// </summary>
    bool setShield;
    /// <summary>
    /// Inventory slot index found by ThrowOpen, where MinusGrenade takes the thrown grenade from.
    /// </summary>
    int numberCell;

    void Awake()
    {
        instance = this;
        // Time.timeScale is global and survives scene loads, so a level reloaded after Pause or
        // DeadPlayer would otherwise start frozen or slowed.
        Time.timeScale = 1;
    }

    void Start()
    {
        // Needs an object tagged Player with a PlayerController; if none exists, GetComponent on
        // the null result throws.
        playerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
        //level
        EncriptValue.SetInt("VIPInfoEncriptPC", 0);
        // Per-level pickup counters start at zero so that Next adds only what was gained in this
        // run.
        EncriptValue.SetInt("InfoEncriptPC", 0);
        EncriptValue.SetInt("CryptoLevelPC", 0);
        //crypto
        EncriptValue.SetInt("ShadowLevel", 0);
        EncriptValue.SetInt("ShadowLevelVIP", 0);
        //Encripted server
        EncriptValue.SetInt("CryptoLevel", 0);
        EncriptValue.SetInt("InfoEncriptLevel", 0);
    }

    public void PlayButton() { AudioManager.Play("Button"); }

    public void OpenPanel(GameObject obj)
    {
        obj.SetActive(true);
    }

    public void Pause(bool _open)
    {
        // A scale of 0 freezes physics and scaled-time coroutines; resuming sets 1, which also
        // ends the slow motion from DeadPlayer.
        Time.timeScale = _open ? 0 : 1;
    }

    public void MainMenu()
    {
        // Analytics and time stats are recorded only in normal game mode; a TestBase run routed
        // here from Next skips them.
        if (ControlGame._typeGame == ControlGame.TypeGame.Game)
        {
            Analytics.CustomEvent("Level " + SceneManager.GetActiveScene().name + " main menu", new Dictionary<string, object>());
            SetStat();
        }

        ProfileBase.SetDefault();
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        // Target scene name for the intermediate "load" scene, e.g. a saved SceneGamePlayer of 3
        // gives "Scene_3".
        LoadScene.nameLoad = "Scene_" + PlayerSave.GetInt("SceneGamePlayer");
        SceneManager.LoadSceneAsync("load");
    }

    public void Restart()
    {
        Analytics.CustomEvent("Level " + SceneManager.GetActiveScene().name + " restart", new Dictionary<string, object>());
        SetStat();
        Statistic.Set(Statistic.ListStat.NumberRestart, true);
        // Static count, so it keeps growing across the reload started two lines below.
        GameControllInLevel.numRestart++;
        LoadScene.nameLoad = SceneManager.GetActiveScene().name;
        SceneManager.LoadSceneAsync("load");
    }

    void SetStat()
    {
        // The float timers are truncated to whole numbers, e.g. 12.9 becomes 12.
        Statistic.Set(Statistic.ListStat.TimeHuman, (int)FallowCamera.instance.timeHumam);
        Statistic.Set(Statistic.ListStat.TimeDrone, (int)FallowCamera.instance.timeDrone);
        Statistic.Set(Statistic.ListStat.AllTimeInGame, (int)FallowCamera.instance.allTime, true);
    }

    public void Next()
    {
        // Test runs grant no rewards and just leave for the menu.
        if (ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            MainMenu();
            return;
        }

        // Stolen plus found crypto go to the total, e.g. 5 stolen and 3 from PCs add 8 to
        // "Crypto".
        EncriptValue.AddInt("Crypto", GameControllInLevel.instance.CryptoLevel + EncriptValue.GetInt("CryptoLevelPC"));
        // Stolen info, info found in PCs and VIP info are summed into a double total.
        EncriptValue.AddDouble("InfoEncripted", GameControllInLevel.instance.InfoEncripted + EncriptValue.GetInt("InfoEncriptPC") + EncriptValue.GetInt("VIPInfoEncriptPC"));

        // Both the level score and its VIP bonus are added to the saved score.
        PlayerSave.SetInt("LvlPlayerScore", PlayerSave.GetInt("LvlPlayerScore") + ScoreLevel.instance.totalScore + ScoreLevel.instance.scoreVip);
        PlayerSave.SetInt("ShadowScore", PlayerSave.GetInt("ShadowScore") + EncriptValue.GetInt("ShadowLevel") + EncriptValue.GetInt("ShadowLevelVIP"));

        // While ShadowSetToServer is 0, ShadowLevel is overwritten with the whole accumulated
        // ShadowScore and the VIP part is zeroed. The flag is then set, so this happens once, and
        // SetAfter below receives the full total that one time.
        if (PlayerSave.GetInt("ShadowSetToServer") == 0)
        {
            EncriptValue.SetInt("ShadowLevel", PlayerSave.GetInt("ShadowScore"));
            EncriptValue.SetInt("ShadowLevelVIP", 0);
            PlayerSave.SetInt("ShadowSetToServer", 1);
        }

        Shield.instance.SetShiled(ImprovementPlayer.dataFeatures["ShieldAfterAttack"].ToString(), ProfileBase.idEnemy, false);

        Statistic.Set(Statistic.ListStat.FoundCrypto, EncriptValue.GetInt("CryptoLevelPC"));
        Statistic.Set(Statistic.ListStat.FoundInfo, EncriptValue.GetInt("InfoEncriptPC"));
        Statistic.Set(Statistic.ListStat.StolenInfo, GameControllInLevel.instance.InfoEncripted);
        Statistic.Set(Statistic.ListStat.StolenCrypto, GameControllInLevel.instance.CryptoLevel);

        Quest.Set(TypeQuest.Type.StealCrypto, GameControllInLevel.instance.CryptoLevel);
        Quest.Set(TypeQuest.Type.StealInfo, GameControllInLevel.instance.InfoEncripted);
        Quest.Set(TypeQuest.Type.FindCrypto, EncriptValue.GetInt("CryptoLevelPC"));
        Quest.Set(TypeQuest.Type.FindInfo, EncriptValue.GetInt("InfoEncriptPC"));

        //Проходит уровень 1 раз, без атаки
        if (GameControllInLevel.instance.see == 0)
        {
            // Quest credit for finishing with a see count of zero.
            Quest.Set(TypeQuest.Type.StealthLevel, 1);
        }

        //Проходит уровень скретно или через атаку
        if (GameControllInLevel.instance.see == 0)
        {
            Statistic.Set(Statistic.ListStat.PassedSilently, false);
        }
        else
        {
            // Each finish records exactly one of the two stats, chosen by the same see test as
            // above.
            Statistic.Set(Statistic.ListStat.PassedAttack, false);
        }

        Analytics.CustomEvent("Level " + SceneManager.GetActiveScene().name + " finished", new Dictionary<string, object>());
        // Written after all PlayerSave changes above so the totals persist before the scene is
        // left.
        PlayerSaveFile.SaveFile();

        LevelUI.instance.SetActiveNext(false);
        afterGame = true;
        // When afterListAttack is set, 0 is passed in place of the see count.
        ProfileBase.SetAfter(ProfileBase.idEnemy, GameControllInLevel.instance.InfoEncripted, GameControllInLevel.instance.CryptoLevel,
                             GameControllInLevel.afterListAttack ? 0 : GameControllInLevel.instance.see,
                            EncriptValue.GetInt("Crypto").ToString(), EncriptValue.GetInt("ShadowLevel") + EncriptValue.GetInt("ShadowLevelVIP"), EncriptValue.GetDouble("InfoEncripted").ToString());
    }

    public void ClosePanel(AnimationMenu obj)
    {
        obj.Close();
    }

    public void Invisible()
    {
        // In the tutorial, invisibility works only once FirstTutorial allows it, and using it
        // closes the current tutorial step.
        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            if (FirstTutorial.instance.invisible)
            {
                PlayerController.instance.Invisible();
                Tutorial.Close();
            }
        }
        else
        {
            PlayerController.instance.Invisible();
        }
    }

    public void AttackPlayer()
    {
        PlayerController.instance.Attack(1);
    }

    //TUTORIAL//////////////////////////////////////////////////////////////////////////////////////////////////////////
    public void RestartTutorial()
    {
        Analytics.CustomEvent("Tutorial: Restart", new Dictionary<string, object>());
        // Reloads the tutorial scene directly, without the intermediate load scene.
        SceneManager.LoadSceneAsync("Tutorial");
    }

    public void DeadPlayer()
    {
        // The lose coroutine starts only at full speed, so deaths after the first do not start it
        // again; if the game is paused (scale 0), no lose panel is scheduled.
        if (Time.timeScale == 1)
            StartCoroutine(Lose());
        Time.timeScale = speedLose;
        print("Dead player");
    }

    IEnumerator Lose()
    {
        // WaitForSeconds runs on scaled time, so at a speedLose of 0.3 the 1.5 s wait lasts about
        // 5 real seconds (1.5 / 0.3).
        yield return new WaitForSeconds(1.5f);
        LevelUI.instance.panelLose.SetActive(true);
    }

    //FIND OBJECT/////////////////////////////////////////////////////////////////////////////////////////////////////
    public void ItemEnemy(bool _open)
    {
        LevelUI.SetActiveItem(_open);
    }

    public void SendItemEnemy(ItemEnemy item)
    {
        // Opening an enemy's item hides every wardrobe and PC button first, so only the enemy loot
        // buttons remain.
        for (int i = 0; i < LevelUI.instance.wardrobeButton.Length; i++)
        {
            LevelUI.instance.wardrobeButton[i].SetActive(false);
        }
        for (int i = 0; i < LevelUI.instance.pcButton.Length; i++)
        {
            LevelUI.instance.pcButton[i].SetActive(false);
        }

        itemEnemy = item;
        // Writes the enemy's crypto amount into the "Text" child of the crypto button.
        LevelUI.instance.buttonCryptoEn.transform.Find("Text").gameObject.GetComponent<Text>().text = item.crypto.ToString();
    }

    public void SendItemEnemy(ItemFind item)
    {
        // Stored for TypeOpenWardrobe and TypeOpenPc, which act on the last container sent here.
        itemFind = item;
        item.Open();
    }

    public void CryptoItemEnemy()
    {
        // Moves the enemy's crypto into this level's counter and zeroes it, so a second pick from
        // the same enemy adds nothing. Needs itemEnemy to have been set by SendItemEnemy.
        EncriptValue.AddInt("CryptoLevelPC", itemEnemy.crypto);
        itemEnemy.crypto = 0;
        LevelUI.instance.buttonCryptoEn.SetActive(false);
    }

    public void KeyItemEnemy()
    {
        print("key " + itemEnemy.key);
        itemEnemy.key = false;
        // Taking the key lets the player open doors and hides the key button.
        PlayerController.instance.keyDoor = true;
        LevelUI.instance.buttonKeyEn.SetActive(false);
    }

    public void TypeOpenWardrobe(int _type)
    {
        // Needs itemFind to have been set; clears its item, removes the arrow over its HeadObj
        // child and calls Open on it again.
        itemFind.yesItem = false;
        CanvasFallow.instance.DestroyArrow(itemFind.gameObject.transform.Find("HeadObj"));
        itemFind.Open();
    }

    public void TypeOpenPc(int _type)
    {

        if (itemFind != null)
        {
            // Type 0 takes the PC's crypto and type 1 its info; any other value only empties the
            // container.
            if (_type == 0)
            {
                EncriptValue.AddInt("CryptoLevelPC", itemFind.crypto);
            }
            if (_type == 1)
            {
                EncriptValue.AddInt("InfoEncriptPC", itemFind.info);
            }

            itemFind.yesItem = false;
            CanvasFallow.instance.DestroyArrow(itemFind.gameObject.transform.Find("HeadObj"));
            itemFind.Open();
        }
        else
        {
            // With no container stored, only the button at that index is hidden.
            LevelUI.instance.pcButton[_type].SetActive(false);
        }
    }

    //THROW//////////////////////////////////////////////////////////////////////////////////////////////////////
    public void ThrowOpen(int type)
    {
        if (SceneManager.GetActiveScene().name == "Tutorial")
        {
            // Tutorial gating: type 1 stays blocked until the camera console is disabled.
            if (type == 1 && !FirstTutorial.instance.cameraConsoleDisbale)
                return;
            // Type 3 is blocked while the console is still active and both scanners are closed.
            if (type == 3 && !FirstTutorial.instance.cameraConsoleDisbale && FirstTutorial.instance.closeFirstScanner && FirstTutorial.instance.closeSecondScanner)
                return;
        }

        typeGrenade = type;
        if (type != 5 && type != 6)
        {
            SetButtonTimerBomb(false);
            // Choosing a thrown type toggles aiming on or off.
            trajectoryOpen = trajectoryOpen ? false : true;

            // If the trajectory is already visible, aiming is kept open, so switching type while
            // aiming does not close it.
            if (PlayerController.instance.trajectory.gameObject.activeSelf)
                trajectoryOpen = true;

            playerController.OpenThrow(trajectoryOpen, type);
        }
        else
        {
            // Types 5 and 6 close any aim.
            trajectoryOpen = false;
            playerController.OpenThrow(false, 0);
            if (type == 5)
            {
                // Type 5 shows the throw button and the radius effect, using the saved
                // RadiusTB_Sound radius; type 6 shows only the button.
                SetButtonTimerBomb(true, PlayerSave.GetFloat("RadiusTB_Sound"));
            }
            else if (type == 6)
            {
                SetButtonTimerBomb(false);
                LevelUI.instance.butttonThrow.SetActive(true);
            }
        }

        // Maps the type to its inventory item name, matching CheckGrenade: types 1–4 give
        // Item0–Item3, type 5 gives Item21 and type 6 gives Item22, e.g. type 3 gives "Item2".
        int number = typeGrenade - 1;
        if (typeGrenade == 5)
            number = 21;
        if (typeGrenade == 6) //тут передаю ячейку которую надо вычесть
            number = 22;

        // The returned slot is kept for MinusGrenade to decrement.
        numberCell = ControlGame.instance.NumberForInventary("InventaryPlayer", "GrenadeType_" + typeGrenade, "Item" + number);

        // Closes the selection panel and refreshes the grenade buttons.
        ThrowSelectType(false);
    }

    public void SetButtonTimerBomb(bool value, float _radius = 0)
    {
        // Shows or hides the throw button and the radius effect together; _radius defaults to 0
        // when hiding.
        LevelUI.instance.butttonThrow.SetActive(value);
        playerController.radiusEffect.SetActive(value);
        playerController.radiusEffect.GetComponent<EffectSmooth>().Set(value, _radius);
    }

    public void ThrowCloseMove()
    {
        // Toggles aiming with type 0 and clears the chosen grenade.
        trajectoryOpen = trajectoryOpen ? false : true;
        playerController.OpenThrow(trajectoryOpen, 0);
        typeGrenade = 0;
    }

    public void ThrowSelectType(bool _open)
    {
        if (_open)
        {
            // Opening activates the panel directly; closing goes through its AnimationMenu. Both
            // paths refresh the buttons.
            LevelUI.instance.panelThrow.SetActive(_open);
        }
        else
        {
            LevelUI.instance.panelThrow.GetComponent<AnimationMenu>().Close();
        }
        CheckGrenade();
    }

    public void CheckGrenade()
    {
        // All grenade buttons start hidden, and only types with stock are shown again below.
        for (int i = 0; i < LevelUI.instance.buttonGrenadeType.Length; i++)
        {
            LevelUI.instance.buttonGrenadeType[i].SetActive(false);
        }

        // Maps a slot's item name (e.g. "Item2") to {0: total count, 1: button index}.
        Dictionary<string, Dictionary<int, int>> grenadeCheck = new Dictionary<string, Dictionary<int, int>>();

        // Scans slots from last to first, over cellVip slots for VIP players and cell slots
        // otherwise.
        for (int j = (PlayerSave.GetInt("VIP") == 1 ? ControlGame.cellVip : ControlGame.cell) - 1; j >= 0; j--)
        {

            // Reset for each slot, so at most one grenade type is credited per slot.
            bool breakKey = true;
            for (int i = 0; i < LevelUI.instance.buttonGrenadeType.Length; i++)
            {
                int number = i;
                //первые 4 тупо забиты для того чтобы можно было по порядку идти у гранат
                if (i == 4) //Помеха и зажигательная
                    number = 21;
                if (i == 5) //тут рабочая ячейк в самал крайних которая активируется только когда на нее перепрыгнули
                    number = 22;

                // A type counts only if its count key for this slot is positive and the slot holds
                // the matching item name. For example, i = 4 checks GrenadeType_5 and "Item21".
                if (PlayerSave.GetInt("InventaryPlayer_GrenadeType_" + (i + 1) + "_" + j) > 0 && breakKey && "Item" + number == PlayerSave.GetString("InventaryPlayer_" + j))
                {
                    LevelUI.instance.buttonGrenadeType[i].SetActive(true);
                    breakKey = false;

                    if (grenadeCheck.ContainsKey(PlayerSave.GetString("InventaryPlayer_" + j)))
                    {
                        // Counts of the same item found in several slots are summed.
                        grenadeCheck[PlayerSave.GetString("InventaryPlayer_" + j)][0] += PlayerSave.GetInt("InventaryPlayer_GrenadeType_" + (i + 1) + "_" + j);
                    }
                    else
                    {
                        Dictionary<int, int> g = new Dictionary<int, int>();
                        g.Add(0, PlayerSave.GetInt("InventaryPlayer_GrenadeType_" + (i + 1) + "_" + j));
                        g.Add(1, i);
                        grenadeCheck.Add(PlayerSave.GetString("InventaryPlayer_" + j), g);
                    }
                }

            }
        }

        // Second pass writes each total into its button's ImageNumber/Text label; a label shared
        // by several slots gets the same value each time.
        for (int j = (PlayerSave.GetInt("VIP") == 1 ? ControlGame.cellVip : ControlGame.cell) - 1; j >= 0; j--)
        {
            if (grenadeCheck.ContainsKey(PlayerSave.GetString("InventaryPlayer_" + j)))
            {
                LevelUI.instance.buttonGrenadeType[grenadeCheck[PlayerSave.GetString("InventaryPlayer_" + j)][1]].transform.Find("ImageNumber").transform.Find("Text").gameObject.GetComponent<Text>().text = grenadeCheck[PlayerSave.GetString("InventaryPlayer_" + j)][0].ToString();
            }
        }
    }
    void MinusGrenade()
    {
        bool breakKey = true;

        // Takes one grenade from the slot that ThrowOpen chose for this type.
        if (PlayerSave.GetInt("InventaryPlayer_GrenadeType_" + typeGrenade + "_" + numberCell) > 0 && breakKey)
        {
            PlayerSave.SetInt("InventaryPlayer_GrenadeType_" + typeGrenade + "_" + numberCell, PlayerSave.GetInt("InventaryPlayer_GrenadeType_" + typeGrenade + "_" + numberCell) - 1);
            breakKey = false;
        }

        // When the count reaches zero, the slot is emptied, e.g. a count of 1 drops to 0 and the
        // slot's item name is cleared.
        if (PlayerSave.GetInt("InventaryPlayer_GrenadeType_" + typeGrenade + "_" + numberCell) <= 0)
        {
            PlayerSave.SetInt("InventaryPlayer_GrenadeType_" + typeGrenade + "_" + numberCell, 0);
            PlayerSave.SetString("InventaryPlayer_" + numberCell, string.Empty);
        }

        Analytics.CustomEvent("Thorw grenade: " + typeGrenade, new Dictionary<string, object>());
        // Saves immediately so the used grenade stays spent.
        PlayerSaveFile.SaveFile();
    }

    public void ThrowSetTarget()
    {
        // Thrown types aim the trajectory target; types 5 and 6 spawn their prefab from Resources
        // at the player's position with y set to 0.
        if (typeGrenade != 5 && typeGrenade != 6)
        {
            playerController.trajectory.SetTarget();
        }
        else
        {
            Vector3 posTs = PlayerController.instance.transform.position;
            posTs.y = 0;
            GameObject ts = Instantiate(Resources.Load("Grenade/" + (typeGrenade == 5 ? "TB_Sound" : "TB_laser")), posTs, Quaternion.identity) as GameObject;
        }
    }

    public void Throw()
    {
        // Thrown types are launched by the player; placed types only hide their radius and button.
        // Both paths then decrement the inventory.
        if (typeGrenade != 5 && typeGrenade != 6)
        {
            playerController.Throw();
        }
        else
        {
            playerController.radiusEffect.SetActive(false);
            LevelUI.instance.butttonThrow.SetActive(false);
        }
        MinusGrenade();
    }

    public void ThrowButtonClick()
    {
        playerController.trajectory.ButtonClick();
    }

    //DRONE ///////////////////////////////////////////////////////////////////////////////////////////////////
    public void SetTargetCamera(bool _open)
    {
        // Points the follow camera at the drone or the player and swaps the matching button
        // panels.
        if (_open)
            FallowCamera.instance.target = DroneController.instance.transform;
        else
            FallowCamera.instance.target = PlayerController.instance.transform;

        LevelUI.instance.buttonDrone.SetActive(!_open);
        LevelUI.instance.buttonPlayer.SetActive(_open);
        LevelUI.instance.panelDroneButtons.SetActive(_open);
        LevelUI.instance.panelPlayerButtons.SetActive(!_open);
    }

    public void SetTargetPlayer()
    {
        // Returns the camera to the player after 2 seconds of scaled time.
        StartCoroutine(_SetTarget());
    }

    IEnumerator _SetTarget()
    {
        yield return new WaitForSeconds(2);
        SetTargetCamera(false);
    }

    public void FireDrone(bool _fire)
    {
        DroneController.instance.fireGun = _fire;
    }

    public void OpenShield()
    {
        // Ignored once the drone's shield is destroyed; otherwise it toggles the shield and its
        // life bar's parent.
        if (!DroneController.instance.shieldDestroy)
        {
            setShield = setShield ? false : true;
            DroneController.instance.SetShield(setShield);
            LevelUI.instance.lifeShield.transform.parent.gameObject.SetActive(setShield);
            Analytics.CustomEvent("Use shield drone", new Dictionary<string, object>());
        }
    }

    public void AutoDrone()
    {
        // Switching auto mode turns auto fire off when it was on, and AutoDroneFire then copies
        // the toggle's false state into the drone.
        DroneController.instance.automatic = LevelUI.instance.autoDrone.isOn;
        if (DroneController.instance.automaticFire)
        {
            LevelUI.instance.autoFire.isOn = false;
            AutoDroneFire();
        }
        Analytics.CustomEvent("Auto drone: " + DroneController.instance.automatic, new Dictionary<string, object>());
    }

    public void AutoDroneFire()
    {
        DroneController.instance.automaticFire = LevelUI.instance.autoFire.isOn;
        Analytics.CustomEvent("Auto drone fire: " + DroneController.instance.automaticFire, new Dictionary<string, object>());
    }

    //COMPLAINT///////////////////////////////////////////////////////////////////////////////////////////////////
    public void Complaint()
    {
        LevelUI.instance.SetComplaint(true);
        Analytics.CustomEvent("Open complaint from game", new Dictionary<string, object>());
    }

    public void SendComplaint()
    {
        Analytics.CustomEvent("Send complaint from game", new Dictionary<string, object>());
        LevelUI.instance.SetLoadComplaint(true);
        // Sends the enemy's id as the theme and the text typed in the input field as the message.
        StartCoroutine(_SetMessage(ProfileBase.idEnemy, LevelUI.instance._input.text));
    }
    IEnumerator _SetMessage(string uniqId, string _message)
    {
        // Posts From/Theme/Message to the chosen host; the coroutine resumes once the request
        // ends, and the loading state is cleared whether it failed or not.
        WWWForm form = new WWWForm();
        form.AddField("From", PlayerSave.GetString("PlayerID"));
        form.AddField("Theme", uniqId);
        form.AddField("Message", _message);
        WWW hs_post = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/Chat/setComplaint.php?", form);
        yield return hs_post;

        if (hs_post.error != null)
        {
            Debug.Log("There was an error send complaint level: " + hs_post.error);
        }
        else
        {
            Debug.Log("Loaded! " + hs_post.text);
        }

        LevelUI.instance.SetLoadComplaint(false);
    }

    //Кит первой помощи
    public void UseFirstAidKit()
    {
        AudioManager.Play("Button");
        bool breakKey = true; //тут перерываю цикл чтобы он не пробегал всю цепочку, а только первый элемент
        int numberItemKey = -1;
        // Scans slots from first to last; breakKey limits the use to the first slot holding a kit.
        for (int j = 0; j < (PlayerSave.GetInt("VIP") == 1 ? ControlGame.cellVip : ControlGame.cell); j++)
        {
            if (PlayerSave.GetInt("InventaryPlayer_FirstAidKit_" + j) > 0 && breakKey)
            {
                PlayerSave.SetInt("InventaryPlayer_FirstAidKit_" + j, PlayerSave.GetInt("InventaryPlayer_FirstAidKit_" + j) - 1);

                // Heals 50, capped at the saved maximum, e.g. 80 of 100 becomes 100 and 30 becomes
                // 80.
                PlayerController.instance.live = PlayerController.instance.live + 50 > PlayerSave.GetFloat("PlayerLive") ? PlayerSave.GetFloat("PlayerLive") : PlayerController.instance.live + 50;
                // The health bar shows the ratio, e.g. 80 / 100 fills 0.8.
                LevelUI.instance.playerLiveImg.fillAmount = PlayerController.instance.live / PlayerSave.GetFloat("PlayerLive");

                CheckFirstAidKit();
                numberItemKey = j;
                breakKey = false;
            }
        }

        // Empties the slot once its last kit is used.
        if (PlayerSave.GetInt("InventaryPlayer_FirstAidKit_" + numberItemKey) <= 0)
        {
            PlayerSave.SetInt("InventaryPlayer_FirstAidKit_" + numberItemKey, 0);
            PlayerSave.SetString("InventaryPlayer_" + numberItemKey, string.Empty);
            print("Set null Firstaidkit");
        }
        PlayerSaveFile.SaveFile();
    }

    //Проверка на наличие аптечки, чтобы включить кнопку использования
    public void CheckFirstAidKit()
    {
        bool breakKey = true;
        // The button stays hidden unless an Item19 first-aid kit is in the inventory.
        LevelUI.instance.buttonFisrtAidKit.SetActive(false);

        if (!ControlGame.instance.CheckForInventary("InventaryPlayer", "FirstAidKit", "Item19"))
            return;

        for (int i = 0; i < (PlayerSave.GetInt("VIP") == 1 ? ControlGame.cellVip : ControlGame.cell); i++)
        {
            // Shows the button with the count of the first slot that holds kits.
            if (PlayerSave.GetInt("InventaryPlayer_FirstAidKit_" + i) > 0 && breakKey)
            {
                LevelUI.instance.buttonFisrtAidKit.SetActive(true);
                LevelUI.instance.buttonFisrtAidKit.transform.Find("ImageNumber").transform.Find("Text").gameObject.GetComponent<Text>().text = PlayerSave.GetInt("InventaryPlayer_FirstAidKit_" + i).ToString();
                breakKey = false;
            }
        }
    }

    //ХАК БРАСЛЕТ///////////////////////////////////////////////////////////////////////////////////////////////////
    public void SetFastMove(bool value)
    {
        if (!value)
        {
            // Turning fast move off first closes its panel through the panel's animation.
            LevelUI.instance.panelCloseFastMove.GetComponent<AnimationMenu>().Close();
        }
        PlayerController.instance.SetFastMove(value);
    }

    public void MoveFast()
    {
        PlayerController.instance.PlayMove();
    }

    public void PointDownFastMove()
    {
        PlayerController.instance.PlayMoveVar();
    }
}
