// Does the engine's part of a run of the game, and no more: creates the first scene's object (a GameObject
// carrying Camera and App, as the game's first Unity scene holds), runs frames, feeds mouse and keyboard from
// typed commands, and prints what the game shows. Commands, one a line (standard input or a file):
//   click <name> | click <x> <y>   a left click on a visible clickable object, or at a point of the 1920x1080 view
//   rclick <name> | rclick <x> <y> the same with the right button
//   drag <name>|<x> <y> <name>|<x> <y> [...]  pressed on the first, moved to each next one over a few frames while held,
//                                  released on the last
//   key <KeyCode>                  a key pressed and released (Escape, Return, Space, A...)
//   type <text>                    letters, digits and spaces typed one by one
//   wait <seconds>                 frames run for that long
//   focus on|off                   the game's window gains or loses the focus
//   show                           the screen printed again
//   quit                           the game is closed as the window's close button would
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class Player
{
    /// <summary>
    /// One simulated frame: 30 a second, so Wait(1f) runs about 30 steps.
    /// </summary>
    public const float FRAME = 1f / 30f;

    private int m_logShown = 0;

    public Player(string saveFolder)
    {
        // The host is reset before the first object exists, so the camera and App are all that the
        // first frames hold.
        EngineHost.Reset(null, saveFolder);
        GameObject first = new GameObject("Main Camera");
        first.AddComponent<Camera>();
        first.AddComponent<App>();
        // A second of frames lets App start its first screen before the first Show prints it.
        Wait(1f);
    }

    public bool quit { get; private set; }

    public void Wait(float seconds)
    {
        EngineHost.Run(seconds, FRAME);
    }

    // a view point (1920x1080, as the game's objects stand) to the screen pixels that Input reports
    private static Vector2 ToScreen(Vector2 viewPoint)
    {
        // The view is scaled to the real screen: with a 960x540 screen, view point (1920, 1080)
        // becomes (960, 540).
        return new Vector2(viewPoint.x * UnityEngine.Screen.width / App.ScreenWidth, viewPoint.y * UnityEngine.Screen.height / App.ScreenHeight);
    }

    public void ClickAt(Vector2 viewPoint, int button = 0)
    {
        EngineHost.SetMouse(ToScreen(viewPoint));
        // A frame runs with the pointer already at the point before the button goes down, so the
        // press lands where the pointer rests.
        EngineHost.Step(FRAME);
        EngineHost.MouseButton(button, true);
        EngineHost.Step(FRAME);
        EngineHost.MouseButton(button, false);
        // Half a second of frames lets what the click started run before the screen is read.
        Wait(0.5f);
    }

    public bool Click(string name, int button = 0)
    {
        // Clickables is nearest first, so among objects of the same name the nearest is clicked.
        MouseResponder target = Clickables().FirstOrDefault(r => r.name == name);
        if (target == null)
        {
            return false;
        }
        ClickAt(ClickPoint(target), button);
        return true;
    }

    // a press on the first point, a move in steps to each next one while the button is held, a release on the last
    public void Drag(params Vector2[] points)
    {
        // points must hold at least one point; Do passes two or more.
        EngineHost.SetMouse(ToScreen(points[0]));
        EngineHost.Step(FRAME);
        EngineHost.MouseButton(0, true);
        EngineHost.Step(FRAME);
        // Each leg is cut into 8 one-frame moves: from (0, 0) to (800, 0) the pointer goes 100
        // view units a frame.
        const int STEPS = 8;
        for (int p = 1; p < points.Length; ++p)
        {
            for (int i = 1; i <= STEPS; ++i)
            {
                EngineHost.SetMouse(ToScreen(Vector2.Lerp(points[p - 1], points[p], (float)i / STEPS)));
                EngineHost.Step(FRAME);
            }
        }
        EngineHost.MouseButton(0, false);
        EngineHost.Step(FRAME);
        Wait(0.5f);
    }

    // a point of the view named by "<x> <y>" or by a visible clickable object's name (else any live object's), taken
    // from the front of the words
    private static bool TakePoint(List<string> words, out Vector2 point)
    {
        float x, y;
        point = Vector2.zero;
        // Two numbers at the front are always taken as a point, before any name.
        if (words.Count >= 2 && float.TryParse(words[0], out x) && float.TryParse(words[1], out y))
        {
            point = new Vector2(x, y);
            words.RemoveRange(0, 2);
            return true;
        }
        if (words.Count == 0)
        {
            return false;
        }
        string name = words[0];
        words.RemoveAt(0);
        MouseResponder target = Clickables().FirstOrDefault(r => r.name == name);
        if (target != null)
        {
            point = ClickPoint(target);
            return true;
        }
        // A drop target need not be clickable, so any active object of that name is taken, at its
        // collider's centre or else its position.
        GameObject go = EngineHost.AllObjects().FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        if (go == null)
        {
            return false;
        }
        point = go.collider != null ? go.collider.bounds.center : go.transform.position;
        return true;
    }

    // a point of its box in the view that no nearer object covers (App takes the nearest), else its middle
    public static Vector2 ClickPoint(MouseResponder r)
    {
        Bounds b = r.collider.bounds;
        // The box is clipped to the view, so spots are sought only where a click can land.
        float left = Mathf.Max(b.min.x, 0f), right = Mathf.Min(b.max.x, App.ScreenWidth);
        float bottom = Mathf.Max(b.min.y, 0f), top = Mathf.Min(b.max.y, App.ScreenHeight);
        // Only colliders strictly nearer (smaller z) that App could also pick count as covering.
        List<Collider> nearer = EngineHost.AllObjects().Select(go => go.collider).Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy
            && c.GetComponent<MouseResponder>() != null && !c.GetComponent<MouseResponder>().ignoreMouse && c.transform.position.z < r.transform.position.z).ToList();
        // the middle first, then the cells of a 5x5 grid over the box
        List<Vector2> spots = new List<Vector2> { new Vector2((left + right) / 2, (bottom + top) / 2) };
        for (int i = 0; i < 25; ++i)
        {
            // Cell centres sit at tenths 1, 3, 5, 7 and 9: a box from 0 to 100 gives x 10, 30, 50,
            // 70 and 90.
            spots.Add(new Vector2(left + (right - left) * (i % 5 * 2 + 1) / 10, bottom + (top - bottom) * (i / 5 * 2 + 1) / 10));
        }
        foreach (Vector2 p in spots)
        {
            if (left < right && bottom < top && !nearer.Any(c => c.bounds.min.x <= p.x && p.x <= c.bounds.max.x && c.bounds.min.y <= p.y && p.y <= c.bounds.max.y))
            {
                return p;
            }
        }
        // Fully covered or wholly off the view: the unclipped centre, which may hit a nearer
        // object.
        return b.center;
    }

    public void Key(KeyCode key)
    {
        EngineHost.Key(key, true);
        EngineHost.Step(FRAME);
        EngineHost.Key(key, false);
        Wait(0.5f);
    }

    public void Type(string text)
    {
        foreach (char c in text.ToUpperInvariant())
        {
            // Upper-cased first so KeyCode.A plus an offset from 'A' works; any character that is
            // neither letter nor digit types as Space.
            KeyCode key = char.IsLetter(c) ? KeyCode.A + (c - 'A') : char.IsDigit(c) ? KeyCode.Alpha0 + (c - '0') : KeyCode.Space;
            EngineHost.Key(key, true);
            EngineHost.Step(FRAME);
            EngineHost.Key(key, false);
            // A frame after each release keeps two equal letters from running into one press.
            EngineHost.Step(FRAME);
        }
    }

    public void Quit()
    {
        Application.Quit();
        // The game may cancel the close, leaving quit false.
        quit = EngineHost.Quit();
    }

    // what App's picking can reach: live responders with a collider that is on, on the top screen or on no
    // screen (panels), nearest first
    public static List<MouseResponder> Clickables()
    {
        List<MouseResponder> list = new List<MouseResponder>();
        Screen top = App.screenStack.Top();
        foreach (GameObject go in EngineHost.AllObjects())
        {
            MouseResponder responder = go.GetComponent<MouseResponder>();
            if (responder != null && go.activeInHierarchy && !responder.ignoreMouse && go.collider != null && go.collider.enabled)
            {
                Screen owner = OwnerScreen(go.transform);
                if (owner == null || owner == top)
                {
                    list.Add(responder);
                }
            }
        }
        // Smaller z is nearer the camera, so the nearest comes first, as App picks.
        return list.OrderBy(r => r.collider.bounds.center.z).ToList();
    }

    private static Screen OwnerScreen(Transform t)
    {
        // The nearest Screen up the parents owns the object; none means a panel shown over every
        // screen.
        for (; t != null; t = t.parent)
        {
            Screen screen = t.GetComponent<Screen>();
            if (screen != null)
            {
                return screen;
            }
        }
        return null;
    }

    public string NewLog()
    {
        StringBuilder text = new StringBuilder();
        // m_logShown carries on between calls, so each log line is printed once.
        for (; m_logShown < EngineHost.log.Count; ++m_logShown)
        {
            text.AppendLine("log " + EngineHost.log[m_logShown]);
        }
        return text.ToString();
    }

    public string Show()
    {
        StringBuilder text = new StringBuilder();
        text.AppendLine("scenes: " + string.Join(" ", EngineHost.loadedScenes));
        text.AppendLine("stack: " + string.Join(" > ", App.screenStack.screens.Select(s => s.name)));
        foreach (MouseResponder r in Clickables())
        {
            Vector2 c = ClickPoint(r);
            string shown = string.Join(" | ", r.GetComponentsInChildren<TextMesh>().Where(t => t.renderer == null || t.renderer.enabled).Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)));
            // a slot of the inventory shows the icon of its tool
            InventorySlot slot = r as InventorySlot;
            // The icon is listed only while it hangs under the slot; an icon taken out of its slot
            // is not shown there.
            string icon = slot != null && slot.toolIcon != null && slot.toolIcon.transform.IsChildOf(slot.transform) ? " [" + slot.toolIcon.name + "]" : string.Empty;
            text.AppendLine(string.Format("  {0} @ {1:0} {2:0}{3}{4}", r.name, c.x, c.y, shown.Length > 0 ? " \"" + shown + "\"" : string.Empty, icon));
        }
        InventoryPanel inventory = InventoryPanel.instance;
        if (inventory != null && inventory.activeToolIcon != null)
        {
            text.AppendLine("  in hand: " + inventory.activeToolIcon.name);
        }
        Screen top = App.screenStack.Top();
        foreach (GameObject go in EngineHost.AllObjects())
        {
            TextMesh t = go.GetComponent<TextMesh>();
            Screen owner = OwnerScreen(go.transform);
            if (t != null && go.activeInHierarchy && !string.IsNullOrEmpty(t.text) && (t.renderer == null || t.renderer.enabled) && (owner == null || owner == top))
            {
                text.AppendLine(string.Format("  text {0}: \"{1}\"", go.name, t.text));
            }
        }
        return text.ToString();
    }

    // runs one command and returns what the game shows after it
    public string Do(string line)
    {
        // Split on spaces only; a tab stays inside a word.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string said = string.Empty;
        // Blank lines and lines starting with # print nothing.
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return string.Empty;
        }
        float x, y;
        switch (words[0])
        {
            case "click":
            case "rclick":
                int button = words[0] == "click" ? 0 : 1;
                // Exactly two numbers make a point; otherwise the rest of the line, joined by
                // single spaces, is an object name.
                if (words.Length == 3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y))
                    ClickAt(new Vector2(x, y), button);
                else if (words.Length < 2 || !Click(string.Join(" ", words.Skip(1)), button))
                    said = "no clickable object named '" + string.Join(" ", words.Skip(1)) + "'\n";
                break;
            case "drag":
                List<string> rest = words.Skip(1).ToList();
                List<Vector2> points = new List<Vector2>();
                Vector2 point;
                bool found = true;
                while (found && rest.Count > 0 && (found = TakePoint(rest, out point))) points.Add(point);
                if (found && points.Count >= 2) Drag(points.ToArray());
                else said = "drag <name>|<x> <y> <name>|<x> <y> [...]: no such object or point\n";
                break;
            case "key":
                KeyCode key;
                if (words.Length > 1 && Enum.TryParse(words[1], true, out key)) Key(key);
                else said = "no such key\n";
                break;
            case "type":
                // Substring(4) drops the word "type"; inner spacing of the text is kept.
                Type(line.Trim().Substring(4).Trim());
                break;
            case "wait":
                // A missing or unreadable number waits one second.
                Wait(words.Length > 1 && float.TryParse(words[1], out x) ? x : 1f);
                break;
            case "focus":
                if (words.Length > 1 && (words[1] == "on" || words[1] == "off"))
                {
                    EngineHost.Focus(words[1] == "on");
                    Wait(0.5f);
                }
                else said = "focus on|off\n";
                break;
            case "show":
                break;
            case "quit":
                Quit();
                return NewLog() + (quit ? "quit\n" : "quit cancelled\n");
            default:
                said = "commands: click <name>|<x> <y>, rclick, drag <name>|<x> <y> <name>|<x> <y>, key <KeyCode>, type <text>, wait <seconds>, focus on|off, show, quit\n";
                break;
        }
        // The game may ask to close during any command; that goes the same way as a quit command,
        // and no screen is printed.
        if (EngineHost.quitRequested)
        {
            Quit();
            return NewLog() + said + (quit ? "quit\n" : "quit cancelled\n");
        }
        return NewLog() + said + Show();
    }

    public static int Main(string[] args)
    {
        string save = "saves";
        TextReader input = System.Console.In;
        for (int i = 0; i < args.Length; ++i)
        {
            // Any other argument is read as a command file; the last one given wins.
            if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
            else input = new StreamReader(args[i]);
        }
        Player player = new Player(Path.GetFullPath(save));
        System.Console.Write(player.NewLog() + player.Show());
        string line;
        while (!player.quit && (line = input.ReadLine()) != null)
        {
            System.Console.WriteLine("> " + line);
            System.Console.Write(player.Do(line));
        }
        return 0;
    }
}
