using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The screen stack under every menu, dialog and location, and the name dialog of the first start.
public class ScreenTests
{
    private readonly List<string> m_events = new List<string>();

    public ScreenTests()
    {
        // Each test gets a new save folder.
        EngineHost.Reset(null, Path.Combine(Path.GetTempPath(), "flows-screens-" + Path.GetRandomFileName()));
    }

    private T Make<T>(string name) where T : Screen
    {
        T screen = new GameObject(name).AddComponent<T>();
        screen.onBecameTop += () => m_events.Add(name + " top");
        screen.onResignTop += () => m_events.Add(name + " resigns");
        return screen;
    }

    [Fact]
    public void APushedScreenIsTopInFrontOfTheOnesBelowWhichAreFrozenAndBehindItUntilItLeaves()
    {
        ScreenStack stack = new ScreenStack();
        Screen room = Make<Screen>("room");
        Scene zoom = Make<Scene>("zoom");
        Screen menu = Make<Screen>("menu");
        stack.Push(room);
        stack.Push(zoom);
        stack.Push(menu);
        Assert.Same(menu, stack.Top());
        // Every screen under the top is frozen, not just the one directly below.
        Assert.True(room.frozen && zoom.frozen && !menu.frozen);
        Assert.Equal(0f, zoom.z);                      // a close-up keeps its scene's depths: its room goes back behind it
        // The room is pushed back at least one DEPTH_STEP behind the close-up.
        Assert.True(room.z >= zoom.z + ScreenStack.DEPTH_STEP);
        Assert.True(menu.z < -5500);                   // a menu: in front of the in-game and inventory panels

        // Popping a screen that is not the top raises no top or resign events.
        stack.Pop(zoom);                               // one under the top leaves: the top stays as it is
        Assert.Same(menu, stack.Top());
        Assert.True(room.frozen);
        Assert.Equal(0f, room.z);                      // and the room is at its own depth again
        // There is no Pop here, so the stack itself must notice that its top was destroyed.
        Object.DestroyImmediate(menu.gameObject);      // the top destroyed (a level loaded over it): the one below is top again
        Assert.Same(room, stack.Top());
        Assert.False(room.frozen);
        // The list must be exactly this: each push makes the one below resign, and the destroyed
        // menu adds nothing.
        Assert.Equal(new[] { "room resigns", "zoom resigns", "room top" }, m_events);
    }

    [Fact]
    public void TheNameDialogTakesNoBlankNameAndHasNoCancelWhenANameIsNeeded()
    {
        GameObject first = new GameObject("app");      // the game started, as its first scene holds it
        first.AddComponent<Camera>();
        first.AddComponent<App>();
        EngineHost.Run(1f);                            // up to the loading screen
        List<string> answers = new List<string>();
        // answers gets the result each time the dialog closes with OK.
        RequestDialog<string>.DoShow("newProfile", dialog => answers.Add(dialog.result), null, true);
        EngineHost.Step();
        GameObject dialog = GameObject.Find("newProfile");
        Button ok = dialog.transform.Find("m_buttonOK").GetComponent<Button>();
        Assert.False(dialog.transform.Find("m_buttonCancel").GetComponent<Button>().visible);

        // Space alone is blank once trimmed, so OK must not close the dialog.
        EngineHost.Key(KeyCode.Space, true);
        EngineHost.Step();
        ok.LeftMouseClick(Vector2.zero);
        Assert.Empty(answers);

        EngineHost.Key(KeyCode.Space, false);
        EngineHost.Key(KeyCode.A, true);
        EngineHost.Step();
        ok.LeftMouseClick(Vector2.zero);
        // The second click comes after the dialog has closed and must not answer again.
        ok.LeftMouseClick(Vector2.zero);
        Assert.Equal(new[] { "a" }, answers);      // trimmed, and once however often OK is clicked
    }
}
