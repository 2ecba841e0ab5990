/*
 * Derives the player's level from a saved score on a square-root curve, grants a crypto and gold
 * award when that level exceeds the saved one, and updates the level text and bar. CurrentLevel
 * must run before the award and the display, because it fills the fields cryptoCoin, goldCoin, m
 * and nextLevel that they read. Reaching levelToOpenLeague enrolls the player in a league once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NetworkAsync.Profile;
using NetworkAsync.League;

public class LvlManager : MonoBehaviour
{
    public static LvlManager instance;
    [SerializeField]
    private int index = 49, indexCrypto = 3500000, indexGold = 300;
    private int cryptoCoin, goldCoin;

    [HideInInspector]
    public int nextLevel, m;
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private Text text, crypto, gold;
    [SerializeField]
    private GameObject buttonLeague;
    [Tooltip("Open league, join alliance")]
    public int levelToOpenLeague = 5;

    private void Awake()
    {
        instance = this;
    }
    public void _Start()
    {
        StartCoroutine(CheckLevel());
    }
    private IEnumerator CheckLevel()
    {
        int score = PlayerSave.GetInt("LvlPlayerScore");
        int savedLevel = PlayerSave.GetInt("LevelPlayer");

        int level = CurrentLevel(score);

        // The award is for the new level only, however many levels were gained at once.
        if (savedLevel < level)
        {
            yield return new WaitForSecondsRealtime(1f);

            OpenAward(cryptoCoin, goldCoin);
            ProfilePlayer.Set("Level", level.ToString());
            PlayerSave.SetInt("LevelPlayer", level);
            PlayerSave.Save();
            PlayerSaveCloud.SaveCloud(PlayerSave.GetString("PlayerID"));
        }
        GetLevel(level, score);
        UIMenu.instance.imgLevel.fillAmount = ((float)score - (float)m) / (float)nextLevel;

        // The test is equality, so enrollment only happens while the saved level is exactly the
        // opening level; LevelSetToLeague stops it repeating.
        if (PlayerSave.GetInt("LevelPlayer") == levelToOpenLeague && PlayerSave.GetInt("LevelSetToLeague") == 0)
        {
            yield return new WaitForSecondsRealtime(0.2f);

            League.SetPlayerToLeague();
            PlayerSave.SetInt("LevelSetToLeague", 1);

            PlayerSave.Save();

            UIMenu.PanelOk(LocalizationManager.GetWord("OpenLeague"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
        }

        buttonLeague.SetActive(PlayerSave.GetInt("LevelPlayer") >= levelToOpenLeague);
    }
    public void GetLevel(int _lvl, int _score)
    {
        UIMenu.instance.lvlPlayerText.text = _lvl.ToString();
        UIMenu.instance.poitnLvlPlayerText.text = ((float)_score - (float)m).ToString() + "/" + nextLevel.ToString();

        Statistic.instance.SetLvl(UIMenu.instance.poitnLvlPlayerText.text, ((float)_score - (float)m) / (float)nextLevel);
    }
    private void OpenAward(int _crypto, int _gold)
    {
        panel.SetActive(true);
        crypto.text = _crypto.ToString();
        gold.text = _gold.ToString();
        EncriptValue.AddInt("Crypto", _crypto);
        EncriptValue.AddInt("Gold", _gold);
        UIMenu.GetCrypto();
        UIMenu.GetGold();
        UIMenu.instance.SetCrypto();
        UIMenu.instance.SetGold();
        PlayerSave.Save();
    }
    public int CurrentLevel(int value)
    {
        int level = 0;

        // Level is floor(sqrt(score) / index): with index 49 and score 10000, sqrt is 100, so the
        // level is 2.
        level = (int)Mathf.Floor(Mathf.Sqrt(value) / index);

        Award(level);

        // m is the score where the level starts and nextLevel is its width: for level 2, m = 98² =
        // 9604 and nextLevel = 147² - 9604 = 12005, so score 10000 shows 396/12005.
        m = (int)(Mathf.Pow(level * index, 2));

        nextLevel = (int)Mathf.Pow((level + 1) * index, 2) - m;

        return level;
    }
    private void Award(int value)
    {
        // For level 2 with default multipliers, this gives sqrt(7000000) = 2645 crypto and
        // sqrt(600) = 24 gold after truncation.
        cryptoCoin = (int)Mathf.Sqrt(value * indexCrypto);
        goldCoin = (int)Mathf.Sqrt(value * indexGold);
    }
}
