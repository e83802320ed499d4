/*
 * Runs one battle as a scene singleton: it loads or generates the level's waves, holds the
 * player's energy and health, and handles speed boosting, ad rewards and the end of the battle.
 * Awake sends the level-start analytics event, sets Watched from ShowMeAds, fits the camera to the
 * screen aspect and, when loadFromCSV is set, rebuilds the level files. Start finds DBUnits and
 * DBLevel on the object tagged DataBase and loads the level, which may change gameStartEnergy, and
 * only then grants that energy. Health reaching zero, or any call to GameEnd, stops DBLevel and
 * hands the result to PlayerController after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using DigitalRuby.SoundManagerNamespace;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    private int energy = 0;
    public int Energy
    {
        get => energy;
        set
        {
            energy = value;
            // Every change, spending included, notifies the turret buttons so they can redraw
            // which turrets are affordable.
            UpdateTurretButtons(energy);
        }
    }

    /// <summary>
    /// Starting energy, replaced in TryToLoadWaveSave by the level save's value or by 120 for
    /// random levels before Start grants it.
    /// </summary>
    private int gameStartEnergy = 250 ;

    public static bool additionalEnergy;
    protected static GameController _instance;
    [SerializeField] private UIHUD hudScript;
    [SerializeField] private DBUnits dBUnitsScript;
    [SerializeField] private DBLevel dBLevelScript;
    public GameObject Windows;

    /// <summary>
    /// Start sets 100 through the property; because this initial value is positive, that first
    /// assignment is not treated as a death.
    /// </summary>
    private int playerHealth = 99999999;
    public int Playerhealth
    {
        get => playerHealth;
        set
        {
            bool alive = playerHealth > 0;
            playerHealth = value;
            // When health first reaches zero or below, units and the level are stopped, GameEnd
            // runs once, and health is then held at 0 so the HUD never shows a negative value.
            if (playerHealth <= 0 && alive)
            {
                dBUnitsScript.DestroyHealthBars();
                dBUnitsScript.DestroyUnits(2);
                dBLevelScript.StopLevel();
                GameEnd(false);
                playerHealth = 0;
            }
            else if (playerHealth < 0)
                playerHealth = 0;

            if (hudScript != null)
                hudScript.ReceivePlayerCurrentHealth(playerHealth);
        }
    }

    public Player localPlayer;

    private int temporaryExperience;

    public static GameController Instance
    {
        get
        {
            // Reuses a GameController already in the scene if one is found, otherwise creates a
            // new GameObject holding one, and caches the result in _instance.
            if (_instance == null)
            {
                GameController instance = FindObjectOfType<GameController>();

                if (instance != null)
                {
                    _instance = instance;
                }
                else
                {
                    GameObject go = new GameObject();
                    go.name = "GameController";
                    _instance = go.AddComponent<GameController>();
                }
            }

            return _instance;
        }
    }


    private float gamespeed = NormalGameSpeed;
    [SerializeField] private Toggle GameSpeedChanger;
    public static float NormalGameSpeed = 1f;
    public static float BoostedGameSpeed = 3f;

    //Reklama ====================================
    public static bool ShowMeAds;
    /// <summary>
    /// False while an offered ad is still pending; DBLevel does not start the level until this is
    /// true.
    /// </summary>
    public static bool Watched;

    public bool xMarkActive = false;
    public UIMajorScreensDisplay uIMajorScreensDisplay;


    private void Awake()
    {
        // Analytics is sent only for levels 0 to 149, and level_status reports whether the level
        // already has stars.
        if (PlayerController.Instance.CurrentLevel >= 0 && PlayerController.Instance.CurrentLevel < 150)
        {
            string EventName = "level_start";
            Dictionary<string, object> EventParameters = new Dictionary<string, object>();
            EventParameters.Add("current_level", PlayerController.Instance.CurrentLevel);
            EventParameters.Add("ad_offer", ShowMeAds);
            EventParameters.Add("level_status",
                PlayerController.Instance.localPlayer.levelEndStars[PlayerController.Instance.CurrentLevel] > 0);
            AnalEvents.SendEvent(EventName, EventParameters);
        }


        if (ShowMeAds)
        {
            Watched = false;
        }
        else
        {
            Watched = true;
        }


        localPlayer = new Player();
        localPlayer.Experience = 0;

        // Wider screens get a smaller orthographic size and a slightly shifted camera so the board
        // fits; the 1.7 and 1.5 limits separate about 16:9, 3:2 and narrower aspects.
        if (Camera.main.aspect >= 1.7f)
        {
            Camera.main.orthographicSize = 3.3f;
            Camera.main.transform.localPosition = new Vector3(-5.1f, 14f, -2.6f);
        }
        else if (Camera.main.aspect >= 1.5f)
        {
            Camera.main.orthographicSize = 3.5f;
            Camera.main.transform.localPosition = new Vector3(-5.3f, 14f, -2.6f);
        }
        else
        {
            Camera.main.orthographicSize = 4f;
            Camera.main.transform.localPosition = new Vector3(-5.4f, 14f, -2.6f);
        }


        PositionChanger.CalculateVector();


        if (PlayerController.Instance.loadFromCSV)
            LevelCreator.CreateAndSaveLevels();
    }

    void Start()
    {
        Debug.Log("GameController Start");

        GameObject DB = GameObject.FindGameObjectWithTag("DataBase");
        if (DB != null)
        {
            dBUnitsScript = DB.GetComponent<DBUnits>();
            dBLevelScript = DB.GetComponent<DBLevel>();
        }

        // Must run before ReceivedEnergyInfo below, since it sets gameStartEnergy for this level.
        TryToLoadWaveSave(DBLevel.currentLevelID);

       

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Time.timeScale = 1f;
        ReceivedEnergyInfo(gameStartEnergy);
        Playerhealth = 100;

        if (ShowMeAds)
        {
            AdManager.Instance.RequestedBattleEndVideo(
                IWatchedAd);
        }
    }

    public static event UpdateTurretButton UpdateTurretButtons;
    
    /// <summary>
    /// Callback from the battle-end ad request. A completed view gives 30 energy, and in either
    /// case Watched becomes true so the level can start; if the pause screen is open, it moves on
    /// to the next level.
    /// </summary>
    private void IWatchedAd(bool result)
    {
        if (result == true)
        {
            ReceivedEnergyInfo(30);

        }

        Watched = true;
        if(uIMajorScreensDisplay.isPause == true)
        {
            uIMajorScreensDisplay.PressedNextLevel();
        }
    }

    void Update()
    {
    }

    public void ChangeGameSpeed()
    {
        if (GameSpeedChanger.isOn)
        {
            gamespeed = BoostedGameSpeed;
        }
        else
        {
            gamespeed = NormalGameSpeed;
        }

        GameSpeedChanged();
    }

    private float speedUpStart;
    private float totalSpeedUp;
    public void GameSpeedChanged()
    {
        // Tracks the game seconds gained by boosting. Time.time is scaled, so a boost lasting 30
        // game seconds took 30 / 3 = 10 real seconds and gained 10 * (3 - 1) = 20 extra seconds,
        // which is added to totalSpeedUp when speed returns to normal.
        if (gamespeed == BoostedGameSpeed)
        {
            speedUpStart = Time.time;
        }
        else
        {
            float timePassed = Time.time - speedUpStart;
            float extraSpeed = BoostedGameSpeed - NormalGameSpeed;
            float extraSpeedDone = (timePassed / BoostedGameSpeed) * extraSpeed;
            totalSpeedUp += extraSpeedDone;
        }

        Time.timeScale = gamespeed;
    }

    public void ActivateXMark()
    {
        xMarkActive = !xMarkActive;
    }

    public void ReceivedEnergyInfo(int amount, bool addToStats = false)
    {
        // Negative amounts spend energy, as turret placement does; only positive amounts passed
        // with addToStats count toward the player's totals and the daily task.
        Energy += amount;
        hudScript.ReceivednewEnergy(Energy);
        if (addToStats && amount > 0)
        {
            PlayerController.Instance.localPlayer.totalCollectedEnergy += amount;
            DailyTask.Instance.TaskActionDone(TaskAction.CollectEnergy, 0, amount);
        }
    }

    public void ReceiveDamageToPlayer(int dmg)
    {
        Playerhealth -= dmg;
    }

    public void GameEnd(bool victory)
    {
        dBLevelScript.StopLevel();

        // Total boosted time is added to the player's stats, and truncated to whole seconds for
        // the daily task.
        PlayerController.Instance.localPlayer.speedUpTime += totalSpeedUp;
        DailyTask.Instance.TaskActionDone(TaskAction.SpeedUp, 0, (int)totalSpeedUp);

        #region destroying everything properly
        dBUnitsScript.DestroyHealthBars();
        #endregion
        SoundManager.StopAll();
        StartCoroutine(GameEndDelay(victory));
    }
    IEnumerator GameEndDelay(bool _victory)
    {
        // WaitForSeconds uses scaled time, so at boosted speed this delay is shorter in real time;
        // placement is then cancelled before EndLevel receives the result, the collected
        // experience and the remaining health.
        yield return new WaitForSeconds(1.7f);
        GameObject.Find("InputTouches").GetComponent<GameInputManager>().deactivatePlacement();
        if(PlayerController.Instance!=null)
        PlayerController.Instance.EndLevel(_victory, temporaryExperience, playerHealth);
    }

    public void AddExperience(int _exp)
    {
        temporaryExperience += _exp;
    }



    public void TryToLoadWaveSave(int _lvlID)
    {
       
        Debug.Log("Trying to load Waves");

        PlayerController.Instance.gameEnded = false;
        // IDs above 49 and the survival ID 666 skip saved data and are generated at random with
        // 120 starting energy.
        if (_lvlID > 49 || _lvlID == 666)
        {
            dBLevelScript.generateRandomPrioritized(_lvlID);
            gameStartEnergy = 120;
            return;
        }

        // With loadFromCSV the level comes from the CSV; if no row parses, the binary resource
        // below is used instead.
        if (PlayerController.Instance.loadFromCSV)
        {
            LevelSave _lvl = new LevelCreator().GetLevelSave(_lvlID);
            if (_lvl != null)
            {
                gameStartEnergy = _lvl.startEnergy;
                dBLevelScript.generate(_lvl);
                return;
            }
        }

        BinaryFormatter formatter = new BinaryFormatter();
        string path = "Levels/Level" + _lvlID;
        // Binary levels are loaded from Resources/Levels/Level{id}; if none is found the method
        // returns without generating, so readyToStart stays false.
        TextAsset bin = Resources.Load(path) as TextAsset;
        if (bin == null)
            return;
        Stream stream = new MemoryStream(bin.bytes);
        LevelSave loadedLvl = (LevelSave)formatter.Deserialize(stream);
        gameStartEnergy = loadedLvl.startEnergy;
        dBLevelScript.generate(loadedLvl);
        
    }

    public void UpdateButtons()
    {
        UpdateTurretButtons(energy);
    }

    public delegate void UpdateTurretButton(int energy);


}
