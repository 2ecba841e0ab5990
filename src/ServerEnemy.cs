/*
 * Registers a hackable server with the game controllers and, when the player trigger enters,
 * passes its hacking level and its crypto and info rewards to HackingObj. Each repeat hack has a
 * gold price that doubles every time.
 */
using UnityEngine;

public class ServerEnemy : MonoBehaviour
{
    public Transform head;
    private bool startHacking;
    float timeHacking = 4;
    private float timeRandom = -1;
    private float value;
    public float percent = 50;
    public int hackingLevel;
    private int currentHack = 1;
    public int crypto = 15; //start value 
    public int info = 10; //start value 
    private int bufferInt;

    private int gold;
    private AudioSource sound;
    void Start()
    {
        ControlGame.instance.SetServer(this);
        GameControllInLevel.AddServer(this);
        sound = GetComponent<AudioSource>();
        if (ControlGame._typeGame == ControlGame.TypeGame.Game || ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            sound.Play();
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("PlayerEvent"))
        {
            GetComponent<HackingObj>().Set(hackingLevel, crypto, info);
        }
    }
    /// <summary>
    /// Shows the button only when stored gold is strictly above the current repeat price.
    /// </summary>
    public void SetButton(GameObject obj)
    {
        obj.SetActive(EncriptValue.GetInt("Gold") > gold ? true : false);
    }

    /// <summary>
    /// Resets the hacking timers and reports the price of this repeat, which GoldNext doubles on
    /// each call.
    /// </summary>
    public void Repeat()
    {
        startHacking = true;
        timeHacking = 4;
        timeRandom = -1;
        gold = GoldNext(currentHack++);
        CanvasFallow.instance.FinishHacking(gold,false,false,this.crypto,info,this);
    }
    /// <summary>
    /// The first call costs startHackingGold, and each later call doubles the previous price kept
    /// in bufferInt: a start of 10 gives 10, then 20, then 40.
    /// </summary>
    private int GoldNext(int currentGame)
    {
        int price = 0;
        if(currentGame == 1)
        {
            price = currentGame * GameControllInLevel.instance.startHackingGold;
        }
        else if(currentGame >= 2)
        {
            price = 2 * bufferInt;
        }
        bufferInt = price;
        return price;
    }
}
