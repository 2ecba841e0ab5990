/*
 * Drives a screen for browsing other players as attack targets, using a JSON list handed in by
 * SetData, which must run before any entry is shown. OpenPanel shows the panels and renders entry
 * 0. Next and Back each cost 150 Crypto and wrap around the list. About costs 3 Gold and records
 * in openAbout that the current entry's base details are unlocked. GetDataEnemy writes the entry's
 * reward into ProfileBase and its energy cost and scene into this component, and Attack uses them:
 * it checks energy, zeroes several stored values, then through ValueTime fetches server time,
 * deducts energy and loads the enemy's scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using UnityEngine.Analytics;

public class FindEnemy : MonoBehaviour {

    /// <summary>
    /// Set in Awake; SetTakeRevenge writes through this static reference.
    /// </summary>
    public static FindEnemy instance;

    [SerializeField]
    WorldRotation worldRotation;

    [SerializeField]
    GameObject[] panelsOpen;

    [Space(15)]
    [SerializeField]
    Text[] _text;

    [SerializeField] Transform parentPlan;
    GameObject planBase;

    /// <summary>
    /// current indexes listEnemy; energy and scene come from the shown entry and are spent by
    /// Attack and ValueTime.
    /// </summary>
    int current, energy;
    string idAlliance, scene;

    [SerializeField]
    Image iconAlliance;

    [Space(15)]
    [SerializeField]
    Text[] _dataPlayer;

    [SerializeField] GameObject dronePanel;

    #region Droneutils

    [SerializeField] GameObject droneGun;
    [SerializeField] Text lvlGun;
    [SerializeField] GameObject[] typeDroneGun;

    #endregion

    [SerializeField] GameObject panelEnergy;

    JsonData listEnemy;

	// Use this for initialization
	void Awake () {
        instance = this;
	}

    /// <summary>
    /// Resets to the first entry and shows the summary panel instead of the details; the entry
    /// itself is drawn later by OpenPanel.
    /// </summary>
    public void Open()
    {
        worldRotation.Open();
        for (int i = 0; i < panelsOpen.Length; i++)
        {
            panelsOpen[i].SetActive(false);
        }

        GetDataPlayer();

        current = 0;

        ProfileBase.LoadListId();

        Analytics.CustomEvent("Open find players");
        SetAbout(false);
    }

	public void SetTakeRevenge(bool value)
	{
		instance.takeRevenge = value;
	}

    int nameToInt(string _name)
    {
        int _value = -1;

        if (_name == "GrenadeType_1")
            _value = 0;
        if (_name == "GrenadeType_2")
            _value = 1;
        if (_name == "GrenadeType_3")
            _value = 2;
        if (_name == "GrenadeType_4")
            _value = 3;
        if (_name == "Annihilator")
            _value = 4;
        if (_name == "Invisible")
            _value = 5;
        if (_name == "FirstAidKit")
            _value = 6;

        return _value;
    }

	/// <summary>
	/// Maps indices 0 to 8 to inventory keys; any other index gives an empty string. IntToNameItem
	/// pairs the same indices with item codes, so the two maps must stay aligned.
	/// </summary>
	string IntToName(int value)
	{
		string _name = string.Empty;

		if (value == 0)
			_name = "GrenadeType_1";
		if (value == 1)
			_name = "GrenadeType_2";
		if (value == 2)
			_name = "GrenadeType_3";
		if (value == 3)
			_name = "GrenadeType_4";
		if (value == 4)
			_name = "Annihilator";
		if (value == 5)
			_name = "Invisible";
		if (value == 6)
			_name = "FirstAidKit";
        if (value == 7)
            _name = "GrenadeType_5";
        if (value == 8)
            _name = "GrenadeType_6";

		return _name;
	}

    string IntToNameItem(int value)
    {
        string _name = string.Empty;

        if (value == 0)
            _name = "Item0";
        if (value == 1)
            _name = "Item1";
        if (value == 2)
            _name = "Item2";
        if (value == 3)
            _name = "Item3";
        if (value == 4)
            _name = "Item4";
        if (value == 5)
            _name = "Item5";
        if (value == 6)
            _name = "Item19";
        if (value == 7)
            _name = "Item21";
        if (value == 8)
            _name = "Item22";

        return _name;
    }

    /// <summary>
    /// Sums the positive counts of one item across all inventory cells, so the result is never
    /// negative. VIP players have ControlGame.cellVip cells instead of ControlGame.cell.
    /// </summary>
    public int CheckForInventary(string _nameItem)
    {
        int value = 0;

        int cell = PlayerSave.GetInt("VIP") == 1 ? ControlGame.cellVip : ControlGame.cell;

        for (int i = 0; i < cell; i++)
        {
            if (PlayerSave.GetInt("InventaryPlayer_" + _nameItem + "_" + i.ToString()) > 0)
                value += PlayerSave.GetInt("InventaryPlayer_" + _nameItem + "_" + i.ToString());
        }

        return value;
    }

    public void GetDataPlayer()
    {
        for (int i = 0; i < _dataPlayer.Length; i++)
        {
            // Row i uses IntToName(i) and IntToNameItem(i). Its panel, two parents above the text,
            // shows only when ControlGame reports the item in the inventory.
            _dataPlayer[i].transform.parent.transform.parent.gameObject.SetActive(ControlGame.instance.CheckForInventary("InventaryPlayer", IntToName(i), IntToNameItem(i)));
            _dataPlayer[i].text = CheckForInventary(IntToName(i)).ToString();
        }

        dronePanel.SetActive(ControlGame.instance.CheckForInventary("InventaryPlayer", "Drone", "Item10"));

        // An empty drone-gun entry hides the drone gun and skips the level and type display.
        droneGun.SetActive(PlayerSave.GetString("InventaryPlayer_4") != String.Empty);

        if (!droneGun.activeSelf) return;

        lvlGun.text = PlayerSave.GetInt("InventaryPlayer_DroneGun_4").ToString() + " " + LocalizationManager.GetWord("Lvl");

        // The type is the last character of the stored string, parsed as a number: a string ending
        // in 2 activates typeDroneGun[1]. The string must end in a digit from 1 to
        // typeDroneGun.Length.
        int _type = int.Parse(PlayerSave.GetString("InventaryPlayer_4").Remove(0, PlayerSave.GetString("InventaryPlayer_4").Length - 1));

        for (int i = 0; i < typeDroneGun.Length; i++)
        {
            typeDroneGun[i].SetActive(false);
        }

        typeDroneGun[_type - 1].SetActive(true);
    }

    public void OpenPanel()
    {
        for (int i = 0; i < panelsOpen.Length; i++)
        {
            panelsOpen[i].SetActive(true);
        }
        // Always renders entry 0, relying on Open or OpenPanelFind having reset current to 0,
        // since GetDataEnemy reads openAbout[current].
        GetDataEnemy(0);
    }

    [SerializeField]
    GameObject panel, world, loadAnswer;

    /// <summary>
    /// Makes the same reset as Open and also shows the find panel and the world, but neither loads
    /// ProfileBase ids nor resets the about panels.
    /// </summary>
    public void OpenPanelFind()
    {
        worldRotation.Open();
        for (int i = 0; i < panelsOpen.Length; i++)
        {
            panelsOpen[i].SetActive(false);
        }

        GetDataPlayer();

        current = 0;

        panel.SetActive(true);
        world.SetActive(true);
    }

    public void OpenNotListAttack() {
        GameControllInLevel.afterListAttack = false;
    }

    [SerializeField]
    GameObject panelAbout, panelAboutInfo;

    int[] openAbout;

    [SerializeField]
    Text[] aboutText;

    /// <summary>
    /// Replaces the list and clears every unlock flag, keeping one flag per entry.
    /// </summary>
    public void SetData(JsonData list)
    {
        listEnemy = list;
        openAbout = new int[listEnemy.Count];
    }

    void GetDataEnemy(int value)
    {
        _text[0].text = listEnemy[value]["name"].ToString();
        _text[1].text = listEnemy[value]["name_alliance"].ToString();
        _text[2].text = listEnemy[value]["level"].ToString();
        // An id_alliance of "-1" means no alliance: the alliance name and icon are hidden, and
        // ProfileAlliance does nothing.
        _text[1].gameObject.SetActive(listEnemy[value]["id_alliance"].ToString() != "-1");
        idAlliance = listEnemy[value]["id_alliance"].ToString();
        iconAlliance.sprite = Icon(listEnemy[value]["icon_alliance"].ToString());
        iconAlliance.gameObject.SetActive(listEnemy[value]["id_alliance"].ToString() != "-1");

        scene = listEnemy[value]["scene"].ToString();

        energy = int.Parse(listEnemy[value]["energy"].ToString());

        // The stored reward is half of the entry's crypto. An info of "-1" means none, so it
        // becomes 0 and is shown as "...".
        ProfileBase.crypto = int.Parse(listEnemy[value]["crypto"].ToString()) / 2;

        if(listEnemy[value]["info"].ToString() != "-1")
            ProfileBase.info = int.Parse(listEnemy[value]["info"].ToString()) / 2;
        else
            ProfileBase.info = 0;

        // The range runs from reward / 100 * 30 up to the reward: a crypto of 1000 halves to 500
        // and reads "150 - 500".
        _text[3].text = (ProfileBase.crypto / 100 * 30).ToString() + " - " + ProfileBase.crypto;

        if (ProfileBase.info != 0)
            _text[4].text = (ProfileBase.info / 100 * 30).ToString() + " - " + ProfileBase.info;
        else
            _text[4].text = "...";

        _text[5].text = energy.ToString();

        // The previous base preview is destroyed before the one for this entry's scene is loaded
        // from Resources and filled with its data_room.
        if (planBase != null)
            Destroy(planBase);

        planBase = Instantiate(Resources.Load("UI/PlanBase/FindEnemy/PlanBase_" + scene), parentPlan) as GameObject;

        planBase.GetComponent<PlanBase>().SetAttack(listEnemy[value]["data_room"]);

        // aboutText needs at least as many slots as the entry's about_base array.
        for (int i = 0; i < listEnemy[value]["about_base"].Count; i++)
        {
            aboutText[i].text = listEnemy[value]["about_base"][i].ToString();
        }

        // Uses current, not value; Next and Back keep them equal, and OpenPanel relies on current
        // being 0.
        SetAbout(openAbout[current] == 1);
    }

    Sprite Icon(string code)
    {
        return Resources.Load<Sprite>("UI/Alliance/" + code);
    }

    public void Next()
    {
        // Without 150 Crypto the shop opens and the selection stays.
        if (EncriptValue.GetInt("Crypto") - 150 < 0)
        {
            UIMenu.OpenShop(UIMenu.ShopPanel.Crypto);
            return;
        }

        EncriptValue.MinusInt("Crypto", 150);

        UIMenu.GetCrypto();
        UIMenu.instance.SetCrypto();

        current++;

        // The index wraps: with three entries, Next from index 2 goes to 0, and Back from 0 goes
        // to 2.
        if (current >= listEnemy.Count)
            current = 0;

        GetDataEnemy(current);
    }

    public void Back()
    {
        if (EncriptValue.GetInt("Crypto") - 150 < 0)
        {
            UIMenu.OpenShop(UIMenu.ShopPanel.Crypto);
            return;
        }

        EncriptValue.MinusInt("Crypto", 150);

        UIMenu.GetCrypto();
        UIMenu.instance.SetCrypto();

        current--;

        if (current < 0)
            current = listEnemy.Count - 1;

        GetDataEnemy(current);
    }

    public void ProfilePlayer()
    {
        NetworkAsync.Alliance.AllianceControll.instance.OpenProfilePlayer(listEnemy[current]["id_player"].ToString());

        Analytics.CustomEvent("Open profile player from find players");
    }

    public void ProfileAlliance()
    {
        // -1 marks a player without an alliance.
        if (idAlliance == "-1") return;

        NetworkAsync.Alliance.AllianceControll.instance.MoreAlliance(idAlliance, string.Empty);
        NetworkAsync.Alliance.AllianceUI.instatnce.panelAlliance.SetActive(true);

        Analytics.CustomEvent("Open profile alliance from find players");
    }

    public void About()
    {
        AudioManager.Play("Button");

        // Unlocking costs 3 Gold; the flag set in openAbout lets a later return to this entry show
        // the details without paying again.
        if (EncriptValue.GetInt("Gold") < 3)
        {
            UIMenu.OpenShop(UIMenu.ShopPanel.Gold);
            return;
        }

        EncriptValue.MinusInt("Gold", 3);

        UIMenu.GetGold();
        UIMenu.instance.SetGold();

        SetAbout(true);
        openAbout[current] = 1;
    }

    /// <summary>
    /// Shows exactly one of the summary panel and the detail panel.
    /// </summary>
    void SetAbout(bool value)
    {
        panelAbout.SetActive(!value);
        panelAboutInfo.SetActive(value);
    }

    public void Attack()
    {
        // Too little energy opens the energy panel and returns before any state changes.
        if (PlayerSave.GetInt("Energy") < energy)
        {
            Energy.instance.OpenPanel();
            panelEnergy.SetActive(true);
            return;
        }

		// With takeRevenge set, the player's id and the current enemy's id are posted before the
		// attack starts.
		if (takeRevenge)
		{
			WWWForm _form = new WWWForm();

			_form.AddField("id", PlayerSave.GetString("PlayerID"));
			_form.AddField("idEnemy", listEnemy[current]["id_player"].ToString());

			WWW revengeRequest = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ProfilePlayer/setTakeRevenge.php?", _form);
		}

        // These stored values are reset to 0 before every attack.
        EncriptValue.SetInt("VIPInfoEncriptPC", 0);
        EncriptValue.SetInt("InfoEncriptPC", 0);
        EncriptValue.SetInt("CryptoLevelPC", 0);
        EncriptValue.SetInt("ShadowLevel", 0);
        EncriptValue.SetInt("ShadowLevelVIP", 0);
        EncriptValue.SetInt("CryptoLevel", 0);
        EncriptValue.SetInt("InfoEncriptLevel", 0);

        loadAnswer.SetActive(true);

        Statistic.Set(Statistic.ListStat.NumberAttack);

        // The enemy id is stored in ProfileBase. Deducting energy and loading the scene wait until
        // server time arrives in ValueTime.
        ProfileBase.idEnemy = listEnemy[current]["id_player"].ToString();
        StartCoroutine(ValueTime());

        Analytics.CustomEvent("Attack on player");
    }

    IEnumerator ValueTime()
    {
        WWWForm _form = new WWWForm();

        WWW timeRequest = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ServerTime/getUTC.php?");

        yield return timeRequest;

        // An error is logged and the loading overlay hidden; the attack does not start.
        if (timeRequest.error != null)
        {
            MyDebug.Log("There was an error getting the energy time from attack: " + timeRequest.error);
            loadAnswer.SetActive(false);
            yield break;
        }

        // The server's "date" field becomes EnergyTime. Energy is subtracted only at this point,
        // so a failed request costs nothing.
        PlayerSave.SetInt("EnergyTime", int.Parse(LitJson.JsonMapper.ToObject(timeRequest.text)["date"].ToString()));

        PlayerSave.SetInt("Energy", PlayerSave.GetInt("Energy") - energy);

        PlayerSaveFile.SaveFile();

        UIMenu.GetEnergy();

        // Reset before entering the level named "Scene_" plus the entry's scene.
        GameControllInLevel.numRestart = 0;

        MainMenu.instance.StartScene("Scene_" + scene, ControlGame.TypeGame.Game);
    }

    /// <summary>
    /// Set through SetTakeRevenge and read by Attack.
    /// </summary>
    [HideInInspector]
    public bool takeRevenge;

}
