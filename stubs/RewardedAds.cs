// Stand-in for the rewarded video ads service: the video "plays" and finishes, rewarded, on the next frame.
using System;

public static class RewardedAds
{
    public static void Show(string placement, Action<bool> onFinished)
    {
        UnityEngine.Debug.Log("RewardedAds showing " + placement);
        UnityEngine.EngineHost.Later(() =>
        {
            UnityEngine.Debug.Log("RewardedAds finished " + placement + ", rewarded");
            if (onFinished != null)
                onFinished(true);
        });
    }
}
