using System;
using System.IO;
using UnityEngine;

// Each test starts the engine anew, with persistentDataPath in an empty temporary folder.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A fresh GUID per test instance, so no two tests share a save folder or see each other's
    /// GameData.
    /// </summary>
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "raytest-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // The reset comes first, so nothing left from an earlier test is running when this one
        // sets its path.
        UnityHost.Reset();
        Directory.CreateDirectory(Path.Combine(folder, "files"));
        UnityHost.PersistentDataPath = Path.Combine(folder, "files");
    }

    // Boots the example's scene 0 and runs commands; the status line of the last one is returned.
    protected static string Play(params string[] commands)
    {
        // The game boots only on the first Play of a test; later calls continue the same run, so
        // the steps of one test build on each other.
        if (GameManager._instance == null) Player.Boot();
        string status = Player.Status();
        foreach (string command in commands)
        {
            status = Player.Run(command);
            // The example reports a bad command as a line; in a test it stays a failure.
            if (status != null && status.StartsWith("error: ")) throw new InvalidOperationException(command + " -> " + status);
        }
        return status;
    }

    // The title, the curtain, game mode, level button n and Play; returns once the level's black mask is gone.
    protected static string EnterLevel(int n)
    {
        return Play("wait 17", "click UI/Curtain/Left", "wait 3", "click UI/Level/Level_" + n, "wait 1", "click UI/Play", "wait 13");
    }

    // GameData as a returning player has it, written before the game starts.
    protected static void ReturningPlayer(int unlockedLevel)
    {
        File.WriteAllText(UnityHost.PersistentDataPath + "/GameData",
            "<GameData><Sounds Volume=\"1\" /><GameProgress UnlockedLevel=\"" + unlockedLevel + "\" /></GameData>");
    }

    protected static T Get<T>(string path) where T : Component
    {
        return Player.Find(path).GetComponent<T>();
    }

    public void Dispose()
    {
        UnityHost.Reset();
        // Recursive, so GameData and anything else the game wrote go with the folder.
        Directory.Delete(folder, true);
    }
}
