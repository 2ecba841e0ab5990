/*
 * Credits offline mining. When the menu supplies server data, the server time elapsed since the
 * stored start is turned into crypto and info amounts, capped by the console's capacity and shown
 * as fill bars and counters. Take adds those amounts to the player's encrypted balances, sends the
 * info balance to the profile and zeroes the counters. It also starts a coroutine that stores a
 * new server timestamp as the start of the next interval. _StartMenu has to run before _Start,
 * Check or the coroutine, because each of them reads the server time from the stored JSON.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class MiningCrypto : MonoBehaviour
{
    /// <summary>
    /// Awake sets this, so other scripts reach the last instance that woke.
    /// </summary>
    public static MiningCrypto instance;
    [SerializeField]
    Text _text = default, _textInfo = default;

    int mining = 0, miningInfo = 0;
    [SerializeField]
    GameObject panelMining = default;
    [SerializeField]
    Image imgMining = default, infoMining = default;

    /// <summary>
    /// количество добываемой криптовалюты за одну секунду
    /// </summary>
    [SerializeField]
    float cryptoFromSec = 0.08f;
    [SerializeField]
    float infoFromSec = 0.08f;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // The inspector rates are only defaults, because Start replaces both with the player's
        // upgrade values.
        cryptoFromSec = ImprovementPlayer.GetData("MiningCrypto");
        infoFromSec = ImprovementPlayer.GetData("MiningInfo");
    }

    LitJson.JsonData jd;
    public void _StartMenu(LitJson.JsonData jd)
    {
        this.jd = jd;
        _Start();
    }

    public void _Start()
    {
        // The panel shows only when the player owns at least one server. With none, the stored
        // timestamp stays as it is and nothing is mined.
        panelMining.SetActive(ControlGame.instance.server.Count > 0);

        if (ControlGame.instance.server.Count > 0)
        {
            // The first run with servers has no earlier timestamp, so the current server time
            // becomes the start and nothing is mined yet. Every later run computes the amount in
            // Check.
            if (PlayerSave.GetInt("ChekServer", false) == 0)
            {
                PlayerSave.SetInt("TimeMiningCrypto", int.Parse(jd["utc_time"].ToString()), false);
                PlayerSave.SetInt("ChekServer", 1, false);
            }
            else Check(int.Parse(jd["utc_time"].ToString()));
        }
        SetImage();
    }

    void Check(int value)
    {
        // Example: 1000 s elapsed at 0.08 per second truncates to 80, and 3 servers make 240. A
        // console capacity of 200 cuts this to 200, and info is capped at 100. The truncation
        // happens per server batch, before the multiplication.
        int time = value - PlayerSave.GetInt("TimeMiningCrypto", false);
        mining = (int)((time * cryptoFromSec)) * ControlGame.instance.server.Count;
        miningInfo = (int)((time * infoFromSec)) * ControlGame.instance.server.Count;

        // Without a console both amounts stay uncapped.
        if (ControlConsole.instance != null)
        {
            if (mining > ControlConsole.instance.spaceCrypto)
                mining = (int)ControlConsole.instance.spaceCrypto;

            if (miningInfo > (ControlConsole.instance.spaceCrypto / 2f))
                miningInfo = ((int)ControlConsole.instance.spaceCrypto) / 2;
        }

        SetImage();
    }

    public void Take()
    {
        // The coroutine only sends the request here. The new timestamp is written after the reply,
        // while the crediting below happens at once.
        StartCoroutine(SetTime());
        Statistic.Set(Statistic.ListStat.MinedInfo, mining, false);
        EncriptValue.AddInt("Crypto", mining);
        EncriptValue.AddDouble("InfoEncripted", miningInfo);
        NetworkAsync.Profile.ProfilePlayer.Set("InfoEncript", EncriptValue.GetDouble("InfoEncripted").ToString(), string.Empty);

        UIMenu.GetCrypto();
        UIMenu.instance.SetCrypto();
        TranscriptInfo.instance.GetInfo();
        // The counters are zeroed only after every balance and UI call has read them.
        mining = 0;
        miningInfo = 0;
        Analytics.CustomEvent("Take mining crypto and info", new Dictionary<string, object>
        {
        });
        SetImage();
    }

    IEnumerator SetTime()
    {
        string getURL = "/Server/ServerTime/getUTC.php?";
        WWWForm form = new WWWForm();
        WWW get_id = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + getURL);
        yield return get_id;
        if (get_id.error != null)
        {
            Debug.Log("There was an error set the mining crypto: " + get_id.error);
            // The amounts were credited up to the menu's server time, so the next interval starts
            // there.
            PlayerSave.SetInt("TimeMiningCrypto", int.Parse(jd["utc_time"].ToString()), false);
            PlayerSaveFile.SaveFile();
            yield break;
        }
        // The reply's date field becomes the new interval start, so the next Check counts from
        // this collection.
        PlayerSave.SetInt("TimeMiningCrypto", int.Parse(LitJson.JsonMapper.ToObject(get_id.text)["date"].ToString()), false);
        PlayerSaveFile.SaveFile();
    }

    void SetImage()
    {
        if (ControlConsole.instance != null)
        {
            // Mining fills against the full capacity and info against half of it, the same limits
            // Check applies.
            imgMining.fillAmount = mining / ControlConsole.instance.spaceCrypto;
            infoMining.fillAmount = miningInfo / (ControlConsole.instance.spaceCrypto / 2f);
            _text.text = mining + " / " + ControlConsole.instance.spaceCrypto;
            _textInfo.text = miningInfo + " / " + (ControlConsole.instance.spaceCrypto / 2f).ToString("F0");
        }
    }
}
