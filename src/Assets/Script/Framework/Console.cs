using System;
using System.Collections.Generic;
using UnityEngine;

// The cheat console: commands registered by name, run from a typed line ("name arg1 arg2 ...");
// a command gets the words of the line (its name first) and returns what to print.
public static class Console
{
    private static Dictionary<string, Func<string[], string>> s_commands = new Dictionary<string, Func<string[], string>>();
    private static bool s_visible = false;

    public static bool visible
    {
        get { return s_visible; }
    }

    public static void Show()
    {
        s_visible = true;
    }

    public static void RegisterCommand(string name, Func<string[], string> command)
    {
        s_commands[name.ToLower()] = command;
    }

    public static void LOG(string text)
    {
        Debug.Log(text);
    }

    // runs the line's command and prints its answer
    public static string Execute(string line)
    {
        string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return string.Empty;
        }
        Func<string[], string> command;
        string answer = s_commands.TryGetValue(words[0].ToLower(), out command)
            ? command(words)
            : "unknown command " + words[0];
        if (!string.IsNullOrEmpty(answer))
        {
            LOG(answer);
        }
        return answer;
    }
}
