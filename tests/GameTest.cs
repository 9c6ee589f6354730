// Shared fixture of the tests of issues 4-6: each test gets a fresh save folder, deleted after it,
// and the game-server stand-in on a test port; the game is driven through the example's Host.
using System;
using System.IO;
using UnityEngine.UI;

public abstract class GameTest : IDisposable
{
    protected const string Top = "Home/HomeUI/0.TopUI/";
    protected const string Levels = "Home/LevelUI/Map/LevelList/AllLevel/Level_";
    protected const string Settings = "Popups/Setting/Window/2.ScrollObj/Viewport/Content/";
    protected const string Shop = "Popups/PurchaseShop/Window/2.ScrollShop/Viewport/Content/";
    protected const string Gift = "Popups/DailyGift/Window/";

    protected readonly string Save = Directory.CreateTempSubdirectory("gametest").FullName;

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:8795/");
        Environment.SetEnvironmentVariable("GAME_SAVE_PATH", Save);
    }

    public void Dispose()
    {
        Directory.Delete(Save, true);
    }

    /// <summary>Starts the game on the test's save folder and closes the daily gift popup if it opened.</summary>
    protected static void StartToHome()
    {
        Host.Start();
        Do("click " + Gift + "0.BtnClose", "wait 0.5");
    }

    protected static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Host.Do(command);
    }

    protected static string TextOf(string path)
    {
        return Host.Find(path).GetComponent<Text>().text;
    }

    protected static bool Shown(string path)
    {
        return Host.Find(path).activeInHierarchy;
    }

    /// <summary>A file of the save folder or of the server's folder.</summary>
    protected string Saved(string relative)
    {
        return Path.Combine(Save, relative);
    }

    protected static string Served(string relative)
    {
        return Path.Combine(UnityEngine.EngineHost.ProjectRoot, "stubs", "server", relative);
    }
}
