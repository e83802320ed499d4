/*
 * Groups a player's whole progress into one serializable record of public fields, so a single
 * object holds everything read from and written to the save file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Player progress record, written to the save file with BinaryFormatter.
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
	/// <summary>
	/// The element types of the arrays here (LastAchievesSave, TaskDaily, JournalInfo.info) must
	/// all be marked [Serializable], or BinaryFormatter throws when it writes the record.
	/// </summary>
	[SerializeField]
    public LastAchievesSave[] svLastAchievments;
	[SerializeField]
    public int[] levelEndStars;
	[SerializeField]
    public TaskDaily[] playersTasks;
	/// <summary>
	/// BinaryFormatter stores DateTime values, but Unity's own serializer skips them, so
	/// JsonUtility would not carry these two fields.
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
    /// Unity's serializer does not store Dictionary either, so this field persists only through
    /// BinaryFormatter. It has no initializer, so it stays null until something assigns it.
    /// </summary>
    [SerializeField]
    public Dictionary<int, int> LastReceivedAchieves;
}
