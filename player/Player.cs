// Does the engine's part of a run of the game, and no more: creates the first scene's object (a GameObject
// carrying Camera and App, as the game's first Unity scene holds), runs frames, feeds mouse and keyboard from
// typed commands, and prints what the game shows. Commands, one a line (standard input or a file):
//   click <name> | click <x> <y>   a left click on a visible clickable object, or at a point of the 1920x1080 view
//   rclick <name> | rclick <x> <y> the same with the right button
//   key <KeyCode>                  a key pressed and released (Escape, Return, Space, A...)
//   type <text>                    letters, digits and spaces typed one by one
//   wait <seconds>                 frames run for that long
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
    public const float FRAME = 1f / 30f;

    private int m_logShown = 0;

    public Player(string saveFolder)
    {
        EngineHost.Reset(null, saveFolder);
        GameObject first = new GameObject("Main Camera");
        first.AddComponent<Camera>();
        first.AddComponent<App>();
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
        return new Vector2(viewPoint.x * UnityEngine.Screen.width / App.ScreenWidth, viewPoint.y * UnityEngine.Screen.height / App.ScreenHeight);
    }

    public void ClickAt(Vector2 viewPoint, int button = 0)
    {
        EngineHost.SetMouse(ToScreen(viewPoint));
        EngineHost.Step(FRAME);
        EngineHost.MouseButton(button, true);
        EngineHost.Step(FRAME);
        EngineHost.MouseButton(button, false);
        Wait(0.5f);
    }

    public bool Click(string name, int button = 0)
    {
        MouseResponder target = Clickables().FirstOrDefault(r => r.name == name);
        if (target == null)
        {
            return false;
        }
        ClickAt(target.collider.bounds.center, button);
        return true;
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
            KeyCode key = char.IsLetter(c) ? KeyCode.A + (c - 'A') : char.IsDigit(c) ? KeyCode.Alpha0 + (c - '0') : KeyCode.Space;
            EngineHost.Key(key, true);
            EngineHost.Step(FRAME);
            EngineHost.Key(key, false);
            EngineHost.Step(FRAME);
        }
    }

    public void Quit()
    {
        Application.Quit();
        quit = EngineHost.Quit();
    }

    // what App's picking can reach: live responders with a collider that is on, on the top screen or on no
    // screen (panels), nearest first
    public List<MouseResponder> Clickables()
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
        return list.OrderBy(r => r.collider.bounds.center.z).ToList();
    }

    private static Screen OwnerScreen(Transform t)
    {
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
            Vector3 c = r.collider.bounds.center;
            string shown = string.Join(" | ", r.GetComponentsInChildren<TextMesh>().Where(t => t.renderer == null || t.renderer.enabled).Select(t => t.text).Where(t => !string.IsNullOrEmpty(t)));
            text.AppendLine(string.Format("  {0} @ {1:0} {2:0}{3}", r.name, c.x, c.y, shown.Length > 0 ? " \"" + shown + "\"" : string.Empty));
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
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string said = string.Empty;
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
                if (words.Length == 3 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y))
                    ClickAt(new Vector2(x, y), button);
                else if (words.Length < 2 || !Click(string.Join(" ", words.Skip(1)), button))
                    said = "no clickable object named '" + string.Join(" ", words.Skip(1)) + "'\n";
                break;
            case "key":
                KeyCode key;
                if (words.Length > 1 && Enum.TryParse(words[1], true, out key)) Key(key);
                else said = "no such key\n";
                break;
            case "type":
                Type(line.Trim().Substring(4).Trim());
                break;
            case "wait":
                Wait(words.Length > 1 && float.TryParse(words[1], out x) ? x : 1f);
                break;
            case "show":
                break;
            case "quit":
                Quit();
                return NewLog() + (quit ? "quit\n" : "quit cancelled\n");
            default:
                said = "commands: click <name>|<x> <y>, rclick, key <KeyCode>, type <text>, wait <seconds>, show, quit\n";
                break;
        }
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
