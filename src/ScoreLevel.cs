/*
 * Collects per-category level and shadow points during play through the static SetLevelScore and
 * SetShadowScore calls, then builds the end-of-level results screen when StartEffect is called.
 * StartEffect packs every non-zero category into consecutive UI slots, sums the level total,
 * applies shadow points to the stored "ShadowLevel" value and works out VIP bonuses. Update then
 * fades the slots in one after another, counts the totals up once the animation flags are raised,
 * and fills the player level bar. Awake must have run before any static call, because both static
 * methods read the instance field.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScoreLevel : MonoBehaviour
{
    /// <summary>
    /// Level point categories; each value indexes score, scoreDefault and scoreOnce, and is
    /// appended to the label key "ScoreFinishName_".
    /// </summary>
    public enum TypeLevelScore
    {
        FoundItem = 0,
        DeadEnemy = 1,
        HackingDoor = 2,
        HackingCameraConsole = 3,
        HackingServer = 4,
        HackingControlConsole = 5,
        TurnOffCamera = 6,
        TurnOffTurret = 7,
        TurnOffLaser = 8,
        ExplosionGenerator = 9,
        ExplosionBarrel = 10,
        UsedGrenade = 11,
    }

    /// <summary>
    /// Shadow categories, indexed 0 to 11 into scoreShadow, scoreShadowDefault and shadowOnce.
    /// Members from GeneratorExplosion on are overwritten rather than summed and are shown with a
    /// minus sign. EnemyView, the last member, gets its own handling in StartEffect.
    /// </summary>
    public enum TypeShadowScore
    {

        HackingControlConsole,
        HackingServer,
        HackingCameraConsole,
        HackingDoor,
        DeadEnemy,
        UseAnnihilator,
        UseInvisible,
        GeneratorExplosion,
        GrenadeExplosion,
        BarrelExplosion,
        SoundWave,
        EnemyView,

    }
    /// <summary>
    /// Assigned in Awake; the static scoring methods and other classes reach this component through
    /// it.
    /// </summary>
    public static ScoreLevel instance;
    [SerializeField]
    private GameObject panelScorePrefab = null;
    [SerializeField]
    private GameObject panelTotalScore = null;

    [SerializeField]
    private GameObject panelFinish = null;
    /// <summary>
    /// Result slots in display order; AlphaScoreLevel reads indices 0 to 11, so at least 12 entries
    /// are expected.
    /// </summary>
    [SerializeField]
    private ParentPanel[] parentPanel = null;
    /// <summary>
    /// CanvasGroups of the slots, built in StartEffect and faded by AlphaScoreLevel.
    /// </summary>
    private CanvasGroup[] groupPanels;


    /// <summary>
    /// Set once the last filled slot has finished fading, which turns later AlphaScoreLevel calls
    /// into no-ops.
    /// </summary>
    private bool lastPanel;

    /// <summary>
    /// Raised by _StartEffect after its delay; Update fades the slots only while it is true.
    /// </summary>
    private bool trueEffect;
    /// <summary>
    /// True while Update is counting the level bar up.
    /// </summary>
    private bool imgLevel;

    /// <summary>
    /// Accumulated points per TypeLevelScore value, sized 12 to match the enum.
    /// </summary>
    [HideInInspector]
    public int[] score = new int[12];
    /// <summary>
    /// Points awarded per event for each category, indexed like score and filled from the
    /// inspector.
    /// </summary>
    public int[] scoreDefault = null;
    /// <summary>
    /// Marks categories already scored through a once call, so later once calls for them add
    /// nothing.
    /// </summary>
    [HideInInspector]
    public int[] scoreOnce = new int[12];
    /// <summary>
    /// Count of categories SetPanel skipped for having zero points; the category at index i lands
    /// in slot i minus this count.
    /// </summary>
    private int valueInstance;

    [SerializeField]
    private float speedTotalScore = 2f;
    public int totalScore;
    /// <summary>
    /// Displayed values that Update counts up toward their targets each frame.
    /// </summary>
    private float bufferTotalScore;
    private float bufferLevelScore;
    [SerializeField]
    private Text totalScoreText = null;

    [SerializeField]
    private FinishAnimationEvent scoreAnimation = null;

    [SerializeField]
    private Image imgLvl = null;
    [SerializeField]
    private Text textLevelScore = null;

    [SerializeField]
    private GameObject panelNewLevel = null;

    //SHADOW

    [SerializeField]
    [Space(20)]
    private ParentPanel[] parentPanelShadow = null;
    private CanvasGroup[] groupPanelsShadow;

    /// <summary>
    /// Current shadow points per TypeShadowScore value.
    /// </summary>
    public int[] scoreShadow = new int[12];
    public int[] scoreShadowDefault = null;

    [HideInInspector]
    public int[] shadowOnce = new int[12];

    private bool lastPanelShadow;

    [SerializeField]
    private GameObject panelTotalShadow = null;
    /// <summary>
    /// Count of shadow categories skipped by SetPanelShadow, used the same way as valueInstance.
    /// </summary>
    private int valueInstanceShadow;
    private float bufferTotalShadow;

    [SerializeField]
    private Text totalShadowText = null;


    [SerializeField]
    private FinishAnimationEvent shadowAnimation = null;


    [SerializeField]
    [Space(15)]
    private Text crypto = null;
    [SerializeField]
    [Space(15)]
    private Text info = null;
    [SerializeField]
    private GameObject buttons = null;
    [SerializeField]
    private GameObject produced = null;
    [SerializeField]
    private FinishAnimationEvent infoAnimation = null;

    //VIP
    [SerializeField]
    private CanvasGroup[] vipGroup = null;
    [HideInInspector]
    public int scoreVip;
    [SerializeField]
    private float speedAlpha = 1;
    /// <summary>
    /// A result slot: the transform that receives a panel, and whether a panel has been placed
    /// there.
    /// </summary>
    [System.Serializable]
    public class ParentPanel
    {
        public Transform parent;
        public bool occupied;

    }
    /// <summary>
    /// Adds the category's default points to its running score. With once set, only the first call
    /// for that category adds anything: a default of 50 called twice gives 100 normally and 50 with
    /// once.
    /// </summary>
    public static void SetLevelScore(TypeLevelScore type ,bool once = false)
    {
        if (once)
        {
            if (instance.scoreOnce[(int)type] == 0)
            {
                instance.score[(int)type] += instance.scoreDefault[(int)type];
            }
            instance.scoreOnce[(int)type] = 1;
        }
        else
        {
            instance.score[(int)type] += instance.scoreDefault[(int)type];
        }
    }
    /// <summary>
    /// Updates a shadow category by its default value. Categories before GeneratorExplosion
    /// accumulate, so three hacks with a default of 10 give 30. Categories from GeneratorExplosion
    /// on are overwritten, so repeated explosions still leave 10. With once set, only the first
    /// call for a category has any effect, and shadowOnce records that call.
    /// </summary>
    public static void SetShadowScore(TypeShadowScore type, bool once = false)
    {
        if (once)
        {
            if((int)type >= (int)TypeShadowScore.GeneratorExplosion)
            {
                if (instance.shadowOnce[(int)type] == 0)
                {
                    instance.scoreShadow[(int)type] = instance.scoreShadowDefault[(int)type];
                }

            }
            else if (instance.shadowOnce[(int)type] == 0)
            {
                instance.scoreShadow[(int)type] += instance.scoreShadowDefault[(int)type];
            }
            instance.shadowOnce[(int)type] = 1;
        }
        else
        {
            if((int)type >= (int)TypeShadowScore.GeneratorExplosion)
            {
                instance.scoreShadow[(int)type] = instance.scoreShadowDefault[(int)type];
            }
            else
            {
                instance.scoreShadow[(int)type] += instance.scoreShadowDefault[(int)type];
            }
        }
    }
    private void Awake()
    {
        instance = this;
    }
    private void Start()
    {

    }
    /// <summary>
    /// Places a score panel for one category in the next free slot, or skips it. A zero score is
    /// skipped while any slot is unoccupied, and valueInstance is raised, so filled categories are
    /// packed to the front in order. For scores 5, 0, 3: category 0 goes to slot 0, category 1 is
    /// skipped, and category 2 goes to slot 1. The slot arithmetic holds only when values arrive in
    /// ascending order, as StartEffect supplies them.
    /// </summary>
    private void SetPanel(int value)
    {
        for (int i = 0; i < parentPanel.Length; i++)
        {
            if (!parentPanel[i].occupied && score[value] == 0)
            {
                valueInstance += 1;
                return;
            }
        }
        GameObject go = Instantiate(panelScorePrefab, parentPanel[value - valueInstance].parent);
        go.name = "PanelScore";
        go.transform.Find("TextName").GetComponent<Text>().text = LocalizationManager.GetWord("ScoreFinishName_" + value);
        go.transform.Find("Text").GetComponent<Text>().text = score[value].ToString();
        parentPanel[value - valueInstance].occupied = true;
    }

    /// <summary>
    /// Same packing as SetPanel, applied to shadow categories with valueInstanceShadow and the
    /// "ShadowFinishName_" labels.
    /// </summary>
    private void SetPanelShadow(int value)
    {
        for (int i = 0; i < parentPanelShadow.Length; i++)
        {
            if (!parentPanelShadow[i].occupied && scoreShadow[value] == 0)
            {
                valueInstanceShadow += 1;
                return;
            }
        }
        GameObject go = Instantiate(panelScorePrefab, parentPanelShadow[value - valueInstanceShadow].parent);
        go.name = "PanelShadow";
        go.transform.Find("TextName").GetComponent<Text>().text = LocalizationManager.GetWord("ShadowFinishName_" + value);
        // Penalty categories, GeneratorExplosion and later, get a leading minus sign.
        go.transform.Find("Text").GetComponent<Text>().text = value >= (int)TypeShadowScore.GeneratorExplosion ? "-" + scoreShadow[value].ToString() : scoreShadow[value].ToString();
        parentPanelShadow[value - valueInstanceShadow].occupied = true;
    }
    /// <summary>
    /// Builds the results screen; Teleport.Finish calls it. Everything below runs in this frame,
    /// while the slot fading and the buttons wait for _StartEffect's one-second delay.
    /// </summary>
    public void StartEffect()
    {
        crypto.text = GameControllInLevel.instance.CryptoLevel.ToString();
        info.text = GameControllInLevel.instance.InfoEncripted.ToString();
        StartCoroutine(_StartEffect(1));
        panelTotalScore.SetActive(false);
        panelTotalShadow.SetActive(false);
        buttons.SetActive(false);
        produced.SetActive(false);

        for (int i = 0; i < vipGroup.Length; i++)
        {
            vipGroup[i].alpha = 0;
        }
        groupPanels = new CanvasGroup[parentPanel.Length];
        groupPanelsShadow = new CanvasGroup[parentPanelShadow.Length];

        // Slots are filled in ascending category order, which SetPanel's packing relies on.
        for (int i = 0; i < parentPanel.Length; i++)
        {
            groupPanels[i] = parentPanel[i].parent.GetComponent<CanvasGroup>();
            groupPanels[i].alpha = 0;
            SetPanel(i);
        }
        for (int i = 0; i < score.Length; i++)
        {
            totalScore += score[i];

        }

        // CurrentLevel is called with the saved score before m and nextLevel are read. The bar
        // shows (saved - m) / nextLevel: with a saved 1250, m of 1000 and nextLevel of 500, the
        // fill is 0.5 and the text reads "250/500".
        LvlManager.instance.CurrentLevel(PlayerSave.GetInt("LvlPlayerScore"));
        imgLvl.fillAmount = (PlayerSave.GetInt("LvlPlayerScore") - LvlManager.instance.m) / (float)LvlManager.instance.nextLevel;
        textLevelScore.text = (PlayerSave.GetInt("LvlPlayerScore") - LvlManager.instance.m) + "/" + LvlManager.instance.nextLevel;

        for (int i = 0; i < parentPanelShadow.Length; i++)
        {
            groupPanelsShadow[i] = parentPanelShadow[i].parent.GetComponent<CanvasGroup>();
            groupPanelsShadow[i].alpha = 0;
            SetPanelShadow(i);
        }

        // Reward categories 0 to 6 are added to the stored "ShadowLevel" value. Penalties from
        // GeneratorExplosion up to, but not including, the last entry are subtracted, and
        // EnemyView is left to the block below. For example, hacking worth 40 and a barrel
        // explosion worth 15 raise the value by 25.
        for (int i = 0; i < (int)TypeShadowScore.GeneratorExplosion; i++)
        {
            EncriptValue.AddInt("ShadowLevel", scoreShadow[i]);
        }
        for (int i = (int)TypeShadowScore.GeneratorExplosion; i < scoreShadow.Length-1; i++)
        {
            EncriptValue.MinusInt("ShadowLevel", scoreShadow[i]);
        }
        // If EnemyView scored, its displayed penalty becomes the whole current "ShadowLevel" value
        // and the stored value is set to 0. Its panel sits in the last filled slot, because
        // EnemyView is the last category and is non-zero here.
        if(scoreShadow[(int)TypeShadowScore.EnemyView] > 0)
        {
            scoreShadow[scoreShadow.Length - 1] = EncriptValue.GetInt("ShadowLevel");
            parentPanelShadow[groupPanelsShadow.Length - 1 - valueInstanceShadow].parent.transform.Find("PanelShadow").transform.Find("Text").GetComponent<Text>().text = "-" + scoreShadow[scoreShadow.Length - 1].ToString();
            EncriptValue.SetInt("ShadowLevel", 0);
        }
        // The stored shadow value is kept from going below 0.
        if(EncriptValue.GetInt("ShadowLevel")< 0)
        {
            EncriptValue.SetInt("ShadowLevel", 0);
        }
        // VIP bonuses use integer division, so fractions are dropped: a total of 230 at 10 percent
        // gives 23. The shadow bonus uses "ShadowLevel" after the adjustments above.
        if (PlayerSave.GetInt("VIP") == 1)
        {
            scoreVip = (totalScore * Vip.instance.percentVipScoreLevel) / 100;
            EncriptValue.SetInt("ShadowLevelVIP", (EncriptValue.GetInt("ShadowLevel") * Vip.instance.percentVipShadow) / 100);
            EncriptValue.SetInt("VIPInfoEncriptPC", (GameControllInLevel.instance.InfoEncripted * Vip.instance.percentVipInfo) / 100);
            

            vipGroup[0].transform.Find("VipScore").GetComponent<Text>().text = scoreVip.ToString();
            vipGroup[1].transform.Find("VipScore").GetComponent<Text>().text = EncriptValue.GetInt("ShadowLevelVIP").ToString();
            vipGroup[2].transform.Find("VipScore").GetComponent<Text>().text = EncriptValue.GetInt("VIPInfoEncriptPC").ToString();
        }
    }

    private void Update()
    {
        // Slot fading starts only after _StartEffect's delay and only while the finish panel is
        // active.
        if (panelFinish.activeSelf && trueEffect)
        {
            AlphaScoreLevel();
            AlphaShadow();
        }
        // The count-up rate is speedTotalScore times a tenth of the target per second, so counting
        // takes about 10 / speedTotalScore seconds whatever the target; with the default of 2 that
        // is about 5 seconds.
        if (scoreAnimation.totalScoreFinish)
        {
            if(bufferTotalScore < totalScore + scoreVip)
            {
                bufferTotalScore += Time.deltaTime * speedTotalScore * ((totalScore + scoreVip) / 10f);
                totalScoreText.text = bufferTotalScore.ToString("F0");

                if (PlayerSave.GetInt("VIP") == 1)
                {
                    vipGroup[0].alpha += Time.deltaTime * speedAlpha;
                }
                if ((int)bufferTotalScore >= (totalScore + scoreVip))
                {
                    scoreAnimation.totalScoreFinish = false;
                    // Shows the exact total with the VIP bonus once done.
                    totalScoreText.text = (totalScore + scoreVip).ToString();
                    // The level bar starts counting half a second after the total finishes.
                    StartCoroutine(_EffectLevelImg(0.5f));
                }
            }

        }
        // Counts the level bar up by the same total. bufferLevelScore is added to the saved score,
        // and CurrentLevel is re-run each frame with the growing sum.
        if (imgLevel)
        {
            if ((int)bufferLevelScore <= totalScore + scoreVip)
            {
                bufferLevelScore += Time.deltaTime * speedTotalScore * ((totalScore + scoreVip) / 10f);
                imgLvl.fillAmount = (PlayerSave.GetInt("LvlPlayerScore") + bufferLevelScore - LvlManager.instance.m) / (float)LvlManager.instance.nextLevel;
                textLevelScore.text = (PlayerSave.GetInt("LvlPlayerScore") + (int)bufferLevelScore - LvlManager.instance.m) + "/" + LvlManager.instance.nextLevel;

                LvlManager.instance.CurrentLevel(PlayerSave.GetInt("LvlPlayerScore") + (int)bufferLevelScore);

                if ((int)bufferLevelScore >= totalScore + scoreVip)
                {
                    
                    // If the level returned for the new sum is above the saved "LevelPlayer"
                    // value, the new-level panel is shown after half a second.
                    if (PlayerSave.GetInt("LevelPlayer") < LvlManager.instance.CurrentLevel(PlayerSave.GetInt("LvlPlayerScore") + (int)bufferLevelScore))
                    {
                        StartCoroutine(_EffectNewLevel(0.5f));
                    }
                    
                    imgLevel = false;

                }

            }
        }
        // Counts the shadow total toward the stored "ShadowLevel" value, re-read each frame, using
        // the same speed rule as the level total.
        if (shadowAnimation.totalShadowFinish)
        {
            if (bufferTotalShadow < EncriptValue.GetInt("ShadowLevel"))
            {
                bufferTotalShadow += Time.deltaTime * speedTotalScore * (EncriptValue.GetInt("ShadowLevel") / 10f);
                totalShadowText.text = bufferTotalShadow.ToString("F0");

                if (PlayerSave.GetInt("VIP") == 1)
                {
                    vipGroup[1].alpha += Time.deltaTime * speedAlpha;
                }
                if ((int)bufferTotalShadow >= EncriptValue.GetInt("ShadowLevel"))
                {
                    shadowAnimation.totalShadowFinish = false;
                    totalShadowText.text = EncriptValue.GetInt("ShadowLevel").ToString();
                }
            }

        }
        // The VIP info line fades in once the info animation flag is set.
        if (infoAnimation.infoFinish)
        {
            if (PlayerSave.GetInt("VIP") == 1)
            {
                vipGroup[2].alpha += Time.deltaTime * speedAlpha;
            }
        }
    }

    /// <summary>
    /// Fades the slots in as a chain. Slot 0 always fades, and each later slot starts once the slot
    /// before it passes half alpha, but only if it holds a panel. Because filled slots are packed
    /// to the front, the chain ends at the first empty slot. When the last filled slot, index
    /// Length - 1 - valueInstance, reaches full alpha, the slots past it are cleared, the total
    /// panel is shown and lastPanel is set. For example, 12 slots with 4 skipped categories end at
    /// slot 7 and clear slots 8 to 11.
    /// </summary>
    private void AlphaScoreLevel()
    {
        if (lastPanel)
            return;

        groupPanels[0].alpha += Time.deltaTime * speedAlpha;
        if (groupPanels[0].alpha > 0.5f)
        {
            if (parentPanel[1].occupied)
                groupPanels[1].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[1].alpha > 0.5f)
        {
            if (parentPanel[2].occupied)
                groupPanels[2].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[2].alpha > 0.5f)
        {
            if (parentPanel[3].occupied)
                groupPanels[3].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[3].alpha > 0.5f)
        {
            if (parentPanel[4].occupied)
                groupPanels[4].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[4].alpha > 0.5f)
        {
            if (parentPanel[5].occupied)
                groupPanels[5].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[5].alpha > 0.5f)
        {
            if (parentPanel[6].occupied)
                groupPanels[6].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[6].alpha > 0.5f)
        {
            if (parentPanel[7].occupied)
                groupPanels[7].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[7].alpha > 0.5f)
        {
            if (parentPanel[8].occupied)
                groupPanels[8].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[8].alpha > 0.5f)
        {
            if (parentPanel[9].occupied)
                groupPanels[9].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[9].alpha > 0.5f)
        {
            if (parentPanel[10].occupied)
                groupPanels[10].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels[10].alpha > 0.5f)
        {
            if (parentPanel[11].occupied)
                groupPanels[11].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanels.Length - 1 - (valueInstance) >= 0)
        {
            if (groupPanels[groupPanels.Length - 1 - (valueInstance)].alpha >= 1)
            {
                for (int i = groupPanels.Length - 1 - (valueInstance - 1); i < groupPanels.Length; i++)
                {
                    groupPanels[i].alpha = 0;

                }
                LastPanelScore();
                lastPanel = true;

            }
        }
        else
        {
            // Every category was zero, so no slot is filled and the total panel appears at once.
            LastPanelScore();
            lastPanel = true;
        }
    }


    private void LastPanelScore()
    {
        panelTotalScore.SetActive(true);
    }
    private void LastPanelShadow()
    {
        panelTotalShadow.SetActive(true);
    }
    /// <summary>
    /// Same chained fade as AlphaScoreLevel, applied to the shadow slots and ending with the shadow
    /// total panel.
    /// </summary>
    private void AlphaShadow()
    {
        if (lastPanelShadow)
            return;

        groupPanelsShadow[0].alpha += Time.deltaTime * speedAlpha;
        if (groupPanelsShadow[0].alpha > 0.5f)
        {
            if (parentPanelShadow[1].occupied)
                groupPanelsShadow[1].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[1].alpha > 0.5f)
        {
            if (parentPanelShadow[2].occupied)
                groupPanelsShadow[2].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[2].alpha > 0.5f)
        {
            if (parentPanelShadow[3].occupied)
                groupPanelsShadow[3].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[3].alpha > 0.5f)
        {
            if (parentPanelShadow[4].occupied)
                groupPanelsShadow[4].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[4].alpha > 0.5f)
        {
            if (parentPanelShadow[5].occupied)
                groupPanelsShadow[5].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[5].alpha > 0.5f)
        {
            if (parentPanelShadow[6].occupied)
                groupPanelsShadow[6].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[6].alpha > 0.5f)
        {
            if (parentPanelShadow[7].occupied)
                groupPanelsShadow[7].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[7].alpha > 0.5f)
        {
            if (parentPanelShadow[8].occupied)
                groupPanelsShadow[8].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[8].alpha > 0.5f)
        {
            if (parentPanelShadow[9].occupied)
                groupPanelsShadow[9].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[9].alpha > 0.5f)
        {
            if (parentPanelShadow[10].occupied)
                groupPanelsShadow[10].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow[10].alpha > 0.5f)
        {
            if (parentPanelShadow[11].occupied)
                groupPanelsShadow[11].alpha += Time.deltaTime * speedAlpha;
        }
        if (groupPanelsShadow.Length - 1 - (valueInstanceShadow) >= 0)
        {
            if (groupPanelsShadow[groupPanelsShadow.Length - 1 - (valueInstanceShadow)].alpha >= 1)
            {
                for (int i = groupPanelsShadow.Length - 1 - (valueInstanceShadow - 1); i < groupPanelsShadow.Length; i++)
                {
                    groupPanelsShadow[i].alpha = 0;

                }
                LastPanelShadow();
                lastPanelShadow = true;

            }
        }
        else
        {
            LastPanelShadow();
            lastPanelShadow = true;
        }
    }

    /// <summary>
    /// After the delay, plays the results sound, lets Update start fading the slots, and shows the
    /// buttons that StartEffect hid.
    /// </summary>
    private IEnumerator _StartEffect(float t)
    {
        yield return new WaitForSeconds(t);
        AudioManager.Play("FinishStat");
        trueEffect = true;
        buttons.SetActive(true);
        produced.SetActive(true);
    }

    /// <summary>
    /// After the delay, lets Update start counting the level bar up.
    /// </summary>
    private IEnumerator _EffectLevelImg(float t)
    {
        yield return new WaitForSeconds(t);
        imgLevel = true;
        AudioManager.Play("RpEffect");
    }

    /// <summary>
    /// After the delay, shows the new-level panel.
    /// </summary>
    private IEnumerator _EffectNewLevel(float t)
    {
        yield return new WaitForSeconds(t);
        panelNewLevel.SetActive(true);
        AudioManager.Play("NewLevel");
    }
}
