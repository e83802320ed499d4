/*
 * Pairs an achievement ID with its level as one serializable entry of the player save's
 * svLastAchievments array.
 */
using System;
using UnityEngine;

[Serializable]
public class LastAchievesSave
{
    [SerializeField]
    public int achievementID;
    [SerializeField]
    public int achievementLevel;
}
