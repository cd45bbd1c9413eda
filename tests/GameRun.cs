using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

// Starts the game the way a user does: the player program in its own process, fed commands on standard input.
public static class GameRun
{
    public static string NewSaveFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
        Directory.CreateDirectory(path);
        return path;
    }

    // Play from the main menu, in the mode Regular: the profile's last level starts
    public static readonly string[] Continue = { "click m_back", "wait 7", "click m_playButton", "click m_checkBoxRegular", "click m_buttonOK", "wait 3" };

    // a save folder whose profile "bob" was last at the level, with the states (elements of the profile file) that
    // the levels before it leave
    public static string SavedGameAt(string level, string states)
    {
        string save = NewSaveFolder();
        Play(save, BootTests.FirstStart);
        string file = Path.Combine(save, "profiles", "bob.xml");
        // The lastLevel value is replaced whatever it held after the first start.
        string profile = Regex.Replace(File.ReadAllText(file), "lastLevel=\"[^\"]*\"", "lastLevel=\"" + level + "\"");
        // This depends on the profile holding an empty "<states />" element; otherwise the states
        // are not added.
        File.WriteAllText(file, profile.Replace("<states />", "<states>" + states + "</states>"));
        return save;
    }

    // what the player printed for the whole run
    public static string Play(string saveFolder, params string[] commands)
    {
        // The paths are quoted so a folder with spaces stays one argument.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "player.dll") + "\" --save \"" + saveFolder + "\"")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        using (Process player = Process.Start(start))
        {
            foreach (string command in commands)
            {
                player.StandardInput.WriteLine(command);
            }
            // Closing input ends the commands, and the player has to exit at the end of input or
            // ReadToEnd never returns.
            player.StandardInput.Close();
            // The whole output is read before WaitForExit; waiting first can block once the output
            // pipe's buffer fills.
            string output = player.StandardOutput.ReadToEnd();
            player.WaitForExit();
            return output;
        }
    }

    // the screen stack the player printed at the start and after each command, in order
    public static List<string> Stacks(string output)
    {
        // 7 is the length of "stack: ".
        return output.Split('\n').Where(line => line.StartsWith("stack: ")).Select(line => line.Substring(7)).ToList();
    }

    // what the player printed after the last command
    public static string Last(string output)
    {
        // The +1 keeps the "> " prompt; with no prompt, LastIndexOf gives -1, and the whole output
        // is returned.
        return output.Substring(output.LastIndexOf("\n> ", StringComparison.Ordinal) + 1);
    }
}
