/*
 * Holds inspector data for one unit type, with turret fields first, enemy fields after, and two
 * ratings derived from them.
 */
using UnityEngine;

public class UnitStats : MonoBehaviour {
    public bool developer;
    public bool isTurret;
    public int uID;
    public string uName;
    [Header("Turrets")]
    public int price;
    public float unitHP;
    public float attackSpeed;
    public float damage;
    public float fireDistance;
    public bool shootingProjectile;
    public GameObject Projectile;
    public bool canShootBack;
    public bool oneLineShootingOnly;
    public int openLVL;
    public GameObject unitObj;
    public Sprite buttonSprite;
    public Sprite turretImg;
    public float rotatingSpeed = 75;

    [Header("Enemies")]
    [Tooltip("Скорость юнита")]
    public float uSpeed;
    [Tooltip("Урон наносимый базе игрока")]
    public int playerDmg;
    [Tooltip("Летающий или нет")]
    public bool flying;
    [Tooltip("Урон: по всем/генератору/нет урона")]
    public Enemy.Transparency Transperency;
    [Tooltip("Остановка на дистанции ...")]
    public float stopDistance;
    [Tooltip("Опыт игроку за убийство юнита")]
    public int experience;
    public string type;
    // Use this for initialization
    void Awake()
    {
        
    }
	
	// Update is called once per frame
	void Update () {
	
	}
    
    /// <summary>
    /// This is damage per second for one shot every 30 / attackSpeed seconds, so damage 20 at
    /// attackSpeed 15 gives 10.
    /// </summary>
    public float DPS()
    {
        return damage * attackSpeed/30;
    }

    /// <summary>
    /// This rating multiplies DPS by health, so 10 DPS with unitHP 200 gives 2000.
    /// </summary>
    public float Str()
    {
        return DPS()*unitHP;
    }
}
