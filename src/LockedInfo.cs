/*
 * Moves stored "Info" into the flash item saved in inventory slot 0, up to that item's capacity,
 * and then locks the item for a gold price through a server call. The usual order starts with
 * Open, then Move, whose animation runs in Update and reveals the lock button. Locked then opens
 * the confirm panel, Yes sends the request, and SetFinishLocked applies the result. Each finished
 * lock adds a name/fill entry to a saved history, which _GeTLocked renders as a list. The static
 * lockedLoad flag stays true while a request is pending, so a reopened panel keeps its loading
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class LockedInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject buttonMove, panelProgress, buttonLocked, panelSure, panelLocked, imgLoad, cell;

    private int maxFlash;
    private bool move;
    [SerializeField]
    private Image imgProgress;
    [SerializeField]
    private Text moveProgressText, allInfo, allInfoLocked;
    private float buffer;
    private double info, maxInfo;
    [SerializeField]
    private float speedMove = 1f;
    private List<GameObject> objs = new List<GameObject>();
    public static LockedInfo instance = null;
    [SerializeField]
    private ScrollRect scroll;
    [SerializeField]
    private Transform _parent, parentCell;
    [SerializeField]
    private Inventary inventary;
    private string flashLockedArray;
    private int lockedGold;
    [SerializeField]
    private Text textLockedGold;

    public static bool lockedLoad;

    private void Awake()
    {
        instance = this;
    }
    private void Start()
    {
        // The price is read once, so Open and SetFinishLocked use the same value for the life of
        // this component.
        lockedGold = (int)ImprovementPlayer.GetData("LockedGold");
    }
    public void Open()
    {
        // The move button and progress panel appear only when slot 0's saved string is not empty.
        buttonMove.SetActive(PlayerSave.GetString("InventaryFlash_0", false) != string.Empty);
        panelProgress.SetActive(PlayerSave.GetString("InventaryFlash_0", false) != string.Empty);
        // Capacity is stored in thousands: a saved 3 gives maxFlash 3000.
        maxFlash = PlayerSave.GetInt("InventaryFlash_LockedFlash_0", false) * 1000;
        moveProgressText.text = "0/" + maxFlash.ToString();

        imgProgress.fillAmount = 0f;
        // The amount to move is Info capped at capacity: with Info 4500 and maxFlash 3000, info
        // becomes 3000, while allInfo still shows 4500.
        if (EncriptValue.GetDouble("Info") > maxFlash)
            info = maxFlash;
        else
            info = EncriptValue.GetDouble("Info");
        allInfo.text = EncriptValue.GetDouble("Info").ToString();

        allInfoLocked.text = EncriptValue.GetDouble("InfoLocked").ToString();

        buffer = 0f;
        buttonLocked.SetActive(false);

        scroll.verticalNormalizedPosition = 1f;

        // While a request is pending, the loading state set by Yes is left in place.
        if (!lockedLoad)
        {
            panelLocked.SetActive(true);
            imgLoad.SetActive(false);
            cell.SetActive(true);
        }
        textLockedGold.text = lockedGold.ToString();
    }
    public void UpdateLockedFlash()
    {
        ClearObjs();
        StartCoroutine(_GeTLocked());
    }
    private IEnumerator _GeTLocked()
    {
        yield return new WaitForSeconds(0.5f);

        GameObject prefab = Resources.Load("UI/LockedFlash/LockedFlash") as GameObject;
        // The list is built only when empty, so it must be cleared first (UpdateLockedFlash does
        // this); one item is added per frame.
        if (objs.Count == 0)
        {
            for (int i = 0; i < PlayerSave.GetInt("LenghtLockedFlash"); i++)
            {
                GameObject o = Instantiate(prefab, _parent);
                o.transform.Find("Text").GetComponent<Text>().text = PlayerSave.GetString("LockedFlashName" + i);
                o.transform.Find("Full").GetComponent<Image>().fillAmount = PlayerSave.GetFloat("LockedFlashFull" + i);
                objs.Add(o);
                yield return new WaitForEndOfFrame();
            }
        }
    }
    public void ClearObjs()
    {
        for (int a = 0; a < objs.Count; a++)
        {
            Destroy(objs[a]);
        }
        objs.Clear();
    }
    private void SetInfo()
    {
        // The count is raised first, so count - 1 is the new entry's index: with 2 entries, the
        // new one is written at index 2. Its name is the slot's capacity plus "K", and its fill is
        // the bar's current value.
        PlayerSave.SetInt("LenghtLockedFlash", PlayerSave.GetInt("LenghtLockedFlash") + 1);
        PlayerSave.SetString("LockedFlashName" + (
            PlayerSave.GetInt("LenghtLockedFlash") - 1),
            PlayerSave.GetInt("InventaryFlash_LockedFlash_0").ToString() + "K");
        PlayerSave.SetFloat("LockedFlashFull" + (PlayerSave.GetInt("LenghtLockedFlash") - 1), imgProgress.fillAmount);
    }
    public void Move()
    {
        move = true;
        panelProgress.SetActive(true);
    }
    public void Locked()
    {
        // With too little gold, the gold shop opens instead; gold is only subtracted in
        // SetFinishLocked.
        if (EncriptValue.GetInt("Gold") < lockedGold)
        {
            UIMenu.OpenShop(UIMenu.ShopPanel.Gold);
            return;
        }

        panelSure.SetActive(true);
    }
    /// <summary>
    /// flashLockedArray is built as "name,fill;" pairs, with fill written to two decimals and a
    /// decimal point in every locale. With no history yet, the current transfer alone is sent. The
    /// field is only cleared in SetFinishLocked.
    /// </summary>
    public void Yes()
    {
        lockedLoad = true;

        panelLocked.SetActive(false);
        imgLoad.SetActive(true);
        panelProgress.SetActive(false);
        buttonLocked.SetActive(false);
        cell.SetActive(false);

        for (int i = 0; i < PlayerSave.GetInt("LenghtLockedFlash"); i++)
        {
            flashLockedArray += PlayerSave.GetString("LockedFlashName" + i) + "," + PlayerSave.GetFloat("LockedFlashFull" + i).ToString("F2", CultureInfo.InvariantCulture) + ";";
        }
        if (PlayerSave.GetInt("LenghtLockedFlash") == 0)
        {
            flashLockedArray += PlayerSave.GetInt("InventaryFlash_LockedFlash_0").ToString() + "K," + imgProgress.fillAmount.ToString("F2", CultureInfo.InvariantCulture) + ";";
        }
        NetworkAsync.Profile.ProfilePlayer.SetLockedInfo(info.ToString(CultureInfo.InvariantCulture), flashLockedArray);
    }
    public void SetFinishLocked()
    {
        flashLockedArray = string.Empty;
        inventary.SetSelectDefault();
        // SetInfo must run before the capacity key is reset below, because it reads that capacity
        // to name the entry.
        SetInfo();
        PlayerSave.SetString("InventaryFlash_0", string.Empty);
        PlayerSave.SetInt("InventaryFlash_LockedFlash_0", 0);
        Destroy(parentCell.GetComponentInChildren<InventaryItem>().gameObject);
        TranscriptInfo.instance.GetInfo();
        TranscriptInfo.instance.Open();
        PlayerSaveFile.SaveFile();
        EncriptValue.MinusInt("Gold", lockedGold);
        UIMenu.GetGold();
        UIMenu.instance.SetGold();

        panelLocked.SetActive(true);
        imgLoad.SetActive(false);
        panelProgress.SetActive(true);
        // lockedLoad is cleared before Open so that Open restores the lock panel; Open also hides
        // the move controls, since slot 0 is now empty.
        lockedLoad = false;
        Open();
        UpdateLockedFlash();
    }
    private void Update()
    {
        if (move)
        {
            if (buffer < info)
            {
                imgProgress.fillAmount = buffer / maxFlash;
                // The step grows with the amount, so for info of 10 or more the bar takes about 10
                // / speedMove seconds: with info 3000 and speedMove 1, it gains 300 per second.
                buffer += Time.deltaTime * speedMove * Mathf.Max(1, (int)info/10);
                moveProgressText.text = buffer.ToString("F0") + "/" + maxFlash.ToString();
            }
            else
            {
                // The text shows info exactly, because buffer usually overshoots it on the last
                // step.
                moveProgressText.text = info.ToString("F0") + "/" + maxFlash.ToString();
                move = false;
                buttonLocked.SetActive(true);
                buttonMove.SetActive(false);
            }
        }
    }
}
