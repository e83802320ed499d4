using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// The player's daily tasks, on the PlayerController object. Up to three tasks at once, never two
/// of the same action; free slots are filled when a new day begins, one unfinished task a day may be
/// swapped for another, and a finished task pays its reward in crystals when collected.
/// </summary>
public class DailyTask : MonoBehaviour {

	/// <summary>
	/// The component of the surviving PlayerController object: only the first one sets it.
	/// </summary>
	public static DailyTask Instance;

	const int maxTasks = 3;

	/// <summary>
	/// One kind of task that can be drawn: its action, the object it is tied to (-1 for any), the
	/// amount to reach and the reward in crystals.
	/// </summary>
	struct TaskKind {
		public TaskAction action;
		public int objectID;
		public int aim;
		public int reward;

		public TaskKind (TaskAction _action, int _objectID, int _aim, int _reward) {
			action = _action;
			objectID = _objectID;
			aim = _aim;
			reward = _reward;
		}
	}

	/// <summary>
	/// Tasks drawn at random for a new day or a swap. WinStars with objectID 3 is "win with three
	/// stars".
	/// </summary>
	static readonly TaskKind[] taskKinds = {
		new TaskKind (TaskAction.BuildTuret, -1, 20, 100),
		new TaskKind (TaskAction.Destroy, -1, 100, 150),
		new TaskKind (TaskAction.CollectEnergy, -1, 500, 100),
		new TaskKind (TaskAction.SpeedUp, -1, 60, 100),
		new TaskKind (TaskAction.WinBattles, -1, 3, 200),
		new TaskKind (TaskAction.WinStars, 3, 2, 250),
		new TaskKind (TaskAction.GetAchievement, -1, 1, 300),
		new TaskKind (TaskAction.BuyUpgrade, -1, 1, 150),
		new TaskKind (TaskAction.ChangeWear, -1, 1, 50),
		new TaskKind (TaskAction.BuyClothes, -1, 1, 100),
	};

	/// <summary>
	/// The three tasks of a new profile.
	/// </summary>
	static readonly TaskKind[] starterTasks = {
		new TaskKind (TaskAction.BuildTuret, -1, 10, 100),
		new TaskKind (TaskAction.WinBattles, -1, 2, 150),
		new TaskKind (TaskAction.ReachLevel3, -1, 1, 300),
	};

	// State lives in initializers: PlayerController may call in before this component's Awake.
	List<TaskDaily> playerTasks = new List<TaskDaily> ();
	DateTime lastTaskAddTime = DateTime.MinValue;
	DateTime lastTaskRemoveTime = DateTime.MinValue;

	/// <summary>
	/// When tasks were last handed out; a day before today brings new ones.
	/// </summary>
	public DateTime LastTaskAddTime {
		get { return lastTaskAddTime; }
		set { lastTaskAddTime = value; }
	}

	/// <summary>
	/// When a task was last swapped; one swap a day.
	/// </summary>
	public DateTime LastTaskRemoveTime {
		get { return lastTaskRemoveTime; }
		set { lastTaskRemoveTime = value; }
	}

	void Awake () {
		// A copy of the PlayerController object made by a later Bridge load is destroyed at the
		// end of the frame; Instance stays with the first one.
		if (Instance == null) Instance = this;
	}

	void Start () {
		AddDailyTasks ();
	}

	void OnDestroy () {
		if (Instance == this) Instance = null;
	}

	/// <summary>
	/// Gives a new profile its three tasks.
	/// </summary>
	public void InitTasks () {
		if (Instance == null) Instance = this;
		playerTasks.Clear ();
		for (int i = 0; i < starterTasks.Length && i < maxTasks; i++)
			playerTasks.Add (MakeTask (starterTasks[i]));
		lastTaskAddTime = DateTime.Now;
	}

	/// <summary>
	/// Puts back the tasks of a loaded save.
	/// </summary>
	public void AssignSavedTasks (TaskDaily[] _tasks) {
		if (Instance == null) Instance = this;
		playerTasks.Clear ();
		if (_tasks == null) return;
		for (int i = 0; i < _tasks.Length && playerTasks.Count < maxTasks; i++) {
			if (_tasks[i] != null) playerTasks.Add (_tasks[i]);
		}
	}

