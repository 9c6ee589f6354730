using System;

/// <summary>
/// Tuning values the game reads from the server's settings, each a plain default here.
/// </summary>
public class RemoteVariables
{
    #region Game

    private const string DEFAULT_DATA_PATH = "http://127.0.0.1:8780/";

    /// <summary>
    /// Base URL of the game server, from the GAME_SERVER_URL setting; it always ends with '/'.
    /// </summary>
    public static string DataPath
    {
        get
        {
            string path = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(path))
            {
                path = DEFAULT_DATA_PATH;
            }
            if (!path.EndsWith("/"))
            {
                path += "/";
            }
            return path;
        }
    }

    /// <summary>
    /// The level data on the server is one version ahead of the default a fresh install starts
    /// from, so a level's files are fetched once and then kept until the version moves on.
    /// "0.0" would turn the check off.
    /// </summary>
    public static string DataVersion = "1.1";
    public static string DefaultDataVersion = "1.0";
    /// <summary>
    /// Same for the language file: a fresh install updates it once.
    /// </summary>
    public static string LanguageVersion = "1.1";
    public static string DefaultLanguageVersion = "1.0";

    public static int ContinueDiamons = 10;
    public static int MaxContinues = 3;
    /// <summary>
    /// How many levels the catalogue offers; level ids run from 0 to MaxLevel - 1.
    /// </summary>
    public static int MaxLevel = 3;
    public static int MaxLive = 25;
    public static int LiveRecoveryMinutes = 10;

    #endregion Game
}
