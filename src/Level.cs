/*
 * Generates a level's enemy waves one at a time inside a coroutine and hands each wave to DBLevel
 * through data and waveReady. Finite levels raise strength from startStr to maxStr over maxDur /
 * maxWaveTime waves and add short extra waves; survival levels never end and add a constant on top
 * of their growth for the first fifteen waves. After building a wave, the coroutine waits until
 * DBLevel clears waveReady, so at most one unconsumed wave exists at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour
{
    [SerializeField] int maxStr;
    [SerializeField] int maxDur;
    [SerializeField] int waveCount;
    [SerializeField] List<UnitStats> us;
    /// <summary>
    /// Weights for the 23 enemy types, indexed by unit ID; a weight of 0 means that type never
    /// appears.
    /// </summary>
    [SerializeField] int[] priorities = new int[23];
    [SerializeField] public float restTime;
    [SerializeField] public float levelStartRest;
    public List<Vector3> data;
    private int startStr = -1;
    List<Wave> waves = new List<Wave>();
    float survivalConst;
    public bool generated;
    public bool waveReady;
    public static float currentSTR;
    public float nextSTR;
  
    [Header("Level consts")]
    [SerializeField] public float maxWaveTime = 30;
    [SerializeField] int[] waveSteps;
    public int[] Priorities
    {
        get => priorities;
    }



    public void ReInit(LevelSave _lvl, List<UnitStats> _us)
    {
        maxStr = _lvl.maxStr;
        maxDur = _lvl.levelDuration;
        priorities = _lvl.priorities;
        us = _us;
         data = new List<Vector3>();
        generate();
    }

    public void InitRandPriorLevel(List<UnitStats> _us, bool survival , int ID = 0)
    {
        us = _us;
        if(survival)
        {
            generateSurvival();
        }
        else
        {
            RecalculatePriors();
            startStr = (ID - 30) * 3;
            maxStr = (ID + 70) * 13 ;
            maxDur = ID * 3 + 100;
            generate();
        }


    }
    /// <summary>
    /// Replaces the priorities with random ones only when none of them is positive.
    /// </summary>
    public void Check(int[] prior)
    {
        for (int i = 0; i < prior.Length; i++)
        {
            if (prior[i] > 0)
                return;
        }
        RecalculatePriors();

    }
    void RecalculatePriors(int str = -1)
    {

        priorities = new int[23];
        // 8 to 12 types get a weight from 1 to 4. Each pick is drawn from its own band of the 23
        // IDs, so the picks are distinct and spread out; with 10 picks the first band is 0 to 1
        // and the last is 20 to 22.
        int numOfPriorities = Random.Range(8, 13);
        for (int i = 0; i < numOfPriorities; i++)
        {
            int ind = Random.Range(23 * i / numOfPriorities, 23 * (i + 1) / numOfPriorities);
            priorities[ind] = Random.Range(1, 5);
        }

    }
    public void generateSurvival()
    {
        StopAllCoroutines();
        generated = false;
        StartCoroutine("makeSurvivalWaves");
    }
    System.Collections.IEnumerator makeSurvivalWaves()
    {

        startStr = 22;
        nextSTR = startStr;
        // For the first 15 waves, strength is multiplied by sqrt(1.5) and raised by 15 per wave,
        // so 22 becomes about 41.9; after that it only grows by a factor of sqrt(1.1) per wave.
        survivalConst =15;
        float growthRatio = 1.5f;
        int i = 0;
        while (true)
        {
            priorities[0]++;
            spawnWawe(i, growthRatio);
            i++;
            RecalculatePriors();
            while (waveReady)
            {
                yield return new WaitForSeconds(1);
            }
            if (i == 15)
            {
                survivalConst = 0;
                growthRatio = 1.1f;
            }
        }
    }



    public void generate()
    {
        Debug.Log("Level Generation Started");
        StopAllCoroutines();
        generated = false;
        StartCoroutine("makeWaves");
    }

    System.Collections.IEnumerator makeWaves()
    {
        // prepare - generate - (wait for consume) - repeat
        survivalConst = 0;
        startStr = Mathf.Max(22, maxStr / 10);
        nextSTR = startStr;
        int waveCount = (int)(maxDur / maxWaveTime);
        // spawnWawe multiplies strength by the square root of this ratio, so over the original
        // wave count strength climbs from startStr to maxStr. For ID 50: maxStr 1560 and maxDur
        // 250 give startStr 156, 8 waves and a factor of 10^(1/8) per wave.
        float growthRatio = Mathf.Pow((float)maxStr / startStr, 2f / waveCount);
        waveCount--;
        for (int i = 0; i < waveCount; i++)
        {
            // Every fourth wave gets an extra super wave, but only when more than three waves
            // follow it; the final wave always gets one.
            if ((i + 1) % 4 == 0 && (waveCount - i) > 3)
                spawnWawe(i, growthRatio, true);
            else
                spawnWawe(i, growthRatio);
            while (waveReady)
            {
                yield return new WaitForSeconds(1);
            }
        }
        spawnWawe(waveCount, growthRatio, true);
        generated = true;
       
    }

    public void spawnWawe(int waveIndex, float q, bool super = false)
    {
        Debug.Log("Wave Generation Started");
        List<Vector3> tmp = new List<Vector3>();
        currentSTR = nextSTR;
        // Within a wave, strength ramps linearly from currentSTR to nextSTR.
        nextSTR = currentSTR * Mathf.Pow(q,0.5f) + survivalConst;
        Debug.Log(currentSTR + " --- " + nextSTR);
        Wave bufferWave = new Wave(currentSTR, nextSTR, maxWaveTime, priorities, us);
        foreach (Wave.mob m in bufferWave.mobs)
        {       
            // Local spawn times become level times: the wave's own offset is added to waveIndex
            // times (wave length plus rest) and to the opening rest.
            tmp.Add(new Vector3(m.ID, m.line, m.spwnTime + waveIndex * (maxWaveTime + restTime)+ levelStartRest));
        }
        if(super)
        {
            // The super wave has a constant strength and a fifth of the wave time. Its local times
            // are divided by maxWaveTime, so all of its mobs fall within the first 0.2 s of the
            // next wave slot.
            bufferWave = new Wave(currentSTR, currentSTR, maxWaveTime / 5, priorities, us);
            foreach(Wave.mob m in bufferWave.mobs)
            {
                tmp.Add(new Vector3(m.ID, m.line, m.spwnTime/maxWaveTime + (waveIndex+ 1) * (maxWaveTime + restTime)));
            }
        }
        // data gets a new list, so the list DBLevel took earlier is left unchanged.
        data = tmp;
        waves.Add(bufferWave);
        waveReady = true;
        Debug.Log("Wave Generation Ended");
    }
}
