/*
 * Keeps the battle's unit templates and every live unit in UnitsDB. Awake first writes the
 * EnemiesConfig and TurretsConfig text into prefab UnitStats, then turns each researched base
 * turret into a Turret template with a shop button. Enemy templates are built later from a level's
 * appearance counts in AssignEnemyLibraryBase. Spawning copies a template, clones its object and
 * adds the copy to UnitsDB; DestroyUnit, DestroyUnits and area damage take units out again, and
 * DestroyUnit then tests whether the level is won.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;


public class DBUnits : MonoBehaviour
{
    public GameObject healthBarsSet;

    [SerializeField]
    private GameController gameControllerScript;  // game state, battle end states and ect.
    [SerializeField]
    private PlayerController playerControllerScript; // get from controller to display max open tuerret
    [SerializeField]
    private Camera mainCam; // camera to create array on touch screen pos
    [SerializeField]
    private Canvas canvas; // canvas to display health bars
    public DBUnits DbUnitsScript;
    
    [SerializeField]
    public List<BaseUnit> UnitsDB = new List<BaseUnit>(); // all units objects array
    [SerializeField]
    private List<Enemy> EnemiesBase = new List<Enemy>(); // base array of enemies for get stats
    [Header("Enemies")]
    [SerializeField]
    private List<GameObject> EnemyPrefArray; // prefabs array of enemies for creating      
    [Header("Turrets")]
    [SerializeField]
    private List<GameObject> TurretsPrefArray; // prefabs array of turrets for creating
    private List<GameObject> TurretButtonList = new List<GameObject>(); // created turret buttons
    [SerializeField]
    private GameObject canvasButtonsSet; // canvas to place turret buttos
    [SerializeField]
    private GameObject TurretButon; // prefab of a turret button
    /// <summary>
    /// Turret templates, one per researched base turret in prefab order; ReturnTurret searches it
    /// by ID.
    /// </summary>
    [SerializeField]
    private List<Turret> TurretsBase = new List<Turret>();
    [SerializeField]
    private DBLevel dBLevelScript;
    private void Awake()
    {        
        Debug.Log("DB AWAKEN");
        // The singletons replace any inspector values; AssignTurretsLibraryBase below reads
        // research flags through playerControllerScript.
        gameControllerScript = GameController.Instance;
        playerControllerScript = PlayerController.Instance;
        // Must run before AssignTurretsLibraryBase, which reads UnitStats from the
        // TurretsPrefArray entries created here.
        GetStatsFromDB();
        Debug.Log("DB Got stats");
        AssignTurretsLibraryBase();
        Debug.Log("DB Assigned turrets");
        DbUnitsScript = this;
    }

    public void AssignTurretButton(Turret turret)
    {
        GameObject turretButton = Instantiate(TurretButon);
        TurretButtonList.Add(turretButton);
        ButtonAction buttonAction = turretButton.GetComponent<ButtonAction>();
        buttonAction.Init(turret);
        turretButton.transform.SetParent(canvasButtonsSet.transform);
        // SetParent keeps the world scale, so the local scale is reset to one to take the
        // container's scale; SetAsLastSibling then lists buttons in call order.
        turretButton.transform.localScale = new Vector3(1, 1, 1);
        turretButton.transform.SetAsLastSibling();
    }

    public bool AssignTurretsLibraryBase()
    {
        // Flag 60 is the one the loop below tests for i = 6; when it is set the button container
        // is enlarged to 70 by 500.
        if (playerControllerScript.turretIsResearched[60])
        {
            RectTransform rectTransform = canvasButtonsSet.GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(70, 500);
        }

        // Example: with only turrets 1 and 3 researched, i = 1 reads TurretsPrefArray[0] and i = 3
        // reads TurretsPrefArray[1].
        for (int i = 1; i < 8; i++) // turret ids start with 1
        {
            // With no player controller no index is skipped, so all seven are built.
            if (playerControllerScript != null)
                if (!playerControllerScript.turretIsResearched[i * 10])
                {
                    continue;
                }
                    

            // TurretsPrefArray holds only the researched base turrets, in type order, one for each
            // turret already added to TurretsBase.
            UnitStats s = TurretsPrefArray[TurretsBase.Count].GetComponent<UnitStats>();
            Turret tmpBase = new Turret();

            tmpBase.AssignBaseStats(s);
            tmpBase.shootingProjectile = s.shootingProjectile;
            tmpBase.projectile = s.Projectile;
            tmpBase.price = s.price;
            tmpBase.DBUnitsScript = this;
            tmpBase.rotatingSpeed = s.rotatingSpeed;
            tmpBase.type = s.type;

            AssignTurretButton(tmpBase);

            // Adding only after the lookup keeps TurretsBase.Count equal to the next prefab index.
            TurretsBase.Add(tmpBase);

        }
        return true;
    }

    /// <summary>
    /// Linear scan where a later match overwrites an earlier one; when no ID matches, a newly
    /// constructed Turret comes back rather than null.
    /// </summary>
    public Turret ReturnTurret(int _ID)
    {        
        Turret returnTurret = new Turret();
        for (int i = 0; i < TurretsBase.Count; i++)
        {
            if (TurretsBase[i].ID == _ID)
            {
                returnTurret = TurretsBase[i];
            }
        }
        return returnTurret;
    }

    /// <summary>
    /// Returns a copy of the template only when its price is at most the current energy; price 30
    /// with energy 25 gives null. Energy is only read here, not spent.
    /// </summary>
    public Turret ReturnTurretToCreate(int turrID)
    {
        Turret tmpTurret = ReturnTurret(turrID);
        Turret newTurret = null;

        if (tmpTurret != null)
        {
            int price = tmpTurret.price;
            int energy = gameControllerScript.Energy;
            if (price <= energy)
            {
                newTurret = tmpTurret.Copy();
            }                           
        }

        return newTurret;
    }

    public void PlacingNewTurret(Turret TurretToPlace, Vector3 pressedPos)
    {
        // A null request, such as the one ReturnTurretToCreate gives when energy is short, places
        // nothing.
        if (TurretToPlace == null)
        {
            return;
        }


        PlayerController.Instance.PlayerBuiltSomeTurret(TurretToPlace.ID);
        DailyTask.Instance.TaskActionDone(TaskAction.BuildTuret, TurretToPlace.ID, 1);
        Turret tmp = TurretToPlace.Copy();
        // The clone takes the active state of its source, so it is switched on explicitly, and
        // tmp.unitObj is then pointed at the scene object instead of its source.
        GameObject newTurret = Instantiate(tmp.unitObj, pressedPos, Quaternion.identity);
        newTurret.SetActive(true);
        tmp.unitObj = newTurret;
        newTurret.GetComponent<TurretController>().InitTurret(tmp, canvas, DbUnitsScript, mainCam);
        UnitsDB.Add(tmp);
    }

    public GameObject GetReferenceEnemy(int ID)
    {
        if (ID >= EnemyPrefArray.Count)
        {            
            return null;
        }
        return EnemyPrefArray[ID];
    }

    public void AssignEnemyLibraryBase(int[] enemyAppearence) 
    {
        // load existing mobs - true or false from DBlevels
        for (int i = 0; i < enemyAppearence.Length; i++)
        {
            // Index i maps to the resource Enemies/(i + 1), so a positive entry 2 loads Enemies/3.
            // Only whether the count is positive matters here; the objects are deactivated and
            // serve as prefabs.
            if (enemyAppearence[i] > 0)
            {
                GameObject curr = Instantiate(Resources.Load<GameObject>("Enemies/" + (i + 1)));
                curr.SetActive(false);
                EnemyPrefArray.Add(curr);
            }
        }

        // create sample enemies to get stats from their scripts
        foreach (GameObject obj in EnemyPrefArray)
        {
            // Every object in EnemyPrefArray gets a template, including any it held before this
            // call.
            UnitStats s = obj.GetComponent<UnitStats>();
            Enemy enemy = new Enemy(s.uSpeed, s.playerDmg, s.flying, s.Transperency);
            enemy.AssignBaseStats(s);
            enemy.stopDistance = s.stopDistance;
            enemy.DBUnitsScript = this;            
            enemy.experience = s.experience;

            enemy.prefab = obj;

            EnemiesBase.Add(enemy);            
        }

        dBLevelScript.FillUS();
		
		SoundControl.Instance.LoadEnemySounds(enemyAppearence);
    }

    public void InstantiateEnemy(int _ID, Vector3 posToCreate)
    {
        // Every template whose ID matches spawns one enemy; an unknown ID spawns nothing.
        foreach (Enemy enm in EnemiesBase)
        {
            if (enm.ID == _ID)
            {
				Enemy newEnemy = enm.Copy();
                // The object comes from the pool for the template's prefab, and the copy is
                // registered in UnitsDB after its controller is initialised.
                newEnemy.unitObj = FastPoolManager.GetPool(enm.prefab, true).FastInstantiate(posToCreate, Quaternion.identity, null);
                EnemyController enemyController = newEnemy.unitObj.GetComponent<EnemyController>();
                enemyController.InitUnit(newEnemy, canvas, DbUnitsScript, mainCam);
                UnitsDB.Add(newEnemy);
            }
        }
    }

    public void ApplyAreaDamage(Vector3 _epicenter, float _damage, string _type)
    {
		// Damage falls off linearly from full at the epicentre to zero at the radius: with 100
		// damage, a unit 0.9 away takes 50.
		float explosionRadius = 1.8f;

        SoundControl.Instance.PlayBattleSounds(SoundsType.RocketExplodeSound);

        // Over a copy: a unit the blast kills leaves UnitsDB at once.
        foreach (BaseUnit unit in UnitsDB.ToArray())
        {
            if (unit is Enemy)
            {
                float dist = Vector3.Distance(unit.unitObj.transform.position, _epicenter);
                if (dist <= explosionRadius)
                {
                    float proximity = Mathf.Max(1f - dist / explosionRadius, 0f);
                    float damage = _damage * proximity;

                    unit.GotDamage(damage, _type, 0f);
                }
            }            
        }
    }
    
    public void DestroyUnit(BaseUnit unitToDestroy, bool byPlayer = false) // destroy exact unit. If by player - Award experience.
    {
        // Matching is by reference. If the unit is not in UnitsDB nothing is removed or awarded,
        // yet the end check still runs.
        foreach (BaseUnit unit in UnitsDB)
        {
            if (unit == unitToDestroy)
            {
                if (unitToDestroy is Enemy)
                {
                    if (byPlayer)
                    {
                        // Experience, the destroyed-enemy count and the daily task are credited
                        // only for enemies killed by the player.
                        gameControllerScript.AddExperience((unitToDestroy as Enemy).experience);
                        PlayerController.Instance.localPlayer.destroyedEnemies++;
                        DailyTask.Instance.TaskActionDone(TaskAction.Destroy, unitToDestroy.ID, 1);
                    }
                }
                else
                {
					SoundControl.Instance.PlayBattleSounds(SoundsType.TurretDeathSound);
                }
                UnitsDB.Remove(unitToDestroy);
                unitToDestroy.Die();
                // Remove changed the list being enumerated, so the loop must stop here or the next
                // step would throw.
                break;
            }
        }
        EndGameCheck();
    }

    private void EndGameCheck()
    {
        // The level is won only when moboList is empty, level.generated is true and no enemy
        // remains in UnitsDB; a single enemy left returns early.
        if (dBLevelScript != null)
        {
            if (dBLevelScript.moboList.Count == 0 && dBLevelScript.level.generated)
            {
                foreach (BaseUnit unit in UnitsDB)
                {
                    if (unit.isEnemy())
                    {
                        return;
                    }
                }
                gameControllerScript.GameEnd(true);
                EnemyPrefArray.Clear();
            }
        }        
    }

    public void DestroyHealthBars()
    {
    }

    public void DestroyUnits(int type = 0) // 0 - all, 1 - only enemies 2 - only turrets
    {       
        // Runs over a copy because units are removed inside the loop; any type other than 1 or 2
        // removes every unit, as 0 does.
        foreach (BaseUnit unit in UnitsDB.ToArray())
        {
            if (unit is Turret && type == 1)
            {
                continue;
            }                

            if (unit is Enemy && type == 2)
            {
                continue;
            }
                
            UnitsDB.Remove(unit);
            unit.Die();
        }
    }

    public void GetStatsFromDB() // filling base with all characteristics for enemies and turrets
    {
        // enemies from DB

        TextAsset f = Resources.Load("EnemiesConfig") as TextAsset;
        // Each enemy prefab consumes one colon-separated line in list order: ID, name, HP, damage,
        // attack speed, fire distance, speed, player damage, type, experience. A prefab without
        // UnitStats still consumes its line.
        System.IO.StreamReader stream = new System.IO.StreamReader(new System.IO.MemoryStream(f.bytes));

        UnitStats stats = null;
        string pushedLine;

        foreach (GameObject enm in EnemyPrefArray)
        {
            pushedLine = stream.ReadLine();
            string[] splittedLine = pushedLine.Split(':');

            stats = enm.GetComponent<UnitStats>();
            if (stats == null)
                continue;

            stats.uID = int.Parse(splittedLine[0]);
            stats.uName = splittedLine[1];
            // Invariant culture makes the decimal point a dot whatever the device locale.
            stats.unitHP = float.Parse(splittedLine[2], CultureInfo.InvariantCulture);
            stats.damage = float.Parse(splittedLine[3], CultureInfo.InvariantCulture);
            stats.attackSpeed = float.Parse(splittedLine[4], CultureInfo.InvariantCulture);
            stats.fireDistance = float.Parse(splittedLine[5], CultureInfo.InvariantCulture);
            stats.uSpeed = float.Parse(splittedLine[6], CultureInfo.InvariantCulture);
            stats.playerDmg = int.Parse(splittedLine[7]);
            stats.type = splittedLine[8];
            stats.experience = int.Parse(splittedLine[9]);
        }
        stream.Close();

        // turrets from DB

        f = Resources.Load("TurretsConfig") as TextAsset;
        stream = new System.IO.StreamReader(new System.IO.MemoryStream(f.bytes));
        stats = null;

        while ((pushedLine = stream.ReadLine()) != null)
        {
            string[] splittedLine = pushedLine.Split(':');
            int sID = int.Parse(splittedLine[0]);
            // Lines for unresearched IDs are skipped before anything is created.
            if (!PlayerController.Instance.turretIsResearched[sID])
                continue;
            // An ID divisible by ten opens a base turret: its prefab is Turrets/(ID / 10) and its
            // look is chosen from choosenTurets; ID 20 with choosenTurets[1] = 3 loads
            // animations/23 and sets uID 23.
            if (sID%10 == 0)
            {
                GameObject turretObj = Instantiate(Resources.Load<GameObject>("Turrets/" + sID / 10));
                int chosenAnim = PlayerController.Instance.choosenTurets[sID / 10 - 1] + sID;
                Debug.Log(chosenAnim);
                GameObject Image = Instantiate(Resources.Load<GameObject>("Turrets/animations/" + chosenAnim), Vector3.zero, PositionChanger.CamRotation);
                Image.transform.SetParent(turretObj.transform);
                Image.transform.localPosition = Vector3.zero;
                Image.transform.localScale = Vector3.one;
                Image.transform.localEulerAngles = new Vector3(90, 0, 0);
                // Kept inactive in TurretsPrefArray, where AssignTurretsLibraryBase reads its
                // stats.
                turretObj.SetActive(false);
                TurretsPrefArray.Add(turretObj);
                
                stats = turretObj.GetComponent<UnitStats>();
                stats.turretImg = Image.GetComponent<SpriteRenderer>().sprite;
                stats.uID = chosenAnim;
                
            }
                            
            // Lines before the first base line find stats null and are skipped; every later line
            // works on the most recently created base turret.
            if (stats == null)
                continue;

            stats.uName = splittedLine[1];
            // HP, damage, attack speed and fire distance add up over the base line and its
            // following lines, while name, canShootBack, type, price and open level are
            // overwritten, so the last such line decides them.
            stats.unitHP += float.Parse(splittedLine[2], CultureInfo.InvariantCulture);
            stats.damage += float.Parse(splittedLine[3], CultureInfo.InvariantCulture);
            stats.attackSpeed += float.Parse(splittedLine[4], CultureInfo.InvariantCulture);
            stats.fireDistance += float.Parse(splittedLine[5], CultureInfo.InvariantCulture);
            stats.canShootBack = bool.Parse(splittedLine[6]);
            stats.type = splittedLine[7];
            stats.price = int.Parse(splittedLine[8]);
            stats.openLVL = int.Parse(splittedLine[9]);
        }
        stream.Close();
    }
}
