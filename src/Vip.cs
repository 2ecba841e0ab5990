using System.Collections;
using LitJson;
using UnityEngine;

/// <summary>
/// VIP status: PlayerSave "VIP" = 1 while it lasts (7 inventory cells instead of 5 and the level
/// bonuses below). Its end is kept in server time ("VipTimeEnd", unix seconds, from getUTC.php);
/// minutes bought while the server time is not yet known wait in "VipMinutes". Each start checks
/// the end and removes the status once it has passed.
/// </summary>
public class Vip : MonoBehaviour
{
    public static Vip instance;

    /// <summary>Bonus percentages of a VIP player at the end of a level (ScoreLevel).</summary>
    public int percentVipScoreLevel = 20;
    public int percentVipShadow = 20;
    public int percentVipInfo = 20;

    private bool checking;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (PlayerSave.GetInt("VIP") == 1)
            StartCoroutine(Check());
    }

    /// <summary>
    /// Grants `minutes` of VIP. They are added to a VIP time still running unless `replace` is
    /// set, in which case the new time counts from now.
    /// </summary>
    public void SetVipAward(int minutes, bool replace)
    {
        if (replace)
        {
            PlayerSave.SetInt("VipTimeEnd", 0);
            PlayerSave.SetInt("VipMinutes", 0);
        }
        PlayerSave.SetInt("VIP", 1);
        PlayerSave.SetInt("VipMinutes", PlayerSave.GetInt("VipMinutes") + minutes);
        PlayerSaveFile.SaveFile();

        StartCoroutine(Check());
    }

    /// <summary>
    /// Reads the server time, turns waiting minutes into the end time and ends the status when
    /// that time has passed.
    /// </summary>
    private IEnumerator Check()
    {
        while (checking)
            yield return null;
        checking = true;

        WWW get = new WWW(ServerData.typeHost + ServerData.hosts[ServerData.valueHost] + "/Server/ServerTime/getUTC.php?");
        yield return get;
        checking = false;

        if (get.error != null)
        {
            MyDebug.Log("There was an error getting the server time for VIP: " + get.error);
            yield break;
        }

        int now = int.Parse(JsonMapper.ToObject(get.text)["date"].ToString());

        int minutes = PlayerSave.GetInt("VipMinutes");
        if (minutes > 0)
        {
            int end = PlayerSave.GetInt("VipTimeEnd");
            PlayerSave.SetInt("VipTimeEnd", (end > now ? end : now) + minutes * 60);
            PlayerSave.SetInt("VipMinutes", 0);
        }

        int left = PlayerSave.GetInt("VipTimeEnd") - now;
        if (left <= 0)
            PlayerSave.SetInt("VIP", 0);
        PlayerSaveFile.SaveFile();

        if (UIMenu.instance != null && UIMenu.instance.vipTimerText != null)
            UIMenu.instance.vipTimerText.text = left > 0 ? UtcToTime.Minute(left / 60, true).ToString() : string.Empty;
    }
}
