/*
 * Holds the shared stats of a battle unit, either an Enemy or a Turret, copied from a UnitStats
 * component by AssignBaseStats. The virtual targeting, damage and death hooks do nothing here, and
 * subclasses override them. GotDamage here lowers HP, then either updates the unit's controller or
 * asks DBUnitsScript to remove the unit.
 */
using System;
using UnityEngine;

[Serializable]
public class BaseUnit
{
    public int ID;
    public string name = string.Empty;

    public float unitHP;
    public float attackSpeed;
    public float damage;
    public float fireDistance;
    public bool inPool = true;
	public GameObject unitObj;
	public string type = string.Empty;
	public Sprite buttonSprite;
	public DBUnits DBUnitsScript;
	public bool canShootBack;
    public bool shootingOnlyOneLine = true;
    public BaseUnit targetUnit;
	public int levelToGet;

    /// <summary>
    /// Adds the right operand's HP, damage, attack speed and range into the left one and returns
    /// that same object, so the left unit is changed in place.
    /// </summary>
    public static BaseUnit operator +(BaseUnit unit1, BaseUnit unit2) {

        unit1.unitHP += unit2.unitHP;
        unit1.damage += unit2.damage;
        unit1.attackSpeed += unit2.attackSpeed;
        unit1.fireDistance += unit2.fireDistance;
        return unit1;

    }

    public void AssignBaseStats(UnitStats stats)
    {
        this.ID = stats.uID;
        this.name = stats.uName;
        this.unitHP = stats.unitHP;
        this.attackSpeed = stats.attackSpeed;
        this.damage = stats.damage;
        this.fireDistance = stats.fireDistance;
        this.unitObj = stats.gameObject;
        this.type = stats.type;
		this.buttonSprite = stats.buttonSprite;
		this.canShootBack = stats.canShootBack;
        this.shootingOnlyOneLine = stats.oneLineShootingOnly;
    }

    public virtual bool DefineStopCondition()
    {
        return false;
    }

    public virtual BaseUnit ReturnEnemyUnit(int condition = 0) {
        return null;
    }

    public virtual void ApplyDamageToPlayer() {}

    public virtual void Die() {}

	public virtual float GotDamage(float dmg, string atttype, float additional = 0f)
    {

        // Health is clamped at zero, so 5 damage on 3 HP leaves 0 and the unit is destroyed rather
        // than updated.
        float curHealth = unitHP;
        curHealth -= dmg;
		if (curHealth<0) curHealth = 0;
        unitHP = curHealth;

		if (curHealth>0)
		{
			// The controller is picked by runtime type: an Enemy goes to EnemyController, and any
			// other unit goes to TurretController.
			if (this is Enemy)
			{
				
				unitObj.GetComponent<EnemyController>().ApplyDamage(dmg);                       
			}
			else
			{
				unitObj.GetComponent<TurretController>().ApplyDamage(dmg);         
			}      
		}
		else
		{
			if (DBUnitsScript != null) DBUnitsScript.DestroyUnit(this,false); 
		}

        return curHealth;
    }

    public virtual bool isEnemy()
	{
		if (unitObj.GetComponent<EnemyController>() != null)
		{
			return true;
		}
		else
			return false;
	}

    public virtual Vector3 Position() {
        return unitObj.transform.position;
    }

}
