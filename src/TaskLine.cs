using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Should own it's task in order to return it or check it was changed or collectef by user.
/// </summary>

public class TaskLine : MonoBehaviour {

	public Text taskText;
	public Text rewardSumm;
	public Button collectButton;
	public GameObject getImg, changeImg;
	DailyTask tasksScript;
	TaskDaily relatedTask;

	void Start () {
	
	}
	
	void Update () {
	
	}

	/// <summary>
	/// Init vidget we are receiving task, is it changable, and call back script.
	/// </summary>
	public void Init(TaskDaily _task, bool _changePossible, DailyTask _script){
		// Task counts as done once result reaches aim.
		taskText.text = ReturnText (_task);
		rewardSumm.text = string.Empty + _task.reward + ")";
		relatedTask = _task;
		tasksScript = _script;
		// A finished task shows the get image and keeps the button for collecting.
		if (_task.result >= _task.aim) {
			changeImg.SetActive (false);
			getImg.SetActive (true);
		} else {
			// An unfinished task can be swapped only when _changePossible is true.
			collectButton.gameObject.SetActive (_changePossible);
		}
	}

	string ReturnText(TaskDaily _task){
		return string.Format(LocalizationManager.instance.GetLocalizedValue("Task_"+_task.action.ToString("F")), _task.aim, _task.result);
	}
	/// <summary>
	///Removes line from array + removes bool data from prefs.
	/// </summary>
	public void PressedChangeCollectButton(){
		if (relatedTask != null) {
			// Same button collects a finished task or swaps an unfinished one; the flag tells
			// RemoveTask which.
			bool taskCollected = relatedTask.result >= relatedTask.aim;
			tasksScript.RemoveTask (relatedTask, taskCollected);
		} else {
			tasksScript.RemoveTask (relatedTask, false);
		}
	}


}
