/*
 * Keeps an inspector-filled list of achievements, each with an ID, a name, and per-level
 * thresholds and sprites. Entries can be looked up by array position or by ID.
 */
using UnityEngine;
using System;

[Serializable]
public class Achievement {
    public Achieve ID;
    public string name;
    public int[] levelCount;
    public Sprite[] levelSprite;
}

public class AchievementsInfo : MonoBehaviour {
    [SerializeField]
    Achievement[] achievements;

    public Achievement[] Achievements
    {
        get { return achievements; }
    }

    /// <summary>
    /// _indx is a 1-based level, so level 1 reads levelSprite[0]. _id is a position in the array,
    /// not an Achieve value. Null comes back when _id is past the array end or the level is above
    /// 3.
    /// </summary>
    public Sprite ReturnSpriteOfTopAchievement(int _id, int _indx)
    {
        
        _indx--; 
        Sprite sprite = null;
        if (_id < achievements.Length && _indx < 3)
        {
            sprite = Achievements[_id].levelSprite[_indx];
        }
        return sprite;
    }

    public string ReturnAchievementName(Achieve id) {
        return GetAchievement(id).name;
    }

    /// <summary>
    /// Scans in array order and returns the first entry with that ID, or null if none has it.
    /// </summary>
    public Achievement GetAchievement(Achieve type)
    {
        foreach (Achievement a in achievements)
        {
            if (type == a.ID)
            {
                return a;
            }
        }
        return null;
    }

}
