using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

// Starts the game the way a user does: the player program in its own process, fed commands on standard input.
public static class GameRun
{
    public static string NewSaveFolder()
    {
        string path = Path.Combine(Path.GetTempPath(), "game-tests-" + Path.GetRandomFileName());
        Directory.CreateDirectory(path);
        return path;
    }

    // what the player printed for the whole run
    public static string Play(string saveFolder, params string[] commands)
    {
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
            player.StandardInput.Close();
            string output = player.StandardOutput.ReadToEnd();
            player.WaitForExit();
            return output;
        }
    }

    // the screen stack the player printed at the start and after each command, in order
    public static List<string> Stacks(string output)
    {
        return output.Split('\n').Where(line => line.StartsWith("stack: ")).Select(line => line.Substring(7)).ToList();
    }

    // what the player printed after the last command
    public static string Last(string output)
    {
        return output.Substring(output.LastIndexOf("\n> ", StringComparison.Ordinal) + 1);
    }
}
