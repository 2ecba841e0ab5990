using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Real-money shop: the products, their store prices (also copied to the in-level shop), and the
/// purchase path. A pack is granted (SalePack.FinishBuy) and logged (ProfilePlayer.SetPurchase)
/// only when the store answers Purchased for the product asked for, with a receipt; anything else
/// shows "ErrorPurchase" and grants nothing.
/// </summary>
public class Purhaser : MonoBehaviour
{
    public static Purhaser instance;

    /// <summary>Profile data from getAllData (ProfilePlayer).</summary>
    public static JsonData jd;

    /// <summary>Gold per minute squared: skipping t minutes costs sqrt(courceGoldToTime * t) Gold.</summary>
    public int courceGoldToTime = 4;

    public Inventary inventary;
    public SalePack salePack;

    [Serializable]
    public class Product
    {
        public string id;
        /// <summary>Price in US dollars, as logged with the purchase.</summary>
        public float price;
        public SalePack.Type type;
        /// <summary>Index of the pack in SalePack's list.</summary>
        public int pack;
        /// <summary>Bonus percent shown on the offer, 0 for none.</summary>
        public int free;
        public string nameDiscount = string.Empty;
    }

    public Product[] products = new Product[0];

    /// <summary>Price and bonus labels of the products, in the order of `products`.</summary>
    public Text[] textPrice = new Text[0];
    public Text[] textFree = new Text[0];

    private Product buying;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SetLang();
    }

    /// <summary>Writes the price and bonus labels and copies them to the in-level shop.</summary>
    public void SetLang()
    {
        for (int i = 0; i < products.Length; i++)
        {
            Billing.Store.AddProduct(products[i].id, products[i].price);
            if (i < textPrice.Length && textPrice[i] != null)
                textPrice[i].text = Billing.Store.GetPrice(products[i].id);
            if (i < textFree.Length && textFree[i] != null)
                textFree[i].text = products[i].free > 0 ? "+" + products[i].free + "% " + LocalizationManager.GetWord("Free") : string.Empty;
        }

        if (ShopLevel.instance != null)
            ShopLevel.instance.SetData(textPrice, textFree);
    }

    /// <summary>Shop button: buys products[index].</summary>
    public void Buy(int index)
    {
        if (buying != null || index < 0 || index >= products.Length)
            return;

        buying = products[index];
        Billing.Store.AddProduct(buying.id, buying.price);
        salePack.Set((int)buying.type, buying.pack);
        Billing.Store.Buy(buying.id, OnPurchase);
    }

    private void OnPurchase(Billing.Purchase purchase)
    {
        Product product = buying;
        buying = null;

        if (product == null || purchase == null || purchase.productId != product.id
            || purchase.state != Billing.PurchaseState.Purchased || string.IsNullOrEmpty(purchase.receipt))
        {
            MyDebug.Log("Purchase not completed: " + (purchase != null ? purchase.productId + " " + purchase.state : "none"));
            if (UIMenu.instance != null)
                UIMenu.PanelOk(LocalizationManager.GetWord("ErrorPurchase"), false, UIMenu.OkPanelClose, UIMenu.OkPanelClose, "Ok");
            return;
        }

        salePack.FinishBuy();
        NetworkAsync.Profile.ProfilePlayer.SetPurchase(product.price.ToString(), product.id, product.nameDiscount);
    }
}
