// Stand-in for the phone's Java player (com.unity3d.player.UnityPlayer) and its activity: the assets, and the activities started (recorded).
using System.Collections.Generic;
using UnityEngine;

namespace JavaStandIns
{
    [UnityEngine.AndroidJavaStandIn("com.unity3d.player.UnityPlayer")]
    public class UnityPlayer
    {
        public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();
    }

    [UnityEngine.AndroidJavaStandIn("com.unity3d.player.UnityPlayerActivity")]
    public class UnityPlayerActivity
    {
        /// <summary>Every intent handed to startActivity, in order (for a test to read).</summary>
        public static readonly List<Intent> StartedIntents = new List<Intent>();

        readonly AssetManager assets = new AssetManager();

        public AssetManager getAssets()
        {
            return assets;
        }

        public void startActivity(Intent intent)
        {
            StartedIntents.Add(intent);
            Debug.Log("Activity started: " + intent);
        }
    }
}
