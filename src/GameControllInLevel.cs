/*
 * Acts as the per-level hub. `Awake` publishes the instance, enemies, cameras and servers register
 * into its lists, and `Alarm`, `FindPlayer` and `CameraEnemyOff` walk those lists to broadcast
 * changes. `Start` waits a frame and two seconds, then hands the servers to `SaveMap` or, in the
 * Tutorial scene, opens the first hint. Crypto and info rewards are stored through `EncriptValue`,
 * capped at the saved `InfoLevelMax`.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using NetworkAsync;

public class GameControllInLevel : MonoBehaviour{
    public static GameControllInLevel instance = null;
    public static Vector3 posSphere;
    public static int numRestart;

    [System.Serializable]public class WardrobeItem{
        public string name;
        public float percentChance;
    }
    public int see;
    public static bool afterListAttack;
    public Inventary invenatry;
    bool alarmOnce = true;
    bool findOnce = true;

    public WardrobeItem[] wardrobeItem;

    [HideInInspector] public List<EnemyController> enemyController = new List<EnemyController>();
    List<Door> door = new List<Door>();
    [HideInInspector] public List<CameraEnemy> cameraEnemy = new List<CameraEnemy>();
    [HideInInspector] public List<ServerEnemy> serverEnemy = new List<ServerEnemy>();

    [Tooltip("starting gold to hacking repeat")]
    public int startHackingGold = 6;

    
    public int[] infoRandomLevel;
    public int[] cryptoRandomLevel;
    public int CryptoLevel {
        get { return EncriptValue.GetInt("CryptoLevel"); }
        set {
            // Values at or above `InfoLevelMax` store the cap: with a max of 5, assigning 7 stores
            // 5 and assigning 3 stores 3. `InfoEncripted` follows the same rule.
            if (value >= PlayerSave.GetInt("InfoLevelMax")) EncriptValue.SetInt("CryptoLevel", PlayerSave.GetInt("InfoLevelMax"));
            else EncriptValue.SetInt("CryptoLevel", value);
        }
    }
    public int InfoEncripted  {
        get { return EncriptValue.GetInt("InfoEncriptLevel"); }
        set {
            if (value >= PlayerSave.GetInt("InfoLevelMax")) EncriptValue.SetInt("InfoEncriptLevel", PlayerSave.GetInt("InfoLevelMax"));
            else EncriptValue.SetInt("InfoEncriptLevel", value);
        }
    }

    public List<float> chanceItem = new List<float>();
    public List<float> chacnePC;

    void Awake(){ instance = this; }

    /// <summary>
    /// Because `Start` is a coroutine, servers added through `AddServer` during the first frame and
    /// the following two seconds are included when `SetInServerData` receives the list.
    /// </summary>
    IEnumerator Start () {
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(2f);

        if(SceneManager.GetActiveScene().name != "Tutorial"){
            
            if(!ControlGame.miniGame) SaveMap.instance.SetInServerData(serverEnemy);
        } else {
            Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_0"), FirstTutorial.instance.wardrobe.transform, -300f);
        }
    }

    public static void AddServer(ServerEnemy _server){
        instance.serverEnemy.Add(_server);
    }

    public void SetEnemyController(EnemyController value){
        enemyController.Add(value);
    }

    public void Alarm(bool dead = false){
        // In the tutorial, a sighting ends the tutorial with code 0 after the first enemy death,
        // or with code 2 while the second door is still closed; otherwise nothing happens.
        if(SceneManager.GetActiveScene().name == "Tutorial"){
            if (FirstTutorial.instance.firstDeadEnemy){
                FirstTutorial.instance.EndTutorial(LocalizationManager.GetWord("Tutorial_text_16"), 0);
                Analytics.CustomEvent("Tutorial: Found enemy in room: " + (2), new Dictionary<string, object>());
            }
            else if (FirstTutorial.instance.openSecondDoor == false){
                FirstTutorial.instance.EndTutorial(LocalizationManager.GetWord("Tutorial_text_16"), 2);
                Analytics.CustomEvent("Tutorial: Found enemy in room: " + (3), new Dictionary<string, object>());
            }
        }else {
            // Outside the tutorial, the broadcast runs once per level. Once `alarmOnce` latches
            // false, later calls only reach the final `SeePlayer` check.
            if (alarmOnce){
                if (ControlGame.miniGame == false){
                    for (int i = 0; i < enemyController.Count; i++){
                        enemyController[i].Alarm();
                    }
                    // When `dead` is true (an alarm from a found body), enemies are still alerted,
                    // but `see` stays unset and the DeadFound message is shown.
                    if (!dead) SeePlayer();
                    ScoreLevel.SetShadowScore(ScoreLevel.TypeShadowScore.EnemyView, true);
                }
                alarmOnce = false;
                LevelUI.instance.SetFound(!dead ? "Game_27" : "DeadFound");
            }
        }
        // This runs on every call, including tutorial and repeat alarms, so `see` is set whenever
        // a live sighting is reported outside mini-games.
        if (!ControlGame.miniGame && !dead) SeePlayer();
    }

    public void FindPlayer(Vector3 lastPosition, EnemyController.TypeFind type, float distance){
        if(findOnce){
            findOnce = false;
        }
        // Forwards `lastPosition` and `distance` to `Find` on each registered enemy.
        for (int i = 0; i < enemyController.Count; i++){
            enemyController[i].Find(lastPosition, distance);
        }
    }

    public static void CameraEnemyAdd(CameraEnemy _camera){
        instance.cameraEnemy.Add(_camera);
    }

    public static void SeePlayer(){
        instance.see = 1;
    }

    public static void CameraEnemyOff(bool active, bool statistic){
        // Applies the same flags both to this level's registered cameras and to `ControlGame`'s
        // `camEnemy` list.
        for (int i = 0; i < instance.cameraEnemy.Count; i++){
            instance.cameraEnemy[i].TurnOff(active, statistic);
        }
        for (int i = 0; i < ControlGame.instance.camEnemy.Count; i++){
            ControlGame.instance.camEnemy[i].TurnOff(active, statistic);
        }
    }
}
