/*
 * Shows a shield panel based on the saved ShieldBase flag and reacts to shield timers. SetShiled
 * registers a shield timer with ServerTimer, for the player's own ID or a given ID, and opens an
 * OK panel. SetFinish and Finish then set or clear ShieldBase in PlayerSave, save the file and
 * show localized messages. SetPanel is the single place that toggles the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Shield : MonoBehaviour
{
    public static Shield instance;
    [SerializeField] GameObject panelShield;
    [SerializeField] Text timeText;

    void Awake()
    {
        instance = this;
    }

    System.Collections.IEnumerator Start()
    {
        // The panel starts hidden and is shown after one second only if ShieldBase is 1.
        SetPanel(false);
        yield return new WaitForSeconds(1);
        SetPanel(PlayerSave.GetInt("ShieldBase") == 1 ? true : false);
    }

    public void SetTime(string _time, bool value)
    {
        // When value is false, the time text is cleared as the panel is hidden.
        timeText.text = value == true ? _time : string.Empty;
        SetPanel(value);
    }

    public void SetShiled(string time, bool openPanel = true)
    {
        // Passes the current ShieldBase value along with the player's own ID; the enemy overload
        // passes 0.
        ServerTimer.Set(PlayerSave.GetString("PlayerID"), time, ServerTimer.Type.Shield, PlayerSave.GetInt("ShieldBase"), true);
        if (openPanel)
            UIMenu.PanelOk(string.Empty, true, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
        // Remembered so that SetFinish skips its own message when this call opened no panel.
        openPanelOk = openPanel;
    }

    /// Set shield for enemy
    public void SetShiled(string time, string id,  bool ownShield)
    {
        MyDebug.Log("Set shield for enemy: " + id);
        ServerTimer.Set(id, time, ServerTimer.Type.Shield, 0, ownShield);
        UIMenu.PanelOk(string.Empty, true, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
    }

    bool openPanelOk = true;
    public void SetFinish(bool end)
    {
        // When end is false, the purchase error message is shown and ShieldBase is left unchanged.
        if (end)
        {
            MyDebug.Log("Set finish shield");
            SetPanel(true);
            if(openPanelOk)
                UIMenu.PanelOk(LocalizationManager.GetWord("BuyShieldFinish"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
            PlayerSave.SetInt("ShieldBase", 1);
            PlayerSaveFile.SaveFile();
        }
        else
        {
            UIMenu.PanelOk(LocalizationManager.GetWord("ErrorPurchase"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
        }
    }

    public void Finish()
    {
        SetPanel(false);
        // The message and reset happen only when a shield was marked active, so repeated calls
        // stay silent.
        if (PlayerSave.GetInt("ShieldBase") == 1)
        {
            UIMenu.PanelOk(LocalizationManager.GetWord("ShieldFinish"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
            PlayerSave.SetInt("ShieldBase", 0);
            PlayerSaveFile.SaveFile();
        }
    }

    public void SetPanel(bool _open)
    {
        panelShield.SetActive(_open);
    }

}
