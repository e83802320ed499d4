using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
 
/// <summary>
///  Provides support for Aspect ratios that fix with device iPhoneX
/// </summary>
public class iphonex_mainmenu : MonoBehaviour
{
 
    /// <summary>
    /// Serialized flags only; no behaviour in this class.
    /// </summary>
    public bool isRing;
    
    public bool mainMenu;
    public bool isBalance;
 
}
