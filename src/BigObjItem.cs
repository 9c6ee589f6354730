using UnityEngine;

/// <summary>
/// Holds no behaviour; empty Start and Update still get called each frame.
/// </summary>
public class BigObjItem : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
