using System;
using UnityEngine;

/// <summary>
/// Per-level settings; randomStream is a System.Random, which Unity's serializer does not store.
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
    public System.Random randomStream;
}
