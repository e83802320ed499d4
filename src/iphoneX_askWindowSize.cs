using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
 
/// <summary>
///  Provides support for Aspect ratios that fix with device iPhoneX
/// </summary>
public class iphoneX_askWindowSize : MonoBehaviour
{
    /// <summary>
    /// Always true and the branch is empty, so Start has no effect.
    /// </summary>
    bool deviceIsIphoneX = true;

    // Use this for initialization
    void Start()
    {
        if (deviceIsIphoneX)
        {
        }
    }
 

}
