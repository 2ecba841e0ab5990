/*
 * Warehouse button that keeps a slot index and furniture type given by SetValue and hands them to
 * CreateFurniture.Use when pressed, closing the warehouse tutorial step too.
 */
using UnityEngine;

public class ButCreateFurniture : MonoBehaviour {
    int index;
    BlackMarcket.TypeShop type;

    [SerializeField]private GameObject img;

    public void Use(){
        CreateFurniture.instance.Use(index, type);
        TutorialMainMenu.instance.CloseWarehouse();
    }

    public void SetValue(int value, BlackMarcket.TypeShop _type){
        index = value;
        type = _type;
    }

    public void SetImg(bool value){
        img.SetActive(value);
    }
}
