using UnityEngine;

/// <summary>
/// The upgrade trees of the seven turrets, as the upgrade window shows them: for turret type n the
/// top line holds upgrades n1 to n4 and the bottom line n5 to n8 (n5 follows the base turret).
/// Filled in the scene (ids, prices, ranks, sprites).
/// </summary>
public class UpgradeData : MonoBehaviour {

	// machinegun (type 1) upgrades 11-14
	public BaseUpgrade[] machinegunTop;
	// machinegun (type 1) upgrades 15-18
	public BaseUpgrade[] machinegunDown;
	// generator (type 2) upgrades 21-24
	public BaseUpgrade[] generatorTop;
	// generator (type 2) upgrades 25-28
	public BaseUpgrade[] generatorDown;
	// rocket (type 3) upgrades 31-34
	public BaseUpgrade[] rocketTop;
	// rocket (type 3) upgrades 35-38
	public BaseUpgrade[] rocketDown;
	// anti-air (type 4) upgrades 41-44
	public BaseUpgrade[] antiAirTop;
	// anti-air (type 4) upgrades 45-48
	public BaseUpgrade[] antiAirDown;
	// slower (type 5) upgrades 51-54
	public BaseUpgrade[] slowerTop;
	// slower (type 5) upgrades 55-58
	public BaseUpgrade[] slowertDown;
	// electro (type 6) upgrades 61-64
	public BaseUpgrade[] energoTop;
	// electro (type 6) upgrades 65-68
	public BaseUpgrade[] energoDown;
	// psycho (type 7) upgrades 71-74
	public BaseUpgrade[] psychoTop;
	// psycho (type 7) upgrades 75-78
	public BaseUpgrade[] psychoDown;
	// the base turret of each upgrade window 1-7 (ids 10-70); index 0 unused
	public BaseUpgrade[] baseTurrets;
}
