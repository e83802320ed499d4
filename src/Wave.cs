/*
 * Builds one wave as a timed list of mobs. The wave time is split into ticks of 0.1 s while the
 * strength budget rises linearly from startStr to endStr. At each tick the enemy types are tried
 * in a weighted random order, and a type is added when its gap since the last mob has passed and
 * it is not stronger than the budget. Each mob gets a random line from 0 to 4.
 */
using System.Collections.Generic;
using UnityEngine;

public class Wave
{
    public float timeMultiplier = 10;
    float startStr;
    float endStr;
    public List<mob> mobs = new List<mob>();
    List<UnitStats> us;
    public int[] idToUs = new int[23];
    float currentStr;
    int extendedTime;
    float restTime;
    mob prevMob, currMob;
    int[] basePriority;
    public struct mob
    {
        public float spwnTime;
        public int ID;
        public int line;

        public mob(float _spwnTime, int _ID)
        {
            spwnTime = _spwnTime;
            ID = _ID;
            line = UnityEngine.Random.Range(0, 5);
        }
    }
    public Wave(float _startStr, float _endStr, float waveTime, int[] priorities, List<UnitStats> _us)
    {
        us = _us;
        int i = 0;
        foreach (UnitStats u in us)
        {
            // Maps each unit's uID to its index in us, so every uID must be below 23.
            idToUs[u.uID] = i;
            i++;
        }
        startStr = _startStr;
        endStr = _endStr;
        extendedTime = (int)(waveTime * timeMultiplier);
        basePriority = priorities;
        MakeWave(waveTime);
    }

    public void MakeWave(float time)
    {
        currentStr = startStr;
        float stp = (endStr - startStr) / extendedTime;
        for (int i = 0; i < extendedTime; i++)
        {
            currentStr += stp;
            // A 30 s wave gives 300 ticks at 0.0, 0.1 ... 29.9 s.
            tryToPlace(i / timeMultiplier);
        }
    }
    public void tryToPlace(float t)
    {
        if (mobs.Count > 0)
        {
            prevMob = mobs[mobs.Count - 1];
        }
        else
            prevMob = new mob(-500, 0);

        foreach (int i in mobQ())
            if (canSpawn(t, i))
            {
                mobs.Add(currMob);
                // The gap before the next mob grows with the two mobs' strength relative to the
                // budget: two mobs of Str 10 at a budget of 40 give 1 to 1.5 s. A positive gap
                // also makes later candidates in the same tick fail, since their time difference
                // is 0.
                restTime = UnityEngine.Random.Range(2, 3f)* ( (us[idToUs[prevMob.ID]].Str() + us[idToUs[currMob.ID]].Str()) / currentStr);
            }
    }
    public List<int> mobQ()
    {
        List<int> buff = new List<int>();
        int[] bufferPriority = basePriority.Clone() as int[];
        int totalPriority = 0;
        foreach (int i in bufferPriority)
            totalPriority += i;

        // Weighted draw without replacement: with weights [0,3,1], p = 2 stops at type 1, which is
        // then zeroed so type 2 follows. Zero-weight types are never drawn, and the clone leaves
        // basePriority unchanged.
        while (totalPriority > 0)
        {
            int p = UnityEngine.Random.Range(1, totalPriority + 1);
            int j = -1;
            while (p > 0 && j < 23)
            {
                j++;
                p -= bufferPriority[j];
            }
            bufferPriority[j] = 0;
            buff.Add(j);
            totalPriority = 0;
            foreach (int i in bufferPriority)
                totalPriority += i;

        }
        return buff;

    }

    public bool canSpawn(float t, int id)
    {
        currMob = new mob(t, id);
        if (mobs.Count > 0)
        {
            if (restTime > t - mobs[mobs.Count - 1].spwnTime)
            {
                return false;
            }
        }
        if (tooStrong(t, id))
        {
            return false;
        }

        return true;
    }
    bool tooStrong(float t, int id)
    {
        // A mob's strength is its DPS times its HP, and it must not exceed the budget at this
        // tick.
        float mobStrength = us[idToUs[id]].DPS() * us[idToUs[id]].unitHP;
        return (currentStr < mobStrength);
    }
}
