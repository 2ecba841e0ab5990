/*
 * Shows the player's attack list from the JSON handed to _Start. Open clears the previous rows and
 * the "new" marker, then SetList builds one row per entry in data["attack"]. SetList reads the
 * stored data, so _Start has to run before Open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using LitJson;
using UnityEngine.UI;
using NetworkAsync.Profile;

public class ListAttack : MonoBehaviour
{
    public static ListAttack instance;
    [SerializeField]
    private GameObject panelAttack;
    [SerializeField]
    private GameObject imgLoad;
    [SerializeField]
    private GameObject panel;
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private Transform _parent;
    JsonData data;
    List<GameObject> objList = new List<GameObject>();
    [SerializeField]
    private GameObject imgNew;
    [SerializeField]
    private ScrollRect scrollrect;
    private void Awake()
    {
        instance = this;
    }
    public void _Start(JsonData jd)
    {
        data = jd;
        // The "new" badge appears when the server flag view_attack is "1".
        if (jd["view_attack"].ToString() == "1")
        {
            imgNew.SetActive(true);
        }
    }
    public void Open()
    {
        panelAttack.SetActive(true);
        imgLoad.SetActive(true);
        panel.SetActive(false);
        for (int i = 0; i < objList.Count; i++)
        {
            Destroy(objList[i]);
        }
        // The viewed flag is saved only when the badge was showing, so reopening does not write
        // again.
        if (imgNew.activeSelf)
        {
            ProfilePlayer.Set("ViewAttack", "0", string.Empty);
        }
        objList.Clear();
        imgNew.SetActive(false);
        Analytics.CustomEvent("Open list attack", new Dictionary<string, object>
        { });
        SetList();
    }
    public void SetList()
    {
        // Walks the array from the end, so the last entry ends up as the first row.
        for (int i = data["attack"].Count -1; i >= 0; i--)
        {
            GameObject obj = Instantiate(prefab, _parent);
            obj.GetComponent<PanelAttack>().Set(data["attack"][i]["id"].ToString(),
                data["attack"][i]["name"].ToString(),
                data["attack"][i]["name_alliance"].ToString(),
                data["attack"][i]["info"].ToString(),
                data["attack"][i]["crypto"].ToString(),
                data["attack"][i]["status"].ToString(),
                data["attack"][i]["attack"].ToString());
            objList.Add(obj);
        }
        panel.SetActive(true);
        imgLoad.SetActive(false);
        // A value of 1 scrolls the list back to its top after rebuilding.
        scrollrect.verticalNormalizedPosition = 1;
    }
}
