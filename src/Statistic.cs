/*
 * Fills the statistics and profile screen and keeps the play counters it shows. Counters are
 * stored in PlayerSave under "Statistics_" plus the ListStat index; static Set adds to them and
 * Open reads them back into the rows of listStat. Three of those rows hold seconds and are shown
 * as durations instead. Profile fills the player fields from server JSON and stores the alliance
 * id. MoreAlliance needs that id, so Profile must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Statistic : MonoBehaviour 
{
	public static Statistic instance;
	[SerializeField]Text[] dataPlayer;
	[SerializeField]Image imgFlag,iconAlliance;
	[SerializeField]Image imageLvl;
	private string idAlliance;
	[SerializeField]Transform[] listStat;
	[SerializeField]ScrollRect scroll;
	private void Awake()
	{
		instance = this;
	}
	public void Open()
	{
		for (int i = 0; i < listStat.Length; i++) {
			listStat [i].Find ("Text").GetComponent<Text> ().text = LocalizationManager.GetWord ("Statistics_" + i);
			// Rows 9, 10 and 11 are the indices of AllTimeInGame, TimeHuman and TimeDrone. They
			// are skipped here and filled below as formatted durations instead of raw seconds.
			if (i != 9 && i != 10 && i != 11)
				listStat [i].Find ("Text1").GetComponent<Text> ().text = PlayerSave.GetInt ("Statistics_" + i).ToString ();
		}
		listStat [9].Find ("Text1").GetComponent<Text> ().text = SecontToTime (PlayerSave.GetInt ("Statistics_" + (int)ListStat.AllTimeInGame));
		listStat [10].Find ("Text1").GetComponent<Text> ().text = SecontToTime (PlayerSave.GetInt ("Statistics_" + (int)ListStat.TimeHuman));
		listStat [11].Find ("Text1").GetComponent<Text> ().text = SecontToTime (PlayerSave.GetInt ("Statistics_" + (int)ListStat.TimeDrone));
		// In a ScrollRect, 1 is the top, so the list reopens scrolled to its start.
		scroll.verticalNormalizedPosition = 1f;
		UnityEngine.Analytics.Analytics.CustomEvent("Open statistics", new Dictionary<string,object>());
	}
	/// <summary>
	/// Each larger unit replaces the previous text. For example, 3725 s gives 62 m 5 s, which
	/// becomes "1h 2m". 90000 s is 1500 minutes, above 1440, so it gives "1d 1h 0m". Exactly 1440
	/// minutes stays "24h 0m".
	/// </summary>
	private string SecontToTime(int value)
	{
		string text = string.Empty;
        if (value < 60)
            text = value + LocalizationManager.GetWord("s");
		if (value >= 60) {
            int minutes = value / 60;
            int s = value - minutes * 60;
            text = (minutes) + LocalizationManager.GetWord("m") + " " + s + LocalizationManager.GetWord("s");
			if (minutes >= 60) 
            {
                int h = minutes / 60;
                int m = minutes - h * 60;
                text = h + LocalizationManager.GetWord("h") + " " + m + LocalizationManager.GetWord("m");
			}
			if (minutes > 1440) {
				int days = minutes / 1440;
				int h = (minutes - days * 1440) / 60;
				int m =minutes - (minutes / 60) * 60;
				text = days + LocalizationManager.GetWord("d") + " " + h + LocalizationManager.GetWord("h") + " " + m + LocalizationManager.GetWord("m");
			}
		}
		return text;
	}
	public void SetLvl(string _levelScore, float fill)
	{
		// fill goes to Image.fillAmount, which Unity clamps to the range 0 to 1.
		dataPlayer [5].text = PlayerSave.GetInt ("LevelPlayer").ToString ();
		dataPlayer [6].text = _levelScore;
		imageLvl.fillAmount = fill;
	}
	public void Profile(LitJson.JsonData _data)//zapoln UI dannimi
	{
        string _nik = ((_data["name"]).ToString());
		dataPlayer[0].text = _nik;
		NetworkAsync.Profile.ProfilePlayer.namePlayer =_nik;
		dataPlayer [2].text = ((_data ["sum_info"]).ToString());
		// The server sends the name "not_all" when the player has no alliance, and that hides the
		// alliance row's parent object.
		dataPlayer [1].transform.parent.gameObject.SetActive (((_data ["alliance"] ["name"]).ToString ()) != "not_all");
		dataPlayer [1].text = ((_data ["alliance"] ["name"]).ToString ());

		dataPlayer [3].text = ((_data ["place_shadow"]).ToString ());
		dataPlayer [4].text = ((_data ["place_info"]).ToString ());
        imgFlag.sprite = Flag((_data["country"]).ToString());
		// This id is kept for MoreAlliance to open the alliance panel.
		idAlliance = ((_data ["alliance"] ["id"]).ToString ());
		iconAlliance.sprite = Icon (((_data ["alliance"] ["icon"]).ToString ()));
	}
	private Sprite Icon(string code)
	{
		return Resources.Load<Sprite>("UI/Alliance/" + code);
	}
	private Sprite Flag(string code)
	{
		return Resources.Load<Sprite>("UI/Flags/" + code);
	}
	public void MoreAlliance() //ot statistiki k alliance
	{
		// The id is still null or empty before Profile has run, so nothing opens.
		if (string.IsNullOrEmpty(idAlliance))
			return;
        NetworkAsync.Alliance.AllianceUI.instatnce.panelAlliance.SetActive(true);
        NetworkAsync.Alliance.AllianceControll.instance.MoreAlliance(idAlliance, string.Empty);
        UnityEngine.Analytics.Analytics.CustomEvent("Open profile alliance from statistics", new Dictionary<string,object>());
	}
    public enum ListStat
    {
        NumberAttack, NumberRestart, PassedSilently, PassedAttack,
        MinedInfo, StolenInfo, StolenCrypto, FoundInfo, FoundCrypto, AllTimeInGame,
        TimeHuman, TimeDrone, DeadEnemy, UsedGrenade
    }
    /// <summary>
    /// Adds one to the counter. The key must match the one Open reads. With save set to true, the
    /// file is written at once.
    /// </summary>
    public static void Set(ListStat stat, bool save = false)
    {
        PlayerSave.SetInt("Statistics_" + (int)stat, PlayerSave.GetInt("Statistics_" + (int)stat) + 1);
        if (save)
            PlayerSaveFile.SaveFile();
    }
    public static void Set(ListStat stat, int value, bool save = false)
    {
        PlayerSave.SetInt("Statistics_" + (int)stat, PlayerSave.GetInt("Statistics_" + (int)stat) + value);
        if (save)
            PlayerSaveFile.SaveFile();
    }
}
