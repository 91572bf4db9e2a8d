/*
 * Feeds fake touches, joystick events, mouse taps, physics contacts and key presses into scene
 * components and checks the lines they log as calls into Lua modules. Helpers build the main
 * camera, box colliders on named layers and a one-frame tap, and Count reads how many times a line
 * was logged. Taps depend on the main camera at the origin looking along +z, so the screen centre
 * casts straight ahead into boxes placed on the z axis. Each test waits frames with
 * Engine.RunFrames where a component acts in its update, and raises EasyTouch or EasyJoystick
 * events directly where it acts on the event.
 */
using UnityEngine;
using Xunit;

// Input to Lua: touches, joysticks, taps (ray casts on layers), nav agents and contacts reach the
// scene modules (002_LuaInterface/lua: map, home.homecontroller, ui.uitouchmask, jiuguan, ...).
public class InputTests : LuaTest
{
    // The main camera at the origin looks along +z: a tap at the screen's centre goes straight ahead.
    static readonly Vector3 Centre = new Vector3(640f, 360f, 0f);

    /// <summary>
    /// Tagged MainCamera so components that look up the main camera find it.
    /// </summary>
    static void MainCamera()
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
    }

    /// <summary>
    /// A collider of the given size on a named layer; which layers a component casts against
    /// decides what a tap can hit.
    /// </summary>
    static GameObject Box(string name, string layer, Vector3 position, Vector3 size)
    {
        GameObject go = new GameObject(name, typeof(BoxCollider));
        go.layer = LayerMask.NameToLayer(layer);
        go.transform.position = position;
        go.GetComponent<BoxCollider>().size = size;
        return go;
    }

    /// <summary>
    /// Holds mouse button 0 down for exactly one frame at the given point, then releases it so the
    /// next tap is a fresh press.
    /// </summary>
    static void Tap(Vector3 screen)
    {
        Input.mousePosition = screen;
        Input.MouseButtonsDown[0] = true;
        Engine.RunFrames(1);
        Input.MouseButtonsDown[0] = false;
    }

    /// <summary>
    /// Logged only tells whether a line appears; this counts exact matches, holding m_Log's lock
    /// while it searches.
    /// </summary>
    int Count(string line)
    {
        lock (m_Log)
        {
            return m_Log.FindAll(l => l == line).Count;
        }
    }

    [Fact]
    public void JoysticksSendTheirAxesToMapMoveHeroAndMapStopHeroOnRelease()
    {
        // An orthographic camera with UICamera is the UI camera the joystick works against.
        new GameObject("UI Camera", typeof(Camera), typeof(UICamera)).GetComponent<Camera>().orthographic = true;
        GameObject stick = new GameObject("Joystick");
        stick.SetActive(false);
        MyJoystick joystick = stick.AddComponent<MyJoystick>();
        joystick.root = new GameObject("Root");
        joystick.bg = new GameObject("Bg");
        joystick.areaJoystick = new GameObject("Thumb");
        stick.SetActive(true);
        new GameObject("Controller", typeof(MoveController));
        Engine.RunFrames(2);

        Gesture touch = new Gesture { position = new Vector2(200f, 200f) };
        EasyTouch.RaiseTouchStart(touch);
        Engine.RunFrames(4);
        // Held past delayTime: the stick is placed under the finger, which then moves 15 right, 60 up.
        EasyTouch.RaiseTouchDown(touch);
        EasyTouch.RaiseTouchDown(new Gesture { position = new Vector2(215f, 260f) });
        Engine.RunFrames(2);
        // Each axis is reported on its own: 15 pixels right gives 0.5 and 60 up gives 1.
        Assert.True(Logged("map.MoveHero 0.5 1"));
        EasyTouch.RaiseTouchUp(touch);
        Assert.True(Logged("map.StopHero"));

        // Only the joystick named EasyJoystick moves the hero; the Skill stick's move is not
        // forwarded, and the end of the move logs the second StopHero.
        EasyJoystick.RaiseJoystickMove(new MovingJoystick { joystickName = "EasyJoystick", joystickAxis = new Vector2(0.25f, -1f) });
        EasyJoystick.RaiseJoystickMove(new MovingJoystick { joystickName = "Skill", joystickAxis = new Vector2(1f, 1f) });
        EasyJoystick.RaiseJoystickMoveEnd(new MovingJoystick { joystickName = "EasyJoystick" });
        Assert.True(Logged("map.MoveHero 0.25 -1"));
        Assert.False(Logged("map.MoveHero 1 1"));
        Assert.Equal(2, Count("map.StopHero"));

        // A second finger that touches and lifts while the stick is held turns the stick off: the hero stops.
        EasyTouch.RaiseTouchStart(touch);
        Engine.RunFrames(4);
        EasyTouch.RaiseTouchDown(touch);
        EasyTouch.RaiseTouchDown(new Gesture { position = new Vector2(215f, 260f) });
        Engine.RunFrames(2);
        Gesture second = new Gesture { fingerIndex = 1, position = new Vector2(900f, 200f) };
        EasyTouch.RaiseTouchStart(second);
        EasyTouch.RaiseTouchUp(second);
        EasyTouch.RaiseTouchUp(touch);
        Assert.Equal(3, Count("map.StopHero"));
    }

    [Fact]
    public void MapMgrObjSendsATapOnAWarriorToClickObjBeforeTheRoadBehindIt()
    {
        MainCamera();
        // The road lies at z 20, behind the warrior at z 10 on the camera's line of sight.
        Box("Road", "MapRoad", new Vector3(0f, 0f, 20f), new Vector3(100f, 100f, 1f));
        GameObject warrior = Box("Warrior", "Warrior", new Vector3(0f, 0f, 10f), Vector3.one);
        new GameObject("MapMgr", typeof(MapMgrObj));

        Tap(Centre);
        Assert.True(Logged("map.ClickObj Warrior"));
        // A hit on a warrior is reported without also reporting the map position behind it.
        Assert.DoesNotContain(m_Log, l => l.StartsWith("map.CSharpClickMap"));

        warrior.transform.position = new Vector3(50f, 0f, 10f);
        Tap(Centre);
        // With the warrior moved aside the ray reaches the road, whose 1-deep box faces the camera
        // at z 19.5.
        Assert.True(Logged("map.CSharpClickMap 0 0 19.5"));
    }

    [Fact]
    public void MapMgrObjReportsAnArrivedNavAgentAndTheHerosNewPosition()
    {
        MapMgrObj map = new GameObject("MapMgr", typeof(MapMgrObj)).GetComponent<MapMgrObj>();
        NavMeshAgent agent = new GameObject("Npc", typeof(NavMeshAgent)).GetComponent<NavMeshAgent>();
        agent.SetDestination(new Vector3(0f, 0f, 1f));
        // Agent id 3 is what EndNav reports back.
        map.AddNav(3, agent);
        GameObject hero = new GameObject("Hero");
        map.SetHero(hero);

        Engine.RunFrames(2);
        // Two frames are not enough for the agent to arrive.
        Assert.False(Logged("map.EndNav 3"));
        hero.transform.position = new Vector3(1f, 0f, 2f);
        Engine.RunFrames(30);
        Assert.True(Logged("map.EndNav 3"));
        // The hero's moved position goes to Lua as SendHeroPos with its coordinates, together with
        // a minimap refresh.
        Assert.True(Logged("map.SendHeroPos 1 0 2") && Logged("map.minimap.RefreshMyPos"));
    }

    [Fact]
    public void HomeMgrObjPicksFurnitureOnALongPressAndMovesItOverTheFloor()
    {
        MainCamera();
        Box("Floor", "MapRoad", new Vector3(0f, 0f, 20f), new Vector3(100f, 100f, 1f));
        GameObject sofa = new GameObject("Sofa");
        sofa.transform.parent = new GameObject("Room").transform;
        sofa.transform.position = new Vector3(0f, 0f, 10f);
        // The furniture collider is a child box; the log names Sofa, its parent, rather than
        // SofaBox.
        Box("SofaBox", "Furniture", new Vector3(0f, 0f, 10f), Vector3.one).transform.parent = sofa.transform;
        new GameObject("Home", typeof(HomeMgrObj));
        Gesture touch = new Gesture { position = Centre, startPosition = Centre };

        EasyTouch.RaiseTouchStart(touch);
        for (int i = 0; i < 10; i++)
        {
            EasyTouch.RaiseTouchDown(touch);
            Engine.RunFrames(1);
        }
        // Ten frames of holding is too short for a pick; twenty is long enough.
        Assert.False(Logged("home.homecontroller.ClickObj Sofa"));
        for (int i = 0; i < 10; i++)
        {
            EasyTouch.RaiseTouchDown(touch);
            Engine.RunFrames(1);
        }
        Assert.True(Logged("home.homecontroller.ClickObj Sofa") && Logged("home.homecontroller.ShowTips"));
        // The floor under the finger, less where the sofa was grabbed.
        Assert.True(Logged("home.homecontroller.MonvObj Floor 0 0 10"));

        // The furniture let go last is picked again at once.
        EasyTouch.RaiseTouchUp(touch);
        EasyTouch.RaiseTouchStart(touch);
        // Releasing and touching again picks the sofa with no further hold, giving its second
        // ClickObj.
        Assert.Equal(2, Count("home.homecontroller.ClickObj Sofa"));
    }

    [Fact]
    public void NpcAndFurnitureCollisionsReachLuaAsContactsBeginAndEnd()
    {
        GameObject npc = new GameObject("Npc", typeof(BoxCollider), typeof(Rigidbody), typeof(NpcCollision));
        // The npc's rigidbody ends up with every position and rotation axis frozen.
        Assert.Equal(RigidbodyConstraints.FreezeAll, npc.GetComponent<Rigidbody>().constraints);
        GameObject wall = new GameObject("Wall", typeof(BoxCollider));
        wall.transform.position = new Vector3(5f, 0f, 0f);
        GameObject bed = new GameObject("Bed", typeof(BoxCollider), typeof(Rigidbody), typeof(FurnCollision));
        bed.transform.position = new Vector3(20f, 0f, 0f);
        GameObject desk = new GameObject("Desk", typeof(BoxCollider));
        desk.transform.position = new Vector3(30f, 0f, 0f);
        Engine.RunFrames(1);
        // At 5 and 10 units apart the unit boxes do not touch.
        Assert.DoesNotContain(m_Log, l => l.Contains("CheckCollision"));

        // Half a unit apart the unit boxes overlap; the desk stays on the bed for two frames and
        // then leaves.
        wall.transform.position = new Vector3(0.5f, 0f, 0f);
        desk.transform.position = new Vector3(20.5f, 0f, 0f);
        Engine.RunFrames(2);
        desk.transform.position = new Vector3(30f, 0f, 0f);
        Engine.RunFrames(1);

        // Each contact is logged once, not once a frame: the wall only on its start, the bed with
        // true on start and false on end, naming itself and then the other object.
        Assert.Equal(1, Count("map.CheckCollision Wall"));
        Assert.Equal(1, Count("home.homecontroller.CheckCollision Bed Desk true"));
        Assert.Equal(1, Count("home.homecontroller.CheckCollision Bed Desk false"));
    }

    [Fact]
    public void TouchMaskTavernTouchesAndShowPieceReachTheirModules()
    {
        MainCamera();
        Box("Island", "War UI", new Vector3(0f, 0f, 10f), Vector3.one);
        new GameObject("Mask", typeof(TouchMask));
        Tap(Centre);
        // The island box's face toward the camera is at z 9.5, the point sent with its name.
        Assert.True(Logged("ui.uitouchmask.ClickMap Island 0 0 9.5"));

        // The tavern's module is loaded by the scene before it adds EasyGuanTouch.
        LuaProxy.GetInstance().Require("jiuguan");
        new GameObject("Tavern", typeof(EasyGuanTouch));
        // The finger index is passed to each of the three tavern calls.
        Gesture touch = new Gesture { fingerIndex = 1, position = Centre };
        EasyTouch.RaiseTouchStart(touch);
        EasyTouch.RaiseTouchDown(touch);
        EasyTouch.RaiseTouchUp(touch);
        Assert.True(Logged("jiuguan.COnTouchStart 1") && Logged("jiuguan.COnTouchDown 1") && Logged("jiuguan.COnTouchUp 1"));

        ShowPiece piece = new GameObject("Piece", typeof(ShowPiece)).GetComponent<ShowPiece>();
        Engine.RunFrames(1);
        piece.DoShow();
        // DoShow asks for the piece a frame later, not within the call.
        Assert.False(Logged("ui.uictrlpanel.CreatePiece"));
        Engine.RunFrames(1);
        Assert.True(Logged("ui.uictrlpanel.CreatePiece"));
        // Escape closes the dialog through libs.only.
        Input.KeysDown.Add(KeyCode.Escape);
        Engine.RunFrames(1);
        Assert.True(Logged("libs.only.CloseDlg"));
    }
}
