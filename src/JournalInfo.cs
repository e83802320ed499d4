using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class JournalInfo : MonoBehaviour {

	[UnityEngine.SerializeField]
	List<info> journalLines = new List<info>();

	public List<info> JournalLines { get { return journalLines; } }

	void Start () {
		
	}

	void Update () {
		
	}

	[System.Serializable]
	public class info{
		[UnityEngine.SerializeField]
		public string body;
		[UnityEngine.SerializeField]
		public string[] args;
	}
	/// <summary>
	/// Adds text to info journal. Last text is erased only after pushing 4 with this function.
	/// </summary>
	public void AddJournalInfo(string toFormat, string[] args = null){
		Debug.Log ("newJournalLine --- " + toFormat);
		info newInfo = new info ();
		newInfo.body = toFormat;
		newInfo.args = args;
		// Newest entry goes first; the list holds at most three, so the fourth push drops the
		// oldest.
		journalLines.Insert(0, newInfo);
		if (journalLines.Count > 3)
		{
			journalLines.RemoveAt(3);
		}
	}
	
}