	/// <summary>
	/// The current tasks (the objects themselves, so a TaskLine can hand one back), after adding
	/// the new day's tasks if a day has passed.
	/// </summary>
	public TaskDaily[] ReturnPlayerTasks () {
		AddDailyTasks ();
		return playerTasks.ToArray ();
	}

	/// <summary>
	/// Adds amount to every unfinished task of this action whose objectID is -1 or objectID.
	/// </summary>
	public void TaskActionDone (TaskAction _action, int _objectID, int _amount) {
		if (_amount <= 0) return;
		for (int i = 0; i < playerTasks.Count; i++) {
			TaskDaily task = playerTasks[i];
			if (task.action != _action) continue;
			if (task.objectID != -1 && task.objectID != _objectID) continue;
			if (task.result >= task.aim) continue;
			task.result = Mathf.Min (task.result + _amount, task.aim);
		}
	}

	/// <summary>
	/// One swap a day: true when no task was swapped today.
	/// </summary>
	public bool ChangeAvailable () {
		return lastTaskRemoveTime.Date != DateTime.Now.Date;
	}

	/// <summary>
	/// Collects a finished task (its reward goes to the balance and it is removed) or swaps an
	/// unfinished one for a new task while a swap is available; then refreshes the menu and saves.
	/// </summary>
	public void RemoveTask (TaskDaily _task, bool _collected) {
		int index = _task == null ? -1 : playerTasks.IndexOf (_task);
		if (index < 0) return;

		if (_collected && _task.result >= _task.aim) {
			playerTasks.RemoveAt (index);
			PlayerController.Instance.ReturnBalanceChange (_task.reward);
		} else if (!_collected && ChangeAvailable ()) {
			// The new task differs in action from the kept ones and from the swapped one.
			List<TaskAction> excluded = CurrentActions ();
			TaskDaily newTask = DrawTask (excluded);
			if (newTask == null) {
				excluded.Remove (_task.action);
				newTask = DrawTask (excluded);
			}
			if (newTask == null) return;
			playerTasks[index] = newTask;
			lastTaskRemoveTime = DateTime.Now;
			SoundControl.Instance.PlayUISounds (SoundsType.TaskRefuse);
		} else {
			return;
		}

		MainMenuController.Instance.UpdateDailyTasks ();
		PlayerController.Instance.TryToSave ();
	}

	/// <summary>
	/// On the first look on a new day, fills the free slots with new tasks.
	/// </summary>
	void AddDailyTasks () {
		if (lastTaskAddTime.Date >= DateTime.Now.Date) return;
		while (playerTasks.Count < maxTasks) {
			TaskDaily newTask = DrawTask (CurrentActions ());
			if (newTask == null) break;
			playerTasks.Add (newTask);
		}
		lastTaskAddTime = DateTime.Now;
	}

	List<TaskAction> CurrentActions () {
		List<TaskAction> actions = new List<TaskAction> ();
		for (int i = 0; i < playerTasks.Count; i++) actions.Add (playerTasks[i].action);
		return actions;
	}

	/// <summary>
	/// A random task whose action is not excluded, or null when every kind is excluded.
	/// </summary>
	TaskDaily DrawTask (List<TaskAction> _excluded) {
		List<TaskKind> free = new List<TaskKind> ();
		for (int i = 0; i < taskKinds.Length; i++) {
			if (!_excluded.Contains (taskKinds[i].action)) free.Add (taskKinds[i]);
		}
		if (free.Count == 0) return null;
		return MakeTask (free[Random.Range (0, free.Count)]);
	}

	static TaskDaily MakeTask (TaskKind _kind) {
		TaskDaily task = new TaskDaily ();
		task.action = _kind.action;
		task.objectID = _kind.objectID;
		task.aim = _kind.aim;
		task.result = 0;
		task.reward = _kind.reward;
		task.startTime = DateTime.Now;
		return task;
	}
}
