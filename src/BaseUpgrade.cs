using System;
using UnityEngine;

/// <summary>
/// A turret or one of its upgrades in the upgrade window: turretID is n*10 for the base turret of
/// type n and n*10+1 to n*10+8 for its upgrades.
/// </summary>
[Serializable]
public class BaseUpgrade
{
    public int turretID;
    /// <summary>
    /// Price in crystals.
    /// </summary>
    public int upgradePrice;
    /// <summary>
    /// The one-based rank the upgrade needs.
    /// </summary>
    public int requestedLevel;
    public Sprite activeSprite;
    public Sprite inactiveSprite;
}
