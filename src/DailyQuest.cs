using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily quests: each server day (getAllData "day_year") draws `countQuest` tasks from the table;
/// gameplay counts toward them through the static Set, which works in any scene because the state
/// lives in PlayerSave; a task that reaches its target pays its Gold the next time the menu starts.
/// Quest types: 0-6 and 9-16 wardrobe item kinds found, 7 crypto found (amount), 8 info found
/// (amount), 17 guard killed, 18 generator destroyed, 19 barrel exploded, 20 turret destroyed,
/// 21 control console hacked, 22 camera console hacked, 23 server hacked, 24 door hacked.
/// PlayerSave keys: DailyQuestDay, DailyQuestType_i, DailyQuestTarget_i (0 = empty slot),
/// DailyQuestValue_i, DailyQuestGold_i, DailyQuestPaid_i.
/// </summary>
public class DailyQuest : MonoBehaviour
{
    public static DailyQuest instance;

    [Serializable]
    public class Task
    {
        public int type;
        public int target;
        public int gold;
    }

    public Task[] tasks = DefaultTasks();
    public int countQuest = 3;

    [Header("UI")]
    public Text[] textQuest = new Text[0];
    public Image[] imgProgress = new Image[0];
    public GameObject[] imgDone = new GameObject[0];

    void Awake()
    {
        instance = this;
    }

    /// <summary>Adds `amount` to today's quests of type `questType` that are not yet complete.</summary>
    public static void Set(int questType, int amount = 1)
    {
        for (int i = 0; i < SlotCount(); i++)
        {
            int target = PlayerSave.GetInt("DailyQuestTarget_" + i);
            if (target <= 0 || PlayerSave.GetInt("DailyQuestType_" + i) != questType)
                continue;

            int value = PlayerSave.GetInt("DailyQuestValue_" + i);
            if (value >= target)
                continue;

            PlayerSave.SetInt("DailyQuestValue_" + i, Mathf.Min(target, value + amount));
        }

        if (instance != null)
            instance.SetUI();
    }

    /// <summary>
    /// Called with the server day on each menu start: a new day draws new quests; completed ones
    /// are paid once.
    /// </summary>
    public void _Start(string dayOfYear)
    {
        if (PlayerSave.GetString("DailyQuestDay") != dayOfYear)
        {
            Draw();
            PlayerSave.SetString("DailyQuestDay", dayOfYear);
        }

        Pay();
        PlayerSaveFile.SaveFile();
        SetUI();
    }

    /// <summary>Writes each quest's localised name and progress.</summary>
    public void SetUI()
    {
        for (int i = 0; i < SlotCount(); i++)
        {
            int target = PlayerSave.GetInt("DailyQuestTarget_" + i);
            int value = PlayerSave.GetInt("DailyQuestValue_" + i);

            if (i < textQuest.Length && textQuest[i] != null)
            {
                textQuest[i].text = target > 0
                    ? LocalizationManager.GetWord("DailyQuest_" + PlayerSave.GetInt("DailyQuestType_" + i)) + " " + value + "/" + target
                    : string.Empty;
            }
            if (i < imgProgress.Length && imgProgress[i] != null)
                imgProgress[i].fillAmount = target > 0 ? (float)value / target : 0f;
            if (i < imgDone.Length && imgDone[i] != null)
                imgDone[i].SetActive(target > 0 && value >= target);
        }
    }

    private void Draw()
    {
        int[] order = new int[tasks.Length];
        for (int i = 0; i < order.Length; i++) order[i] = i;
        // Partial shuffle: the first countQuest entries become distinct random tasks.
        for (int i = 0; i < order.Length - 1; i++)
        {
            int j = UnityEngine.Random.Range(i, order.Length);
            int t = order[i]; order[i] = order[j]; order[j] = t;
        }

        for (int i = 0; i < countQuest; i++)
        {
            Task task = i < order.Length ? tasks[order[i]] : null;
            PlayerSave.SetInt("DailyQuestType_" + i, task != null ? task.type : 0);
            PlayerSave.SetInt("DailyQuestTarget_" + i, task != null ? task.target : 0);
            PlayerSave.SetInt("DailyQuestGold_" + i, task != null ? task.gold : 0);
            PlayerSave.SetInt("DailyQuestValue_" + i, 0);
            PlayerSave.SetInt("DailyQuestPaid_" + i, 0);
        }
        PlayerSave.SetInt("DailyQuestCount", countQuest);
    }

    private void Pay()
    {
        int gold = 0;
        for (int i = 0; i < SlotCount(); i++)
        {
            int target = PlayerSave.GetInt("DailyQuestTarget_" + i);
            if (target > 0 && PlayerSave.GetInt("DailyQuestValue_" + i) >= target && PlayerSave.GetInt("DailyQuestPaid_" + i) == 0)
            {
                PlayerSave.SetInt("DailyQuestPaid_" + i, 1);
                gold += PlayerSave.GetInt("DailyQuestGold_" + i);
            }
        }

        if (gold <= 0)
            return;

        EncriptValue.AddInt("Gold", gold);
        if (UIMenu.instance != null)
        {
            UIMenu.GetGold();
            UIMenu.instance.SetGold();
        }
    }

    private static int SlotCount()
    {
        return PlayerSave.GetInt("DailyQuestCount");
    }

    private static Task[] DefaultTasks()
    {
        Task[] list = new Task[25];
        for (int i = 0; i < list.Length; i++)
        {
            list[i] = new Task { type = i, target = 2, gold = 5 };
        }
        list[7].target = 150;  list[7].gold = 10;   // crypto found
        list[8].target = 150;  list[8].gold = 10;   // info found
        list[17].target = 3;   list[17].gold = 10;  // guards killed
        list[18].target = 1;                        // generator destroyed
        list[21].target = 1;                        // control console hacked
        list[22].target = 1;                        // camera console hacked
        list[23].target = 1;   list[23].gold = 10;  // server hacked
        list[24].target = 3;                        // doors hacked
        return list;
    }
}
