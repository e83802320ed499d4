/*
 * Drives enemy spawning for one battle. A level is first built from a LevelSave (generate) or at
 * random (generateRandomPrioritized), and either path sets readyToStart. A coroutine checks once
 * per second until both that flag and GameController.Watched are true, records the start time and
 * then polls the Level for waves. Each wave is a list of Vector3 entries (x enemy index, y spawn
 * line, z seconds after level start), and each entry is spawned once its time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;


public class DBLevel : MonoBehaviour
{

    DBUnits dbUnitsScript;
    [SerializeField] public static int currentLevelID;
    public int[] Priorities
    {
        get => level.Priorities;
    }

    [SerializeField] public Level level;

    /// <summary>
    /// Stats of the reference enemies in DBUnits order, filled by FillUS and handed to Level, whose
    /// Wave looks them up through each unit's uID.
    /// </summary>
    List<UnitStats> us = new List<UnitStats>();
    Vector3[] spawnLines = { new Vector3(1, 0, 0), new Vector3(1, 0, 1), new Vector3(1, 0, 2), new Vector3(1, 0, 3), new Vector3(1, 0, 4) };
    public List<Vector3> moboList;
    public float levelStartTime, levelCurrentTime;
    public static int WaveCount;
    public bool readyToStart;
    public void Start()
    {
        dbUnitsScript = GetComponent<DBUnits>();
        readyToStart = false;
        StartCoroutine(CheckToStartGame());
    }
    public void FillUS()
    {
        int i = 0;
        GameObject g = null;
        // Walks indices from 0 until GetReferenceEnemy returns null, so the list holds the
        // consecutive reference enemies starting at index 0.
        while ((g = dbUnitsScript.GetReferenceEnemy(i)) != null)
        {
           
            us.Add(g.GetComponent<UnitStats>());
            i++;
        }
    }
    public void generate(LevelSave _lvl)
    {
        Debug.Log("Generation Started");
        dbUnitsScript.AssignEnemyLibraryBase(_lvl.priorities);
        Debug.Log("Enemies Assigned");
        level.ReInit(_lvl, us);
        Debug.Log("Level initiated");
        readyToStart = true;
    }
    public void generateRandomPrioritized(int lvlID)
    {
        dbUnitsScript.AssignEnemyLibraryBase(new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1});
        // ID 666 selects the endless survival generator; any other ID builds a finite random level
        // derived from the ID.
        if(lvlID != 666)
            level.InitRandPriorLevel(us,false, lvlID);
        else
            level.InitRandPriorLevel(us, true);
        readyToStart = true;
    }
    public void StopLevel()
    {
        StopAllCoroutines();
    }
    IEnumerator CheckToStartGame()
    {
        while (!readyToStart || !GameController.Watched)
        {
            yield return new WaitForSeconds(1);
        }
        GameStarted();
    }
    public void GameStarted()
    {
        Debug.Log("DEBUG GameStarted");
        levelStartTime = Time.time;
        StartCoroutine(EnemySpawnCheck());
    }
    IEnumerator EnemySpawnCheck()
    {
        WaveCount = 0;
        while (true)
        {

            // A new wave is taken only after every entry of the previous one has spawned and been
            // removed; clearing waveReady lets Level's coroutine build the next wave.
            if (level.waveReady && moboList.Count == 0)
            {
                WaveCount++;
                moboList = level.data;
                level.waveReady = false;
            }
            if (moboList.Count > 0)
                foreach (Vector3 m in moboList)
                {
                    levelCurrentTime = Time.time;
                    // Time.time is scaled, so a boosted game speed brings spawns sooner in real
                    // time.
                    if (Time.time >= levelStartTime + m.z)
                    {                      
                        SpawnNewEnemy(m);
                        // Removal is delayed because removing from moboList inside this foreach
                        // would break the enumeration; after 0.1 s the entry is gone before the
                        // next one-second check.
                        StartCoroutine(PostponedRemoving(m));
                    }
                }
            yield return new WaitForSeconds(1);
        }
    }
    IEnumerator PostponedRemoving(Vector3 toRemove)
    {
        yield return new WaitForSeconds(.1f);
        moboList.Remove(toRemove);
    }
    public void SpawnNewEnemy(Vector3 enemyParams)
    {
        int enemyIndex = (int)enemyParams.x;
        int line = (int)enemyParams.y;
        dbUnitsScript.InstantiateEnemy(enemyIndex, spawnLines[line]);
    }
}
