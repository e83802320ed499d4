/*
 * Serializable record of one daily task: action, target, progress, reward and start time.
 */
using System;
using Random = UnityEngine.Random;

[Serializable]
public class TaskDaily
{
	public TaskAction action;
	public int objectID = -1; // towerID or killoughTurret number
	public int aim;
	public int result;
	public int reward;
	[UnityEngine.SerializeField]
	public DateTime startTime;
}
