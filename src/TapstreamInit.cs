/*
 * On Start, creates a Tapstream session using the account name and SDK key set on this component.
 */
using UnityEngine;

public class TapstreamInit : MonoBehaviour
{
    public string accountName = "sample-account";
    public string sdkKey = "YOUR_TAPSTREAM_SDK_KEY";

    // Use this for initialization
    void Start ()
    {
        Tapstream.Config conf = new Tapstream.Config();
        Tapstream.Create(accountName, sdkKey, conf);
    }
}
