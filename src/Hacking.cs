/*
 * Drives the hacking panel for one `HackingObj` at a time. `Open` binds the object, fills its
 * reward and gold texts, and hands it to `HackingGameController`, which reports back through
 * `Lose` and `Finish`. `Lose` records a failed attempt, prices the next retry and reveals the
 * restart button. `Restart` charges that price outside the tutorial and restarts the game.
 * `Finish` credits crypto and info to the level once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using NetworkAsync;
using NetworkAsync.Profile;
using UnityEngine.Analytics;

public class Hacking : MonoBehaviour{
    public static Hacking instance;
    HackingGameController hackingGame;
    int hackingStart;
    HackingObj hackingObj;

    [SerializeField] GameObject panel;
    [SerializeField] Text gold;
    [SerializeField] Text crypto;
    [SerializeField] Text info;
    [SerializeField] Text goldAttempt;
    [SerializeField] GameObject panelInfoAndCrypto;
    GameObject buttonRestart;

    bool onceHacking = true;

    void Awake(){ instance = this; }

    void Start () {
        hackingStart = (int)ImprovementPlayer.GetData("HackingStart");
        hackingGame = GetComponent<HackingGameController>();

        // The restart button is the grandparent of the `goldAttempt` text, so the prefab hierarchy
        // must keep that nesting.
        buttonRestart = goldAttempt.transform.parent.transform.parent.gameObject;
    }

    public void Open(HackingObj obj){
        panel.SetActive(true);
        hackingObj = obj;

        panelInfoAndCrypto.SetActive(hackingObj.hacked);

        crypto.text = hackingObj.crypto.ToString();
        info.text = hackingObj.info.ToString();

        UpdateGold();

        hackingObj.Set(hackingGame.speed);
        hackingGame.Set(obj);

        goldAttempt.text = hackingObj.goldRestart.ToString();
        // With no attempts left to count, the restart button is hidden here; `Lose` reveals it
        // again.
        if(hackingObj.attempt == 0) buttonRestart.gameObject.SetActive(false);

        onceHacking = true;
        Analytics.CustomEvent("Hacking: Open", new Dictionary<string, object>() {
            { "Level", obj.level }});  
    }

    public void Lose(){
        // `onceHacking` lets each run count only one failure; `Open` and `Restart` re-arm it.
        if (!onceHacking) return;

        AudioManager.Play("ErrorHacking");
        print("Lose");
        hackingObj.SetAttempt();
        // When `attempt` is 0, the price is set to 0 without calling `GoldNext`, so `buffer` keeps
        // its last value.
        hackingObj.goldRestart = hackingObj.attempt == 0 ? 0 : GoldNext(hackingObj.attempt);
        goldAttempt.text = hackingObj.goldRestart.ToString();
        onceHacking = false;
        // The price label is hidden in the Tutorial scene, where `Restart` charges nothing.
        buttonRestart.transform.Find("Price").transform.gameObject.SetActive(SceneManager.GetActiveScene().name != "Tutorial");
        buttonRestart.gameObject.SetActive(true);
        Analytics.CustomEvent("Hacking: Lose", new Dictionary<string, object>() {
            { "Level", hackingObj.level }});
    }

    public void Finish(){
        // A hacked object returns immediately, so rewards are granted only once.
        if (hackingObj.hacked) return;
        hackingObj.hacked = true;

        panelInfoAndCrypto.SetActive(true);

        // The displayed amounts are each capped at `InfoLevelMax`; the level's setters separately
        // cap the stored totals.
        crypto.text = (hackingObj.crypto < PlayerSave.GetInt("InfoLevelMax") ? hackingObj.crypto : PlayerSave.GetInt("InfoLevelMax")).ToString();
        info.text = (hackingObj.info < PlayerSave.GetInt("InfoLevelMax") ? hackingObj.info : PlayerSave.GetInt("InfoLevelMax")).ToString();

        GameControllInLevel.instance.CryptoLevel += hackingObj.crypto;
        GameControllInLevel.instance.InfoEncripted += hackingObj.info;

        hackingObj.Finish();

        AudioManager.Play("HackingTrue");

        LevelUI.instance.UpdateLevelAward();
        Teleport.instance.SetFinish();

        Analytics.CustomEvent("Hacking: Finish", new Dictionary<string, object>() {
            { "Level", hackingObj.level }});
    }

    public void Restart(){
        AudioManager.Play("Button");
        // Outside the tutorial, a player without enough gold gets only the click sound.
        if (SceneManager.GetActiveScene().name != "Tutorial")
            if (EncriptValue.GetInt("Gold") < hackingObj.goldRestart) return;

        if (hackingObj.hacked) return;

        onceHacking = true;
        hackingObj.currentLine = 0;
        hackingGame.Restart();

        // Outside the tutorial gold is deducted, then mirrored to the profile and saved right away.
        if (SceneManager.GetActiveScene().name != "Tutorial") EncriptValue.MinusInt("Gold", hackingObj.goldRestart);
        UpdateGold();
        ProfilePlayer.Set("Gold", EncriptValue.GetInt("Gold").ToString());
        PlayerSave.Save();

        buttonRestart.gameObject.SetActive(false);
        hackingObj.SetStart();
        
        Analytics.CustomEvent("Hacking: Restart", new Dictionary<string, object>() {
            { "Level", hackingObj.level }});
    }

    public void Close(){
        hackingGame.Close();
    }

    public void UpdateGold(){
        gold.text = EncriptValue.GetInt("Gold").ToString();
    }

    int GoldNext(int currentGame){
        int result = 0;
        // Passing 1 gives `hackingStart`, 2 or more gives double the stored `buffer`, and anything
        // else gives 0. The result becomes the new `buffer`, so with `hackingStart` 6 successive
        // calls with 1, 2, 3 return 6, 12, 24.
        if (currentGame == 1) result = currentGame * hackingStart;
        else if (currentGame >= 2) result = 2 * hackingObj.buffer;

        hackingObj.buffer = result;
        return result;
    }
}
