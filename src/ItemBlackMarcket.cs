/*
 * Drives one entry in the black market panel. Open reads saved progress (the "BM_" + type counter
 * and "LevelPlayer"), the serialized settings and the scene state in ControlGame. From these it
 * works out the crypto price, shipping price and shipping time, the visible buttons and the status
 * label. Later checks in Open overwrite earlier ones, so the last matching requirement decides the
 * final layout. Buy, ShipingBuy and Instal pass this entry and the values from the latest Open to
 * BlackMarcket.instance. AllCloseButton sets the shipping flag that the next Open reads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using NetworkAsync.Profile;

public class ItemBlackMarcket : MonoBehaviour
{
    [SerializeField]
    private GameObject[] buttons;
    [SerializeField]
    private int priceBuy;
    [SerializeField]
    private int priceShipping;
    [SerializeField]
    private int timeShipping;
    [SerializeField]
    private int unlockedLevel;
    private bool shipping;
    public Text[] _text;
    [Header("Index price")]
    [Space(10)]
    [SerializeField]
    private float indexCrypto = 56;
    [SerializeField]
    private float indexTime = 3;

    [SerializeField]
    private int[] unlocked;

    public BlackMarcket.TypeShop type;
    [HideInInspector]
    public bool active = true;
    [HideInInspector]
    public bool setActive = true;
    [SerializeField]
    private bool unavailable;
    [SerializeField]
    private bool changedPrice;
    bool objOnScene = false;
    [SerializeField]
    private GameObject imgLoad;
    int priceCrypto;
    int time;
    [Header("Gun")]
    [Space(15)]
    [SerializeField]
    private GameObject buttonInstall;
    public int typeGun;
    [HideInInspector]
    public Vector3 startPos;
    public int levelGun;
    public string nameLang;
    [SerializeField]
    private Text langLabel;
    [SerializeField]
    private Text langInstal;
    /// <summary>
    /// Recomputes everything on each call. Buttons go by their conditions: buttons[2] is the locked
    /// or blocked state, buttons[1] shows while shipping, and buttons[0] shows when the item is
    /// unlocked and not shipping.
    /// </summary>
    public void Open()
    {
        // The unlocked array is indexed by the saved purchase count and clamped to its last entry.
        // For example, with unlocked = {5, 10, 15} and a count of 4, the required level is 15.
        if (unlocked.Length != 0)
        {
            if (PlayerSave.GetInt("BM_" + type) >= unlocked.Length)
            {
                unlockedLevel = unlocked[unlocked.Length - 1];
            }
            else
            {
                unlockedLevel = unlocked[PlayerSave.GetInt("BM_" + type)];
            }
        }

        if (langLabel != null)
        {
            langLabel.text = LocalizationManager.GetWord(nameLang);
            if (type == BlackMarcket.TypeShop.DroneGun || type == BlackMarcket.TypeShop.EnemyGun)
            {
                langLabel.text = LocalizationManager.GetWord(nameLang) + " " + (levelGun + 1) + " " + LocalizationManager.GetWord("Lvl");
            }
        }
        if (langInstal != null)
        {
            langInstal.text = LocalizationManager.GetWord("Instal");
            if (type == BlackMarcket.TypeShop.ShieldBase)
            {
                langInstal.text = "30 " + LocalizationManager.GetWord("m");
            }
            if (type == BlackMarcket.TypeShop.FlashData)
            {
                langInstal.text = "256K";
            }
        }

        if (changedPrice)
        {
            // The price grows with the square of the purchase count and is truncated to int. For
            // example, with a count of 1 and indexCrypto 56, the price is (2 * 56)^2 = 12544, and
            // with indexTime 3 the time is (2 * 3)^2 = 36.
            priceCrypto = (int)Mathf.Pow((1 + PlayerSave.GetInt("BM_" + type)) * indexCrypto, 2);
            time = (int)Mathf.Pow((1 + PlayerSave.GetInt("BM_" + type)) * indexTime, 2);
        }
        else
        {
            priceCrypto = priceBuy;
            time = timeShipping;
        }
        // For these three types, priceShipping keeps its serialized value. For the others it
        // becomes the truncated square root of the gold-to-time rate times the shipping time.
        if (type != BlackMarcket.TypeShop.ShieldBase && type != BlackMarcket.TypeShop.DroneGun && type != BlackMarcket.TypeShop.FlashData)
            priceShipping = (int)Mathf.Sqrt(Purhaser.instance.courceGoldToTime * time);

        buttons[2].SetActive(PlayerSave.GetInt("LevelPlayer") < unlockedLevel);
        buttons[0].SetActive(PlayerSave.GetInt("LevelPlayer") >= unlockedLevel ? !shipping : false);
        buttons[1].SetActive(shipping);

        _text[0].text = priceCrypto.ToString();
        _text[1].text = priceShipping.ToString();
        
            _text[2].text = TimeToShipping(time);
        // With indexTime 0 the computed time is always 0, so the time text is hidden.
        _text[2].enabled = !(indexTime == 0);
        
        // objOnScene is refreshed only for unavailable items; otherwise it keeps its last value,
        // which starts false.
        if (unavailable)
        {
            SceneObject();
        }
        // The label reads "Unaviable" only when the item is unavailable and already on the scene.
        // In every other case it shows the required level.
        _text[3].text = !unavailable ? LocalizationManager.GetWord("level") + " " + unlockedLevel.ToString() : objOnScene ? LocalizationManager.GetWord("Unaviable"): LocalizationManager.GetWord("level") + " " + unlockedLevel.ToString();
        // Once a drone is on the scene, only the blocked button stays visible.
        if (type == BlackMarcket.TypeShop.Drone && objOnScene)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].SetActive(false);
            }
            buttons[2].SetActive(true);
        }
        // Every item except the control console is blocked until a control console exists. This
        // overwrites the level message set above.
        if (type != BlackMarcket.TypeShop.ControlConsole && ControlGame.instance.controlConsole == null)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].SetActive(false);
            }
            buttons[2].SetActive(true);
            _text[3].text = LocalizationManager.GetWord("BM_NeedControlConsole");
        }

        // A camera needs a camera console first and then at least one generator; the console check
        // wins when both are missing.
        if (type == BlackMarcket.TypeShop.Camera)
        {
            if (ControlGame.instance.consoleCamera == null)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].SetActive(false);
                }
                buttons[2].SetActive(true);
                _text[3].text = LocalizationManager.GetWord("BM_NeedCameraConsole");
            }
            else
            {
                if (ControlGame.instance.generator.Count == 0)
                {
                    for (int i = 0; i < buttons.Length; i++)
                    {
                        buttons[i].SetActive(false);
                    }
                    buttons[2].SetActive(true);
                    _text[3].text = LocalizationManager.GetWord("BM_NeedGenerator");
                }
            }
        }
        if(type == BlackMarcket.TypeShop.Laser || type == BlackMarcket.TypeShop.Turret)
        {
            if(ControlGame.instance.generator.Count == 0)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].SetActive(false);
                }
                buttons[2].SetActive(true);
                _text[3].text = LocalizationManager.GetWord("BM_NeedGenerator");
            }
        }
        // A gun already bought at this type and level, and not mounted on the first enemy
        // controller, offers only the install button.
        if (type == BlackMarcket.TypeShop.EnemyGun)
        {
            if (PlayerSave.GetInt("EnemyGunBlackMarcket_" + typeGun + "_" + levelGun) == 1 && objOnScene == false)
            {
                for (int i = 0; i < buttons.Length; i++)
                {
                    buttons[i].SetActive(false);
                }
                buttonInstall.SetActive(true);
            }
            else
            {
                buttonInstall.SetActive(false);
            }
        }
        // These two types never show buttons[0]. buttons[1] stands for the purchase once unlocked.
        // This block runs last, so it overrides the console and generator blocks above.
        if (type == BlackMarcket.TypeShop.ShieldBase || type == BlackMarcket.TypeShop.FlashData)
        {
            
                buttons[0].SetActive(false);
                buttons[1].SetActive(PlayerSave.GetInt("LevelPlayer") >= unlockedLevel);
            
            buttons[2].SetActive(PlayerSave.GetInt("LevelPlayer") < unlockedLevel);
            _text[1].text = priceShipping.ToString();
            _text[2].text = string.Empty;
            _text[3].text = LocalizationManager.GetWord("level") + " " + unlockedLevel.ToString();
        }
    }
    /// <summary>
    /// The value is split with 60 and 1440, so it is read as minutes. 90 gives "1h 30m" and 1500
    /// gives "1d 1h 0m". Exactly 1440 stays in the hours branch as "24h 0m".
    /// </summary>
    string TimeToShipping(int value)
    {
        string s = string.Empty;
        if (value < 60)
        {
            s = value + LocalizationManager.GetWord("m");
        }
        if (value >= 60)
        {
            int h = value / 60;
            int m = value - h * 60;
            s = h + LocalizationManager.GetWord("h") + " " + m + LocalizationManager.GetWord("m");
        }
        if (value > 1440)
        {
            int d = value / 1440;
            int h = (value - d * 1440) / (60);
            // value / 60 * 60 drops the remainder, so m is the minutes left after whole hours.
            int m = value - value / 60 * 60;
            s = d + LocalizationManager.GetWord("d") + " " + h + LocalizationManager.GetWord("h") + " " + m + LocalizationManager.GetWord("m");
        }
        return s;
    }
    /// <summary>
    /// Hides every button of this entry and stores the shipping flag that the next Open uses to
    /// choose between the buy and shipping buttons.
    /// </summary>
    public void AllCloseButton(bool _shipping)
    {
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetActive(false);
        }
        shipping = _shipping;
        active = true;
    }
    /// <summary>
    /// Decides whether the item is already present. The consoles read their saved counter, a drone
    /// reads "DroneInGame", and an enemy gun compares type and level with the first enemy
    /// controller. With no enemy controllers, objOnScene keeps its previous value.
    /// </summary>
    private void SceneObject()
    {
        if (type == BlackMarcket.TypeShop.ControlConsole)
            objOnScene = PlayerSave.GetInt("BM_" + type) == 1;
        if (type == BlackMarcket.TypeShop.Drone)
        {
            objOnScene = PlayerSave.GetInt("DroneInGame") != 0;
        }
        if (type == BlackMarcket.TypeShop.CameraConsole)
        {
            objOnScene = PlayerSave.GetInt("BM_" + type) == 1;
            MyDebug.Log("CONSOLE: " + PlayerSave.GetInt("BM_" + type));
        }
        if (type == BlackMarcket.TypeShop.EnemyGun)
        {
            if (ControlGame.instance.enemyController.Count != 0)
            {
                if (ControlGame.instance.enemyController[0].typeGun == typeGun && ControlGame.instance.enemyController[0].levelGun == levelGun)
                {
                    objOnScene = true;
                }
                else
                {
                    objOnScene = false;
                }
            }
        }
        // For the other types the buttons follow objOnScene directly. CameraConsole and EnemyGun
        // do so only once the player level reaches unlockedLevel. Drone and DroneGun are left as
        // Open set them.
        if (!(type == BlackMarcket.TypeShop.CameraConsole || type == BlackMarcket.TypeShop.EnemyGun || type == BlackMarcket.TypeShop.DroneGun || type == BlackMarcket.TypeShop.Drone))
        {
            buttons[2].SetActive(objOnScene);
            buttons[0].SetActive(!shipping ? !objOnScene : false);
        }
        else
        {
            if (type == BlackMarcket.TypeShop.CameraConsole)
            {
                if (PlayerSave.GetInt("LevelPlayer") >= unlockedLevel)
                {
                    buttons[2].SetActive(objOnScene);
                    buttons[0].SetActive(!shipping ? !objOnScene : false);
                }
            }
            else
            {
                if (type == BlackMarcket.TypeShop.EnemyGun)
                {
                    if (PlayerSave.GetInt("LevelPlayer") >= unlockedLevel)
                    {
                        buttons[2].SetActive(objOnScene);
                        buttons[0].SetActive(!shipping ? !objOnScene : false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Requires a child named "TextLabel" with a Text component. Its text becomes the item name in
    /// the buy dialog.
    /// </summary>
    public void Buy()
    {
        AudioManager.Play("Button");
        BlackMarcket.instance.OpenBuy(type, priceCrypto, priceShipping, transform.Find("TextLabel").GetComponent<Text>().text, time, imgLoad,this);
    }
    /// <summary>
    /// Shield and flash data items open the buy dialog here before the shipping call, because for
    /// them buttons[1] acts as the purchase button.
    /// </summary>
    public void ShipingBuy()
    {
        if (type == BlackMarcket.TypeShop.ShieldBase || type == BlackMarcket.TypeShop.FlashData)
        {
            BlackMarcket.instance.OpenBuy(type, priceCrypto, priceShipping, transform.Find("TextLabel").GetComponent<Text>().text, time, imgLoad, this);
        }
        AudioManager.Play("Button");
        BlackMarcket.instance.ShipingBuy(this);
    }
    public void Instal()
    {
        AudioManager.Play("Button");
        BlackMarcket.instance.InstalGun(this);
    }
}
