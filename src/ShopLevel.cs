/*
 * Holds the level shop panel and copies price and free-offer texts into it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ShopLevel : MonoBehaviour
{
    public static ShopLevel instance;
    [SerializeField]
    private GameObject panel = null;

    [SerializeField]
    private Text[] textPrice = null;
    [SerializeField]
    private Text[] textFree = null;

    private void Awake()
    {
        instance = this;
    }
    private void Start()
    {
        // The language setup on Purhaser is skipped in the Tutorial scene.
        if (SceneManager.GetActiveScene().name != "Tutorial")
        {
            Purhaser.instance.SetLang();
        }
    }
    public void Open()
    {
        panel.SetActive(true);
    }
    /// <summary>
    /// Copies from index 1 on, so price[i + 1] fills textPrice[i]; both source arrays need one more
    /// entry than textPrice has.
    /// </summary>
    public void SetData(Text[] price, Text[] free)
    {
        for (int i = 0; i < textPrice.Length; i++)
        {
            textPrice[i].text = price[i + 1].text;
            textFree[i].text = free[i + 1].text;
        }
    }
}
