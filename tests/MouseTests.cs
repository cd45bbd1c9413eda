/*
 * Builds a bare engine holding App on a camera, then adds 100x100 box-collider zones that log
 * their mouse events into one list. Each test moves the mouse and presses the button one engine
 * step at a time. It then compares the logged events, in order, with what the picking should
 * deliver.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// App's picking: the mouse reaches the nearest shown MouseResponder under it that does not ignore the mouse.
public class MouseTests
{
    private readonly List<string> m_events = new List<string>();

    public MouseTests()
    {
        // A new temporary folder for each test instance, so no state carries over from an earlier
        // run.
        EngineHost.Reset(null, Path.Combine(Path.GetTempPath(), "rules-mouse-" + Path.GetRandomFileName()));
        GameObject first = new GameObject("app");      // as the game's first scene holds it
        first.AddComponent<Camera>();
        first.AddComponent<App>();
        // One step lets App set itself up before any zone exists.
        EngineHost.Step();
    }

    // a 100x100 zone centred at (x, y) of the view, nearer than anything the game shows (lower z is nearer)
    private ActiveZone Zone(string name, float x, float y, float z, Transform parent = null)
    {
        ActiveZone zone = new GameObject(name).AddComponent<ActiveZone>();
        zone.gameObject.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);
        zone.transform.parent = parent;
        zone.transform.position = new Vector3(x, y, z);
        zone.onMouseEnter += r => m_events.Add(r.name + " enter");
        zone.onMouseLeave += r => m_events.Add(r.name + " leave");
        zone.onMouseDown += r => m_events.Add(r.name + " down");
        zone.onMouseUp += r => m_events.Add(r.name + " up");
        zone.onMouseClick += r => m_events.Add(r.name + " click");
        return zone;
    }

    private void MoveTo(float x, float y)
    {
        // Positions are given in App.ScreenWidth units and scaled to real pixels. For example, if
        // the window were half as wide, (600, 300) would become (300, 150).
        float scale = UnityEngine.Screen.width / (float)App.ScreenWidth;
        EngineHost.SetMouse(new Vector2(x * scale, y * scale));
        EngineHost.Step();
    }

    private void Button(bool down)
    {
        EngineHost.MouseButton(0, down);
        EngineHost.Step();
    }

    private List<string> Click(float x, float y)
    {
        MoveTo(x, y);
        // Cleared after the move, so enter and leave events from moving are not part of the
        // result.
        m_events.Clear();
        Button(true);
        Button(false);
        // A copy, because later clears empty m_events.
        return new List<string>(m_events);
    }

    [Fact]
    public void AClickOnAZoneReachesItsOnMouseClickButAPressDraggedOffIsNoClick()
    {
        Zone("door", 300, 300, -6000);
        ActiveZone box = Zone("box", 600, 300, -6000);

        // The door spans 250 to 350 on both axes, so (310, 280) enters it.
        MoveTo(310, 280);
        Assert.Equal(new[] { "door enter" }, m_events);
        Assert.Equal(new[] { "door down", "door up", "door click" }, Click(290, 320));

        m_events.Clear();
        Button(true);
        MoveTo(600, 300);
        Button(false);
        // The release over box gives box its up, but no click, because the press began on door.
        Assert.Equal(new[] { "door down", "door leave", "box enter", "box up" }, m_events);

        box.Freeze();       // as App freezes everything while the window is away
        Assert.Empty(Click(600, 300));
        box.UnFreeze();
        Assert.Equal(new[] { "box down", "box up", "box click" }, Click(600, 300));
    }

    [Fact]
    public void AZoneThatIgnoresTheMouseOrIsHiddenIsPassedOver()
    {
        // A parent without a collider, used only to show that hiding it also hides its child.
        ActiveZone panel = new GameObject("panel").AddComponent<ActiveZone>();
        Zone("back", 300, 300, -6000);
        ActiveZone front = Zone("front", 300, 300, -6100, panel.transform);

        front.ignoreMouse = true;
        Assert.Contains("back click", Click(300, 300));
        front.ignoreMouse = false;
        front.Hide();
        Assert.Contains("back click", Click(300, 300));
        front.Show();
        Assert.Contains("front click", Click(300, 300));
        panel.Hide();
        Assert.Contains("back click", Click(300, 300));
        panel.Show();
        Assert.Contains("front click", Click(300, 300));
    }

    [Fact]
    public void TheNearerOfTwoOverlappingZonesGetsTheClick()
    {
        ActiveZone first = Zone("first", 300, 300, -6000);
        // The two zones overlap from 270 to 350; second is nearer at -6100.
        Zone("second", 320, 300, -6100);
        Assert.Equal(new[] { "second down", "second up", "second click" }, Click(300, 300));

        // Moving first to -6200 makes it the nearer one.
        first.z = -6200;
        Assert.Equal(new[] { "first down", "first up", "first click" }, Click(300, 300));
    }
}
