using System;
using System.Collections.Generic;
using UnityEngine;

public class AnalEvents : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}

	/// <summary>
	/// Exceptions are logged as warnings, so an analytics failure never reaches the caller.
	/// </summary>
	public static void SendEvent(string name, Dictionary<string, object> dict = null)
    {
        try
        {
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.StackTrace);
        }
    }
}
