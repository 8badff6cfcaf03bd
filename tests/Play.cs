using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Starts the game the way a user does: the Player process, typed commands on its standard input,
/// a fresh save folder unless one is handed in. Returns everything it printed.
/// </summary>
public static class Play
{
    public static string NewSaveFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "sokoban-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Run(string commands, string saveFolder = null, string scene = null, string language = "en_US.UTF-8")
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
        if (scene != null)
        {
            info.ArgumentList.Add(scene);
        }
        info.Environment["PERSISTENT_DATA_PATH"] = saveFolder ?? NewSaveFolder();
        info.Environment["LANG"] = language;
        info.Environment.Remove("LC_ALL");
        info.Environment.Remove("XASSETS_MODE");
        using var process = Process.Start(info);
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEndAsync();
        process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
        process.StandardInput.Close();
        if (!process.WaitForExit(120000))
        {
            process.Kill(true);
            throw new TimeoutException("The Player did not quit:\n" + output.Result);
        }
        return output.Result + error.Result;
    }

    /// <summary>The PlayerPrefs that a run left in its save folder.</summary>
    public static string Prefs(string saveFolder)
    {
        return File.ReadAllText(Path.Combine(saveFolder, "PlayerPrefs.json"));
    }
}
