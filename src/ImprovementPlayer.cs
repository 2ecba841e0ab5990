using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using LitJson;

/// <summary>
/// The game's data tables and the upgrades screen. itemData is the server's dataImp.json: for each
/// object (Enemy, Turret, Velcro, Generator, ControlConsole, Other) and feature, the value at every
/// upgrade level. dataFeatures is data.json: game-wide numbers. Both are set by LoadGame (or by
/// ControlGame in the editor) and are null until then.
/// Upgrade cards: card type n is the n-th object feature of itemData in file order; the level of
/// the card equipped for a type is kept in the player save under IntToName(type).
/// </summary>
public class ImprovementPlayer : MonoBehaviour
{
    public static ImprovementPlayer instance;

    public static JsonData itemData;

    public static JsonData dataFeatures;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The value of an object's feature at an upgrade level: itemData[objectName][feature][level].
    /// A level past the table's end reads the last level.
    /// </summary>
    public static float GetData(string objectName, string feature, int level)
    {
        JsonData levels = itemData[objectName][feature];
        if (!levels.IsArray)
            return ToFloat(levels);
        if (levels.Count == 0)
            return 0;
        return ToFloat(levels[Mathf.Clamp(level, 0, levels.Count - 1)]);
    }

    /// <summary>
    /// A game-wide number from data.json: dataFeatures[key].
    /// </summary>
    public static float GetData(string key)
    {
        return ToFloat(dataFeatures[key]);
    }

    /// <summary>
    /// icon true: the object the card type upgrades (its icon sprite name, e.g. "Enemy");
    /// icon false: the feature it upgrades (e.g. "Live").
    /// </summary>
    public string GetType(int cardType, bool icon)
    {
        string[] card = Card(cardType);
        if (card == null)
            return string.Empty;
        return icon ? card[0] : card[1];
    }

    /// <summary>
    /// The player save key holding the level of the card equipped for the type, e.g.
    /// "CardUse_Enemy_Live".
    /// </summary>
    public string IntToName(int cardType)
    {
        string[] card = Card(cardType);
        return card == null ? "CardUse_" + cardType : "CardUse_" + card[0] + "_" + card[1];
    }

    /// <summary>
    /// Upgrades screen tab (MainMenu.FeaturesButtons): shows the tab's panel group and fills the
    /// feature bars with the tab object's table at the equipped levels.
    /// </summary>
    public void SetPanel(int tab)
    {
        UIMenu ui = UIMenu.instance;
        if (ui.panelFeaturesPlayer != null) ui.panelFeaturesPlayer.SetActive(tab <= 1);
        if (ui.guardPanel != null) ui.guardPanel.SetActive(tab >= 4 && tab <= 7);
        if (ui.furniturePanel != null) ui.furniturePanel.SetActive(tab >= 8);

        string objectName = PanelObject(tab);
        if (objectName == null || itemData == null || !itemData.ContainsKey(objectName))
            return;
        GameObject parent = tab <= 1 ? ui.panelFeaturesPlayer : (tab <= 7 ? ui.guardPanel : ui.furniturePanel);
        ShowFeatures(objectName, parent != null ? parent.transform : ui.transform);
    }

    /// <summary>
    /// Player feature button (MainMenu.CharacterButtons): shows that feature's panel, hides the
    /// others, and fills the bars of the tab it belongs to.
    /// </summary>
    public void SetFeatures(int button)
    {
        GameObject[] panels = UIMenu.instance.featuresPlayerPanel;
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i] != null)
                panels[i].SetActive(i == button);
        }

        string objectName = FeatureObject(button);
        if (objectName != null && itemData != null && itemData.ContainsKey(objectName) && button < panels.Length && panels[button] != null)
            ShowFeatures(objectName, panels[button].transform);
    }

    /// <summary>
    /// One bar per feature of the object: the equipped level out of the table's levels, filled by
    /// the value's share of the top level's value.
    /// </summary>
    void ShowFeatures(string objectName, Transform parent)
    {
        List<UIMenu.Features> rows = new List<UIMenu.Features>();
        JsonData table = itemData[objectName];
        foreach (string name in table.Keys)
        {
            JsonData levels = table[name];
            int count = levels.IsArray ? levels.Count : 1;
            int level = Mathf.Clamp(PlayerSave.GetInt(IntToName(CardIndex(objectName, name))), 0, Mathf.Max(0, count - 1));
            float value = GetData(objectName, name, level);
            float top = Mathf.Abs(GetData(objectName, name, count - 1));
            UIMenu.Features row = new UIMenu.Features();
            row.name = name;
            row.level = (level + 1) + "/" + count;
            row.img = top > 0 ? Mathf.Clamp01(Mathf.Abs(value) / top) : 1f;
            row.active = true;
            rows.Add(row);
        }
        UIMenu.instance.SetFeatures(rows.ToArray(), 50f * rows.Count, parent);
    }

    // The itemData table behind each upgrades tab.
    static string PanelObject(int tab)
    {
        switch (tab)
        {
            case 4: return "Enemy";
            case 5: return "Turret";
            case 8: return "ControlConsole";
            case 9: return "Generator";
            case 11: return "Other";
            case 12: return "Velcro";
        }
        return null;
    }

    // The itemData table behind a feature button: 17-19 control console, 20 camera console,
    // 22-23 generator.
    static string FeatureObject(int button)
    {
        if (button >= 17 && button <= 19) return "ControlConsole";
        if (button == 20) return "Other";
        if (button == 22 || button == 23) return "Generator";
        return null;
    }

    // Card type n: the n-th {object, feature} pair of itemData in file order.
    static string[] Card(int cardType)
    {
        if (itemData == null || !itemData.IsObject || cardType < 0)
            return null;
        int n = 0;
        foreach (string objectName in itemData.Keys)
        {
            JsonData table = itemData[objectName];
            if (!table.IsObject)
                continue;
            foreach (string name in table.Keys)
            {
                if (n == cardType)
                    return new string[] { objectName, name };
                n++;
            }
        }
        return null;
    }

    static int CardIndex(string objectName, string featureName)
    {
        int n = 0;
        foreach (string o in itemData.Keys)
        {
            JsonData table = itemData[o];
            if (!table.IsObject)
                continue;
            foreach (string name in table.Keys)
            {
                if (o == objectName && name == featureName)
                    return n;
                n++;
            }
        }
        return -1;
    }

    static float ToFloat(JsonData value)
    {
        if (value == null) return 0;
        if (value.IsInt) return (int)value;
        if (value.IsLong) return (long)value;
        if (value.IsDouble) return (float)(double)value;
        if (value.IsBoolean) return (bool)value ? 1 : 0;
        float f;
        return float.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : 0;
    }
}
