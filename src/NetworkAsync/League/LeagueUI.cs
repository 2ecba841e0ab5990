/*
 * Runs the league screen: Open, OpenAlliance and OpenBatlle send requests through League, and the
 * response handlers SetUI and SetDataBatlle rebuild the ranking list under parentList. Rows and
 * award separators are tracked in listPLayer and listAward and destroyed by RemovePanelPlayer
 * before each rebuild. Next and Back page the player list by changing lenght in steps of max and
 * asking for it again. UpdateLeague, UpdateLeagueAlliance and BatlleFinish show panelAward, add
 * Crypto and Gold through EncriptValue, write save markers and save the file. The static jd must
 * be assigned before _Start or OkAward runs, because both read battle and alliance fields from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using NetworkAsync.Alliance;
using NetworkAsync.Profile;
using NetworkAsync.Leaderboard;
using UnityEngine.Analytics;
using NetworkAsync.League;

namespace NetworkAsync.League
{
	public class LeagueUI : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake, so it refers to the most recently awakened LeagueUI.
		/// </summary>
		public static LeagueUI instance = null;

		[SerializeField] private GameObject panelLeague;
		[SerializeField] private GameObject buttonsPanel;
		[SerializeField] private ScrollRect scrollPanel;
		[SerializeField] private GameObject prefabPanel;
		[SerializeField] private GameObject prefabAward;
		[SerializeField] private RectTransform parentList;
		[SerializeField] private GameObject panel;
		[SerializeField] private GameObject imgLoad;
		[SerializeField] private GameObject panelBatlle;
		[SerializeField] private Button[] buttons;
		[SerializeField] private Text textCount;
		[SerializeField] private Text textTime;

		/// <summary>
		/// Page step for the player list. lenght is the row count passed to League.GetPlayer; it
		/// stays at zero until DefaultLenght copies max into it.
		/// </summary>
		public int max = 5;
		private int lenght;

		[Space(20f)]
		[Header("Award")]
		[SerializeField] private GameObject panelAward;

		[Space(20f)]
		[Header("Award")]
		[SerializeField] private GameObject panelCoin;
		[SerializeField] private Text labelAward;
		[SerializeField] private Text cryptoAward;
		[SerializeField] private Text goldAward;

		[Space(20f)]
		[Header("Player league")]
		[SerializeField] private GameObject[] parentImg;
		[SerializeField] private GameObject[] childImg;
		[SerializeField] private Text textNameLeaguePlayer;
		/// <summary>
		/// Indexed by the one-based league id minus one in UpdateLeague.
		/// </summary>
		[SerializeField] private AwardPlayer[] _awardPlayer;
		/// <summary>
		/// Each entry's num holds two place limits. Places up to num[0] get the first award, places
		/// up to num[1] get the second, and anything later gets the third. NumAwardSelect picks the
		/// entry.
		/// </summary>
		[System.Serializable]
		public class TypeLeague
		{
			public List<int> num = new List<int>();
		}
		[SerializeField] private TypeLeague[] _typeLeague;

		[Space(20f)]
		[Header("Alliance league")]
		[SerializeField] private GameObject[] imgAllianceLeague;
		[SerializeField] private Text textNameLeagueAlliance;
		[SerializeField] private AwardPlayer[] _awardAlliance;
		/// <summary>
		/// OkAward starts the alliance league payout only while this is 0 and then sets it to 1.
		/// Nothing in this class resets it, so the payout starts once per session.
		/// </summary>
		public static int awardAlliance = 0;

		/// <summary>
		/// Three crypto/gold pairs, one for each result tier of a league.
		/// </summary>
		[System.Serializable]
		public class AwardPlayer
		{
			[Header("First award")]
			public int crypto_1;
			public int gold_1;
			[Header("Second award")]
			public int crypto_2;
			public int gold_2;
			[Header("Three award")]
			public int crypto_3;
			public int gold_3;
		}

		public enum Type
		{
			Player,
			Alliance,
			Shadow
		}
		/// <summary>
		/// Records which list is showing. Next and Back only ask for a new page when it is Player.
		/// </summary>
		private Type _type;


		[Space(20f)]
		[Header("Current batlle")]
		[SerializeField] private Text[] dataBatlle;
		[SerializeField] private Image[] iconAlliance;
		private string idEnemy;
		[SerializeField] private Image infoFill;
		[SerializeField] private GameObject[] winLose;

		/// <summary>
		/// Start overwrites these base battle awards from ImprovementPlayer; BatlleFinish and
		/// SetDataBatlle scale them by a percentage.
		/// </summary>
		[SerializeField] private int goldBattleStart;
		[SerializeField] private int cryptoBattleStart;
		private int goldBattle;
		private int cryptoBattle;
		[SerializeField] private Text yourContribution;
		[SerializeField] private Text yourAwardCrypto;
		[SerializeField] private Text yourAwardGold;

		void Awake()
		{
			instance = this;
		}

		private List<GameObject> listPLayer = new List<GameObject>();
		private List<GameObject> listAward = new List<GameObject>();

		IEnumerator Start()
		{
			goldBattleStart = (int)ImprovementPlayer.GetData("BattleAwardAlliance_Gold");
			cryptoBattleStart = (int)ImprovementPlayer.GetData("BattleAwardAlliance_Crypto");
			yield return new WaitForSeconds(2f);
		}
        /// <summary>
        /// Server response read by _Start (battle, beginner, percent_battle) and by OkAward
        /// (place_alliance, alliance.finish_league).
        /// </summary>
        public static JsonData jd;
        /// <summary>
        /// Starts the finished-battle payout with string fields taken from the static jd.
        /// </summary>
        public void _Start()
        {
            StartCoroutine(BatlleFinish(jd["battle"].ToString(), jd["beginner"].ToString(), jd["percent_battle"].ToString()));
        }

        public void DefaultLenght()
        {
            lenght = max;
        }

        public void Open()
        {
            // The two alliance tabs are visible only when a PlayerAllianceID is saved.
            buttons[1].gameObject.SetActive(PlayerSave.GetString("PlayerAllianceID") != string.Empty);
            buttons[2].gameObject.SetActive(PlayerSave.GetString("PlayerAllianceID") != string.Empty);
            League.GetPlayer(lenght);
            _type = Type.Player;
        }

        public void OpenAlliance()
        {
            League.GetAllianceLeague();
            _type = Type.Alliance;
            Analytics.CustomEvent("Open league alliance", new Dictionary<string, object>());
            buttonsPanel.SetActive(false);
        }

        public void OpenBatlle()
        {
            League.GetBatlle();
            buttonsPanel.SetActive(false);
            Analytics.CustomEvent("Open league batlle", new Dictionary<string, object>());
        }

        private int typeLeagueNum;
        /// <summary>
        /// Maps a zero-based league index to an entry of _typeLeague. For example, league id 1
        /// gives index 0 and entry 0, league id 25 gives index 24 and entry 1, and league id 7
        /// gives index 6 and entry 2.
        /// </summary>
        private void NumAwardSelect(int _leagueNumber)
        {
            if (_leagueNumber == 0)
            {
                typeLeagueNum = 0;
            }
            else if (_leagueNumber == 24)
            {
                typeLeagueNum = 1;
            }
            else
            {
                typeLeagueNum = 2;
            }
        }

        /// <summary>
        /// Makes every tab clickable, then disables the chosen one so it reads as the active tab.
        /// index must be inside buttons.
        /// </summary>
        public void ButtonSelect(int index)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].interactable = true;
            }
            buttons[index].interactable = false;
        }

        /// <summary>
        /// The league panel is shown on every call; passing false shows the loading image in place
        /// of the content.
        /// </summary>
        public void Panel(bool _open)
        {
            panelLeague.SetActive(true);
            panel.SetActive(_open);
            imgLoad.SetActive(!_open);
        }

        private int leaguePlayer;
        private int leagueAlliance;

        /// <summary>
        /// Rebuilds the ranking rows from a league response. After clearing the old rows, only the
        /// Alliance and Shadow types build anything. It sets the league badge, inserts award
        /// separators, adds one PanelRank per entry, updates the counter, highlights the user's own
        /// row and scrolls to the top.
        /// </summary>
        public void SetUI(Type _typeLeader, JsonData jd)
        {
            RemovePanelPlayer();
            if (_typeLeader != Type.Player)
            {
                // The league id is read once and used both for the badge and as the index into the
                // award table.
                int leagueNumber = int.Parse(jd["id_league"].ToString());
                for (int i = 0; i < jd.Count; i++)
                {
                    if (_typeLeader == Type.Player)
                    {
                        leaguePlayer = leagueNumber;
                        NumberLeague(leagueNumber);
                    }
                    else if (_typeLeader == Type.Alliance)
                    {
                        leagueAlliance = leagueNumber;
                        NumberLeagueAlliance(leagueNumber);
                    }
                }

                // The award table and threshold keys are named only for Alliance.
                string leagueAward = _typeLeader == Type.Alliance ? "LeagueAlliance_Award" : string.Empty;
                string lWin = _typeLeader == Type.Alliance ? "LeagueAlliance_win" : string.Empty;
                string lLose = _typeLeader == Type.Alliance ? "LeagueAlliance_lose" : string.Empty;

                // Each separator is appended before the row that follows it, so the list is split
                // into bands. A cup separator with the win award sits above place 1. A regular
                // award separator sits above the row whose place minus one equals the win
                // threshold. A zero separator sits above the row after the lose threshold. For
                // example, with a win threshold of 3 the regular award appears between places 3
                // and 4.
                for (int i = 0; i < jd["data"].Count; i++)
                {
                    if (int.Parse(jd["data"][i]["place"].ToString()) == 1)
                    {
                        SetAwardPanel(
                            int.Parse(ImprovementPlayer.dataFeatures[leagueAward][leagueNumber]["win_crypto"].ToString()),
                            int.Parse(ImprovementPlayer.dataFeatures[leagueAward][leagueNumber]["win_gold"].ToString()),
                            true);
                    }

                    if (int.Parse(jd["data"][i]["place"].ToString()) - 1 == int.Parse(ImprovementPlayer.dataFeatures[lWin].ToString()))
                    {
                        SetAwardPanel(
                            int.Parse(ImprovementPlayer.dataFeatures[leagueAward][leagueNumber]["crypto"].ToString()),
                            int.Parse(ImprovementPlayer.dataFeatures[leagueAward][leagueNumber]["gold"].ToString()), false);
                    }

                    if (int.Parse(jd["data"][i]["place"].ToString()) - 1 == int.Parse(ImprovementPlayer.dataFeatures[lLose].ToString()))
                    {
                        SetAwardPanel(0, 0, false);
                    }

                    // Alliance rows load their icon from Resources under UI/Alliance/. The last
                    // flag marks Shadow rows, and the status is passed as "0".
                    GameObject panel = Instantiate(prefabPanel, parentList);
                    panel.GetComponent<PanelRank>().SetData(
                        jd["data"][i]["place"].ToString(),
                        jd["data"][i]["name"].ToString(),
                        jd["data"][i]["ls_info"].ToString(),
                        jd["data"][i]["id"].ToString(),
                        _typeLeader == Type.Alliance ? Resources.Load<Sprite>("UI/Alliance/" + jd["data"][i]["icon"].ToString()) : null,
                        _typeLeader == Type.Alliance,
                        _typeLeader == Type.Shadow,
                        "0");
                    // Row order matches the order of jd["data"], which the highlight loop below
                    // relies on when it indexes listPLayer.
                    listPLayer.Add(panel);
                }

                // Shows the smaller of lenght and count over count. For example, lenght 10 and
                // count 7 gives "7 / 7".
                textCount.text = (lenght > League.instance.count ? League.instance.count : lenght) + " / " + League.instance.count;

                // Turns the row white for the user's own player id in non-alliance lists, and for
                // the user's own alliance id in the alliance list.
                for (int i = 0; i < jd["data"].Count; i++)
                {
                    if (PlayerSave.GetString("PlayerID") == jd["data"][i]["id"].ToString() && _typeLeader != Type.Alliance)
                    {
                        listPLayer[i].GetComponent<Image>().color = Color.white;
                    }
                    else if (PlayerSave.GetString("PlayerAllianceID") == jd["data"][i]["id"].ToString() && _typeLeader == Type.Alliance)
                    {
                        listPLayer[i].GetComponent<Image>().color = Color.white;
                    }
                }

                // The scroll waits one frame so the layout includes the new rows before jumping to
                // the top.
                StartCoroutine(Scroll());
            }
        }

        /// <summary>
        /// Pays out a finished player league. _idLeague is one-based: it indexes _awardPlayer at
        /// _idLeague - 1 and is used as-is in the localization key. The tier comes from place
        /// compared with the limits in _typeLeague. For example, with num {3, 10}, place 2 gets
        /// tier 1, place 7 gets tier 2, and place 12 gets tier 3 with the coin panel hidden.
        /// </summary>
        public void UpdateLeague(int _idLeague, int place)
        {
            panelAward.SetActive(true);
            int cr = 0;
            int gld = 0;
            NumAwardSelect(_idLeague - 1);
            if (place <= _typeLeague[typeLeagueNum].num[0])
            {
                cr = _awardPlayer[_idLeague - 1].crypto_1;
                cryptoAward.text = cr.ToString();
                gld = _awardPlayer[_idLeague - 1].gold_1;
                goldAward.text = gld.ToString();
                panelCoin.SetActive(true);
                labelAward.text = LocalizationManager.GetWord("YouWinLeague") + " " + LocalizationManager.GetWord("LeaguePlayer_" + _idLeague) + System.Environment.NewLine +
                                  LocalizationManager.GetWord("YourPlace") + " " + place + System.Environment.NewLine;
            }
            else if(place > _typeLeague[typeLeagueNum].num[0] && place <= _typeLeague[typeLeagueNum].num[1])
            {
                cr = _awardPlayer[_idLeague - 1].crypto_2;
                cryptoAward.text = cr.ToString();
                gld = _awardPlayer[_idLeague - 1].gold_2;
                goldAward.text = gld.ToString();
                panelCoin.SetActive(true);
                labelAward.text = LocalizationManager.GetWord("YouFinishLeague") + " " + LocalizationManager.GetWord("LeaguePlayer_" + _idLeague) + System.Environment.NewLine +
                                  LocalizationManager.GetWord("YourPlace") + " " + place + System.Environment.NewLine;
            }
            else if(place > _typeLeague[typeLeagueNum].num[1])
            {
                cr = _awardPlayer[_idLeague - 1].crypto_3;
                cryptoAward.text = cr.ToString();
                gld = _awardPlayer[_idLeague - 1].gold_3;
                goldAward.text = gld.ToString();
                // The third-tier amounts are still shown and credited below even though the coin
                // panel is hidden.
                panelCoin.SetActive(false);
                labelAward.text = LocalizationManager.GetWord("YouLoseLeague") + " " + LocalizationManager.GetWord("LeaguePlayer_" + _idLeague) + System.Environment.NewLine +
                                  LocalizationManager.GetWord("YourPlace") + " " + place;
            }
            
            // Currency is credited before SaveFile so the saved file contains the new balances.
            EncriptValue.AddInt("Crypto", cr);
            EncriptValue.AddInt("Gold", gld);
            League.SetPlayerLeagueFinish();
            // The finished league is stored as a zero-based index.
            PlayerSave.SetInt("TypePLNumber", _idLeague - 1);
            PlayerSaveFile.SaveFile();
        }

        /// <summary>
        /// Closes the award: refreshes the menu's crypto and gold displays. For an alliance member,
        /// it then starts the alliance league payout once, using place_alliance and
        /// alliance.finish_league from the static jd.
        /// </summary>
        public void OkAward()
        {
            UIMenu.GetCrypto();
            UIMenu.GetGold();
            UIMenu.instance.SetCrypto();
            UIMenu.instance.SetGold();

            if (PlayerSave.GetString("PlayerAllianceID") != string.Empty)
            {
                if (awardAlliance == 0)
                {
                    StartCoroutine(UpdateLeagueAlliance(
                        int.Parse(jd["place_alliance"].ToString()),
                        int.Parse(jd["alliance"]["finish_league"].ToString())));
                    awardAlliance = 1;
                }
            }
        }

        /// <summary>
        /// Creates a separator row. SetParent after Instantiate appends it as the last child, so it
        /// sits directly above the next rank row. It is kept in listAward so RemovePanelPlayer can
        /// destroy it.
        /// </summary>
        private void SetAwardPanel(int _crypto, int _gold, bool cup)
        {
            GameObject panel = Instantiate(prefabAward);
            panel.transform.SetParent(parentList);
            panel.GetComponent<PanelPlace>().Set(
                _crypto,
                _gold,
                cup);
            listAward.Add(panel);
        }

        /// <summary>
        /// Grows lenght by max, capped at count. For example, with max 5, count 12 and lenght 10,
        /// 15 is not below 12, so lenght becomes 12.
        /// </summary>
        public void Next()
        {
            if (lenght + max < League.instance.count)
            {
                lenght += max;
            }
            else
            {
                lenght = League.instance.count;
            }

            if (_type == Type.Player)
            {
                League.GetPlayer(lenght);
            }
        }

        /// <summary>
        /// Shrinks lenght by max but never below max. For example, with max 5, lenght 12 becomes 7,
        /// and lenght 8 becomes 5 because 3 is less than 5.
        /// </summary>
        public void Back()
        {
            if (lenght - max < max)
            {
                lenght = max;
            }
            else
            {
                lenght -= max;
            }

            if (_type == Type.Player)
            {
              League.GetPlayer(lenght);
            }
        }

        /// <summary>
        /// Destroys both rank rows and separators and empties both lists. Every rebuild calls this
        /// first so rows do not pile up.
        /// </summary>
        public void RemovePanelPlayer()
        {
            for (int i = 0; i < listPLayer.Count; i++)
            {
                Destroy(listPLayer[i]);
            }
            for (int i = 0; i < listAward.Count; i++)
            {
                Destroy(listAward[i]);
            }
            listPLayer.Clear();
            listAward.Clear();
        }

        IEnumerator Scroll()
        {
            yield return new WaitForEndOfFrame();
            // A normalized position of 1 is the top of the scroll view.
            scrollPanel.verticalNormalizedPosition = 1;
        }

        /// <summary>
        /// League numbers are grouped in fives: the group selects a parentImg and the remainder
        /// selects a childImg. For example, 13 shows parentImg[2] and childImg[3]. Numbers of 25
        /// and above leave every image hidden. The hide loop indexes childImg by parentImg's
        /// length, so childImg needs at least that many entries.
        /// </summary>
        private void NumberLeague(int num)
        {
            for (int i = 0; i < parentImg.Length; i++)
            {
                parentImg[i].SetActive(false);
                childImg[i].SetActive(false);
            }

            textNameLeaguePlayer.text = LocalizationManager.GetWord("LeaguePlayer_" + num);

            if (num <= 4)
            {
                parentImg[0].SetActive(true);
                childImg[num].SetActive(true);
            }
            else if (num > 4 && num < 10)
            {
                parentImg[1].SetActive(true);
                childImg[num - 5].SetActive(true);
            }
            else if (num > 9 && num < 15)
            {
                parentImg[2].SetActive(true);
                childImg[num - 10].SetActive(true);
            }
            else if (num > 14 && num < 20)
            {
                parentImg[3].SetActive(true);
                childImg[num - 15].SetActive(true);
            }
            else if (num > 19 && num < 25)
            {
                parentImg[4].SetActive(true);
                childImg[num - 20].SetActive(true);
            }
        }

        /// <summary>
        /// num is used directly as the image index and in the localization key.
        /// </summary>
        private void NumberLeagueAlliance(int num)
        {
            for (int i = 0; i < imgAllianceLeague.Length; i++)
            {
                imgAllianceLeague[i].SetActive(false);
            }

            imgAllianceLeague[num].SetActive(true);
            textNameLeagueAlliance.text = LocalizationManager.GetWord("LeagueAlliance_" + num);
        }

        public void OpenLeague()
        {
        }

        public void SetTimerLeague(string _time)
        {
            textTime.text = _time;
        }

        /// <summary>
        /// Waits two seconds and does nothing for players without an alliance or when value is "0".
        /// Otherwise the payout is the base amount times the percent divided by 100, truncated: a
        /// base of 500 at 37.5 gives 187. "1" pays out; "-1" pays zero, and any other value is
        /// logged and also pays zero. The Batlle profile field is then set to "0" and the file
        /// saved.
        /// </summary>
        IEnumerator BatlleFinish(string value, string beginner, string _percentWin)
        {
            yield return new WaitForSeconds(2f);

            if (PlayerSave.GetString("PlayerAllianceID") == string.Empty)
            {
                yield break;
            }

            if (value != "0")
            {
                float _percent = float.Parse(_percentWin);
                goldBattle = (int)((goldBattleStart * _percent) / 100);
                cryptoBattle = (int)((cryptoBattleStart * _percent) / 100);

                panelAward.SetActive(true);
                bool win = false;
                if (value == "1")
                {
                    win = true;
                }
                else if (value == "-1")
                {
                    win = false;
                }
                else
                {
                    Debug.LogError("Batlle alliance bad VALUE: " + value);
                }

                labelAward.text = win ? LocalizationManager.GetWord("WinBatlleAlliance") : LocalizationManager.GetWord("LoseBatlleAlliance");
                panelCoin.SetActive(win);
                int cr = 0;
                int gld = 0;
                if (win)
                {
                    cr = cryptoBattle;
                    gld = goldBattle;
                }
                cryptoAward.text = cr.ToString();
                goldAward.text = gld.ToString();
                EncriptValue.AddInt("Crypto", cr);
                EncriptValue.AddInt("Gold", gld);
                ProfilePlayer.Set("Batlle", "0");
                PlayerSaveFile.SaveFile();
            }
        }

        /// <summary>
        /// After a two-second wait, place 0 does nothing. The tier's amounts come from the previous
        /// alliance league index saved in TypePLNumberAlliance, not from _idLeague; _idLeague is
        /// saved afterwards so the next payout reads it. For example, with a win threshold of 3 and
        /// a lose threshold of 10, place 3 gets the win award, place 4 the regular award, and place
        /// 11 nothing.
        /// </summary>
        IEnumerator UpdateLeagueAlliance(int place, int _idLeague)
        {
            yield return new WaitForSeconds(2f);

            if (place == 0)
            {
                yield break;
            }

            panelAward.SetActive(true);


            int afterLeague = PlayerSave.GetInt("TypePLNumberAlliance");
            int cryptos = 0;
            int golds = 0;
            if (place <= int.Parse(ImprovementPlayer.dataFeatures["LeagueAlliance_win"].ToString()))
            {
                cryptos = int.Parse(ImprovementPlayer.dataFeatures["LeagueAlliance_Award"][afterLeague]["win_crypto"].ToString());
                cryptoAward.text = cryptos.ToString();
                golds = int.Parse(ImprovementPlayer.dataFeatures["LeagueAlliance_Award"][afterLeague]["win_gold"].ToString());
                goldAward.text = golds.ToString();
                labelAward.text = LocalizationManager.GetWord("YouWinLeagueAlliance") + " " + LocalizationManager.GetWord("LeagueAlliance_" + afterLeague) + System.Environment.NewLine +
                                  LocalizationManager.GetWord("YourPlace") + " " + place + System.Environment.NewLine;
                panelCoin.SetActive(true);
            }
            else if (place > int.Parse(ImprovementPlayer.dataFeatures["LeagueAlliance_win"].ToString()) && place <= int.Parse(ImprovementPlayer.dataFeatures["LeagueAlliance_lose"].ToString()))
            {
                cryptos = int.Parse(ImprovementPlayer.dataFeatures["LeagueAlliance_Award"][afterLeague]["crypto"].ToString());
                cryptoAward.text = cryptos.ToString();
                golds = int.Parse(ImprovementPlayer.dataFeatures["LeagueAlliance_Award"][afterLeague]["gold"].ToString());
                goldAward.text = golds.ToString();
                labelAward.text = LocalizationManager.GetWord("YouFinishLeagueAlliance") + " " + LocalizationManager.GetWord("LeagueAlliance_" + afterLeague) + System.Environment.NewLine +
                                  LocalizationManager.GetWord("YourPlace") + " " + place + System.Environment.NewLine;
                panelCoin.SetActive(true);
            }
            else if(place > int.Parse(ImprovementPlayer.dataFeatures["LeagueAlliance_lose"].ToString()))
            {
                cryptos = 0;
                cryptoAward.text = cryptos.ToString();
                golds = 0;
                goldAward.text = golds.ToString();
                labelAward.text = LocalizationManager.GetWord("YouLoseLeagueAlliance") + " " + LocalizationManager.GetWord("LeagueAlliance_" + afterLeague) + System.Environment.NewLine +
                                  LocalizationManager.GetWord("YourPlace") + " " + place;
                panelCoin.SetActive(false);
            }

            EncriptValue.AddInt("Crypto", cryptos);
            EncriptValue.AddInt("Gold", golds);
            ProfilePlayer.Set("PlaceAlliance", "0");
            PlayerSave.SetInt("TypePLNumberAlliance", _idLeague);
            PlayerSaveFile.SaveFile();
        }

        /// <summary>
        /// Fills the current alliance battle view. The battle panel shows only when enemy_id is not
        /// "0". The bar fill is my / (my + enemy), so scores of 30 and 10 give 0.75.
        /// </summary>
        public void SetDataBatlle(JsonData jd)
        {
            dataBatlle[0].text = jd["my_name"].ToString();
            dataBatlle[1].text = jd["enemy_name"].ToString();
            dataBatlle[2].text = jd["my_info"].ToString();
            dataBatlle[3].text = jd["enemy_info"].ToString();

            iconAlliance[0].sprite = Resources.Load<Sprite>("UI/Alliance/" + jd["my_icon"].ToString());
            iconAlliance[1].sprite = Resources.Load<Sprite>("UI/Alliance/" + jd["enemy_icon"].ToString());

            idEnemy = jd["enemy_id"].ToString();
            panelBatlle.SetActive(idEnemy == "0" ? false : true);
            int my = int.Parse(jd["my_info"].ToString());
            int enemy = int.Parse(jd["enemy_info"].ToString());
            infoFill.fillAmount = (float)my / (my + enemy);

            float contribution = 0;
            float total = 0;

            RemovePanelPlayer();
            int indexAlliance = 0;
            // Rebuilds the member rows, sums every member's info into total, and remembers the
            // current player's row.
            for (int i = 0; i < jd["my_players"].Count; i++)
            {
                GameObject panel = Instantiate(prefabPanel, parentList);

                panel.GetComponent<PanelRank>().SetData(
                    jd["my_players"][i]["place"].ToString(),
                    jd["my_players"][i]["name"].ToString(),
                    " +" + jd["my_players"][i]["info"].ToString(),
                    jd["my_players"][i]["id"].ToString(),
                    null,
                    false,
                    false,
                    jd["my_players"][i]["status_alliance"].ToString());
                listPLayer.Add(panel);

                total += float.Parse(jd["my_players"][i]["info"].ToString());

                if (PlayerSave.GetString("PlayerID") == jd["my_players"][i]["id"].ToString())
                {
                    // If the player is not found, this stays 0 and the first member's share is
                    // used.
                    indexAlliance = i;
                }
            }

            // Own info as a percentage of total, or zero when own info is zero. For example, 20 of
            // 80 gives 25.0 %, and a gold base of 400 then projects an award of 100.
            contribution = float.Parse(jd["my_players"][indexAlliance]["info"].ToString()) != 0 ? 
                float.Parse(jd["my_players"][indexAlliance]["info"].ToString()) / total * 100f : 0f;

            yourContribution.text = contribution.ToString("F1") + " %";
            goldBattle = (int)((goldBattleStart * contribution) / 100);
            cryptoBattle = (int)((cryptoBattleStart * contribution) / 100);
            yourAwardGold.text = goldBattle.ToString();
            yourAwardCrypto.text = cryptoBattle.ToString();


            // All markers are hidden, then one is shown per list_battle entry, with its "Win" or
            // "Lose" child set by "1" or "-1". list_battle must not have more entries than
            // winLose.
            for (int i = 0; i < winLose.Length; i++)
            {
                winLose[i].SetActive(false);
            }

            for (int i = 0; i < jd["list_battle"].Count; i++)
            {
                winLose[i].SetActive(true);

                winLose[i].transform.Find("Win").gameObject.SetActive(jd["list_battle"][i].ToString() == "1" ? true : false);
                winLose[i].transform.Find("Lose").gameObject.SetActive(jd["list_battle"][i].ToString() == "-1" ? true : false);
            }
        }
        /// <summary>
        /// true opens the saved own alliance; false opens idEnemy from the last SetDataBatlle.
        /// </summary>
        public void OpenProfileAlliance(bool myAlliance)
        {
            AllianceControll.instance.MoreAlliance(!myAlliance ? idEnemy : PlayerSave.GetString("PlayerAllianceID"), string.Empty);
            AllianceUI.instatnce.panelAlliance.SetActive(true);
            Analytics.CustomEvent("Open profile alliance from batlle", new Dictionary<string, object>());
        }
	}
}
