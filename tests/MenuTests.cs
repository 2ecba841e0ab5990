using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rules of the menu-side classes: tutorial hints, shop purchase, VIP, energy, cards, daily
/// quests, quests, sounds, help, the menu camera, the attack's start and the player's creation at
/// the end of the tutorial.
/// </summary>
public class MenuTests
{
    [Fact]
    public void TutorialCloseKeyRecordsHintDone()
    {
        Host.Reset();
        // The hint is reset to 0 first. GetSave reports true while the hint is still pending and
        // false once Close has recorded it.
        PlayerSave.SetInt("Tutorial_text_19", 0);
        TestScene.Add<Tutorial>("Tutorial");

        Assert.True(Tutorial.GetSave("Tutorial_text_19"));
        Tutorial.Close("Tutorial_text_19");
        Assert.False(Tutorial.GetSave("Tutorial_text_19"));
    }

    [Fact]
    public void TutorialTimedHintsFollowEachOtherAndSaveTheirKey()
    {
        Host.Reset();
        PlayerSave.SetInt("Tutorial_text_18", 0);
        Tutorial tutorial = TestScene.Add<Tutorial>("Tutorial");

        // Door.OpenDoor's pair: text 9 for 5 s, then text 5 for 5.2 s.
        Tutorial.Open("nine", 5f, false, -175f);
        Tutorial.Open("five", 5.2f, -200f);
        Assert.Equal("nine", tutorial.text.text);
        // The first hint lasts 5 s, so at 5.1 s the queued one is showing. Its 5.2 s runs out
        // before the next 5.3 s step ends, which leaves the panel closed.
        Host.Step(5.1f);
        Assert.Equal("five", tutorial.text.text);
        Host.Step(5.3f);
        Assert.False(tutorial.panel.activeSelf);

        // TutorialMainMenu's hint 18: shown 3 s, then recorded as done.
        Tutorial.Open("eighteen", 3, "Tutorial_text_18");
        // The key is still pending right after the 3 s hint opens and is recorded as done only
        // once the 3.1 s step has passed.
        Assert.True(Tutorial.GetSave("Tutorial_text_18"));
        Host.Step(3.1f);
        Assert.False(Tutorial.GetSave("Tutorial_text_18"));
    }

    /// <summary>The shop with one product: SalePack's gold pack 0 (100 Gold) for $0.99.</summary>
    static Purhaser GoldShop()
    {
        SalePack pack = TestScene.Add<SalePack>("SalePack");
        // Six PanelItem slots are built, each with its own texts, while the shop sells only pack
        // 0.
        SalePack.PanelItem[] panels = new SalePack.PanelItem[6];
        for (int i = 0; i < panels.Length; i++)
            panels[i] = new SalePack.PanelItem { panel = new GameObject("Panel" + i), topText = TestScene.Add<Text>("Top" + i), downText = TestScene.Add<Text>("Down" + i) };
        TestScene.SetField(pack, "panelImg", panels);
        TestScene.SetField(pack, "typeMoney", new SalePack.Money[] { new SalePack.Money { gold = 100, cardChance = new SalePack.CardChance(), flash = new SalePack.FlashData[0] } });

        Purhaser shop = TestScene.Add<Purhaser>("Purhaser");
        shop.salePack = pack;
        // Product index 0 points at gold pack 0 for 0.99, the price later expected in
        // FullPurchase.
        shop.products = new Purhaser.Product[] { new Purhaser.Product { id = "gold_100", price = 0.99f, type = SalePack.Type.Gold, pack = 0 } };
        return shop;
    }

    [Fact]
    public void PurchaseWithoutPaymentGrantsNothing()
    {
        Host.Reset();
        Billing.Store.SetPaidForTest(false);
        EncriptValue.SetInt("Gold", 5);
        PlayerSave.SetFloat("FullPurchase", 0f);
        Purhaser shop = GoldShop();

        shop.Buy(0);
        // One step lets any deferred work run before the values are checked.
        Host.Step();

        Assert.Equal(5, EncriptValue.GetInt("Gold"));
        Assert.Equal(0f, PlayerSave.GetFloat("FullPurchase"));
    }

