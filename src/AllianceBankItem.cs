/*
 * Shows one item in another member's bank container. Set stores the item id, count, cell and owner
 * and fills the labels, and Click passes these to AllianceBank.instance.ClickItem with this
 * transform, so the highlight moves onto this entry.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class AllianceBankItem : MonoBehaviour
{
    [SerializeField]
    private Text numberText;
    [SerializeField]
    private Text nameText;

    private int number;
    private string idItem;

    private string idPlayerTake;
    private int idCell;

    public void Set(int number, string idItem, int idCell, string idPlayerTake, string scoreBank) {
        this.number = number;
        this.idItem = idItem;
        this.idCell = idCell;
        this.idPlayerTake = idPlayerTake;
        numberText.text = number.ToString();
        // The count badge is shown only for counts above 1.
        numberText.transform.parent.gameObject.SetActive(number > 1);

        string nameItem = string.Empty;
        // For these ids the count goes into the name label instead, for example "3 " followed by
        // the localized "Lvl", or "12 K" for Item20, and the badge is hidden.
        if(idItem == "Item11" || idItem == "Item12" || idItem == "Item13" || idItem == "Item14") {
            nameItem = number + " " + LocalizationManager.GetWord("Lvl");
            numberText.transform.parent.gameObject.SetActive(false);
        }
        if(idItem == "Item20") {
            nameItem = number + " K";
            numberText.transform.parent.gameObject.SetActive(false);
        }

        nameText.text = nameItem;
        // The score is parsed as a float and shown with one decimal, so "2.46" becomes "2.5".
        GetComponent<CallReference>().score_bank = float.Parse(scoreBank).ToString("F1");
    }

    public void Click() {
        AllianceBank.instance.ClickItem(transform, idItem, number, idCell, idPlayerTake);
    }
}
