/*
 * Displays one upgrade card. Set loads icons from Resources by type, shows the level and count,
 * and updates the new and in-use flags from saved data, and pressing the card hands type, level
 * and index to DrawningCard. CardNew_type_level moves from 0 to 1 when shown without a count
 * (_number -1), ViewNew sets it to 2, and only the value 1 shows the new badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonCard : MonoBehaviour {
    [SerializeField]private Text level;
    [SerializeField]private Text number;
    [SerializeField]private Image iconCard;
    [SerializeField]private Image imageType;
    int type;
    int lvl;
    int index;
    [SerializeField]private GameObject currentImg;
    [SerializeField]private GameObject imgNew;
    [SerializeField]private GameObject imgUse;
    bool use;

    [SerializeField]private CallReference reference;

	public void Set(int _type, int _level, int _number = -1, int _index = -1){
        iconCard.sprite = Resources.Load<Sprite>("UI/Cards/" + _type);
        // Levels are stored from 0 and shown from 1.
        level.text = (_level + 1) + LocalizationManager.GetWord("Lvl").ToString();
        number.text = _number.ToString();
        type = _type;
        lvl = _level;
        number.transform.parent.gameObject.SetActive(_number != -1);
        imageType.sprite = Resources.Load<Sprite>("UI/Cards/Icon/" + ImprovementPlayer.instance.GetType(_type, true));

        if(_number != -1){
            imgNew.SetActive(PlayerSave.GetInt("CardNew_" + _type + "_" + _level) == 1);
        }else{
            if(PlayerSave.GetInt("CardNew_" + _type + "_" + _level) == 0){
                PlayerSave.SetInt("CardNew_" + type + "_" + lvl, 1);
            }
        }

        // In use means the saved level for this type equals _level and the card count at that
        // saved level is above zero. For example, a saved level of 2 with Card_type_2 at 1 marks
        // only the level 2 card.
        use = PlayerSave.GetInt("Card_" + _type + "_" + PlayerSave.GetInt(ImprovementPlayer.instance.IntToName(_type))) > 0 ? PlayerSave.GetInt(ImprovementPlayer.instance.IntToName(_type) ) == _level ? true : false : false;
        imgUse.SetActive(use);

        index = _index;

        reference.id = _type;
    }

    public bool UseCard(){
        return imgUse.activeSelf;
    }

    public void ViewNew(){
        PlayerSave.SetInt("CardNew_" + type + "_" + lvl, 2);
    }

    public void But(){
        DrawningCard.instance.CurrentCard(this, type, lvl, index);
        DrawningCard.instance.ButtonUse(use);
        AudioManager.Play("Button");
    }

    public void SetCurrent(bool _open){
        currentImg.SetActive(_open);
    }
}
