/*
 * Runs the panel where the player picks an amount of encrypted info to transcribe. The amount is
 * turned into minutes, a server timer is started, and when the transcript finishes reward cards
 * are drawn. Open resets the choice and shows the start panel or, if a saved BufferInfo marks a
 * transcript in progress, the finish panel. InfoBuffer and AllBuffer change the chosen amount, and
 * SetTranscript stores it and starts the timer. GetMinutes then feeds in the remaining time, which
 * drives the progress fills and the gold price for finishing early. Finishing goes through
 * FinishUpdateServer, which spends the balance stored by SetStatInfo on card draws and reopens the
 * panel after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class TranscriptInfo : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so it points to whichever instance awoke most recently.
    /// </summary>
    public static TranscriptInfo instance;

    /// <summary>
    /// Minutes of transcript time per unit of info; InfoToTime multiplies by it, so 10 units at 3
    /// give 30 minutes.
    /// </summary>
    [SerializeField] private float courseTimeToInfo = 3f;

    [SerializeField] private Text trascripted;
    [SerializeField] private Text encrypted;

    [SerializeField] private Text startTime;
    [SerializeField] private Text startTranscript;
    [SerializeField] private Text bufferTranscript;
    [SerializeField] private Text timer;
    [SerializeField] private Text goldFinish;

    [SerializeField] private GameObject finishPanel;
    [SerializeField] private GameObject buttonNext;
    [SerializeField] private GameObject buttonBack;
    [SerializeField] private GameObject loadImg;
    [SerializeField] private GameObject buttonStart;

    public GameObject startPanel;

    /// <summary>
    /// Duration from the last InfoToTime call (at least 1); SetTranscript passes it to ServerTimer
    /// and uses it to derive the gold rate.
    /// </summary>
    int minuteEncrypted;
    double walkNextInfo;
    int goldToFinish;
    /// <summary>
    /// Remaining minutes as last pushed in through GetMinutes; the fills and goldToEnd read it.
    /// </summary>
    float minuteToEnd;

    /// <summary>
    /// Overwritten in Start from the PriceInfoForCard data, so the serialized array must have at
    /// least as many slots as that list; indices line up with drawningChance.
    /// </summary>
    [SerializeField] private int[] drawingPrice;
    [SerializeField] private float[] drawningChance;
    /// <summary>
    /// Balance stored by SetStatInfo and spent price by price in Issunace.
    /// </summary>
    int infoLeft;

    /// <summary>
    /// Set when Issunace grants a card and cleared in SetTranscript; FinishUpdateServer uses it to
    /// decide whether closing the OK panel opens the card panel.
    /// </summary>
    bool yesCard;

    [SerializeField] private Image filled;
    [SerializeField] private Button buttonFinish;

    [Space(20), Header("Top panel"), SerializeField] private Image imgTopTrans;
    [SerializeField] private Text infoText;
    [SerializeField] private Text infoEncriptedText;

    int infoStole;

    public static bool startTrans = true;

    void Awake() {
        instance = this;
    }

    public void GetInfo() {

        infoText.text = EncriptValue.GetDouble("Info").ToString();
        infoEncriptedText.text = EncriptValue.GetDouble("InfoEncripted").ToString();

        encrypted.text = EncriptValue.GetDouble("InfoEncripted").ToString();
        trascripted.text = EncriptValue.GetDouble("Info").ToString();
    }


    /// <summary>
    /// Refreshes only the Info label, and runs the finish flow when _finish is set.
    /// </summary>
    public void GetInfo(int _infoStole, bool _finish, int lastBuffer) {
        infoStole = _infoStole;

        infoText.text = EncriptValue.GetDouble("Info").ToString();

        if (_finish) {
            FinishUpdateServer(false);
        }

        // The stolen-info notice appears only when the flag is 1, no transcript is saved as
        // running and lastBuffer is nonzero; the server flag is then reset to "0" so the notice is
        // not repeated.
        if (_infoStole == 1 && PlayerSave.GetInt("BufferInfo") == 0 && lastBuffer != 0) {
            UIMenu.PanelOk(LocalizationManager.GetWord("StoleInfo"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose);
            NetworkAsync.Profile.ProfilePlayer.Set("InfoStole", "0");
        }
    }

    void Start() {
        for (int i = 0; i < ImprovementPlayer.dataFeatures["PriceInfoForCard"].Count; i++) {
            drawingPrice[i] = int.Parse(ImprovementPlayer.dataFeatures["PriceInfoForCard"][i]["price"].ToString());
        }

        infoEncriptedText.text = EncriptValue.GetDouble("InfoEncripted").ToString();

    }


    /// <summary>
    /// Shows the top progress bar only while a transcript is saved as running; the fill is the
    /// elapsed share, so a 60-minute total with 15 minutes left gives 0.75.
    /// </summary>
    public void TopPanelUpdate() {
        infoText.text = EncriptValue.GetDouble("Info").ToString();
        infoEncriptedText.text = EncriptValue.GetDouble("InfoEncripted").ToString();

        imgTopTrans.transform.parent.gameObject.SetActive(PlayerSave.GetInt("BufferInfo") != 0);

        imgTopTrans.fillAmount = (PlayerSave.GetFloat("InfoMonuteToEnd") - minuteToEnd) / PlayerSave.GetFloat("InfoMonuteToEnd");
    }




    /// <summary>
    /// Always starts the selection from zero, then restores the saved buffer if a transcript is
    /// already running.
    /// </summary>
    public void Open() {
        EncriptValue.SetInt("BufferInfo_Value", 0);

        encrypted.text = EncriptValue.GetDouble("InfoEncripted").ToString();
        trascripted.text = EncriptValue.GetDouble("Info").ToString();
        buttonBack.SetActive(false);

        // Next is offered only when there is encrypted info to choose from.
        buttonNext.SetActive(EncriptValue.GetDouble("InfoEncripted") > 0 ? true : false);

        // One Next/Back step is a fifth of the encrypted total, so 100 encrypted gives steps of
        // 20; the int casts below drop any fraction, and the step is at least one unit.
        walkNextInfo = System.Math.Max(1d, EncriptValue.GetDouble("InfoEncripted") / 5d);

        bool inProgress = PlayerSave.GetInt("BufferInfo") != 0;

        startPanel.SetActive(!inProgress);
        InfoToTime();

        finishPanel.SetActive(inProgress);
        if (inProgress == true) {
            loadImg.SetActive(false);

            FinishPanel();

            // Copies the running amount into the selection so the start label shows it.
            EncriptValue.SetInt("BufferInfo_Value", PlayerSave.GetInt("BufferInfo"));
            filled.fillAmount = (PlayerSave.GetFloat("InfoMonuteToEnd") - minuteToEnd) / PlayerSave.GetFloat("InfoMonuteToEnd");
        }

        startTranscript.text = EncriptValue.GetInt("BufferInfo_Value").ToString();
        buttonStart.SetActive(EncriptValue.GetInt("BufferInfo_Value") == 0 ? false : true);

        Analytics.CustomEvent("Open transcript info ", new Dictionary<string, object> {
        });
    }

    /// <summary>
    /// True steps forward and false steps back by walkNextInfo, clamping to the range 0 to the
    /// encrypted total. With a total of 100, a step of 20 and a value of 90, a forward press adds
    /// only 10 to reach 100 and hides Next. At 80, a full step lands exactly on 100 and leaves Next
    /// visible.
    /// </summary>
    public void InfoBuffer(bool x) {
        if (x) {
            if (EncriptValue.GetInt("BufferInfo_Value") + walkNextInfo <= EncriptValue.GetDouble("InfoEncripted")) {
                EncriptValue.AddInt("BufferInfo_Value", (int)walkNextInfo);
            } else {
                EncriptValue.AddInt("BufferInfo_Value", (int)EncriptValue.GetDouble("InfoEncripted") - EncriptValue.GetInt("BufferInfo_Value"));
                buttonNext.SetActive(false);
            }
            buttonBack.SetActive(true);
        } else {
            // Going below zero snaps to 0 and hides Back; a step that lands exactly on 0 leaves
            // Back shown.
            if (EncriptValue.GetInt("BufferInfo_Value") - walkNextInfo < 0) {
                EncriptValue.SetInt("BufferInfo_Value", 0);
                buttonBack.SetActive(false);
            } else {
                EncriptValue.MinusInt("BufferInfo_Value", (int)walkNextInfo);
            }
            buttonNext.SetActive(true);
        }



        startTranscript.text = EncriptValue.GetInt("BufferInfo_Value").ToString();
        InfoToTime();
        buttonStart.SetActive(EncriptValue.GetInt("BufferInfo_Value") == 0 ? false : true);
    }

    /// <summary>
    /// Selects the whole encrypted total, with the double truncated to int.
    /// </summary>
    public void AllBuffer() {
        EncriptValue.SetInt("BufferInfo_Value", (int)EncriptValue.GetDouble("InfoEncripted"));

        buttonNext.SetActive(false);
        buttonBack.SetActive(true);

        startTranscript.text = EncriptValue.GetInt("BufferInfo_Value").ToString();
        InfoToTime();
        buttonStart.SetActive(EncriptValue.GetInt("BufferInfo_Value") == 0 ? false : true);
    }

    /// <summary>
    /// Starts the server timer with the minutes from the last InfoToTime call, then saves
    /// BufferInfo, which is what later makes Open treat the transcript as running.
    /// </summary>
    public void SetTranscript() {
        yesCard = false;
        startTrans = true;
        PlayerSave.SetInt("MinStartInfo", 0);
        ServerTimer.Set(PlayerSave.GetString("PlayerID"), minuteEncrypted, ServerTimer.Type.TranscriptInfo);

        PlayerSave.SetInt("BufferInfo", EncriptValue.GetInt("BufferInfo_Value"));
        NetworkAsync.Profile.ProfilePlayer.Set("InfoTrans", EncriptValue.GetInt("BufferInfo_Value").ToString());

        // m / sqrt(rate * m) equals sqrt(m / rate); for 100 minutes and a rate of 4 this gives 100
        // / 20 = 5 minutes per gold piece in goldToEnd.
        PlayerSave.SetFloat("DeltaToEndTransInfo", minuteEncrypted / Mathf.Sqrt(Purhaser.instance.courceGoldToTime * minuteEncrypted));

        LoadImg(true);

        FinishPanel();

        PlayerSaveFile.SaveFile();

        TopPanelUpdate();

        Analytics.CustomEvent("Set transcript info", new Dictionary<string, object> {
        });
    }

    public void Finish(bool goldSet = false) {
        NetworkAsync.Profile.ProfilePlayer.SetInfo(goldSet);
    }

    /// <summary>
    /// Draws cards first so that yesCard is settled before the OK panel's callback is chosen.
    /// </summary>
    public void FinishUpdateServer(bool goldSet) {
        Issunace();

        MyDebug.Log("Finish transcript info");

        startPanel.SetActive(true);
        finishPanel.SetActive(false);

        if (yesCard == true) {
            UIMenu.PanelOk(LocalizationManager.GetWord("FinishTranscript"), false, DrawningCard.instance.OpenPanel, DrawningCard.instance.OpenPanel);
        } else {
            UIMenu.PanelOk(LocalizationManager.GetWord("FinishTranscript"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose);
        }

        TopPanelUpdate();
        // Reopens the panel after 1.1 real seconds, which resets the selection and the panel
        // state.
        StartCoroutine(FinishPAnel());

        filled.fillAmount = 0f;

        // Gold is charged here, using the current minuteToEnd.
        if (goldSet == true) {
            EncriptValue.MinusInt("Gold", goldToEnd());
            UIMenu.GetGold();

            UIMenu.instance.SetGold();
        }
    }

    /// <summary>
    /// Sorts the value into an analytics bucket, for example 3500 into "5000". It also stores the
    /// value as infoLeft for the next card draws and reports it to the quest system.
    /// </summary>
    public void SetStatInfo(int value) {
        string bucket = string.Empty;

        if (value < 1000) {
            bucket = "1000";
        }
        if (value < 5000 && value > 1000) {
            bucket = "5000";
        }
        if (value < 10000 && value > 5000) {
            bucket = "10000";
        }
        if (value < 20000 && value > 10000) {
            bucket = "20000";
        }
        if (value > 20000) {
            bucket = "20000+";
        }

        infoLeft = value;
        Quest.Set(TypeQuest.Type.TranscriptInfo, value);

        Analytics.CustomEvent("Finish transcript info " + bucket, new Dictionary<string, object> {
        });
    }


    /// <summary>
    /// Each draw subtracts a randomly chosen price from infoLeft and recurses while the remainder stays
    /// positive, so the card that drives infoLeft to zero or below is not granted. The very first
    /// transcript ignores the balance and grants two type-0 cards.
    /// </summary>
    void Issunace() {
        // The weighted index chooses both the card type and its price.
        int i = (int)Choose(drawningChance);
        infoLeft -= drawingPrice[i];
        if (PlayerSave.GetInt("FirstTranscript") == 1) {
            if (infoLeft > 0) {
                yesCard = true;
                DrawningCard.instance.Type(i, true);
                Issunace();
            }
        } else {
            yesCard = true;
            DrawningCard.instance.Type(0, true);
            DrawningCard.instance.Type(0, true);
            PlayerSave.SetInt("FirstTranscript", 1);
        }
        // Runs once for each call level, including every recursive draw.
        DrawningCard.instance.NewCards();
    }

    /// <summary>
    /// Weighted random pick: it scales a random point by the sum of the weights and walks through
    /// them. With {0.5, 0.3, 0.2} and a point of 0.65, it passes 0.5, then 0.15 &lt; 0.3 returns 1.
    /// The last index catches a point equal to the total, since Random.value can return 1.0.
    /// </summary>
    private float Choose(float[] probs) {
        float total = 0;
        foreach (float elem in probs) {
            total += elem;
        }
        float randomPoint = Random.value * total;
        for (int i = 0; i < probs.Length; i++) {
            if (randomPoint < probs[i]) {
                return i;
            } else {
                randomPoint -= probs[i];
            }
        }
        return probs.Length - 1;
    }

    void FinishPanel() {
        bufferTranscript.text = PlayerSave.GetInt("BufferInfo").ToString();
        goldFinish.text = goldToEnd().ToString();

    }

    /// <summary>
    /// Waits in real time, so timeScale does not affect it. After Open runs, it forces the start
    /// panel on whatever the saved buffer says.
    /// </summary>
    IEnumerator FinishPAnel() {
        yield return new WaitForSecondsRealtime(1.1f);
        Open();
        startPanel.SetActive(true);
        finishPanel.SetActive(false);

        loadImg.SetActive(false);
    }

    /// <summary>
    /// With too little gold it opens the gold shop; otherwise it shows the loader and asks the
    /// server to finish, passing a flag that gold is paying.
    /// </summary>
    public void SetFinish() {
        if (goldToEnd() > EncriptValue.GetInt("Gold")) {
            UIMenu.OpenShop(UIMenu.ShopPanel.Gold);
        } else {

            loadImg.SetActive(true);
            finishPanel.SetActive(false);
            Finish(true);
        }

        TopPanelUpdate();

        filled.fillAmount = 0f;

        Analytics.CustomEvent("Set transcript gold", new Dictionary<string, object> {
        });
    }

    /// <summary>
    /// Hiding the loader shows the finish panel with its button locked for 5 seconds through _But.
    /// </summary>
    public void LoadImg(bool _open) {
        loadImg.SetActive(_open);

        if (_open == true) {
            startPanel.SetActive(false);
        }
        if (_open == false) {
            finishPanel.SetActive(true);
            buttonFinish.interactable = false;
            StartCoroutine(_But());

            MyDebug.Log("Start finish transcript");
        }
    }

    IEnumerator _But() {
        // Scaled time, so a zero timeScale would keep the button locked.
        yield return new WaitForSeconds(5f);
        buttonFinish.interactable = true;
    }





    /// <summary>
    /// Gold price to finish now: (minutes left + 1) / minutes per gold, truncated and at least 1.
    /// For example, 29 minutes left with a rate of 5 gives 30 / 5 = 6.
    /// </summary>
    int goldToEnd() {
        int _cost = 0;
        if (minuteToEnd <= 0)
            _cost = 1;
        else
            _cost = (int)((minuteToEnd + 1) / PlayerSave.GetFloat("DeltaToEndTransInfo"));
        if (_cost <= 0)
            _cost = 1;

        return _cost;
    }

    /// <summary>
    /// Takes the remaining minutes from the timer and refreshes every view that depends on them.
    /// </summary>
    public void GetMinutes(float _min) {
        minuteToEnd = _min;
        FinishPanel();
        TopPanelUpdate();

        filled.fillAmount = (PlayerSave.GetFloat("InfoMonuteToEnd") - minuteToEnd) / PlayerSave.GetFloat("InfoMonuteToEnd");

        // SetTranscript resets MinStartInfo to 0, so this save happens once per transcript, on the
        // first positive minute count.
        if (PlayerSave.GetInt("MinStartInfo") == 0 && minuteToEnd > 0) {
            PlayerSave.SetInt("MinStartInfo", 1);
            PlayerSaveFile.SaveFile();
        }
    }

    public void SetDefaultFilled() {
        filled.fillAmount = 0;
    }

    public void SetTimer(string _time) {
        timer.text = _time;
    }

    /// <summary>
    /// Converts the selection to minutes (value times rate, truncated, at least 1) and formats it.
    /// For example, 90 gives "1h 30m" and 1500 gives "1d 1h 0m"; days appear only above 1440, so
    /// exactly 1440 reads "24h 0m".
    /// </summary>
    void InfoToTime() {

        minuteEncrypted = (int)(EncriptValue.GetInt("BufferInfo_Value") * courseTimeToInfo);
        if (minuteEncrypted == 0) {
            minuteEncrypted = 1;
        }

        string s = string.Empty;


        if (minuteEncrypted < 60) {
            s = minuteEncrypted + LocalizationManager.GetWord("m");
        }
        if (minuteEncrypted >= 60) {
            int _toHour = minuteEncrypted / 60;
            int _toMinutes = (minuteEncrypted - _toHour * 60);

            s = _toHour + LocalizationManager.GetWord("h") + " " + _toMinutes + LocalizationManager.GetWord("m");
        }
        if (minuteEncrypted > 1440) {
            int _toDay = minuteEncrypted / 1440;
            int _toHour = (minuteEncrypted - _toDay * 1440) / 60;
            int _toMinutes = minuteEncrypted - ((minuteEncrypted / 60) * 60);

            s = _toDay + LocalizationManager.GetWord("d") + " " + _toHour + LocalizationManager.GetWord("h") + " " + _toMinutes + LocalizationManager.GetWord("m");
        }
        startTime.text = s;

    }
}
