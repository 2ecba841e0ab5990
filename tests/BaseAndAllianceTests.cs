/*
 * Drives the game's base editor, warehouse, room purchase, alliance screen, alliance bank,
 * alliance chat and profile viewer through their public methods, with a local game server started
 * inside each test, then checks save keys, scene objects and server state. Scene helpers build
 * GameObjects whose components are filled through Host.Fill and finished by an optional callback;
 * Prefab registers objects in Host.Prefabs so the game's resource loads find them. Server helpers
 * post forms to create other players, alliances, requests and bank entries before the UI is used.
 * Each test starts with MenuScene, which resets Host and the save folder, advances frames with
 * Host.Step or Host.RunUntil, and ends by asserting that Host.Errors is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using LitJson;
using NetworkAsync.Alliance;
using NetworkAsync.Chat;
using NetworkAsync.Profile;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using ChatRoom = NetworkAsync.Chat.Chat;

/// <summary>
/// The base editor, the warehouse, the base rooms, the alliance
/// (screen, bank, chat) and another player's profile, each through the game's own entry points
/// against the game server stand-in.
/// </summary>
public class BaseAndAllianceTests
{
    /// <summary>
    /// One client serves every test, both for setting up other players and for reading back what
    /// the game stored. Each call blocks on .Result, so a request has finished before the test goes
    /// on.
    /// </summary>
    static readonly HttpClient http = new HttpClient();

    // ---------------- scene helpers ----------------

    /// <summary>A component on an object that wakes only after its serialized fields are filled (and set).</summary>
    static T Live<T>(string name, Action<T> set = null) where T : Component
    {
        // The object is made inactive before the component is added. In Unity, Awake and OnEnable
        // on an inactive object are held back until it is activated.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        T c = Host.Fill(go.AddComponent<T>());
        // The callback runs while the object is still inactive, so anything it sets is in place
        // when the component wakes.
        if (set != null) set(c);
        // Activating here is the point where the component's Awake and OnEnable run, after both
        // Fill and the callback.
        go.SetActive(true);
        return c;
    }

    /// <summary>A prefab with a filled T, registered for Resources.Load under path.</summary>
    static GameObject Prefab<T>(string path, Action<T> set = null) where T : Component
    {
        // The object takes only the last path segment as its name, so "UI/ItemBank/Item0" gives
        // "Item0".
        GameObject go = new GameObject(Path.GetFileName(path));
        // Unlike Live, the object stays active, so the component is filled after it has been
        // added.
        T c = Host.Fill(go.AddComponent<T>());
        if (set != null) set(c);
        // A later call with the same path replaces the earlier prefab.
        Host.Prefabs[path] = go;
        return go;
    }

    /// <summary>
    /// Builds the named hierarchies that game code looks up by path, such as "Panel/PanelOk/Text"
    /// in OkPanel.
    /// </summary>
    static Transform Child(Transform parent, string name)
    {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent);
        return t;
    }

    static T Get<T>(object target, string field)
    {
        // TestScene.Any is passed as the binding flags so that private serialized fields can be
        // read too. GetField returns null for a name the runtime type lacks, and GetValue then
        // throws NullReferenceException. A value of the wrong type throws InvalidCastException at
        // the cast.
        return (T)target.GetType().GetField(field, TestScene.Any).GetValue(target);
    }

    /// <summary>
    /// Every Text gets its own GameObject. With withParent, each one sits under its own "Row i"
    /// object, which lets the profile test check whether a whole row is shown.
    /// </summary>
    static Text[] Texts(int count, bool withParent = false)
    {
        Text[] texts = new Text[count];
        for (int i = 0; i < count; i++)
        {
            texts[i] = new GameObject("Text" + i).AddComponent<Text>();
            // A fresh parent for each text means hiding one row leaves the others visible.
            if (withParent) texts[i].transform.SetParent(new GameObject("Row" + i).transform);
        }
        return texts;
    }

    /// <summary>The shared message panel (Panel/ImageLoad, Panel/PanelOk/Text|Button, Panel/PanelLabel/Close).</summary>
    static void OkPanel(GameObject ok)
    {
        // The root carries AnimationMenu, and the children recreate the paths named in the
        // summary. OkText depends on the "Panel/PanelOk/Text" path.
        ok.AddComponent<AnimationMenu>();
        Transform panel = Child(ok.transform, "Panel");
        Child(panel, "ImageLoad");
        Transform message = Child(panel, "PanelOk");
        Child(message, "Text").gameObject.AddComponent<Text>();
        Transform button = Child(message, "Button");
        button.gameObject.AddComponent<Button>();
        Child(button, "Text").gameObject.AddComponent<Text>();
        Child(Child(panel, "PanelLabel"), "Close").gameObject.AddComponent<Button>();
    }

    static string OkText(GameObject ok)
    {
        // Find returns null, and GetComponent then throws, on any object that OkPanel did not
        // build.
        return ok.transform.Find("Panel/PanelOk/Text").GetComponent<Text>().text;
    }

    /// <summary>A fresh save, the language, the menu's top bar and message panel, the profile writer and the level manager.</summary>
    static void MenuScene()
    {
        // Host.Reset comes first so that objects and state from the previous test are gone before
        // the new save folder is made.
        Host.Reset();
        // The new data folder must exist before LoadFile, so the save starts empty instead of
        // carrying keys from another test.
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        // Static flags outlive a single test, so they are set again here each time.
        LoadGame.debug = false;
        TestScene.MenuWithMessagePanel();
        ProfilePlayer profile = TestScene.Add<ProfilePlayer>("ProfilePlayer");
        // ProfilePlayer and LvlManager exist so that scene lookups find them. They are disabled,
        // so Unity calls neither their Update nor their Start.
        profile.enabled = false;
        profile.setValue = null;
        TestScene.Add<LvlManager>("LvlManager").enabled = false;
    }

    /// <summary>The base scene's ControlGame with only its views and one navmesh surface (no consoles or save map of its own).</summary>
    static ControlGame BaseScene(ControlGame.TypeGame mode)
    {
        // The mode and miniGame are static and shared by every ControlGame, so they are set before
        // the object exists.
        ControlGame._typeGame = mode;
        ControlGame.miniGame = false;
        ControlGame game = new GameObject("ControlGame").AddComponent<ControlGame>();
        foreach (string view in new[] { "menu", "game", "change", "watch" })
            TestScene.SetField(game, view, new GameObject(view));
        // An empty gameObj array is the default. The raid test replaces it with two UI objects.
        TestScene.SetField(game, "gameObj", new GameObject[0]);
        TestScene.SetField(game, "surfaces", new[] { new GameObject("NavMesh").AddComponent<UnityEngine.AI.NavMeshSurface>() });
        return game;
    }

    // ---------------- server helpers (set-up of other players) ----------------

    static string Post(GameServer.Server server, string path, HttpContent content)
    {
        // The response body is returned whatever the status code, so a failed call gives back the
        // server's error text rather than throwing.
        return http.PostAsync(server.Url + path, content).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// Takes alternating key and value arguments. For example,
    /// Form("Name","Ann","Device","Android") encodes Name=Ann&amp;Device=Android. An odd count
    /// throws IndexOutOfRangeException at pairs[i + 1].
    /// </summary>
    static HttpContent Form(params string[] pairs)
    {
        List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
        for (int i = 0; i < pairs.Length; i += 2)
            list.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
        return new FormUrlEncodedContent(list);
    }

    static string NewPlayer(GameServer.Server server, string name)
    {
        // The "id" member of the JSON reply becomes the player id, which tests store under
        // "PlayerID" or pass to later server calls.
        return JsonMapper.ToObject(Post(server, "/Server/ProfilePlayer/createPlayer.php", Form("Name", name, "Device", "Android")))["id"].ToString();
    }

    // ---------------- the base editor and the warehouse ----------------

    /// <summary>The footprint a placed object (or a ghost) shows in the editor, without a view cone of its own.</summary>
    static ObjectImgPosition Footprint(Transform owner, bool ghost = false)
    {
        GameObject go = new GameObject("ImgPosition");
        // The object stays inactive until the collider, colors and ghost flag are set, so the
        // footprint wakes fully configured.
        go.SetActive(false);
        go.transform.SetParent(owner, false);
        // Its selection box sits on the "Button" layer, which placement rays (Default layer) pass.
        go.layer = LayerMask.NameToLayer("Button");
        ObjectImgPosition img = go.AddComponent<ObjectImgPosition>();
        img.colliderButton = go.AddComponent<BoxCollider>();
        // Fill runs after colliderButton is assigned, and it also supplies a field object. The
        // next two lines hide that object and drop the reference, so no view cone is drawn.
        Host.Fill(img);
        img.field.gameObject.SetActive(false);
        img.field = null;
        img._green = Color.green;
        img._red = Color.red;
        // ghost is set through reflection because it is not public. Only the warehouse ghost
        // prefab passes true.
        TestScene.SetField(img, "ghost", ghost);
        go.SetActive(true);
        return img;
    }

    /// <summary>
    /// The own base in the menu, ready for the editor: ControlGame, the floor under the main camera, the
    /// teleport and control console, the save map, the base profile, the editor (PositionObject with its
    /// path editor and panels on a canvas) and the warehouse (CreateFurniture).
    /// </summary>
    static PositionObject EditorScene(ControlGame.TypeGame mode = ControlGame.TypeGame.Menu)
    {
        // This static table is replaced before any component of the scene is created, so nothing
        // left over from another test is read.
        ImprovementPlayer.itemData = JsonMapper.ToObject("{\"ControlConsole\":{\"TimeHackingDoor\":[5],\"SpaceCrypto\":[200]}}");
        // BaseScene supplies ControlGame and the mode. The rest of this method adds what the
        // editor and warehouse look for.
        ControlGame game = BaseScene(mode);
        // The placed control console was bought, and the menu tutorial's warehouse hints are done.
        PlayerSave.SetInt("BM_ControlConsole", 1);
        PlayerSave.SetInt("Tutorial_text_24", 1);

        // A 100 by 1 by 100 box centred at y = -0.5 has its top at y = 0. Objects placed on the
        // floor therefore end up at height 0.
        GameObject floor = new GameObject("Floor");
        floor.tag = "Floor";
        floor.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        floor.transform.position = new Vector3(0, -0.5f, 0);
        GameObject eye = new GameObject("Main Camera");
        eye.tag = "MainCamera";
        eye.AddComponent<Camera>();
        // The camera sits at (2, 10, 3) and looks straight down (pitch 90). A ray from its centre
        // meets the floor top at (2, 0, 3), which is the spot the warehouse test asserts for the
        // placed barrel.
        eye.transform.position = new Vector3(2, 10, 3);
        eye.transform.rotation = Quaternion.Euler(90, 0, 0);
        // FallowCamera is disabled, so nothing moves the camera away from that fixed view.
        eye.AddComponent<FallowCamera>().enabled = false;

        // One room is enough for the editor. The room test builds its own set of ten.
        Live<BaseObject>("Base", b => b.room = new[] { new GameObject("Room0") });
        // Index 0 of openRoom is marked open on the save map.
        TestScene.Add<SaveMap>("SaveMap").openRoom[0] = 1;
        TestScene.Add<ProfileBase>("ProfileBase");
        TestScene.Add<PathToTarget>("PathToTarget");
        TestScene.Add<TutorialMainMenu>("TutorialMainMenu").enabled = false;
        // The console is placed at (5, 0, 5), away from the (2, 0, 3) spot under the camera, so
        // the two do not overlap.
        Live<ControlConsole>("ControlConsole").transform.position = new Vector3(5, 0, 5);
        // The teleport's Start places the hero and the drone, which the menu has not: it stays disabled and
        // is registered here as its Start would.
        game.teleport = Live<Teleport>("Teleport", t =>
        {
            t.enabled = false;
            // The teleport zone gets a MeshCollider and a filled FieldOfView. The footprint that
            // Fill gave it is hidden and replaced by one built by Footprint under the teleport.
            GameObject zone = Child(t.transform, "Zone").gameObject;
            zone.AddComponent<MeshCollider>();
            FieldOfView view = Host.Fill(zone.AddComponent<FieldOfView>());
            view.parentImgPos.gameObject.SetActive(false);
            view.parentImgPos = Footprint(t.transform);
            view.viewAngle = 20;
            view.viewRadius = 2;
        });

        // The editor's follower panels are parented to this canvas. SizeContent is added alongside
        // the Canvas.
        Transform canvas = new GameObject("Canvas").AddComponent<RectTransform>();
        canvas.gameObject.AddComponent<Canvas>();
        canvas.gameObject.AddComponent<SizeContent>();
        PositionObject editor = Live<PositionObject>("PositionObject", p =>
        {
            // The editor starts with nothing selected. Tests choose an object later through
            // SelectObject.
            p.obj = null;
            p.gameObject.AddComponent<LineRenderer>();
            Host.Fill(p.gameObject.AddComponent<CreatePathEnemy>());
            // The path editor's point panel starts hidden.
            Get<GameObject>(p.GetComponent<CreatePathEnemy>(), "panelPoint").SetActive(false);
            // Both the selection panel and the type panel become ItemButton followers with an
            // AnimationMenu and a RectTransform under the canvas.
            foreach (GameObject follower in new[] { p.panelSelect, Get<GameObject>(p, "panel") })
            {
                follower.transform.SetParent(canvas);
                follower.AddComponent<RectTransform>();
                follower.AddComponent<AnimationMenu>();
                follower.AddComponent<FallowImg>()._type = FallowImg.Type.ItemButton;
            }
            Get<GameObject>(p, "panelLoadAnswer").AddComponent<AnimationMenu>();
            // The editor's message panel gets the same hierarchy as the alliance screen's, so
            // OkText works on it too.
            OkPanel(Get<GameObject>(p, "_panelOk"));
            // panelSure gets a Text at "Panel/Text" beneath it.
            Child(Child(Get<GameObject>(p, "panelSure").transform, "Panel"), "Text").gameObject.AddComponent<Text>();
        });
        Live<CreateFurniture>("CreateFurniture", c =>
        {
            // badPlace gets a Text component.
            Get<GameObject>(c, "badPlace").AddComponent<Text>();
            // LayerMask value 1 is bit 0, the Default layer, which the floor is on. Footprints sit
            // on the "Button" layer, so floor and placement rays skip them.
            TestScene.SetField(c, "layerFloor", (LayerMask)1);
            TestScene.SetField(c, "layerCreate", (LayerMask)1);
        });
        // MainMenu is disabled, yet the tests still call into it through MainMenu.instance.
        TestScene.Add<MainMenu>("MainMenu").enabled = false;
        return editor;
    }

    [Fact]
    public void ABaseTurnedInTheEditorIsSavedToTheServerAndTheEditorCloses()
    {
        MenuScene();
        using (GameServer.Server server = TestScene.StartServer())
        {
            string me = NewPlayer(server, "Ann");
            PlayerSave.SetString("PlayerID", me);
            PositionObject editor = EditorScene();
            // The bought-barrel key is set before the barrel is added to the scene.
            PlayerSave.SetInt("BM_Barrel_Explosion", 1);
            Barrel barrel = TestScene.Add<Barrel>("Barrel_Explosion");
            ObjectImgPosition footprint = Footprint(barrel.transform);
            // Two frames pass before the editor is entered.
            Host.Step();
            Host.Step();

            // Enter the editor, pick the barrel and turn it with a two-finger twist (a quarter turn of the fingers).
            MainMenu.instance.ChangeBase();
            Assert.Equal(ControlGame.TypeGame.ChangeBase, ControlGame._typeGame);
            editor.SelectObject(barrel.transform, footprint);
            editor.SelectType(false);
            // Finger one stays at the origin. Finger two moves to (0, 100) with delta (100, 100),
            // so it came from (-100, 0). The line between the fingers turns from 180 to 90
            // degrees, a quarter turn.
            Input.touchList = new[] { new Touch { phase = TouchPhase.Stationary, position = Vector2.zero },
                new Touch { phase = TouchPhase.Moved, position = new Vector2(0, 100), deltaPosition = new Vector2(100, 100) } };
            Host.Step();
            // Clearing the touches keeps the next frame from repeating the twist.
            Input.touchList = new Touch[0];
            Host.Step();
            // The expected yaw is 90 * PI / 2, about 141.37 degrees, compared to two decimal
            // places.
            Assert.Equal(90f * Mathf.PI / 2f, barrel.transform.eulerAngles.y, 2);
            // The type panel is closed through its own AnimationMenu before the save.
            editor.CloseType(Get<GameObject>(editor, "panel").GetComponent<AnimationMenu>());

            // Save: the base goes to setBase.php and the editor returns to the menu.
            editor.OpenPanel(true);
            editor.Save();
            // RunUntil returns true only if the condition became true, so a save that never
            // returns to the menu fails here.
            Assert.True(Host.RunUntil(() => ControlGame._typeGame == ControlGame.TypeGame.Menu));
            // Saving sets the LoadBaseStart flag to 1.
            Assert.Equal(1, PlayerSave.GetInt("LoadBaseStart"));
            // Reading the base back with attack=1 must return exactly the bytes the game last
            // uploaded, SaveLoad.byteToServer.
            byte[] stored = http.PostAsync(server.Url + "/Server/ProfilePlayer/getBase.php", Form("idPlayer", me, "attack", "1")).Result.Content.ReadAsByteArrayAsync().Result;
            Assert.Equal(SaveLoad.byteToServer, stored);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void FurnitureFromTheWarehouseIsPlacedOnTheFloorAndLeavesTheWarehouse()
    {
        MenuScene();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", NewPlayer(server, "Ann"));
            EditorScene();
            // A barrel bought on the black market and delivered to warehouse slot 0.
            PlayerSave.SetInt("BM_Barrel_Explosion", 1);
            // Warehouse slot keys have the form TypeFurniture_n. Slot 0 holds the barrel.
            PlayerSave.SetString("TypeFurniture_0", "Barrel_Explosion");
            // Four prefabs are registered: the list button, its photo, the ghost (with a ghost
            // footprint) and the real barrel (with a normal footprint). Each is found by its
            // resource path.
            Prefab<ButCreateFurniture>("UI/CreateFurniture/ButCreate");
            Host.Prefabs["UI/CreateFurniture/Barrel_Explosion"] = new GameObject("Photo");
            GameObject ghost = new GameObject("Barrel_Explosion");
            Host.Prefabs["SceneObjsGhost/Barrel_Explosion"] = ghost;
            Footprint(ghost.transform, true);
            Footprint(Prefab<Barrel>("SceneObjs/Barrel_Explosion").transform);
            Host.Step();
            Host.Step();

            MainMenu.instance.ChangeBase();
            CreateFurniture.instance.Open();
            Transform list = Get<Transform>(CreateFurniture.instance, "parent");
            // The list is read only after the loading image hides, once the warehouse has finished
            // filling it.
            Assert.True(Host.RunUntil(() => !Get<GameObject>(CreateFurniture.instance, "imgLoad").activeSelf));
            ButCreateFurniture stored = list.GetComponentInChildren<ButCreateFurniture>();
            // The listed button carries the item's name, not the "ButCreate" name of its prefab.
            Assert.Equal("Barrel_Explosion", stored.name);

            // Its ghost appears where the camera looks at the floor; Install puts the barrel there.
            stored.Use();
            CreateFurniture.instance.Install();
            // Installing clears slot 0 to an empty string. The test waits for that before looking
            // for the barrel.
            Assert.True(Host.RunUntil(() => PlayerSave.GetString("TypeFurniture_0") == string.Empty));
            // One more frame passes before ControlGame's barrel list is read.
            Host.Step();
            Barrel placed = Assert.Single(ControlGame.instance.barrel);
            Assert.Equal("Barrel_Explosion", placed.name);
            // Matches the camera trace above: the ghost was put where the straight-down view meets
            // the floor.
            Assert.Equal(new Vector3(2, 0, 3), placed.transform.position);
            // Assert.True with == is used because Unity's overloaded == treats a destroyed object
            // as null, which Assert.Null would not.
            Assert.True(stored == null);
            Assert.Equal(ControlGame.TypeGame.ChangeBase, ControlGame._typeGame);

            // Taken back, the barrel is listed in the warehouse at once.
            PositionObject.instance.SelectObject(placed.transform, placed.GetComponentInChildren<ObjectImgPosition>());
            // Take returns the barrel to the warehouse. After one frame the list is reopened and
            // reloaded.
            CreateFurniture.instance.Take();
            Host.Step();
            CreateFurniture.instance.Open();
            Assert.True(Host.RunUntil(() => !Get<GameObject>(CreateFurniture.instance, "imgLoad").activeSelf));
            Assert.Equal("Barrel_Explosion", list.GetComponentInChildren<ButCreateFurniture>().name);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void ARaidLeavesTheRaidedBaseAsLoaded()
    {
        MenuScene();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", NewPlayer(server, "Raider"));
            // The raider bought one barrel; the raided base, as loaded, has two.
            PlayerSave.SetInt("BM_Barrel_Explosion", 1);
            // cloudData is cleared so that no cloud profile from an earlier test is in place.
            ProfileBase.cloudData = null;
            // The editor scene is built in Game mode, the raid itself.
            EditorScene(ControlGame.TypeGame.Game);
            ControlGame.instance.gameObject.AddComponent<AudioListener>();
            // The raid mode uses two UI objects in gameObj instead of the empty array.
            TestScene.SetField(ControlGame.instance, "gameObj", new[] { new GameObject("LevelUI"), new GameObject("DroneUI") });
            // Two barrels stand in the loaded base, while the raider's own bought count is 1.
            Barrel[] barrels = { TestScene.Add<Barrel>("Barrel_Explosion"), TestScene.Add<Barrel>("Barrel_Explosion") };
            // Ten steps of 0.5 make five seconds of game time.
            for (int i = 0; i < 10; i++)
                Host.Step(0.5f);

            // Both barrels are still registered and neither object was destroyed, whatever the
            // raider's own count.
            Assert.Equal(2, ControlGame.instance.barrel.Count);
            Assert.True(barrels[0] != null && barrels[1] != null);
            Assert.Empty(Host.Errors);
        }
    }

    // ---------------- base rooms ----------------

    [Fact]
    public void ARoomNextToAnOpenOneIsBoughtWithKeyCardsMaterialsAndCrypto()
    {
        MenuScene();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", NewPlayer(server, "Ann"));
            ControlGame game = BaseScene(ControlGame.TypeGame.Menu);
            // The player starts with 1000 Crypto, which the purchase reduces.
            EncriptValue.SetInt("Crypto", 1000);
            PlayerSave.SetInt("SceneGamePlayer", 0);
            // Requirement keys are "RoomOpen_1" plus the item, for example
            // "RoomOpen_1KeyCardRoom_1_0". All eight are marked owned for room 1.
            foreach (string item in new[] { "KeyCardRoom_1_0", "KeyCardRoom_2_1", "KeyCardRoom_3_2", "KeyCardRoom_4_3",
                "Iron_4", "PowerUnit_5", "MagnetoCoil_6", "Nitrogen_7" })
                PlayerSave.SetInt("RoomOpen_1" + item, 1);
            Prefab<PlanBase>("UI/PlanBase/PlanBase_0", plan =>
            {
                // The plan prefab holds ten room images. Each has an Outline and a ButtonRoom
                // whose idRoom matches its index.
                plan.room = new PlanBase.RoomData[10];
                for (int i = 0; i < 10; i++)
                {
                    Image img = new GameObject("Room" + i).AddComponent<Image>();
                    img.transform.SetParent(plan.transform);
                    img.gameObject.AddComponent<Outline>();
                    img.gameObject.AddComponent<ButtonRoom>().idRoom = i;
                    plan.room[i] = new PlanBase.RoomData { img = img };
                }
            });
            // Ten base rooms match the plan's ten entries. Only room 0 is open on the save map.
            GameObject[] rooms = new GameObject[10];
            for (int i = 0; i < 10; i++)
                rooms[i] = new GameObject("Room" + i);
            Live<BaseObject>("Base", b => b.room = rooms);
            TestScene.Add<SaveMap>("SaveMap").openRoom[0] = 1;
            BaseEditor editor = Live<BaseEditor>("BaseEditor", e =>
            {
                // indexCrypto is 10. With one open room this gives (1*10)^2 = 100, the price
                // asserted below. The four material indexes are 1 each.
                TestScene.SetField(e, "indexCrypto", 10f);
                foreach (string index in new[] { "indexIron", "indexPowerPoint", "indexCoil", "indexNitrogen" })
                    TestScene.SetField(e, index, 1f);
                TestScene.SetField(e, "roomCloseColor", Color.red);
                TestScene.SetField(e, "roomOpenColor", Color.green);
                TestScene.SetField(e, "card", new[] { new GameObject("Card1"), new GameObject("Card2"), new GameObject("Card3"), new GameObject("Card4") });
                TestScene.SetField(e, "other", new[] { new GameObject("Iron"), new GameObject("Power"), new GameObject("Coil"), new GameObject("Nitrogen") });
                InventoryArray materials = Get<InventoryArray>(e, "inventary");
                // The eight material cells each get a numbered Text.
                for (int i = 0; i < 8; i++)
                    materials.cells.Add(new InventoryArray.Cell { cell = Child(materials.transform, i.ToString()), numberCell = Texts(1)[0] });
            });
            Host.Step();
            Host.Step();
            // Room 1 is still closed and hidden after the first two frames.
            Assert.False(rooms[1].activeSelf);

            // Room 1 borders the open room 0: its button asks (1 open room * 10)^2 Crypto.
            editor.OpenPanel();
            PlanBase plan = Get<Transform>(editor, "parentImg").GetComponentInChildren<PlanBase>();
            // roomOpenColor, green, marks a room that can be bought next to an open one.
            Assert.Equal(Color.green, plan.room[1].img.color);
            plan.room[1].img.GetComponent<ButtonRoom>().Open();
            Assert.Equal("100", Get<Text>(editor, "cryptoText").text);
            Assert.True(Get<Button>(editor, "buttonOpen").interactable);

            editor.SetRoom();
            Host.Step();
            // 1000 - 100 = 900 Crypto remain after the purchase.
            Assert.Equal(900, EncriptValue.GetInt("Crypto"));
            Assert.Equal(1, PlayerSave.GetInt("Room_1"));
            Assert.Equal(1, game.saveMap.openRoom[1]);
            Assert.True(rooms[1].activeSelf);
            // Once bought, the room's image turns white, neither the closed nor the buyable color.
            Assert.Equal(Color.white, plan.room[1].img.color);

            // Started again, the base comes back from Base.dat with room 1 open, before the save map registers.
            Host.Reset();
            BaseScene(ControlGame.TypeGame.Menu);
            // The assignment inside the lambda replaces the local rooms array, so the checks below
            // look at the new Room1.
            Live<BaseObject>("Base", b => b.room = rooms = new[] { new GameObject("Room0"), new GameObject("Room1") });
            SaveMap map = TestScene.Add<SaveMap>("SaveMap");
            Host.Step();
            Host.Step();
            Assert.Equal(1, map.openRoom[1]);
            Assert.True(rooms[1].activeSelf);
            Assert.Empty(Host.Errors);
        }
    }

    // ---------------- the alliance screen ----------------

    /// <summary>The alliance screen: its tabs, lists, detail view and message panel, with row prefabs.</summary>
    static AllianceUI AllianceScreen()
    {
        // The list row and member row prefabs are registered under "Test/" paths. Only the member
        // row gets an Image.
        GameObject listRow = Prefab<PanelAlliance>("Test/PanelAlliance");
        GameObject memberRow = Prefab<PanelPlayer>("Test/PanelPlayer", p => p.gameObject.AddComponent<Image>());
        AllianceUI ui = Live<AllianceUI>("AllianceUI", u =>
        {
            u.prefabPanel = listRow;
            u.prefabPlayer = memberRow;
            // Three tabs are built, each with a "Text" and a "Panel" child.
            u.allianceButtons = new Button[3];
            for (int i = 0; i < 3; i++)
            {
                u.allianceButtons[i] = new GameObject("Tab" + i).AddComponent<Button>();
                Child(u.allianceButtons[i].transform, "Text").gameObject.AddComponent<Text>();
                Child(u.allianceButtons[i].transform, "Panel");
            }
            // Eight texts hold the detail view. The join test reads index 5 for the member count.
            u.moreText = Texts(8);
            // The join button, the create button and the lockedJoin object each get a Text child.
            foreach (GameObject labelled in new[] { u.buttonJoin, u.buttonGreateAlliance.gameObject, Get<GameObject>(u, "lockedJoin") })
                Child(labelled.transform, "Text").gameObject.AddComponent<Text>();
            OkPanel(u.panelOk);
        });
        // The screen needs Alliance in the scene. Chat is present but disabled.
        TestScene.Add<NetworkAsync.Alliance.Alliance>("Alliance");
        TestScene.Add<ChatRoom>("Chat").enabled = false;
        return ui;
    }

    [Fact]
    public void AnAllianceCreatedInTheMenuIsFoundAndJoinedByAnotherPlayer()
    {
        MenuScene();
        using (GameServer.Server server = TestScene.StartServer())
        {
            string ann = NewPlayer(server, "Ann"), bob = NewPlayer(server, "Bob");
            PlayerSave.SetString("PlayerID", ann);
            // Ann's level 10 is above levelCreate 3.
            PlayerSave.SetInt("LevelPlayer", 10);
            EncriptValue.SetInt("Crypto", 1000);
            AllianceUI ui = AllianceScreen();
            AllianceControll control = TestScene.Add<AllianceControll>("AllianceControll");
            // The price is 300, so Ann's 1000 Crypto becomes 700 once the alliance is created.
            control.cryptoCreate = 300;
            control.levelCreate = 3;
            Host.Step();

            // Ann founds "Night Owls" and pays for it.
            control.OpenAlliance(true);
            ui.inputName.text = "Night Owls";
            control.CreatAlliance();
            // Creation is complete when the server's id reaches the save. The id is kept to check
            // Bob's join.
            Assert.True(Host.RunUntil(() => PlayerSave.GetString("PlayerAllianceID") != string.Empty));
            string owls = PlayerSave.GetString("PlayerAllianceID");
            Assert.Equal(LocalizationManager.GetWord("AllianceUI_Created"), OkText(ui.panelOk));
            Assert.Equal(700, EncriptValue.GetInt("Crypto"));
            // The founder is recorded as CreatorID.
            Assert.Equal(ann, PlayerSave.GetString("CreatorID"));

            // Bob, without an alliance, finds it by name, views it and joins.
            PlayerSave.SetString("PlayerID", bob);
            // Both players share one local save, so Ann's alliance keys are cleared before acting
            // as Bob.
            foreach (string key in new[] { "PlayerAllianceID", "PlayerAllianceName", "CreatorID", "TypeAlliance" })
                PlayerSave.SetString(key, string.Empty);
            control.OpenAlliance(true);
            // Searching for the lowercase fragment "owls" finds "Night Owls".
            ui.inputFindName.text = "owls";
            control.FindAlliance();
            PanelAlliance found = null;
            Assert.True(Host.RunUntil(() => (found = ui.parentPanel.GetComponentInChildren<PanelAlliance>()) != null));
            Assert.Equal("Night Owls", found.nameAlliance.text);
            found.OpenInfoPanel();
            // "1/50" shows one member, Ann, before Bob joins.
            Assert.True(Host.RunUntil(() => ui.moreText[5].text == "1/50"));
            Assert.True(ui.buttonJoin.activeSelf);
            control.JoinAlliance();
            Assert.True(Host.RunUntil(() => PlayerSave.GetString("PlayerAllianceID") == owls));
            Assert.Equal(LocalizationManager.GetWord("AllianceUI_Joined"), OkText(ui.panelOk));
            // After joining, the save holds the founder's id, not Bob's own.
            Assert.Equal(ann, PlayerSave.GetString("CreatorID"));
            Assert.Equal("Night Owls", PlayerSave.GetString("PlayerAllianceName"));

            // Carl and Dan ask to join; within two seconds Ann approves Carl and rejects Dan, each answer going to his own profile.
            string carl = NewPlayer(server, "Carl"), dan = NewPlayer(server, "Dan");
            foreach (string asker in new[] { carl, dan })
                Post(server, "/Server/Alliance/setRequest.php", Form("idAlliance", owls, "idPlayer", asker, "invite", "0"));
            PlayerSave.SetString("PlayerID", ann);
            control.OpenUserJoin(true);
            PanelPlayer[] asked = null;
            // The test waits until both requests are listed.
            Assert.True(Host.RunUntil(() => (asked = ui.parentListUsers.GetComponentsInChildren<PanelPlayer>()).Length == 2));
            foreach (PanelPlayer row in asked)
                row.Join(Get<string>(row, "id") == carl ? 1 : 2);
            Assert.True(Host.RunUntil(() => server.PlayerValue(carl, "InviteAlliance") == "1" && server.PlayerValue(dan, "InviteAlliance") == "2"));
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void AllianceRequestsThatFailEndTheirLoadingState()
    {
        MenuScene();
        string me;
        // The server is disposed at the end of this using block. Every later request has no server
        // to reach.
        using (GameServer.Server server = TestScene.StartServer())
            me = NewPlayer(server, "Ann");
        // The server is gone: each request fails.
        PlayerSave.SetString("PlayerID", me);
        AllianceUI ui = AllianceScreen();
        TestScene.Add<AllianceControll>("AllianceControll");
        GameObject loading = ui.panelOk.transform.Find("Panel/ImageLoad").gameObject;

        NetworkAsync.Alliance.Alliance.SetAlliance("Owls", me, "", "0", "", "open", "0");
        // A failed create shows AllianceUI_Create_Error, not the generic NotConnection text.
        Assert.True(Host.RunUntil(() => OkText(ui.panelOk) == LocalizationManager.GetWord("AllianceUI_Create_Error")));
        Assert.False(loading.activeSelf);
        NetworkAsync.Alliance.Alliance.ChangeAlliance("1", "", "0", "", "open", "0");
        Assert.True(Host.RunUntil(() => OkText(ui.panelOk) == LocalizationManager.GetWord("NotConnection")));
        // The loading image is hidden again after each failure.
        Assert.False(loading.activeSelf);
        NetworkAsync.Alliance.Alliance.LeaveAlliance("1", me);
        // LeaveAlliance shows loading at once, before any frame has run.
        Assert.True(loading.activeSelf);
        Assert.True(Host.RunUntil(() => !loading.activeSelf));
        Assert.Equal(LocalizationManager.GetWord("NotConnection"), OkText(ui.panelOk));

        NetworkAsync.Alliance.Alliance.GetAlliance("Name", "owls", true);
        // A failed search hides loadImg and leaves panelMask shown.
        Assert.True(Host.RunUntil(() => !ui.loadImg.activeSelf));
        Assert.True(ui.panelMask.activeSelf);
        Assert.Empty(Host.Errors);
    }

    // ---------------- the alliance bank ----------------

    /// <summary>An inventory grid of count cells named by their index, 10 apart from origin along x.</summary>
    static InventoryArray Grid(string save, string word, int count, Vector3 origin)
    {
        InventoryArray grid = TestScene.Add<InventoryArray>(word);
        grid.nameInventary = save;
        grid.WordName = word;
        for (int i = 0; i < count; i++)
        {
            Transform cell = Child(grid.transform, i.ToString());
            // The player grid is built at y = 1000 and the base grid at the origin, so their cells
            // never share a position.
            cell.position = origin + new Vector3(10 * i, 0, 0);
            grid.cells.Add(new InventoryArray.Cell { cell = cell });
        }
        return grid;
    }

    static GameObject BankItemPrefab(string item)
    {
        return Prefab<AllianceBankItem>("UI/ItemBank/" + item, b =>
        {
            b.gameObject.AddComponent<CallReference>();
            // numberText is reparented under a new "Badge" child of the item.
            Get<Text>(b, "numberText").transform.SetParent(Child(b.transform, "Badge"));
        });
    }

    [Fact]
    public void TakingAnAllysBankItemSpendsBankPointsAndPutsItInTheBase()
    {
        MenuScene();
        using (GameServer.Server server = TestScene.StartServer())
        {
            // Ann and Bob share the alliance bank: Ann put 3 grenades (Item0) in for 3 points, Bob 2 of Item3.
            string ann = NewPlayer(server, "Ann"), bob = NewPlayer(server, "Bob");
            // The "check" member of the reply is the new alliance's id.
            string vault = JsonMapper.ToObject(Post(server, "/Server/Alliance/setAlliance.php",
                Form("nameAlliance", "Vault", "idCreator", ann, "type", "open")))["check"].ToString();
            Post(server, "/Server/Alliance/joinToAlliance.php", Form("idAlliance", vault, "idPlayer", bob));
            Post(server, "/Server/Alliance/setBank.php", Form("idAlliance", vault, "idPlayer", ann, "idItem", "Item0", "NumItem", "3", "Take", "false"));
            Post(server, "/Server/Alliance/setBank.php", Form("idAlliance", vault, "idPlayer", bob, "idItem", "Item3", "NumItem", "2", "Take", "false"));
            PlayerSave.SetString("PlayerID", ann);
            PlayerSave.SetString("PlayerAllianceID", vault);
            // namePlayer is static and set to match the active player.
            ProfilePlayer.namePlayer = "Ann";

            Prefab<AllianceBankPanel>("UI/PanelPlayerBank");
            BankItemPrefab("Item0");
            BankItemPrefab("Item3");
            // Item3 needs an inventory prefab so it can appear in the base once taken.
            Prefab<InventaryItem>("UI/ItemInventary/Item3", i => i.nameItem = "Item3");
            TestScene.Add<NetworkAsync.Alliance.Alliance>("Alliance");
            Inventary inventary = Live<Inventary>("Inventary", i =>
            {
                // The player has 7 cells and the base has 12. The taken item is expected in base
                // slot 0.
                i.cells = Grid("InventaryPlayer_", "Player", 7, new Vector3(0, 1000, 0));
                i.cellsBox = Grid("InventaryBase_", "Base", 12, Vector3.zero);
            });
            AllianceBank bank = Live<AllianceBank>("AllianceBank", b =>
            {
                // The bank's own panel is filled in place of the prefab copy.
                Host.Fill(Get<AllianceBankPanel>(b, "playerPanelBank"));
                Get<GameObject>(b, "panelSureNumber").AddComponent<AnimationMenu>();
            });

            bank.Open(inventary);
            AllianceBankItem offered = null;
            // The test waits for Bob's Item3 among all AllianceBankItem objects in the scene.
            Assert.True(Host.RunUntil(() => (offered = Array.Find(UnityEngine.Object.FindObjectsOfType<AllianceBankItem>(),
                b => Get<string>(b, "idItem") == "Item3")) != null));
            offered.Click();
            bank.Take();
            bank.NextItem(true);
            bank.NextItem(true);
            // After two NextItem(true) calls the counter reads 2/2, the full stock Bob deposited.
            Assert.Equal("2/2", Get<Text>(bank, "textNumber").text);
            bank.Yes();

            Assert.True(Host.RunUntil(() => PlayerSave.GetString("InventaryBase_0") == "Item3"));
            // Base slot 0 holds Item3 with a count of 2.
            Assert.Equal(2, PlayerSave.GetInt("InventaryBase_Item3_0"));
            AllianceBankPanel mine = Get<AllianceBankPanel>(bank, "playerPanelBank");
            // Ann's score falls from the 3 points of her deposit to 1.0, shown with one decimal.
            Assert.Equal(LocalizationManager.GetWord("ScoreBank") + ": " + 1f.ToString("F1"), Get<Text>(mine, "score").text);
            Assert.Equal(LocalizationManager.GetWord("Add_Take") + "   1/1", Get<Text>(mine, "takeAdd").text);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void TheSharedBankRowListsTheItemsOfAMemberWhoLeft()
    {
        MenuScene();
        using (GameServer.Server server = TestScene.StartServer())
        {
            // Ann put 3 grenades in the bank and left: they went to the shared row, the bank's only entry.
            string ann = NewPlayer(server, "Ann"), bob = NewPlayer(server, "Bob");
            string vault = JsonMapper.ToObject(Post(server, "/Server/Alliance/setAlliance.php",
                Form("nameAlliance", "Vault", "idCreator", ann, "type", "open")))["check"].ToString();
            Post(server, "/Server/Alliance/joinToAlliance.php", Form("idAlliance", vault, "idPlayer", bob));
            Post(server, "/Server/Alliance/setBank.php", Form("idAlliance", vault, "idPlayer", ann, "idItem", "Item0", "NumItem", "3", "Take", "false"));
            // When Ann leaves, her deposit moves to the shared row.
            Post(server, "/Server/Alliance/leaveAlliance.php", Form("idAlliance", vault, "idPlayer", ann));
            PlayerSave.SetString("PlayerID", bob);
            PlayerSave.SetString("PlayerAllianceID", vault);
            Prefab<AllianceBankPanel>("UI/PanelPlayerBank");
            BankItemPrefab("Item0");
            TestScene.Add<NetworkAsync.Alliance.Alliance>("Alliance");
            AllianceBank bank = Live<AllianceBank>("AllianceBank", b => Host.Fill(Get<AllianceBankPanel>(b, "playerPanelBank")));

            // Bob opens the bank with a null inventory.
            bank.Open(null);
            AllianceBankItem shared = null;
            Assert.True(Host.RunUntil(() => (shared = Array.Find(UnityEngine.Object.FindObjectsOfType<AllianceBankItem>(),
                b => Get<string>(b, "idItem") == "Item0")) != null));
            // Items in the shared row are listed under the taker id "other", not under Ann's id.
            Assert.Equal("other", Get<string>(shared, "idPlayerTake"));
            Assert.Empty(Host.Errors);
        }
    }

    // ---------------- the alliance chat ----------------

    [Fact]
    public void AllianceChatShowsASentMessageAndTakesAComplaintAboutItsAuthor()
    {
        MenuScene();
        using (GameServer.Server server = TestScene.StartServer())
        {
            PlayerSave.SetString("PlayerID", NewPlayer(server, "Ann"));
            // The alliance name is also the chat table name. The paging test posts to TableName
            // "Owls".
            PlayerSave.SetString("PlayerAllianceName", "Owls");
            GameObject row = Prefab<PanelMessage>("Test/PanelMessage");
            UIChat ui = Live<UIChat>("UIChat", u =>
            {
                u.prefabMessage = row;
                // The chat window starts hidden. Only the chat button is checked before it opens.
                u.panelChat.SetActive(false);
                // The complaint dropdown gets a caption text.
                u._dropdown.captionText = new GameObject("Reason").AddComponent<Text>();
            });
            ChatControl control = TestScene.Add<ChatControl>("ChatControl");
            TestScene.Add<Complaint>("Complaint");
            TestScene.Add<ChatRoom>("Chat");
            Host.Step();
            Assert.True(ui.buttonChat.activeSelf);

            // The chat window opens; a typed '*' (the system-message mark) is refused.
            ui.panelChat.SetActive(true);
            control.Open();
            ui._input.text = "*Meet at the base";
            control.SendMessage();
            PanelMessage sent = null;
            Assert.True(Host.RunUntil(() => (sent = Array.Find(ui.parentPanel.GetComponentsInChildren<PanelMessage>(),
                m => m.message.text == "Meet at the base")) != null, 20f));
            Assert.Equal("Ann", sent.namePlayer.text);
            // The last message sent is kept in the save.
            Assert.Equal("Meet at the base", PlayerSave.GetString("LastMessage"));

            sent.ComplaintPlayer();
            control.SendComplaint();
            // The complaint is done when the OK panel shows and its loading image is hidden.
            Assert.True(Host.RunUntil(() => ui.panelOk.activeSelf));
            Assert.False(ui.imgComplaintLoad.activeSelf);
            Assert.Empty(Host.Errors);
        }
    }

    [Fact]
    public void ChatGetsOverAFailedFetchShowsDatesAndPagesBackToAFullPage()
    {
        MenuScene();
        string ann;
        using (GameServer.Server server = TestScene.StartServer())
            ann = NewPlayer(server, "Ann");
        PlayerSave.SetString("PlayerID", ann);
        PlayerSave.SetString("PlayerAllianceName", "Owls");
        UIChat ui = Live<UIChat>("UIChat", u =>
        {
            u.prefabMessage = Prefab<PanelMessage>("Test/PanelMessage");
            u._dropdown.captionText = new GameObject("Reason").AddComponent<Text>();
        });
        ChatControl control = TestScene.Add<ChatControl>("ChatControl");
        // Date format is chosen, and the row date is checked against the pattern below.
        TestScene.Add<ChatRoom>("Chat").formatDate = ChatRoom.FormatDate.Date;

        // The first fetch, at start, fails: the loading image goes.
        Host.Step();
        Assert.True(Host.RunUntil(() => !ui.imgLoad.activeSelf));

        using (GameServer.Server server = TestScene.StartServer())
        {
            // 25 messages make one full page of 20 plus 5 more.
            for (int i = 0; i < 25; i++)
                Post(server, "/Server/Chat/setMessage.php", Form("idPlayer", ann, "Message", "m" + i, "TableName", "Owls"));
            control.Open();
            PanelMessage[] rows = null;
            // The first page shows 20 rows.
            Assert.True(Host.RunUntil(() => (rows = ui.parentPanel.GetComponentsInChildren<PanelMessage>()).Length == 20));
            // Dates appear as year-month-day hours:minutes:seconds, for example 2024-1-5 9:03:07.
            Assert.Matches(@"^\d{4}-\d{1,2}-\d{1,2} \d{1,2}:\d{1,2}:\d{1,2}$", rows[0].date.text);

            // Forward to the end (25 of 25), then back: a full first page again.
            control.Next(true);
            // Moving forward reaches 25, the end. Moving back gives 20, a full first page, rather
            // than 5.
            Assert.Equal(25, control.lenght);
            control.Next(false);
            Assert.Equal(20, control.lenght);
            Assert.Empty(Host.Errors);
        }
    }

    // ---------------- another player's profile ----------------

    [Fact]
    public void AnotherPlayersProfileShowsTheirDataAndTestingTheirBaseLoadsItsScene()
    {
        MenuScene();
        using (GameServer.Server server = TestScene.StartServer())
        {
            // Bob has no alliance and a base of layout 3 on the server.
            string bob = NewPlayer(server, "Bob");
            // A base of layout 3 with a three-byte payload is stored for Bob as multipart form
            // data.
            Post(server, "/Server/ProfilePlayer/setBase.php", new MultipartFormDataContent {
                { new StringContent(bob), "idPlayer" }, { new StringContent("3"), "Scene" },
                { new ByteArrayContent(new byte[] { 1, 2, 3 }), "data", "data.dat" } });
            string ann = NewPlayer(server, "Ann");
            PlayerSave.SetString("PlayerID", ann);
            // idTestBase is cleared so that the value asserted later comes from TestBase.
            ProfileBase.idTestBase = string.Empty;
            TestScene.Add<MainMenu>("MainMenu").enabled = false;
            Text[] data = Texts(6, true);
            // Each invite row prefab gets two lang texts.
            GameObject inviteRow = Prefab<PanelInvite>("Test/PanelInvite", i => TestScene.SetField(i, "lang", Texts(2)));
            ProfilePlayerUI ui = Live<ProfilePlayerUI>("ProfilePlayerUI", p =>
            {
                TestScene.SetField(p, "dataPlayer", data);
                TestScene.SetField(p, "prefabInvite", inviteRow);
            });

            ui.OpenProfilePlayer(bob);
            Assert.True(Host.RunUntil(() => Get<GameObject>(ui, "panel").activeSelf));
            // data[0] shows the player's name.
            Assert.Equal("Bob", data[0].text);
            Assert.Equal(LocalizationManager.GetWord("AllianceUI_Online"), Get<Text>(ui, "statusNetwork").text);
            // Bob's alliance row, data[3], is hidden because he has no alliance.
            Assert.False(data[3].transform.parent.gameObject.activeSelf);

            // Carl's invite-only "Owls" invited Ann, in no alliance: she accepts from her invite list and joins it under its name.
            string owls = JsonMapper.ToObject(Post(server, "/Server/Alliance/setAlliance.php",
                Form("nameAlliance", "Owls", "idCreator", NewPlayer(server, "Carl"), "type", "invite")))["check"].ToString();
            Post(server, "/Server/Alliance/setInvite.php", Form("idAlliance", owls, "idPlayer", ann));
            AllianceScreen();
            TestScene.Add<AllianceControll>("AllianceControll");
            // Ann's alliance id is cleared, so she is in no alliance when she accepts.
            PlayerSave.SetString("PlayerAllianceID", string.Empty);
            ui.OpenPanelInvite();
            PanelInvite invite = null;
            Assert.True(Host.RunUntil(() => (invite = Get<Transform>(ui, "parentInvite").GetComponentInChildren<PanelInvite>()) != null));
            invite.Accept();
            Assert.True(Host.RunUntil(() => PlayerSave.GetString("PlayerAllianceID") == owls));
            Assert.Equal("Owls", PlayerSave.GetString("PlayerAllianceName"));
            // The alliance chat table "Owls" receives the Chat_JoinedAlliance system message after
            // Ann joins.
            Assert.True(Host.RunUntil(() => Post(server, "/Server/Chat/get.php", Form("TableName", "Owls")).Contains(LocalizationManager.GetWord("Chat_JoinedAlliance"))));

            ui.TestBase();
            Host.Step();
            // TestBase switches to the "load" scene. LoadScene.nameLoad is "Scene_3", following
            // Bob's layout 3.
            Assert.Equal("load", SceneManager.GetActiveScene().name);
            Assert.Equal(bob, ProfileBase.idTestBase);
            Assert.Equal(ControlGame.TypeGame.TestBase, ControlGame._typeGame);
            Assert.Equal("Scene_3", LoadScene.nameLoad);
            Assert.Empty(Host.Errors);
        }
    }
}
