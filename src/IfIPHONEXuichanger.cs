/*
 * Holds inspector-set flags and a camera reference, with no behavior of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class IfIPHONEXuichanger : MonoBehaviour {

	public bool ship;
	public bool buttons;
	public GameObject mainCamera;
   
}
