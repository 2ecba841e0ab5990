/*
 * Shows one member's row in an alliance bank: a name, a score and add/take counts read from that
 * member's JSON entry, and a scrolling strip of item cells. Set fills the header and starts
 * _CreateItem, which builds one cell per entry in the member's "items" array, one cell per frame,
 * and moves a fill bar against AllianceBank.instance.maxCell. Spawned cells are kept in objs so
 * that ClearItem can destroy them before the next fill. The id "other" marks a row that has no
 * header stats and no profile to open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class AllianceBankPanel : MonoBehaviour
{
    [SerializeField]
    private Text namePlayer;
    [SerializeField]
    private Text score;
    [SerializeField]
    private Text takeAdd;

    [SerializeField]
    private ScrollRect scroll;

    [SerializeField]
    private Transform parent;

    private string idPlayer;

    [SerializeField]
    private Image imgFull;

    /// <summary>
    /// Holds the cells spawned by _CreateItem; CountCell reports how many there are and ClearItem
    /// empties it.
    /// </summary>
    private List<GameObject> objs = new List<GameObject>();

    public void Set(JsonData jd, string id, string name)
    {
        imgFull.fillAmount = 0;
        ClearItem();
        namePlayer.text = name;
        idPlayer = id;
        // For "other" the header stays blank, but the coroutine still lists items stored under the
        // "other" key.
        if (id != "other")
        {
            score.text = LocalizationManager.GetWord("ScoreBank") + ": " + float.Parse(jd[id]["score_take"].ToString()).ToString("F1");
            takeAdd.text = LocalizationManager.GetWord("Add_Take") + "   " + jd[id]["num_add"].ToString() + "/" + jd[id]["num_take"].ToString();
        }
        else
        {
            score.text = string.Empty;
            takeAdd.text = string.Empty;
        }
        StartCoroutine(_CreateItem(jd));
    }

    /// <summary>
    /// Resets only the header: unlike the JSON overload, it neither clears existing cells nor lists
    /// items.
    /// </summary>
    public void Set(string id, string name)
    {
        imgFull.fillAmount = 0;
        namePlayer.text = name;
        idPlayer = id;
        score.text = string.Empty;
        takeAdd.text = string.Empty;
    }

    IEnumerator _CreateItem(JsonData jd)
    {
        if(jd.Count == 0)
            yield break;
        // A bank whose one entry is not this row's has no items to list for this row.
        if (jd.Count == 1 && JsonToValue.JsonNull(jd, idPlayer))
            yield break;
        for (int i = 0; i < jd[idPlayer]["items"].Count; i++)
        {
            string nameItem = jd[idPlayer]["items"][i]["id_item"].ToString();
            GameObject prefab = null;
            // Prefabs are cached in the shared AllianceBank.instance.listItem, so each item id is
            // loaded from Resources once and then reused by every panel.
            if (AllianceBank.instance.listItem.ContainsKey(nameItem))
                prefab = AllianceBank.instance.listItem[nameItem];
            else
            {
                prefab = Resources.Load("UI/ItemBank/" + nameItem) as GameObject;
                AllianceBank.instance.listItem.Add(nameItem, prefab);
            }
            GameObject obj = Instantiate(prefab, parent);
            obj.GetComponent<AllianceBankItem>().Set(int.Parse(jd[idPlayer]["items"][i]["number"].ToString()), nameItem, i, idPlayer, jd[idPlayer]["items"][i]["score"].ToString());
            objs.Add(obj);
            // The fill uses the zero-based index: with maxCell 10 and three items, the bar ends at
            // 2/10 = 0.2.
            SetIndicatorFull(i);
            // Waiting a frame between cells spreads the instantiation across several frames.
            yield return new WaitForEndOfFrame();
        }
        // Runs only after the last cell is built, and scrolls the strip to its right end.
        scroll.horizontalNormalizedPosition = 1;
    }

    public void ClearItem()
    {
        for (int i = 0; i < objs.Count; i++)
            Destroy(objs[i]);
        objs.Clear();
    }

    public void OpenProfile()
    {
        if (idPlayer == "other")
            return;
        NetworkAsync.Alliance.AllianceControll.instance.OpenProfilePlayer(idPlayer);
    }

    public int CountCell()
    {
        return objs.Count;
    }

    private void SetIndicatorFull(int value)
    {
        if (imgFull != null)
        {
            imgFull.fillAmount = (float)value / AllianceBank.instance.maxCell;
        }
    }
}
