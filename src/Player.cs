/*
 * Serializable save record of a player's progress, holding rank, experience, balance, clothes,
 * turrets, achievements and stars for 140 levels. Setting experience can raise rank and notify the
 * controller. UpdateBalance also tracks lifetime crystals, refreshes the display and sends an
 * analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class Player {

	[SerializeField]
	private int experience;
	public int rank;

	[SerializeField]
	private int balance;

	public int [] wearedClothes;
	public int destroyedEnemies;
	public int totalCollectedCrystals;

	// turrets total info
	public int diggedTurrets;
	public int [] allAvailableTurrets;
	public int machineguns, rockets, slowers, electro, AA, generator, psycho; 
	// survival state
	public int expInSurvival;
	public float speedUpTime;
	// Crystals | Energy
	public int totalCollectedEnergy;
	public List<LastAchievesSave> allAchievements;
	public int lastFightPlanet;

	public int[] levelEndStars = new int[140] ;

	public int Experience {
		get {
			return experience;
		}
		set {
			experience = value;

			// The threshold grows with the square of rank. At rank 2 it is 50 + 2*2*100 = 450, so
			// experience of 451 raises rank to 3.
			int expNeedForLevelUp = 50 + rank * rank * 100;

			if (experience > expNeedForLevelUp) {
				// Rank stops at 24. Only one rank is gained per assignment, even if several
				// thresholds are passed.
				if (rank < 24) {
					rank ++;
					PlayerController.Instance.NewLevel ();
				}
			} 
		}
	}

	public int Balance {
		get {
			return balance;
		}
		set {
			balance = value;
		}
	}

	public void UpdateBalance(int _summ)
	{
		// Negative amounts only lower the balance and are left out of the lifetime crystal total.
		if(_summ > 0)
		{
			totalCollectedCrystals += _summ;
			WebManager.Instance.SendResults(3);
		}
		
		balance += _summ;
		PlayerController.Instance.UpdateBalanceDisplay ();

		string eventName = "balance_update";
		Dictionary<string, object> eventArgs = new Dictionary<string, object>();
		eventArgs.Add("current_balance",balance);
		eventArgs.Add("added_balance",_summ);
		eventArgs.Add("alltime_balance",totalCollectedCrystals);
		eventArgs.Add("player_level",rank);
		AnalEvents.SendEvent(eventName,eventArgs);
	}

	public void AssignSavedExperience(int _exp)
	{
		// This writes the field directly, so restoring saved experience skips the rank-up check.
		experience = _exp;
	}
}
