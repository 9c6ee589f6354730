// Stand-in for the Tapstream SDK (install attribution service): Create records the session.
using System.Collections.Generic;

public class Tapstream
{
    public class Config
    {
    }

    /// <summary>The account name of every session created, in order.</summary>
    public static readonly List<string> Sessions = new List<string>();

    public static void Create(string accountName, string developerSecret, Config config)
    {
        Sessions.Add(accountName);
        UnityEngine.Debug.Log("Tapstream session started for " + accountName);
    }
}
