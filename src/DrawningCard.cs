using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

/// <summary>
/// Upgrade cards: issuing them (packs, transcripts, the debug console), showing the ones just
/// issued, and the card panel where a card is picked and put in use.
/// PlayerSave: "Card_{type}_{level}" = number held; "CardNew_{type}_{level}" = 1 new since issued,
/// 2 viewed; the key ImprovementPlayer.IntToName(type) = the level of that type in use.
/// Levels are 0-based (0 is shown as "1 Lvl").
/// </summary>
public class DrawningCard : MonoBehaviour
{
    public static DrawningCard instance;

    /// <summary>
    /// Card types are the upgradable features of ImprovementPlayer.itemData (type n = n-th feature);
    /// countType is used only while that table is not loaded.
    /// </summary>
    public int countType = 17;
    public int countLevel = 10;

    [Header("Panel of cards held")]
    public GameObject panel;
    public Transform parentCards;
    public Button buttonUse;

    [Header("Panel of cards just issued")]
    public GameObject panelNew;
    public Transform parentNew;

    private readonly List<int[]> issued = new List<int[]>();
    private readonly List<GameObject> objCards = new List<GameObject>();
    private readonly List<GameObject> objNew = new List<GameObject>();
    private GameObject prefab;

    private ButtonCard current;
    private int currentType = -1;
    private int currentLevel;

    void Awake()
    {
        instance = this;
    }

    /// <summary>Issues one card of a random type at `level`; `save` writes the save file at once.</summary>
    public void Type(int level, bool save)
    {
        TypeCreate(Random.Range(0, CountType()), level, save);
    }

    /// <summary>Issues one card of `type` at `level`; `save` writes the save file at once.</summary>
    public void TypeCreate(int type, int level, bool save)
    {
        level = Mathf.Clamp(level, 0, countLevel - 1);

        string key = type + "_" + level;
        PlayerSave.SetInt("Card_" + key, PlayerSave.GetInt("Card_" + key) + 1, save);
        PlayerSave.SetInt("CardNew_" + key, 1, save);
        issued.Add(new int[] { type, level });

        Analytics.CustomEvent("Card: issued", new Dictionary<string, object> { { "Type", type }, { "Level", level + 1 } });
    }

    /// <summary>Shows the cards issued since the last call.</summary>
    public void NewCards()
    {
        Clear(objNew);
        if (panelNew != null && LoadPrefab() != null)
        {
            panelNew.SetActive(issued.Count > 0);
            for (int i = 0; i < issued.Count; i++)
            {
                GameObject obj = Instantiate(prefab, parentNew);
                obj.GetComponent<ButtonCard>().Set(issued[i][0], issued[i][1]);
                objNew.Add(obj);
            }
        }
        issued.Clear();
    }

    /// <summary>Opens the panel of the cards held, one button per type and level.</summary>
    public void OpenPanel()
    {
        if (UIMenu.instance != null && UIMenu.instance.panelOk != null && UIMenu.instance.panelOk.activeSelf)
            UIMenu.OkPanelClose();

        panel.SetActive(true);
        current = null;
        currentType = -1;
        if (buttonUse != null)
            buttonUse.gameObject.SetActive(false);

        Clear(objCards);
        if (LoadPrefab() == null)
            return;

        int index = 0;
        for (int type = 0; type < CountType(); type++)
        {
            for (int level = 0; level < countLevel; level++)
            {
                int number = PlayerSave.GetInt("Card_" + type + "_" + level);
                if (number <= 0)
                    continue;

                GameObject obj = Instantiate(prefab, parentCards);
                obj.GetComponent<ButtonCard>().Set(type, level, number, index);
                objCards.Add(obj);
                index++;
            }
        }
    }

    /// <summary>A card of the panel was picked: it is marked current and seen.</summary>
    public void CurrentCard(ButtonCard card, int type, int level, int index)
    {
        if (current != null && current != card)
            current.SetCurrent(false);

        current = card;
        currentType = type;
        currentLevel = level;
        card.SetCurrent(true);
        card.ViewNew();
    }

    /// <summary>Shows the use button for the picked card; a card already in use cannot be used again.</summary>
    public void ButtonUse(bool inUse)
    {
        if (buttonUse == null)
            return;

        buttonUse.gameObject.SetActive(currentType >= 0);
        buttonUse.interactable = !inUse;
        buttonUse.onClick.RemoveAllListeners();
        buttonUse.onClick.AddListener(Use);
    }

    /// <summary>Puts the picked card's level in use for its type and sends the levels in use.</summary>
    private void Use()
    {
        if (currentType < 0 || PlayerSave.GetInt("Card_" + currentType + "_" + currentLevel) <= 0)
            return;

        PlayerSave.SetInt(ImprovementPlayer.instance.IntToName(currentType), currentLevel);
        PlayerSaveFile.SaveFile();

        string levels = string.Empty;
        for (int type = 0; type < CountType(); type++)
        {
            levels += (type > 0 ? "," : string.Empty) + PlayerSave.GetInt(ImprovementPlayer.instance.IntToName(type));
        }
        if (NetworkAsync.Profile.ProfilePlayer.instance != null)
            NetworkAsync.Profile.ProfilePlayer.SetLevelCard(levels);

        AudioManager.Play("Button");
        OpenPanel();
    }

    /// <summary>Number of card types: the features of all objects in ImprovementPlayer.itemData.</summary>
    private int CountType()
    {
        LitJson.JsonData data = ImprovementPlayer.itemData;
        if (data == null || !data.IsObject)
            return countType;

        int count = 0;
        foreach (string objectName in data.Keys)
        {
            if (data[objectName].IsObject)
                count += data[objectName].Count;
        }
        return count > 0 ? count : countType;
    }

    private GameObject LoadPrefab()
    {
        if (prefab == null)
            prefab = Resources.Load("UI/Cards/Card") as GameObject;
        return prefab;
    }

    private static void Clear(List<GameObject> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
                Destroy(list[i]);
        }
        list.Clear();
    }
}