    [Fact]
    public void PaidPurchaseGrantsThePackAndLogsIt()
    {
        Host.Reset();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("SLanguageLL", "ENG");
            // The message panel is where the FinishBuyPack text is expected to appear.
            UIMenu menu = TestScene.MenuWithMessagePanel();
            Transform ok = menu.panelOk.transform.Find("Panel/PanelOk");
            NetworkAsync.Profile.ProfilePlayer profile = TestScene.Add<NetworkAsync.Profile.ProfilePlayer>("ProfilePlayer");
            profile.enabled = false;
            profile.setValue = null;
            EncriptValue.SetInt("Gold", 5);
            PlayerSave.SetFloat("FullPurchase", 0f);
            Purhaser shop = GoldShop();

            // The paid flag is put back in finally, so a throwing Buy cannot leave it set for
            // later tests.
            Billing.Store.SetPaidForTest(true);
            try { shop.Buy(0); }
            finally { Billing.Store.SetPaidForTest(false); }

            // 5 gold plus the pack's 100 gives 105, both in the save and in the menu text.
            // FullPurchase goes from 0 to the 0.99 price.
            Assert.Equal(105, EncriptValue.GetInt("Gold"));
            Assert.Equal("105", menu.goldText.text);
            Assert.Equal(0.99f, PlayerSave.GetFloat("FullPurchase"));
            Assert.Equal(LocalizationManager.GetWord("FinishBuyPack"), ok.Find("Text").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void EnergyComesBackOverServerTime()
    {
        Host.Reset();
        PlayerSave.SetInt("Energy", 5);
        PlayerSave.SetInt("MaxEnergy", 20);
        PlayerSave.SetInt("EnergySpeed", 300);
        PlayerSave.SetInt("EnergyGuard", 3);
        PlayerSave.SetInt("EnergyTime", 1000);
        Energy energy = TestScene.Add<Energy>("Energy");

        // getAllData's utc_time 700 s after the last attack: two steps of 3 points.
        energy.Get("1700");
        // 700 s divided into 300 s steps gives two full steps: 5 + 2 × 3 = 11.
        Assert.Equal(11, PlayerSave.GetInt("Energy"));
        // EnergyTime moves by whole steps, 1000 + 2 × 300 = 1600, rather than to the server time,
        // so the remaining 100 s count toward the next step.
        Assert.Equal(1600, PlayerSave.GetInt("EnergyTime"));

        // The menu stays open: 200 s more complete the next step.
        Host.Step(200f);
        // The 100 s left over plus 200 s complete the third 300 s step: 11 + 3 = 14.
        Assert.Equal(14, PlayerSave.GetInt("Energy"));
    }

    [Fact]
    public void IssuedCardsAreWrittenToTheSave()
    {
        Host.Reset();
        ImprovementPlayer.itemData = null;
        DrawningCard cards = TestScene.Add<DrawningCard>("DrawningCard");
        // Each type's level-index-4 count and new flag are zeroed, so the sums below count only
        // this test's cards.
        for (int t = 0; t < cards.countType; t++)
        {
            PlayerSave.SetInt("Card_" + t + "_4", 0);
            PlayerSave.SetInt("CardNew_" + t + "_4", 0);
        }

        // SalePack.Issunace: three cards of level 5 ("5-7 Lvl"), then NewCards.
        for (int i = 0; i < 3; i++)
            DrawningCard.instance.Type(4, false);
        DrawningCard.instance.NewCards();

        int held = 0, fresh = 0;
        for (int t = 0; t < cards.countType; t++)
        {
            held += PlayerSave.GetInt("Card_" + t + "_4");
            fresh += PlayerSave.GetInt("CardNew_" + t + "_4") == 1 ? 1 : 0;
        }
        // Three draws must add three cards in total. A type can be drawn more than once, so only
        // at least one new flag is required.
        Assert.Equal(3, held);
        Assert.True(fresh >= 1);
    }

    [Fact]
    public void CompletedDailyQuestPaysOnce()
    {
        Host.Reset();
        // An empty DailyQuestDay lets the first _Start draw a quest into slot 0, whose type,
        // target and gold are then read from the save.
        PlayerSave.SetString("DailyQuestDay", string.Empty);
        EncriptValue.SetInt("Gold", 0);
        DailyQuest daily = TestScene.Add<DailyQuest>("DailyQuest");

        daily._Start("120");
        int type = PlayerSave.GetInt("DailyQuestType_0");
        int target = PlayerSave.GetInt("DailyQuestTarget_0");
        int gold = PlayerSave.GetInt("DailyQuestGold_0");
        Assert.True(target > 0);

        // After the full target is reported for that type, _Start runs twice. Gold must end at
        // exactly one payment, starting from 0.
        DailyQuest.Set(type, target);
        daily._Start("120");
        daily._Start("120");

        Assert.Equal(gold, EncriptValue.GetInt("Gold"));
    }

    [Fact]
    public void LoopingSoundStopsByName()
    {
        Host.Reset();
        AudioManager audio = TestScene.Add<AudioManager>("Audio");
        // The sound loops, so its source keeps playing until Stop is called with the same name.
        audio.sounds = new AudioManager.Sound[] { new AudioManager.Sound { name = "Hacking", loop = true, clip = Resources.Load<AudioClip>("Sound/Hacking") } };

        AudioManager.Play("Hacking");
        Assert.True(audio.sounds[0].source.isPlaying);
        AudioManager.Stop("Hacking");
        Assert.False(audio.sounds[0].source.isPlaying);
    }

    [Fact]
    public void HelpOpensTheAskedPage()
    {
        Host.Reset();
        Help help = TestScene.Add<Help>("Help");
        help.titles = new Help.Title[2];
        for (int t = 0; t < 2; t++)
            help.titles[t] = new Help.Title { panel = new GameObject("Title" + t), pages = new GameObject[] { new GameObject("Page0"), new GameObject("Page1") } };

        // Judging by the asserts, the first argument picks the page and the second the title: page
        // 1 of title 0 is shown, page 0 is not, and title 1's panel stays hidden.
        help.OpenTitleMenu(1, 0);

        Assert.True(help.panel.activeSelf);
        Assert.True(help.titles[0].pages[1].activeSelf);
        Assert.False(help.titles[0].pages[0].activeSelf);
        Assert.False(help.titles[1].panel.activeSelf);
    }

    [Fact]
    public void VipAwardGrantsVipUntilItsEnd()
    {
        Host.Reset();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetInt("VIP", 0);
            PlayerSave.SetInt("VipTimeEnd", 0);
            PlayerSave.SetInt("VipMinutes", 0);
            Vip vip = TestScene.Add<Vip>("Vip");

            // 60 minutes are asked for, so the end time must land 3500 to 3700 s from now: 3600 s
            // with 100 s of slack either way.
            vip.SetVipAward(60, false);
            Assert.True(Host.RunUntil(() => PlayerSave.GetInt("VipTimeEnd") > 0));
            Assert.Equal(1, PlayerSave.GetInt("VIP"));
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            Assert.InRange(PlayerSave.GetInt("VipTimeEnd") - now, 3500, 3700);

            // A VIP whose end has passed loses it at the next start.
            PlayerSave.SetInt("VipTimeEnd", (int)now - 10);
            // The end is set 10 s in the past, and a new Vip after a reset must clear the VIP
            // flag.
            Host.Reset();
            TestScene.Add<Vip>("Vip");
            Assert.True(Host.RunUntil(() => PlayerSave.GetInt("VIP") == 0));
        }
    }

    [Fact]
    public void DetectedInTheTutorialTheHeroRestartsTheRoom()
    {
        Host.Reset();
        // Loading the Tutorial scene makes it the active scene, which the last assert expects to
        // still be the case after the restart.
        SceneManager.LoadSceneAsync("Tutorial");
        Host.Step();
        PlayerSave.SetString("SLanguageLL", "ENG");
        new GameObject("Lang").AddComponent<LocalizationManager>();
        GameObject registries = new GameObject("Registries");
        registries.SetActive(false);
        GameControllInLevel.instance = registries.AddComponent<GameControllInLevel>();
        GameObject hero = new GameObject("Hero");
        // The hero is inactive, so PlayerController's own set-up never runs, and any move must
        // come from the tutorial.
        hero.SetActive(false);
        PlayerController.instance = hero.AddComponent<PlayerController>();
        hero.transform.position = new Vector3(30f, 0f, 30f);

        FirstTutorial tutorial = TestScene.Add<FirstTutorial>("FirstTutorial");
        Transform roomStart = new GameObject("RoomStart_2").transform;
        roomStart.position = new Vector3(2f, 0f, 5f);
        // Only index 2 is filled, which is the room the flags below describe.
        tutorial.roomStart = new Transform[] { null, null, roomStart };
        // Past the second door with the guard still alive: detection restarts room 2.
        tutorial.openFistDoor = false;
        tutorial.openSecondDoor = false;
        tutorial.firstDeadEnemy = false;

        GameControllInLevel.instance.Alarm();
        // After 1 s the hero has not moved. By 3.5 s it stands at room 2's start, and the scene
        // has not been reloaded.
        Host.Step(1f);
        Assert.Equal(new Vector3(30f, 0f, 30f), hero.transform.position);
        Host.Step(2.5f);
        Assert.Equal(roomStart.position, hero.transform.position);
        Assert.Equal("Tutorial", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NameAtTheEndOfTheTutorialCreatesThePlayer()
    {
        Host.Reset();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", string.Empty);
            PlayerSave.SetInt("Tutorial", 0);
            EnterName.tutorial = false;
            EnterName enter = TestScene.Add<EnterName>("EnterName");

            EnterName.instance.CreatePlayer();
            // A random six-character suffix makes the name different on each run.
            enter.inputName.text = "Newcomer" + Guid.NewGuid().ToString("N").Substring(0, 6);
            enter.buttonOk.onClick.Invoke();

            // Once the server's reply fills PlayerID, Tutorial is 1, EnterName.tutorial is true,
            // and the next scene is the player's own Scene_N, reached through the load scene.
            Assert.True(Host.RunUntil(() => PlayerSave.GetString("PlayerID") != string.Empty));
            Assert.Equal(1, PlayerSave.GetInt("Tutorial"));
            Assert.True(EnterName.tutorial);
            Assert.Equal("Scene_" + PlayerSave.GetInt("SceneGamePlayer"), LoadScene.nameLoad);
            Host.Step();
            Assert.Equal("load", SceneManager.GetActiveScene().name);
            // EnterName.tutorial is static, so it is reset to false for later tests.
            EnterName.tutorial = false;
        }
    }

    [Fact]
    public void CameraTurnedBackOnStaysOnAfterTheDelayedTurnOff()
    {
        Host.Reset();
        GameObject cameraObject = new GameObject("Camera");
        cameraObject.tag = "MainCamera";
        Camera camera = cameraObject.AddComponent<Camera>();
        MainMenu menu = TestScene.Add<MainMenu>("MainMenu");
        Host.Step();

        // The turn-off is reversed 0.2 s later. A second after that the camera must still be
        // enabled, so the delayed turn-off must not win.
        menu.SetCamera(false);
        Host.Step(0.2f);
        menu.SetCamera(true);
        Host.Step(1f);
        Assert.True(camera.enabled);
    }

    [Fact]
    public void QuestPanelOpensWhenNoQuestIsLeftToDraw()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        new GameObject("Lang").AddComponent<LocalizationManager>();
        GameObject prefab = new GameObject("QuestPanel");
        TestScene.SetField(Host.Fill(prefab.AddComponent<QuestPanel>()), "imgAward", new[] { new GameObject("Crypto"), new GameObject("Gold") });
        // The quest panel prefab is registered under UI/QuestPanel, the key the host serves it
        // from.
        Host.Prefabs["UI/QuestPanel"] = prefab;
        Quest quest = TestScene.Add<Quest>("Quest");
        Transform[] slots = { new GameObject("Slot0").transform, new GameObject("Slot1").transform, new GameObject("Slot2").transform };
        TestScene.SetField(quest, "parentPanel", slots);
        // Three quests with target 1 fill the three slots, so once one is taken none is left to
        // draw.
        quest.listQuest.Add(new TypeQuest { _type = TypeQuest.Type.DeadEnemy, target = 1 });
        quest.listQuest.Add(new TypeQuest { _type = TypeQuest.Type.HackingDoor, target = 1 });
        quest.listQuest.Add(new TypeQuest { _type = TypeQuest.Type.FindInfo, target = 1 });
        Host.Step();
        quest.OpenQuest();

        // The first quest's award is taken (QuestPanel.Take); the list has none left to draw.
        quest.DestroyQuest(TypeQuest.Type.DeadEnemy);
        Host.Step();
        Quest.Set(TypeQuest.Type.HackingDoor);

        // Slots are located by their saved draw value: -1 marks the finished slot and 1 the
        // HackingDoor quest, the second in the list.
        int done = Array.FindIndex(new[] { 0, 1, 2 }, i => PlayerSave.GetInt("QuestListDraw_" + i) == -1);
        int hacking = Array.FindIndex(new[] { 0, 1, 2 }, i => PlayerSave.GetInt("QuestListDraw_" + i) == 1);
        Assert.False(slots[done].GetChild(0).gameObject.activeSelf);
        Assert.True(slots[hacking].GetChild(0).gameObject.activeSelf);
        // The hacking slot's panel is showing and its QuestValueToGo reads 1, while the finished
        // slot's panel is hidden.
        Assert.Equal(1, PlayerSave.GetInt("QuestValueToGo_" + hacking));
    }

    [Fact]
    public void AttackWithoutTheServerTimeHidesTheLoadingAndKeepsTheEnergy()
    {
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        PlayerSave.SetInt("Energy", 5);
        // No server listens on this port.
        ServerData.SetHost("127.0.0.1:1", "127.0.0.1:1");
        // Both hosts point at the same loopback port, so every request FindEnemy makes fails.
        FindEnemy find = TestScene.Add<FindEnemy>("FindEnemy");
        find.SetData(LitJson.JsonMapper.ToObject("[{\"id_player\":\"7\"}]"));
        // loadAnswer is non-public, so the loading object is read through reflection.
        GameObject loading = (GameObject)typeof(FindEnemy).GetField("loadAnswer", TestScene.Any).GetValue(find);

        find.Attack();
        Assert.True(loading.activeSelf);
        // The loading object must appear on Attack and hide again after the failure, with energy
        // still at 5 and no errors logged.
        Assert.True(Host.RunUntil(() => !loading.activeSelf));
        Assert.Equal(5, PlayerSave.GetInt("Energy"));
        Assert.Empty(Host.Errors);
    }
}
