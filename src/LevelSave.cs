using System;
using UnityEngine;

/// <summary>
/// Per-level settings; randomStream is a System.Random, which neither Unity's serializer nor .NET's
/// BinaryFormatter (the level .bytes) can store, so it is left out.
/// </summary>
[Serializable]
public class LevelSave
{    
	[SerializeField]
    public int startEnergy;
    [SerializeField]
    public int levelID;
    [SerializeField]
    public int levelDuration;
    [SerializeField]
    public int maxStr;
    [SerializeField]
    public int[] priorities;
    [SerializeField]
    [NonSerialized]
    public System.Random randomStream;
}
