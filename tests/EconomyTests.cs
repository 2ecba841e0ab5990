/*
 * Tests for the menu's economy features, one per feature: black-market purchase and delivery,
 * crypto and info mining, info transcription and card drawing, locking info on a flash drive,
 * level-up awards, inventory dragging and splitting, card upgrades, statistics, quests, button
 * layout and screen scaling. Each test starts from `Fresh`, builds the needed menu objects with
 * `TestScene` and `Host`, and seeds the save through `PlayerSave` and `EncriptValue`. Tests that
 * talk to the game server start a local `GameServer.Server` in a `using` block so it is disposed
 * at the end. Many tests then poll with `Host.RunUntil` for asynchronous results to land in the
 * save.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test per economy and menu feature: black market delivery, crypto mining,
/// info transcript, locked info, level-up award, menu inventory, upgrades,
/// statistics, quests and settings.
/// </summary>
public class EconomyTests
{
    // A clean player save in a fresh data folder.
    static void Fresh()
    {
        // The host is reset and a new data folder created before `LoadFile`, so no keys from an
        // earlier test leak into this one.
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
    }

    // The menu's profile object, which batches the setValue.php writes.
    static NetworkAsync.Profile.ProfilePlayer Profile()
    {
        NetworkAsync.Profile.ProfilePlayer profile = TestScene.Add<NetworkAsync.Profile.ProfilePlayer>("ProfilePlayer");
        profile.enabled = false;
        // `setValue` is cleared so a test can later read the batch object a save creates and wait
        // for it to go (see the transcript test).
        profile.setValue = null;
        return profile;
    }

    /// <summary>
    /// Makes n root `Text` components named "Text0" to "Text(n-1)", used to fill a component's text
    /// arrays.
    /// </summary>
    static Text[] Texts(int n)
    {
        Text[] texts = new Text[n];
        for (int i = 0; i < n; i++)
            texts[i] = TestScene.Add<Text>("Text" + i);
        return texts;
    }

    /// <summary>
    /// With the default null parent, the objects stay at the scene root.
    /// </summary>
    static GameObject[] Objects(int n, Transform parent = null)
    {
        GameObject[] objects = new GameObject[n];
        for (int i = 0; i < n; i++)
        {
            objects[i] = new GameObject("Object" + i);
            objects[i].transform.SetParent(parent);
        }
        return objects;
    }

    // Puts a value in the server's record of a player, as earlier play would have.
    static void ServerHolds(GameServer.Server server, string id, string data)
    {
        // The request blocks on `.Result`. `EnsureSuccessStatusCode` throws on a non-success
        // status, so a failed seed fails the test before any menu code runs.
        using (HttpClient http = new HttpClient())
        {
            FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "idPlayer", id }, { "Data", data } });
            http.PostAsync(server.Url + "/Server/ProfilePlayer/setValue.php", form).Result.EnsureSuccessStatusCode();
        }
    }

    [Fact]
    public void CryptoPurchaseReachesTheWarehouseWhenTheDeliveryEnds()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "bm-1");
            // -1 is the "no delivery running" value. The test later waits for the key to return to
            // -1 as the sign that delivery has finished.
            PlayerSave.SetInt("ShippingUpdate", -1);
            EncriptValue.SetInt("Crypto", 1000);
            UIMenu menu = TestScene.MenuWithMessagePanel();
            Transform ok = menu.panelOk.transform.Find("Panel/PanelOk");
            // One tab holding the control console's card: 300 Crypto, one minute's delivery.
            ItemBlackMarcket card;
            // The card costs 300 Crypto and has a shipping time of 1, the one minute stated above.
            BlackMarcket market = Market(BlackMarcket.TypeShop.ControlConsole, 300, 1, out card);
            Host.Step();

            market.Open();
            card.Buy();
            // `card.Buy` selects the card and `market.Buy` confirms it. Both are needed for the
            // purchase to go through.
            market.Buy();

            // Payment is immediate (1000 − 300 = 700), and the shipping key changes from -1 to 0.
            // The warehouse slot stays empty until delivery.
            Assert.Equal(700, EncriptValue.GetInt("Crypto"));
            Assert.Equal(0, PlayerSave.GetInt("ShippingUpdate"));
            Assert.Equal(string.Empty, PlayerSave.GetString("TypeFurniture_0"));

            // Polls until delivery ends, using the 10f and 5f arguments `RunUntil` takes.
            // Afterwards the console is in slot 0, counted once, and announced on the message
            // panel.
            Assert.True(Host.RunUntil(() => PlayerSave.GetInt("ShippingUpdate") == -1, 10f, 5f));
            Assert.Equal("ControlConsole", PlayerSave.GetString("TypeFurniture_0"));
            Assert.Equal(1, PlayerSave.GetInt("BM_ControlConsole"));
            Assert.StartsWith(LocalizationManager.GetWord("BM_ShippingBase"), ok.Find("Text").GetComponent<Text>().text);
        }
    }

    // The black market with one tab holding one card, and the menu parts a purchase reaches.
    static BlackMarcket Market(BlackMarcket.TypeShop type, int price, int time, out ItemBlackMarcket card)
    {
        Profile();
        TestScene.Add<Purhaser>("Purhaser");
        TestScene.Add<TutorialMainMenu>("TutorialMainMenu");
        // The warehouse is only needed as a target for deliveries, so its frame code is switched
        // off.
        TestScene.Add<CreateFurniture>("CreateFurniture").enabled = false;
        BlackMarcket market = TestScene.Add<BlackMarcket>("BlackMarcket");
        // The market is put under an `AnimationMenu` window, which the market's open and close
        // path uses as its container.
        market.transform.SetParent(TestScene.Add<AnimationMenu>("Window").transform);
        card = TestScene.Add<ItemBlackMarcket>(type.ToString());
        card.type = type;
        card._text = Texts(4);
        TestScene.SetField(card, "buttons", Objects(3));
        TestScene.SetField(card, "priceBuy", price);
        TestScene.SetField(card, "timeShipping", time);
        TestScene.Add<Text>("TextLabel").transform.SetParent(card.transform);
        market.itemList.Add(card);
        TestScene.SetField(market, "panelsType", Objects(1));
        TestScene.SetField(market, "scroll", new ScrollRect[] { TestScene.Add<ScrollRect>("Scroll") });
        TestScene.SetField(market, "buttonsType", new Button[] { TestScene.Add<Button>("Tab") });
        // One tab: the tab panel, scroll view, tab button and item arrays each have length 1, with
        // index 0 holding the single card.
        TestScene.SetField(market, "itemBM", new BlackMarcket.ItemBM[] { new BlackMarcket.ItemBM { item = new[] { card } } });
        return market;
    }

    [Fact]
    public void GrenadesBoughtToTopUpAStackAreAddedToIt()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "bm-2");
            PlayerSave.SetInt("ShippingUpdate", -1);
            EncriptValue.SetInt("Crypto", 100);
            // The base holds two sound grenades in cell 0 and other items in all but the last cell.
            for (int i = 0; i < 11; i++)
                PlayerSave.SetString("InventaryBase_" + i, i == 0 ? "Item0" : "Item5");
            PlayerSave.SetInt("InventaryBase_GrenadeType_1_0", 2);
            TestScene.MenuWithMessagePanel();
            ItemBlackMarcket card;
            BlackMarcket market = Market(BlackMarcket.TypeShop.Grenade_Sound, 10, 0, out card);
            Inventary inventary = TestScene.Add<Inventary>("Inventary");
            inventary.cellsBox = Grid(inventary, "InventaryBase_", "Base", 12, 500);
            TestScene.SetField(market, "inventary", inventary);
            GameObject parked = new GameObject("Base");
            parked.SetActive(false);
            ControlGame.instance = parked.AddComponent<ControlGame>();
            ControlGame.instance.controlConsole = parked.AddComponent<ControlConsole>();
            Host.Step();

            // Three more, bought at once; the last free cell is filled before they arrive.
            market.Open();
            card.Buy();
            // Chooses the sound grenade and its inventory item. The three `NextNumber` calls set
            // how many are bought.
            market.SetNameItem("GrenadeType_1");
            market.SetNameInventaryItem("Item0");
            for (int i = 0; i < 3; i++)
                market.NextNumber();
            market.Buy();
            // The last free cell is filled after paying but before the frame that delivers. The
            // grenades can then only land by joining the stack in cell 0.
            PlayerSave.SetString("InventaryBase_11", "Item5");
            Host.Step(1f);

            // 100 − 3 · 10 = 70 Crypto paid, and the stack in cell 0 grows from 2 to 2 + 3 = 5.
            Assert.Equal(70, EncriptValue.GetInt("Crypto"));
            Assert.Equal(5, PlayerSave.GetInt("InventaryBase_GrenadeType_1_0"));
        }
    }

    [Fact]
    public void MinedCryptoAndInfoAreCollectedUpToTheConsolesSpace()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "mining-1");
            PlayerSave.SetInt("ChekServer", 1);
            // The last collection time is 1000. The rates are 0.1 Crypto and 0.05 info per second
            // for each server.
            PlayerSave.SetInt("TimeMiningCrypto", 1000);
            ImprovementPlayer.dataFeatures = JsonMapper.ToObject("{\"MiningCrypto\":0.1,\"MiningInfo\":0.05}");
            EncriptValue.SetInt("Crypto", 50);
            EncriptValue.SetDouble("InfoEncripted", 0);
            TestScene.MenuWithMessagePanel();
            Profile();
            TestScene.Add<TranscriptInfo>("TranscriptInfo").enabled = false;
            // The base: two servers and a control console holding 15 Crypto.
            GameObject parked = new GameObject("Base");
            parked.SetActive(false);
            ControlGame.instance = parked.AddComponent<ControlGame>();
            ControlGame.instance.server.Add(parked.AddComponent<ServerEnemy>());
            ControlGame.instance.server.Add(parked.AddComponent<ServerEnemy>());
            ControlConsole.instance = parked.AddComponent<ControlConsole>();
            // The console can hold only 15 Crypto, which caps the mined amount shown and
            // collected.
            ControlConsole.instance.spaceCrypto = 15;
            MiningCrypto mining = TestScene.Add<MiningCrypto>("MiningCrypto");
            Host.Step();

            // getAllData's server time, 100 s after the last collection: 2 * 10 Crypto, 2 * 5 info.
            mining._StartMenu(JsonMapper.ToObject("{\"utc_time\":\"1100\"}"));
            Assert.True(mining.transform.Find("panelMining").gameObject.activeSelf);
            Assert.Equal("15 / 15", mining.transform.Find("_text").GetComponent<Text>().text);
            Assert.Equal("7 / 8", mining.transform.Find("_textInfo").GetComponent<Text>().text);

            mining.Take();
            // 50 + 15 = 65 Crypto, and 7 info added to the encrypted info that started at 0.
            Assert.Equal(65, EncriptValue.GetInt("Crypto"));
            Assert.Equal(7d, EncriptValue.GetDouble("InfoEncripted"));
            // Taking saves a new collection time later than 1100. The test waits for it before
            // reading it as `last`.
            Assert.True(Host.RunUntil(() => PlayerSave.GetInt("TimeMiningCrypto") > 1100));

            // 100 s later the server is gone when they are taken: paid once, and the next interval
            // starts at the menu's server time.
            int last = PlayerSave.GetInt("TimeMiningCrypto");
            mining._StartMenu(JsonMapper.ToObject("{\"utc_time\":\"" + (last + 100) + "\"}"));
            // The server is disposed after the menu has its time but before `Take`. The collection
            // must still pay once and store the menu's time.
            server.Dispose();
            mining.Take();
            // 65 + 15 = 80: another capped 15 Crypto is paid without the server.
            Assert.Equal(80, EncriptValue.GetInt("Crypto"));
            Assert.True(Host.RunUntil(() => PlayerSave.GetInt("TimeMiningCrypto") == last + 100));
            mining._StartMenu(JsonMapper.ToObject("{\"utc_time\":\"" + (last + 100) + "\"}"));
            // Reopening at the same stored time gives zero elapsed seconds, so nothing is shown as
            // mined.
            Assert.Equal("0 / 15", mining.transform.Find("_text").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void NextStepsThroughFewerThanFiveEncryptedUnitsOneByOne()
    {
        Fresh();
        // Only 3 encrypted info are held. Each `InfoBuffer(true)` adds one, stopping at 3, and
        // `InfoBuffer(false)` steps back one.
        EncriptValue.SetDouble("InfoEncripted", 3);
        TestScene.MenuWithMessagePanel();
        TranscriptInfo transcript = TestScene.Add<TranscriptInfo>("TranscriptInfo");
        transcript.enabled = false;
        Text selected = transcript.transform.Find("startTranscript").GetComponent<Text>();

        transcript.Open();
        transcript.InfoBuffer(true);
        Assert.Equal("1", selected.text);
        transcript.InfoBuffer(true);
        transcript.InfoBuffer(true);
        transcript.InfoBuffer(true);
        Assert.Equal("3", selected.text);
        // At the maximum of 3, the next button is hidden.
        Assert.False(transcript.transform.Find("buttonNext").gameObject.activeSelf);
        transcript.InfoBuffer(false);
        Assert.Equal("2", selected.text);
    }

    [Fact]
    public void TranscribedInfoArrivesWhenTheWaitEndsWithTheFirstTwoCards()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "transcript-1");
            ImprovementPlayer.dataFeatures = JsonMapper.ToObject("{\"PriceInfoForCard\":[{\"price\":\"5\"}]}");
            ImprovementPlayer.itemData = null;
            LevelMenu.afterGame = false;
            EncriptValue.SetDouble("InfoEncripted", 10);
            EncriptValue.SetDouble("Info", 0);
            UIMenu menu = TestScene.MenuWithMessagePanel();
            Transform ok = menu.panelOk.transform.Find("Panel/PanelOk");
            NetworkAsync.Profile.ProfilePlayer profile = Profile();
            TestScene.Add<Purhaser>("Purhaser");
            Quest quest = TestScene.Add<Quest>("Quest");
            quest.enabled = false;
            quest.listQuest.Add(new TypeQuest { _type = TypeQuest.Type.TranscriptInfo, target = 100 });
            DrawningCard cards = TestScene.Add<DrawningCard>("DrawningCard");
            TranscriptInfo transcript = TestScene.Add<TranscriptInfo>("TranscriptInfo");
            // One drawing tier with price 0 and chance 1. `courseTimeToInfo` of 0.3 minutes per
            // unit makes 10 units take 3 minutes.
            TestScene.SetField(transcript, "drawingPrice", new int[1]);
            TestScene.SetField(transcript, "drawningChance", new float[] { 1 });
            TestScene.SetField(transcript, "courseTimeToInfo", 0.3f);
            // The top image is moved out from under the transcript object to a separate root named
            // "TopPanel".
            transcript.transform.Find("imgTopTrans").SetParent(new GameObject("TopPanel").transform);
            Host.Step();

            // All 10 encrypted info, 0.3 min each: a 3 minute wait.
            transcript.Open();
            transcript.AllBuffer();
            transcript.SetTranscript();
            // All 10 units are moved into the buffer that is being transcribed.
            Assert.Equal(10, PlayerSave.GetInt("BufferInfo"));
            GameObject batch = profile.setValue;
            // Waits for the profile's batched write object to be destroyed. Unity's `== null` is
            // true for a destroyed object, so the batch has been sent.
            Assert.True(Host.RunUntil(() => batch == null));

            Assert.True(Host.RunUntil(() => PlayerSave.GetInt("BufferInfo") == 0, 10f, 5f));
            // When the wait ends, all 10 units move from encrypted to plain info, and the finish
            // message is shown.
            Assert.Equal(10d, EncriptValue.GetDouble("Info"));
            Assert.Equal(0d, EncriptValue.GetDouble("InfoEncripted"));
            Assert.Equal(LocalizationManager.GetWord("FinishTranscript"), ok.Find("Text").GetComponent<Text>().text);
            int drawn = 0;
            // Sums the level-0 card count of every card type, so it does not matter which types
            // were drawn. The first transcription must give exactly 2.
            for (int t = 0; t < cards.countType; t++)
                drawn += PlayerSave.GetInt("Card_" + t + "_0");
            Assert.Equal(2, drawn);
            Assert.Equal(1, PlayerSave.GetInt("FirstTranscript"));
        }
    }

    [Fact]
    public void MovedInfoIsLockedOnTheFlashDriveForGold()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "locked-1");
            ServerHolds(server, "locked-1", "Info,3000;");
            PlayerSave.SetString("InventaryFlash_0", "Item20");
            // Flash slot 0 holds the item "Item20" with a `LockedFlash` value of 5, the 5K drive.
            PlayerSave.SetInt("InventaryFlash_LockedFlash_0", 5);
            ImprovementPlayer.dataFeatures = JsonMapper.ToObject("{\"LockedGold\":10}");
            LockedInfo.lockedLoad = false;
            EncriptValue.SetDouble("Info", 3000);
            EncriptValue.SetDouble("InfoLocked", 0);
            EncriptValue.SetInt("Gold", 50);
            TestScene.MenuWithMessagePanel();
            Profile();
            TestScene.Add<TranscriptInfo>("TranscriptInfo").enabled = false;
            LockedInfo locked = TestScene.Add<LockedInfo>("LockedInfo");
            Host.Fill(locked.transform.Find("inventary").GetComponent<Inventary>());
            new GameObject("Item20").AddComponent<InventaryItem>().transform.SetParent(locked.transform.Find("parentCell"));
            Host.Step();

            // A 5K drive takes 3000 of the player's info.
            locked.Open();
            locked.Move();
            // The move runs over time. It ends when the lock button appears, with 3000 of the
            // drive's 5000 filled.
            Assert.True(Host.RunUntil(() => locked.transform.Find("buttonLocked").gameObject.activeSelf, 10f, 1f));
            Assert.Equal("3000/5000", locked.transform.Find("moveProgressText").GetComponent<Text>().text);
            locked.Locked();
            // `Locked` only asks for confirmation. `Yes` does the lock, and `lockedLoad` returns
            // to false when the request is done.
            Assert.True(locked.transform.Find("panelSure").gameObject.activeSelf);
            locked.Yes();

            Assert.True(Host.RunUntil(() => !LockedInfo.lockedLoad));
            Assert.Equal(3000d, EncriptValue.GetDouble("InfoLocked"));
            Assert.Equal(0d, EncriptValue.GetDouble("Info"));
            Assert.Equal(40, EncriptValue.GetInt("Gold"));
            // The drive leaves the flash inventory. One history entry named "5K" is recorded.
            Assert.Equal(string.Empty, PlayerSave.GetString("InventaryFlash_0"));
            Assert.Equal(1, PlayerSave.GetInt("LenghtLockedFlash"));
            Assert.Equal("5K", PlayerSave.GetString("LockedFlashName0"));
        }
    }

    [Fact]
    public void TheLockedHistoryIsSentWithDecimalPointsInARussianLocale()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "locked-2");
            // Two stored history entries, with fill fractions 0.6 and 1.0, to be joined into one
            // string.
            PlayerSave.SetInt("LenghtLockedFlash", 2);
            PlayerSave.SetString("LockedFlashName0", "5K");
            PlayerSave.SetFloat("LockedFlashFull0", 0.6f);
            PlayerSave.SetString("LockedFlashName1", "1K");
            PlayerSave.SetFloat("LockedFlashFull1", 1f);
            TestScene.MenuWithMessagePanel();
            Profile();
            LockedInfo locked = TestScene.Add<LockedInfo>("LockedInfo");

            // The device's Russian locale writes decimal commas.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The culture is swapped only around the call and restored in `finally`, so a failing
            // call cannot leave "ru-RU" set for later tests.
            CultureInfo.CurrentCulture = new CultureInfo("ru-RU");
            try { locked.Yes(); }
            finally { CultureInfo.CurrentCulture = culture; }

            // `flashLockedArray` is private and read by reflection. The fractions must use a
            // decimal point and two places, "0.60" and "1.00", not the locale's comma.
            Assert.Equal("5K,0.60;1K,1.00;", typeof(LockedInfo).GetField("flashLockedArray", TestScene.Any).GetValue(locked));
        }
    }

    [Fact]
    public void ReachingALevelPaysItsAwardOnce()
    {
        Fresh();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", "level-1");
            // Level 2 starts at (2*49)^2 = 9604 points; level 3 at 21609.
            PlayerSave.SetInt("LvlPlayerScore", 10204);
            PlayerSave.SetInt("LevelPlayer", 0);
            EncriptValue.SetInt("Crypto", 0);
            EncriptValue.SetInt("Gold", 0);
            UIMenu menu = TestScene.MenuWithMessagePanel();
            Profile();
            TestScene.SetField(TestScene.Add<Statistic>("Statistic"), "dataPlayer", Texts(7));
            LvlManager levels = TestScene.Add<LvlManager>("LvlManager");

            levels._Start();
            Assert.True(Host.RunUntil(() => PlayerSave.GetInt("LevelPlayer") == 2));
            // sqrt(2 * 3500000) Crypto and sqrt(2 * 300) Gold.
            Assert.Equal(2645, EncriptValue.GetInt("Crypto"));
            Assert.Equal(24, EncriptValue.GetInt("Gold"));
            Assert.True(levels.transform.Find("panel").gameObject.activeSelf);
            Assert.Equal("2645", levels.transform.Find("crypto").GetComponent<Text>().text);
            Assert.Equal("2", menu.lvlPlayerText.text);
            // The progress text is 600 out of 21609 − 9604 = 12005, the span of level 2.
            Assert.Equal("600/12005", menu.poitnLvlPlayerText.text);
            Assert.False(levels.transform.Find("buttonLeague").gameObject.activeSelf);

            // A second start at the same level must not pay again, so Crypto stays 2645.
            levels._Start();
            Host.Step(2f);
            Assert.Equal(2645, EncriptValue.GetInt("Crypto"));
        }
    }

    // One grid of inventory cells named "0".."n-1", a row at height y under the inventory.
    static InventoryArray Grid(Inventary inventary, string nameInventary, string word, int n, float y)
    {
        // Cell i is at x = i · 100 on its row. A pointer position names a cell directly: x 200 on
        // row y 0 is loadout cell 2.
        InventoryArray grid = new GameObject(word).AddComponent<InventoryArray>();
        grid.transform.SetParent(inventary.transform);
        grid.nameInventary = nameInventary;
        grid.WordName = word;
        for (int i = 0; i < n; i++)
        {
            Transform cell = new GameObject(i.ToString()).transform;
            cell.SetParent(grid.transform);
            cell.position = new Vector3(i * 100, y, 0);
            // An empty `onlyName` puts no restriction on which item the cell accepts.
            grid.cells.Add(new InventoryArray.Cell { cell = cell, onlyName = string.Empty });
        }
        return grid;
    }

    [Fact]
    public void ItemDraggedFromTheBaseJoinsTheLoadout()
    {
        Fresh();
        // The inventory is built as in the menu, with no game scene.
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        PlayerSave.SetString("InventaryBase_0", "Item0");
        PlayerSave.SetInt("InventaryBase_GrenadeType_1_0", 3);
        new GameObject("Lang").AddComponent<LocalizationManager>();
        GameObject prefab = new GameObject("Item0");
        prefab.AddComponent<RectTransform>();
        // The prefab's item name links it to the saved "InventaryBase_GrenadeType_1_n" counts.
        Host.Fill(prefab.AddComponent<InventaryItem>()).nameItem = "GrenadeType_1";
        Host.Prefabs["UI/ItemInventary/Item0"] = prefab;
        Inventary inventary = TestScene.Add<Inventary>("Inventary");
        // Five loadout cells without VIP (seven with it), six base cells below them.
        inventary.cells = Grid(inventary, "InventaryPlayer_", "Player", 7, 0);
        inventary.cellsBox = Grid(inventary, "InventaryBase_", "Base", 6, 500);

        // `_Start` builds item objects from the save, so the three grenades appear in base cell 0.
        inventary._Start();
        InventaryItem grenades = inventary.cellsBox.cells[0].cell.GetComponentInChildren<InventaryItem>();
        grenades.OnPointerDown(new PointerEventData());
        // The item is dropped at (200, 0), over loadout cell 2.
        grenades.OnDrag(new PointerEventData { position = new Vector2(200, 0) });
        grenades.OnPointerUp(new PointerEventData { position = new Vector2(200, 0) });

        Assert.Same(inventary.cells.cells[2].cell, grenades.transform.parent);
        // The save follows the move: the loadout slot and its count are written, and both base
        // keys are cleared.
        Assert.Equal("Item0", PlayerSave.GetString("InventaryPlayer_2"));
        Assert.Equal(3, PlayerSave.GetInt("InventaryPlayer_GrenadeType_1_2"));
        Assert.Equal(string.Empty, PlayerSave.GetString("InventaryBase_0"));
        Assert.Equal(0, PlayerSave.GetInt("InventaryBase_GrenadeType_1_0"));
    }

    // The menu inventory as saved: seven loadout cells, a base box of the given size, grenades.
    static Inventary Inventory(int boxCells)
    {
        // Shared by the inventory tests below. It builds the same seven-cell loadout, places
        // grenade prefab instances from the save, and runs `_Start` before returning.
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        TestScene.MenuWithMessagePanel();
        GameObject prefab = new GameObject("Item0");
        prefab.AddComponent<RectTransform>();
        Host.Fill(prefab.AddComponent<InventaryItem>()).nameItem = "GrenadeType_1";
        Host.Prefabs["UI/ItemInventary/Item0"] = prefab;
        Inventary inventary = TestScene.Add<Inventary>("Inventary");
        inventary.cells = Grid(inventary, "InventaryPlayer_", "Player", 7, 0);
        inventary.cellsBox = Grid(inventary, "InventaryBase_", "Base", boxCells, 500);
        inventary._Start();
        return inventary;
    }

    // Sound grenades saved in a cell of the loadout ("InventaryPlayer_") or the base ("InventaryBase_").
    static void Stack(string prefix, int cell, int count)
    {
        PlayerSave.SetString(prefix + cell, "Item0");
        PlayerSave.SetInt(prefix + "GrenadeType_1_" + cell, count);
    }

    [Fact]
    public void SplittingIntoTheLastFreeCellTurnsTheSplitOff()
    {
        Fresh();
        Stack("InventaryBase_", 0, 4);
        Stack("InventaryBase_", 1, 1);
        Stack("InventaryBase_", 2, 1);
        // Base cells 0 to 2 are used, so in a 4-cell box only cell 3 is free.
        Inventary inventary = Inventory(4);
        InventaryItem grenades = inventary.cellsBox.cells[0].cell.GetComponentInChildren<InventaryItem>();
        grenades.OnPointerDown(new PointerEventData());
        // A press and release with no drag is a tap. It selects the stack and shows the divide
        // button.
        grenades.OnPointerUp(new PointerEventData());
        Assert.True(inventary.transform.Find("buttonDivide").gameObject.activeSelf);

        inventary.Divide();

        // 4 splits into 2 and 2, with the new half in the last free cell 3. No free cell is left,
        // so the divide button is hidden.
        Assert.Equal(2, PlayerSave.GetInt("InventaryBase_GrenadeType_1_0"));
        Assert.Equal(2, PlayerSave.GetInt("InventaryBase_GrenadeType_1_3"));
        Assert.False(inventary.transform.Find("buttonDivide").gameObject.activeSelf);
    }

    [Fact]
    public void AStackableItemIsNotCreatedOverAFullStack()
    {
        Fresh();
        // Every one of the 12 base cells holds a stack of 5, so there is neither a free cell nor
        // room in a stack.
        for (int i = 0; i < 12; i++)
            Stack("InventaryBase_", i, 5);
        Inventary inventary = Inventory(12);

        inventary.CreateItem("Item0", 1, false);

        Assert.Equal(5, PlayerSave.GetInt("InventaryBase_GrenadeType_1_0"));
        // Exactly one item object remains in cell 0, and the player is told there is no free cell.
        Assert.Single(inventary.cellsBox.cells[0].cell.GetComponentsInChildren<InventaryItem>());
        Assert.Equal(LocalizationManager.GetWord("NotFreeCell"), UIMenu.instance.panelOk.transform.Find("Panel/PanelOk/Text").GetComponent<Text>().text);
    }

    [Fact]
    public void AnItemLeavesATwoCellBoxForTheLoadoutCellItIsDroppedOn()
    {
        Fresh();
        Stack("InventaryBase_", 1, 2);
        Inventary inventary = Inventory(2);
        // The single item is in cell 1 of a 2-cell box. Dropping at x 300 targets loadout cell 3.
        InventaryItem grenades = inventary.cellsBox.cells[1].cell.GetComponentInChildren<InventaryItem>();

        grenades.OnPointerDown(new PointerEventData());
        grenades.OnDrag(new PointerEventData { position = new Vector2(300, 0) });
        // The release event has no position. The target comes from where the drag left the item.
        grenades.OnPointerUp(new PointerEventData());

        Assert.Same(inventary.cells.cells[3].cell, grenades.transform.parent);
        Assert.Equal(2, PlayerSave.GetInt("InventaryPlayer_GrenadeType_1_3"));
    }

    [Fact]
    public void ATapAfterARefusedDropLeavesBothStacksInPlace()
    {
        Fresh();
        Stack("InventaryPlayer_", 0, 2);
        Stack("InventaryPlayer_", 1, 5);
        Inventary inventary = Inventory(6);
        InventaryItem grenades = inventary.cells.cells[0].cell.GetComponentInChildren<InventaryItem>();

        // Dropped on the full stack next to it, the item goes back; then it is only tapped.
        grenades.OnPointerDown(new PointerEventData());
        // Loadout cell 1 next to it at x 100 holds a full stack of 5, so the drop is refused and
        // the item returns to cell 0.
        grenades.OnDrag(new PointerEventData { position = new Vector2(100, 0) });
        grenades.OnPointerUp(new PointerEventData());
        grenades.OnPointerDown(new PointerEventData());
        grenades.OnPointerUp(new PointerEventData());

        // The tap after the refused drop must not merge or move anything. Both counts and cell 1's
        // item stay as saved.
        Assert.Same(inventary.cells.cells[0].cell, grenades.transform.parent);
        Assert.Equal(2, PlayerSave.GetInt("InventaryPlayer_GrenadeType_1_0"));
        Assert.Equal(5, PlayerSave.GetInt("InventaryPlayer_GrenadeType_1_1"));
        Assert.Equal("Item0", PlayerSave.GetString("InventaryPlayer_1"));
    }

    [Fact]
    public void ACardPutInUseRaisesTheLevelTheUpgradesTabShows()
    {
        Fresh();
        // Card types: 0 = Velcro Damage, 1 = Velcro Radius; one Radius card of level 3 is held.
        ImprovementPlayer.itemData = JsonMapper.ToObject("{\"Velcro\":{\"Damage\":[10,20,30],\"Radius\":[1,2,3]}}");
        // One card of type 1, the Radius upgrade, at level index 2, and marked new.
        PlayerSave.SetInt("Card_1_2", 1);
        PlayerSave.SetInt("CardNew_1_2", 1);
        UIMenu menu = TestScene.MenuWithMessagePanel();
        menu.panelOk.SetActive(false);
        menu.featuresButtons = new Button[13];
        for (int i = 0; i < 13; i++)
            menu.featuresButtons[i] = TestScene.Add<Button>("Tab" + i);
        GameObject[] rows = Objects(2);
        foreach (GameObject row in rows)
        {
            TestScene.Add<Text>("TextLabel").transform.SetParent(row.transform);
            TestScene.Add<Text>("TextScore").transform.SetParent(row.transform);
            TestScene.Add<Image>("Img").transform.SetParent(row.transform);
        }
        // Two upgrade rows, Damage then Radius, each with the label, score and image children the
        // menu looks up by name.
        TestScene.SetField(menu, "panelFilled", rows);
        TestScene.Add<ImprovementPlayer>("ImprovementPlayer");
        TestScene.Add<MainMenu>("MainMenu");
        GameObject parked = new GameObject("Base");
        parked.SetActive(false);
        ControlGame.instance = parked.AddComponent<ControlGame>();
        GameObject card = new GameObject("Card");
        Host.Fill(card.AddComponent<ButtonCard>());
        Host.Prefabs["UI/Cards/Card"] = card;
        DrawningCard cards = TestScene.Add<DrawningCard>("DrawningCard");

        cards.OpenPanel();
        cards.parentCards.GetChild(0).GetComponent<ButtonCard>().But();
        // Putting the card in use stores 2 under the Radius upgrade and also changes its
        // `CardNew_1_2` flag to 2.
        cards.buttonUse.onClick.Invoke();
        Assert.Equal(2, PlayerSave.GetInt("CardUse_Velcro_Radius"));
        Assert.Equal(2, PlayerSave.GetInt("CardNew_1_2"));

        MainMenu.instance.FeaturesButtons(12);
        // The pressed tab is made non-interactable.
        Assert.False(menu.featuresButtons[12].interactable);
        Assert.Equal("1/3", rows[0].transform.Find("TextScore").GetComponent<Text>().text);
        // Damage is at 1 of its 3 values. Radius, raised to index 2, shows 3 of 3.
        Assert.Equal("3/3", rows[1].transform.Find("TextScore").GetComponent<Text>().text);
    }

    [Fact]
    public void StatisticsShowTheCountersAndTheProfileCard()
    {
        Fresh();
        new GameObject("Lang").AddComponent<LocalizationManager>();
        Statistic statistic = TestScene.Add<Statistic>("Statistic");
        // 14 statistic rows, each with a label "Text" and a value "Text1".
        Transform[] rows = new Transform[14];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = new GameObject("Row" + i).transform;
            TestScene.Add<Text>("Text").transform.SetParent(rows[i]);
            TestScene.Add<Text>("Text1").transform.SetParent(rows[i]);
        }
        TestScene.SetField(statistic, "listStat", rows);
        Text[] card = Texts(7);
        // `card[1]` is moved under its own parent so the test can check that this parent is
        // hidden.
        card[1].transform.SetParent(new GameObject("AllianceRow").transform);
        TestScene.SetField(statistic, "dataPlayer", card);

        // Two raids and 3725 s in game, counted by the level code.
        Statistic.Set(Statistic.ListStat.NumberAttack);
        Statistic.Set(Statistic.ListStat.NumberAttack);
        // 3725 s is 1 h 2 min 5 s. Row 9 shows it as "1h 2m", without the seconds.
        Statistic.Set(Statistic.ListStat.AllTimeInGame, 3725);
        statistic.Open();
        Assert.Equal("Statistics_0", rows[0].Find("Text").GetComponent<Text>().text);
        Assert.Equal("2", rows[0].Find("Text1").GetComponent<Text>().text);
        Assert.Equal("1h 2m", rows[9].Find("Text1").GetComponent<Text>().text);

        // getAllData's profile part, for a player in no alliance.
        statistic.Profile(JsonMapper.ToObject("{\"name\":\"Shade\",\"sum_info\":\"1200\",\"alliance\":{\"name\":\"not_all\",\"id\":\"\",\"icon\":\"0\"},\"place_shadow\":\"4\",\"place_info\":\"7\",\"country\":\"US\"}"));
        Assert.Equal("Shade", card[0].text);
        // The name is also stored in the static `namePlayer`.
        Assert.Equal("Shade", NetworkAsync.Profile.ProfilePlayer.namePlayer);
        Assert.Equal("1200", card[2].text);
        Assert.Equal("7", card[4].text);
        Assert.False(card[1].transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void CompletedQuestPaysItsAwardAndMakesRoomForANewOne()
    {
        Fresh();
        EncriptValue.SetInt("Crypto", 0);
        TestScene.MenuWithMessagePanel();
        Profile();
        GameObject prefab = new GameObject("QuestPanel");
        QuestPanel panelPrefab = Host.Fill(prefab.AddComponent<QuestPanel>());
        // The prefab gets two award images, one for each award type used below.
        TestScene.SetField(panelPrefab, "imgAward", Objects(2, prefab.transform));
        Host.Prefabs["UI/QuestPanel"] = prefab;
        Quest quest = TestScene.Add<Quest>("Quest");
        Transform[] slots = new Transform[3];
        for (int i = 0; i < 3; i++)
            slots[i] = new GameObject("Slot" + i).transform;
        // Three slots, one for each drawn quest.
        TestScene.SetField(quest, "parentPanel", slots);
        // Three first quests to draw, and a later one (category 1).
        quest.listQuest.Add(new TypeQuest { _type = TypeQuest.Type.DeadEnemy, target = 3, _typeAward = TypeQuest.TypeAward.Crypto, award = 100 });
        quest.listQuest.Add(new TypeQuest { _type = TypeQuest.Type.HackingDoor, target = 5, _typeAward = TypeQuest.TypeAward.Gold, award = 5 });
        quest.listQuest.Add(new TypeQuest { _type = TypeQuest.Type.FindInfo, target = 500, _typeAward = TypeQuest.TypeAward.Crypto, award = 50 });
        // Category 1 keeps this quest out of the first three drawn. It is what replaces a finished
        // quest.
        quest.listQuest.Add(new TypeQuest { _type = TypeQuest.Type.DestroyBarrel, target = 2, _typeAward = TypeQuest.TypeAward.Gold, award = 3, category = 1 });
        Host.Step();

        quest.OpenQuest();
        // Finds the slot that drew quest 0, the DeadEnemy quest. If that quest was never drawn, -1
        // fails the test.
        int slot = Array.FindIndex(new[] { 0, 1, 2 }, i => PlayerSave.GetInt("QuestListDraw_" + i) == 0);
        Assert.NotEqual(-1, slot);
        // Three kills meet the target of 3.
        for (int kill = 0; kill < 3; kill++)
            Quest.Set(TypeQuest.Type.DeadEnemy);
        quest.Open();
        Host.Step();
        Transform panel = slots[slot].GetChild(0);
        Assert.Equal("3/3", panel.Find("progressText").GetComponent<Text>().text);
        Assert.True(panel.Find("panelTakeAward").gameObject.activeSelf);

        panel.GetComponent<QuestPanel>().Take();
        Assert.Equal(100, EncriptValue.GetInt("Crypto"));
        // After taking the 100 Crypto award, the slot draws quest 3, the category 1 quest, and its
        // progress starts again at 0.
        Assert.Equal(3, PlayerSave.GetInt("QuestListDraw_" + slot));
        Assert.Equal(0, PlayerSave.GetInt("QuestValueToGo_" + slot));
    }

    [Fact]
    public void AMovedAndScaledButtonKeepsItsPlaceAtTheNextStart()
    {
        Fresh();
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        UIMenu menu = TestScene.MenuWithMessagePanel();
        Transform ok = menu.panelOk.transform.Find("Panel/PanelOk");
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        // The canvas `SizeContent` supplies the 1.4 scale factor that turns screen drag positions
        // into layout units.
        canvas.AddComponent<SizeContent>();
        Transform group = new GameObject("Group").transform;
        group.SetParent(new GameObject("Panel").transform);
        group.parent.SetParent(canvas.transform);
        GameObject scale = new GameObject("ScaleButton");
        Slider slider = scale.AddComponent<Slider>();
        // The slider runs up to 2, so 1.5 is a valid button scale.
        slider.maxValue = 2;
        ScaleButton scaler = scale.AddComponent<ScaleButton>();
        ButtonPosition button = AttackButton(group);
        SettingButton setting = TestScene.Add<SettingButton>("SettingButton");
        TestScene.SetField(setting, "button", new[] { button });
        Host.Step();

        // The layout editor: drag the button (screen 280,140 at the 1080p canvas factor 1.4) and
        // scale it to 1.5.
        setting.OpenSetting();
        button.OnPointerDown(new PointerEventData());
        button.OnDrag(new PointerEventData { position = new Vector2(280, 140) });
        button.OnPointerUp(new PointerEventData());
        slider.value = 1.5f;
        scaler.OnDrag(new PointerEventData());
        scaler.OnPointerUp(new PointerEventData());
        setting.Save();
        // The saved-settings message confirms that `Save` finished.
        Assert.Equal("Настройки сохранены", ok.Find("Text").GetComponent<Text>().text);

        // After the reset, a new button with the same name "Attack" must read back the saved
        // layout.
        Host.Reset();
        RectTransform placed = AttackButton(new GameObject("Group").transform).GetComponent<RectTransform>();
        Host.Step();
        // 280 / 1.4 = 200 and 140 / 1.4 = 100, the screen drag in canvas units. The scale stays
        // 1.5.
        Assert.Equal(200f, placed.anchoredPosition.x, 3);
        Assert.Equal(100f, placed.anchoredPosition.y, 3);
        Assert.Equal(1.5f, placed.localScale.x);
    }

    [Fact]
    public void AButtonAtTheLeftEdgeStartsThereAndIsResetThere()
    {
        Fresh();
        ControlGame._typeGame = ControlGame.TypeGame.Menu;
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<SizeContent>();
        Transform group = new GameObject("Group").transform;
        group.SetParent(new GameObject("Panel").transform);
        group.parent.SetParent(canvas.transform);
        // x 0 places the button at the left edge instead of the default 100.
        RectTransform button = AttackButton(group, 0).GetComponent<RectTransform>();
        SettingButton setting = TestScene.Add<SettingButton>("SettingButton");
        TestScene.SetField(setting, "button", new[] { button.GetComponent<ButtonPosition>() });
        Host.Step();
        // At start the saved place is the one from the layout, (0, 50).
        Assert.Equal(new Vector2(0, 50), button.anchoredPosition);

        setting.OpenSetting();
        button.GetComponent<ButtonPosition>().OnDrag(new PointerEventData { position = new Vector2(280, 140) });
        button.GetComponent<ButtonPosition>().OnPointerUp(new PointerEventData());
        // `Default` after a drag must restore the layout's own position, not the default x of 100.
        setting.Default();

        Assert.Equal(new Vector2(0, 50), button.anchoredPosition);
    }

    [Fact]
    public void AnImprovementThatLowersItsValueShowsTheNextLevelAsAShareOfTheTotal()
    {
        Fresh();
        ImprovementPlayer.itemData = JsonMapper.ToObject("{\"Velcro\":{\"Damage\":[10,20,30]}}");
        TestScene.Add<ImprovementPlayer>("ImprovementPlayer");
        GameObject card = new GameObject("Card");
        Host.Fill(card.AddComponent<ButtonCard>());
        Host.Prefabs["UI/Cards/Card"] = card;
        UIMenu menu = TestScene.MenuWithMessagePanel();

        // 10 of a 40 scale, the next level 2 further.
        menu.SetDescriptionImprovement("", 1, 40, "", 10, 2, 100, true, false, 0, 0, true);

        Assert.Equal(0.25f, menu.transform.Find("imgCurentLevel").GetComponent<Image>().fillAmount);
        Assert.Equal(0.3f, menu.transform.Find("imgNextLevel").GetComponent<Image>().fillAmount, 3);
    }

    [Fact]
    public void APanelIsScaledForTheScreenSize()
    {
        Fresh();
        GameObject panel = new GameObject("Panel");
        panel.AddComponent<RectTransform>();
        // `_type` is private and set by reflection so the component scales the panel itself.
        TestScene.SetField(panel.AddComponent<SizeContent>(), "_type", SizeContent.Type.Panel);

        Host.Step();

        // The 1080 pixel high screen's factor.
        Assert.Equal(new Vector3(1.4f, 1.4f, 1), panel.transform.localScale);
        Assert.Equal(1.4f, panel.GetComponent<SizeContent>().scaleFactor);
    }

    // The in-game attack button as the layout holds it: at 100,50 (or x,50) unless moved.
    static ButtonPosition AttackButton(Transform group, float x = 100)
    {
        GameObject go = new GameObject("Attack");
        go.SetActive(false);
        go.transform.SetParent(group);
        RectTransform rect = go.AddComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, 50);
        ButtonPosition button = go.AddComponent<ButtonPosition>();
        TestScene.SetField(button, "nameButton", "Attack");
        go.SetActive(true);
        return button;
    }
}
