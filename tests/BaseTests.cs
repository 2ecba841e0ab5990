/*
 * Tests for the player's own base. Each test builds a small scene by hand and then checks one
 * rule: picking and dragging objects in the base editor, the patrol-point editor, the shadow-zone
 * save check, ghost placement, the warehouse button list, and how a raided base's loot is split
 * between the console and the servers. The helpers `Base`, `Placed` and `Editor` share one
 * pattern. Components are added to inactive objects, and their fields are set through `TestScene`
 * and `Host`. `Host.Step` or direct calls then drive the scene, because the objects' own startup
 * is held back or left off.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Rules of the own base: picking and dragging in the editor, placement previews, the shadow
/// check, the warehouse list and the loot split of a raided base.
/// </summary>
public class BaseTests
{
    // A fresh save and the base's ControlGame, parked (its Awake and Start do not run).
    static ControlGame Base(ControlGame.TypeGame mode)
    {
        // Resetting the host and creating a new data folder before `LoadFile` gives every test an
        // empty save. `_typeGame` is static, so each test sets it again instead of relying on an
        // earlier test.
        Host.Reset();
        TestScene.NewDataFolder();
        PlayerSaveFile.LoadFile();
        ControlGame._typeGame = mode;
        new GameObject("Lang").AddComponent<LocalizationManager>();
        GameObject parked = new GameObject("Base");
        parked.SetActive(false);
        return ControlGame.instance = parked.AddComponent<ControlGame>();
    }

    // A placed object with its selection box ("ButtonConsole", on the "Button" layer) at its foot.
    static ObjectImgPosition Placed(string name, Vector3 position)
    {
        Transform owner = new GameObject(name).transform;
        owner.position = position;
        GameObject box = new GameObject("ButtonConsole");
        box.SetActive(false);
        box.transform.SetParent(owner, false);
        // The box is 0.1 above its owner's foot and 0.1 thick. A downward ray therefore meets it
        // before the floor, whose top face is at y 0.
        box.transform.localPosition = new Vector3(0, 0.1f, 0);
        box.layer = LayerMask.NameToLayer("Button");
        ObjectImgPosition img = box.AddComponent<ObjectImgPosition>();
        img.colliderButton = box.AddComponent<BoxCollider>();
        img.colliderButton.size = new Vector3(1, 0.1f, 1);
        Host.Fill(img);
        // `Host.Fill` also creates `field`. It is switched off and unset so the placed object
        // starts without one.
        img.field.gameObject.SetActive(false);
        img.field = null;
        box.SetActive(true);
        return img;
    }

    // The editor (PositionObject, its panels, the warehouse) over a floor, seen from straight above
    // a point away from the world origin.
    static PositionObject Editor(Vector3 eye)
    {
        GameObject floor = new GameObject("Floor");
        // A 1000-wide floor that is 0.1 thick and centred at y -0.05 puts its top face exactly at
        // y 0. The editor's placement rays land there.
        floor.AddComponent<BoxCollider>().size = new Vector3(1000, 0.1f, 1000);
        floor.transform.position = new Vector3(0, -0.05f, 0);
        GameObject main = new GameObject("Main Camera");
        main.tag = "MainCamera";
        main.AddComponent<Camera>();
        main.transform.position = eye;
        // A 90° pitch points the camera straight down. The ray through the middle of the screen
        // then hits the floor at (eye.x, 0, eye.z).
        main.transform.rotation = Quaternion.Euler(90, 0, 0);
        FallowCamera view = main.AddComponent<FallowCamera>();
        // `FallowCamera` is switched off so its own frame code cannot move or drive the camera.
        // The tests call `DownClick` and `UpClick` themselves.
        view.enabled = false;
        LayerMask button = 1 << LayerMask.NameToLayer("Button");
        TestScene.SetField(view, "layerButton", button);
        TestScene.Add<CreateFurniture>("CreateFurniture").enabled = false;
        PositionObject editor = TestScene.Add<PositionObject>("PositionObject");
        editor.obj = null;
        editor.panelSelect.AddComponent<FallowImg>().enabled = false;
        editor.transform.Find("panel").gameObject.AddComponent<FallowImg>().enabled = false;
        TestScene.SetField(editor, "layer", button);
        // Mask 1 is layer 0, the default layer the floor is on. Placement rays for dragging hit
        // the floor and nothing else.
        TestScene.SetField(editor, "layerPosition", (LayerMask)1);
        return editor;
    }

    [Fact]
    public void AnObjectPickedInTheEditorAwayFromTheOriginIsSelectedAndDragged()
    {
        Base(ControlGame.TypeGame.ChangeBase);
        // The camera and console sit at x 100, not at the origin. A drag worked out from the
        // origin instead of the picked point would miss them by 100.
        PositionObject editor = Editor(new Vector3(100, 20, 0));
        ObjectImgPosition console = Placed("ControlConsole", new Vector3(100, 0, 0));
        Host.Step();

        // A tap on the console straight below the camera (the middle of the 1920 x 1080 screen).
        Input.mousePosition = new Vector3(960, 540, 0);
        // A down and up click with no movement in between counts as a tap. It should select the
        // console's owner transform.
        FallowCamera.instance.DownClick();
        FallowCamera.instance.UpClick();
        Assert.Same(console.transform.parent, editor.obj);

        // Move mode: press on it, then drag a tenth of the screen's width to the right.
        editor.SelectType(true);
        // `mouseDown` and `mouseHeld` are both set for one frame to start the press. The moved
        // pointer on the next frame is the drag.
        Input.mouseDown[0] = Input.mouseHeld[0] = true;
        Host.Step();
        Input.mousePosition = new Vector3(1152, 540, 0);
        Host.Step();
        Input.mouseHeld[0] = false;

        // With Unity's default 60° vertical field of view, the view at 20 units depth is 20·tan
        // 30°·16/9 ≈ 20.53 units from centre to edge. The 192 px drag is a fifth of the 960 px
        // half-width, so the object moves ≈ 4.11 units to x ≈ 104.11.
        Assert.Equal(104.11f, editor.obj.position.x, 2);
        Assert.Equal(0f, editor.obj.position.z, 3);
    }

    [Fact]
    public void APatrolPointPickedAwayFromTheOriginIsDragged()
    {
        Base(ControlGame.TypeGame.ChangeBase);
        PositionObject editor = Editor(new Vector3(100, 20, 0));
        // The object editor is switched off so only `CreatePathEnemy` reacts to the press and
        // drag.
        editor.enabled = false;
        GameObject guard = new GameObject("Guard");
        guard.SetActive(false);
        guard.AddComponent<EnemyController>().path = new List<Vector3> { new Vector3(100, 0, 0), new Vector3(110, 0, 0) };
        editor.obj = guard.transform;
        // The point sphere's prefab, parked far off, on the Button layer.
        GameObject sphere = new GameObject("Point");
        // The prefab is parked at x -500 so the ray at x 100 cannot hit the prefab itself, only
        // the spawned point.
        sphere.transform.position = new Vector3(-500, 0, 0);
        sphere.layer = LayerMask.NameToLayer("Button");
        sphere.AddComponent<BoxCollider>();
        new GameObject("Select").transform.SetParent(sphere.transform);
        editor.gameObject.AddComponent<LineRenderer>();
        CreatePathEnemy path = Host.Fill(editor.gameObject.AddComponent<CreatePathEnemy>());
        TestScene.SetField(path, "prefab", sphere);
        TestScene.SetField(path, "pointMask", (LayerMask)(1 << LayerMask.NameToLayer("Button")));
        TestScene.SetField(path, "floorMask", (LayerMask)1);
        Host.Step();
        path.OpenPoint();

        // Press on the first point straight below the camera, then drag a tenth of the screen to the right.
        Input.mousePosition = new Vector3(960, 540, 0);
        Input.mouseDown[0] = Input.mouseHeld[0] = true;
        Host.Step();
        // `mouseDown` is cleared after the first frame, so the second frame is a hold with the
        // pointer moved 192 px, as in the previous test.
        Input.mouseDown[0] = false;
        Input.mousePosition = new Vector3(1152, 540, 0);
        Host.Step();
        Input.mouseHeld[0] = false;

        // Spawned points are looked up by the name "0", the first path point. Its expected x comes
        // from the same ≈ 4.11 unit drag as above, checked to one decimal.
        Vector3 moved = GameObject.Find("0").transform.position;
        Assert.Equal(104.11f, moved.x, 1);
        Assert.Equal(0f, moved.z, 3);
    }

    [Fact]
    public void AConsoleLeftInAShadowZoneIsCountedByTheSaveCheck()
    {
        ControlGame game = Base(ControlGame.TypeGame.ChangeBase);
        PositionObject editor = Editor(new Vector3(0, 20, 0));
        int shadow = LayerMask.NameToLayer("ShadowMask");
        TestScene.SetField(editor, "layerShadow", (LayerMask)(1 << shadow));
        GameObject zone = new GameObject("ShadowZone");
        zone.tag = "ShadowMask";
        zone.layer = shadow;
        // The 10 by 10 zone is centred on the origin, so the console at (0, 0.05, 0) stands inside
        // it. The teleport at (50, 0, 50) is outside it.
        zone.AddComponent<BoxCollider>().size = new Vector3(10, 0.1f, 10);
        zone.transform.position = new Vector3(0, 0, 0);
        // The console stands in the zone; its selection box lies between it and the zone.
        game.controlConsole = Placed("ControlConsole", new Vector3(0, 0.05f, 0)).transform.parent.gameObject.AddComponent<ControlConsole>();
        new GameObject("Teleport").AddComponent<Teleport>().transform.position = new Vector3(50, 0, 50);

        // The check is run with the editor ban type and 3. The assertion then reads the count it
        // saved under "TypeBaneEditor".
        editor.CheckForBan(BanController.Type.Editor, 3);

        // A count of 1 is expected here, the one console left in the zone.
        Assert.Equal(1, PlayerSave.GetInt("TypeBaneEditor"));
    }

    [Fact]
    public void AGhostCameraCannotBeInstalledUntilItTouchesAnObstacle()
    {
        Base(ControlGame.TypeGame.ChangeBase);
        ObjectImgPosition camera = Placed("Camera", Vector3.zero);
        // `ghost` is private, so it is set by reflection. It marks the camera as a preview that
        // has not yet touched an obstacle.
        TestScene.SetField(camera, "ghost", true);
        camera._camera = true;
        camera._red = Color.red;

        camera.Active(true);

        // With nothing to touch, activating the preview must leave it unsaved.
        Assert.False(camera.saved);
    }

    [Fact]
    public void AStoredConsoleOfAKindAlreadyPlacedGetsNoWarehouseButton()
    {
        ControlGame game = Base(ControlGame.TypeGame.ChangeBase);
        // The camera console is placed and one more is stored; the stored control console is not placed.
        GameObject placed = new GameObject("CameraConsole");
        placed.SetActive(false);
        // Setting `game.consoleCamera` makes the camera console count as already placed. The
        // control console gets no such reference.
        game.consoleCamera = placed.AddComponent<ConsoleCamera>();
        PlayerSave.SetInt("BM_CameraConsole", 1);
        PlayerSave.SetInt("BM_ControlConsole", 1);
        // Two stored furniture entries, 0 and 1. Only the kind that is not yet placed should get a
        // button.
        PlayerSave.SetString("TypeFurniture_0", "CameraConsole");
        PlayerSave.SetString("TypeFurniture_1", "ControlConsole");
        GameObject prefab = new GameObject("ButCreate");
        Host.Fill(prefab.AddComponent<ButCreateFurniture>());
        Host.Prefabs["UI/CreateFurniture/ButCreate"] = prefab;
        Host.Prefabs["UI/CreateFurniture/CameraConsole"] = new GameObject("Photo");
        Host.Prefabs["UI/CreateFurniture/ControlConsole"] = new GameObject("Photo");
        TestScene.Add<PositionObject>("PositionObject").enabled = false;
        CreateFurniture warehouse = TestScene.Add<CreateFurniture>("CreateFurniture");
        warehouse.transform.Find("badPlace").gameObject.AddComponent<Text>();
        Host.Step();

        warehouse.Open();
        // The warehouse shows `imgLoad` while it builds its list. The test waits until it is
        // hidden before counting buttons.
        Assert.True(Host.RunUntil(() => !warehouse.transform.Find("imgLoad").gameObject.activeSelf));

        // `Assert.Single` fails on zero or on two buttons, so the placed camera console must be
        // skipped.
        ButCreateFurniture stored = Assert.Single(warehouse.transform.Find("parent").GetComponentsInChildren<ButCreateFurniture>());
        Assert.Equal("ControlConsole", stored.name);
    }

    [Fact]
    public void TwoServersShareWhatTheConsoleLeavesOfTheLoot()
    {
        ControlGame game = Base(ControlGame.TypeGame.Game);
        ControlConsole.instance = game.gameObject.AddComponent<ControlConsole>();
        List<ServerEnemy> servers = new List<ServerEnemy> { game.gameObject.AddComponent<ServerEnemy>(), game.gameObject.AddComponent<ServerEnemy>() };
        SaveMap map = game.gameObject.AddComponent<SaveMap>();
        map.crypto = 250;
        map.info = 80;

        // Worked split: of 250 Crypto the console keeps 100 and the other 150 goes half to each
        // server, 75 apiece. The console keeps none of the 80 info, so each server gets 40.
        map.SetInServerData(servers);

        Assert.Equal(100, ControlConsole.instance.crypto);
        Assert.Equal(new[] { 75, 75 }, servers.ConvertAll(s => s.crypto));
        Assert.Equal(0, ControlConsole.instance.info);
        Assert.Equal(new[] { 40, 40 }, servers.ConvertAll(s => s.info));
    }
}
