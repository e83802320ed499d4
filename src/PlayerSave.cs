using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Player progress record written through Unity serialization.
/// </summary>
[Serializable]
public class PlayerSave
{
	[SerializeField]
    public string svName;
	[SerializeField]
    public int svBalance;
	[SerializeField]
    public int svRank;
	[SerializeField]
    public int[] svOwnedClothes;
	[SerializeField]
    public int[] svWearedClothes;
	[SerializeField]
    public int svExperience;
	[SerializeField]
    public int svDestroyedEnemies;
	[SerializeField]
    public int svSpeedUpTime;
	[SerializeField]
    public int svTotalCollectedCrystals;
	[SerializeField]
    public int svDiggedTurrets;
	[SerializeField]
    public int[] svAllAvailableTurrets;
	[SerializeField]
    public bool[] researchedTurrets;
	[SerializeField]
    public int[] choosenTurets;
	[SerializeField]
    public int svMachineguns;
	[SerializeField]
    public int svRockets;
	[SerializeField]
    public int svSlowers;
	[SerializeField]
    public int svElectro;
	[SerializeField]
    public int svAA;
	[SerializeField]
    public int svGenerator;
	[SerializeField]
    public int svPsycho;
	[SerializeField]
    public int svWavesCompany;
	[SerializeField]
    public int svExpInSurvival;
	[SerializeField]
    public int svTotalCollectedEnergy;
	[SerializeField]
    public LastAchievesSave[] svLastAchievments;
	[SerializeField]
    public int[] levelEndStars;
	[SerializeField]
    public TaskDaily[] playersTasks;
	/// <summary>
	/// DateTime fields are not serialized by Unity, so task timing does not persist through this
	/// record.
	/// </summary>
	[SerializeField]
    public DateTime lastTaskAddTime;
	[SerializeField]
    public DateTime lastTaskRemoveTime;
	[SerializeField]
    public bool taskChangeAvailable;
	[SerializeField]
    public JournalInfo.info[] journalInfo;
	[SerializeField]
    public string localization;
	[SerializeField]
    public bool premium;
    [SerializeField]
    public int lastSelectedPlanet;
    
    /// <summary>
    /// Unity's serializer skips Dictionary fields, so this map is not saved with the rest.
    /// </summary>
    [SerializeField]
    public Dictionary<int, int> LastReceivedAchieves;
}
