/*
 * Decides when the level loads whether a wardrobe or PC holds something, and hands it out when the
 * player opens it. Start waits two seconds, then uses weighted random picks to choose a wardrobe
 * item index, or crypto or info amounts for a PC; tutorial objects take a fixed wardrobe index
 * instead. Open turns that state into an inventory entry or a PC reward, along with analytics,
 * daily quests and the tutorial step. It then clears yesItem so the object has no item to offer
 * after that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;

public class ItemFind : MonoBehaviour {

    public Transform headObj;

    [HideInInspector]
    public bool yesItem;
    /// <summary>
    /// Index into the level's wardrobeItem array, with -1 meaning the wardrobe is empty.
    /// </summary>
    int wardrobe = -1;
    int pc;

    [HideInInspector]
    public int crypto;
    [HideInInspector]
    public int info;

    public bool item = true;

    public Type _type;
    public string nameItem;
    public int numberItem;

    [Space(20f)]
    [Header("Tutorial")]
    public bool tutorial;
    public int numItem, numTutorial;
    public bool butShow;
    [HideInInspector]
    public bool taked = true;
    [SerializeField]
    int room;

    public enum Type
    {
        Wardrobe,
        PC
    }

    IEnumerator Start()
    {
        // The delay gives the level's shared settings on GameControllInLevel time to load before
        // they are read.
        yield return new WaitForSeconds(2f);

        if (!tutorial)
        {
            // A weighted pick of index 1 from PercentItemYes means the object is empty; any other
            // index means it holds something.
            yesItem = Choose(PlayerSave.GetArrayFloat("PercentItemYes")) == 1 ? false : true;
            if (!item) yesItem = false;
            if (yesItem)
            {
                if (_type == Type.Wardrobe)
                {
                    wardrobe = (int)ChooseWardrobe(GameControllInLevel.instance.wardrobeItem);
                }
                if (_type == Type.PC)
                {
                    // pc index 0 rolls crypto and index 1 rolls info; any other index leaves both
                    // at zero. The integer Random.Range excludes its upper bound.
                    pc = (int)Choose(GameControllInLevel.instance.chacnePC);
                    if (pc == 0)
                    {
                        crypto = Random.Range(GameControllInLevel.instance.cryptoRandomLevel[0], GameControllInLevel.instance.cryptoRandomLevel[1]);
                    }
                    if (pc == 1)
                    {
                        info = Random.Range(GameControllInLevel.instance.infoRandomLevel[0], GameControllInLevel.instance.infoRandomLevel[1]);
                    }
                }
            }
        }
        else if (item)
        {
            yesItem = item;
            if (_type == Type.Wardrobe)
            {
                // Tutorial wardrobes always hold the item set in numItem rather than a random one.
                wardrobe = numItem;
            }
            if (_type == Type.PC)
            {
                pc = (int)Choose(GameControllInLevel.instance.chacnePC);
                if (pc == 0)
                {
                    crypto = Random.Range(GameControllInLevel.instance.cryptoRandomLevel[0], GameControllInLevel.instance.cryptoRandomLevel[1]);
                }
                if (pc == 1)
                {
                    info = Random.Range(GameControllInLevel.instance.infoRandomLevel[0], GameControllInLevel.instance.infoRandomLevel[1]);
                }
            }
        }
    }

    public void Open()
    {
        // In TestBase mode a wardrobe always opens as empty and a PC gives nothing; no rewards or
        // quests are recorded.
        if (ControlGame._typeGame == ControlGame.TypeGame.TestBase)
        {
            if (_type == Type.Wardrobe)
            {
                wardrobe = -1;
                if (wardrobe == -1) GameControllInLevel.instance.invenatry.SetTemporaryItem(this);
                GameControllInLevel.instance.invenatry._Start();
            }
            return;
        }

        // taked must be true as well; when it is, nameItem comes from the wardrobe index and
        // quests and scores are credited. "Item20" is given as a stack of 8 and every other item
        // as one.
        if (yesItem && _type == Type.Wardrobe && taked)
        {
            nameItem = GameControllInLevel.instance.wardrobeItem[wardrobe].name;
            numberItem = nameItem == "Item20" ? 8 : 1;
            ConvertToDailyQuest(wardrobe);
            ScoreLevel.SetLevelScore(ScoreLevel.TypeLevelScore.FoundItem, false);
        }

        if (_type == Type.Wardrobe)
        {
            if (wardrobe != -1)
            {
                // The inventory gets the item name whenever an index was rolled. A -1 index opens
                // the inventory with only this object, for the empty case.
                GameControllInLevel.instance.invenatry.SetTemporaryItem(nameItem, this);
            }
            else
            {
                print("Set item");
                GameControllInLevel.instance.invenatry.SetTemporaryItem(this);
            }
            GameControllInLevel.instance.invenatry._Start();
            Analytics.CustomEvent("Found wardrobe: " + (wardrobe == -1 ? "null" : nameItem), new Dictionary<string, object>
            {
            });
        }
        if (_type == Type.PC)
        {
            if (crypto != 0)
            {
                Analytics.CustomEvent("Found PC: crypto", new Dictionary<string, object>
            {
            });
            }
            else if (info != 0)
            {
                Analytics.CustomEvent("Found PC: info", new Dictionary<string, object>
            {
            });
            }
            else
            {
                Analytics.CustomEvent("Found PC: null", new Dictionary<string, object>
            {
            });
            }
            if (crypto != 0)
            {
                EncriptValue.AddInt("CryptoLevelPC", crypto);
                DailyQuest.Set(7, crypto);
            }
            else if (info != 0)
            {
                EncriptValue.AddInt("InfoEncriptPC", info);
                DailyQuest.Set(8, info);
            }
            // Type code 2 means info, 1 means crypto and 0 means nothing, and the amount is passed
            // to match. Info wins here, while the checks above test crypto first.
            CanvasFallow.instance.CreateFindPC(headObj == null ? transform : headObj, info == 0 ? crypto == 0 ? 0 : 1 : 2, info == 0 ? crypto == 0 ? 0 : crypto : info);
            // Zeroing the amounts means opening the PC again gives no second reward.
            crypto = 0;
            info = 0;
        }

        CanvasFallow.instance.DestroyArrow(headObj);
        yesItem = false;

        if (tutorial)
        {
            Tutorial.Close();
            if (numTutorial == 1) Tutorial.Open(LocalizationManager.GetWord("Tutorial_text_4"), -320f);
            FirstTutorial.instance.OpenInventary(room);
        }
    }

    public void SetNullWardrobe()
    {
        nameItem = string.Empty;
        numItem = 0;
    }

    void ConvertToDailyQuest(int value)
    {
        if (value == 0)
        {
            DailyQuest.Set(0);
            Quest.Set(TypeQuest.Type.FindLevelSound);
        }
        if (value == 1)
        {
            DailyQuest.Set(1);
            Quest.Set(TypeQuest.Type.FindLevelCombat);
        }
        if (value == 2)
        {
            DailyQuest.Set(2);
            Quest.Set(TypeQuest.Type.FindLevelScanner);
        }
        if (value == 3)
        {
            DailyQuest.Set(3);
            Quest.Set(TypeQuest.Type.FindLevelElectro);
        }
        if (value == 4)
        {
            DailyQuest.Set(14);
        }
        if (value == 5)
        {
            DailyQuest.Set(15);
        }
        if (value == 10)
        {
            DailyQuest.Set(9);
            DailyQuest.Set(13);
        }
        if (value == 11)
        {
            DailyQuest.Set(10);
        }
        if (value == 12)
        {
            DailyQuest.Set(11);
        }
        if (value == 13)
        {
            DailyQuest.Set(12);
        }
        if (value == 14)
        {
            DailyQuest.Set(16);
            Quest.Set(TypeQuest.Type.FindLevelFirstKit);
        }
        if (value == 16)
        {
            DailyQuest.Set(4);
            Quest.Set(TypeQuest.Type.FindLevelTimerSound);
        }
        if (value == 17)
        {
            DailyQuest.Set(5);
            Quest.Set(TypeQuest.Type.FindLevelTimerLaser);
        }
        if (value == 18)
        {
            DailyQuest.Set(6);
            Quest.Set(TypeQuest.Type.FindLevelChip);
        }
    }

    /// <summary>
    /// Roulette-wheel pick: the random point is walked across the cumulative weights. With weights
    /// 50, 30, 20 and Random.value 0.65 the point is 65; it is not below 50, so it becomes 15, and
    /// 15 is below 30, so the result is 1.
    /// </summary>
    float ChooseWardrobe(GameControllInLevel.WardrobeItem[] probs)
    {

        float total = 0;

        foreach (GameControllInLevel.WardrobeItem elem in probs)
        {
            total += elem.percentChance;
        }

        float randomPoint = Random.value * total;

        for (int i = 0; i < probs.Length; i++)
        {
            if (randomPoint < probs[i].percentChance)
            {
                return i;
            }
            else
            {
                randomPoint -= probs[i].percentChance;
            }
        }
        // Covers a point equal to the total, which can happen because Random.value may return 1.
        // An empty array returns -1.
        return probs.Length - 1;
    }
    /// <summary>
    /// Uses the same weighted pick as ChooseWardrobe on plain weights. It returns the index as a
    /// float, so callers cast it, and an empty list gives -1.
    /// </summary>
    float Choose(List<float> probs)
    {

        float total = 0;

        foreach (float elem in probs)
        {
            total += elem;
        }

        float randomPoint = Random.value * total;

        for (int i = 0; i < probs.Count; i++)
        {
            if (randomPoint < probs[i])
            {
                return i;
            }
            else
            {
                randomPoint -= probs[i];
            }
        }
        return probs.Count - 1;
    }
}
