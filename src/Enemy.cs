/*
 * Describes an attacking unit: its movement, what it costs the player when it gets through, and
 * how it picks targets and takes damage. Copy builds a fresh instance from a template.
 * ReturnEnemyUnit finds the nearest non-enemy unit ahead in the same lane for the controller to
 * shoot. GotDamage applies attack-type and unit-type modifiers before passing the rest to
 * EnemyController or DBUnitsScript.
 */
using System;
using UnityEngine;

[Serializable]
public class Enemy : BaseUnit
{

    public float speed;
    public int damageToPlayer;
    public bool flying;
	public bool slowed = false;
	public bool bashed = false;
 
    public GameObject prefab;

    public Transparency enemyTransperency;
    public float stopDistance;

	public int experience;

    public Enemy() { }

    public Enemy(float _speed, int _dmgToPlayer, bool _fly, Transparency _transparency)
	{
		this.speed = _speed;
		this.damageToPlayer = _dmgToPlayer;
		this.flying = _fly;
        this.enemyTransperency = _transparency;

	}
    
    public Enemy Copy()
	{
        Enemy copy = new Enemy(this.speed, this.damageToPlayer, this.flying, this.enemyTransperency);

		copy.ID = this.ID;
		copy.name = this.name;
		copy.unitHP = this.unitHP;
		copy.attackSpeed = this.attackSpeed;
		copy.damage = this.damage;
		copy.fireDistance = this.fireDistance;
		copy.unitObj = this.unitObj;
		copy.inPool = true;
		copy.DBUnitsScript = this.DBUnitsScript;
        copy.enemyTransperency = this.enemyTransperency;
		copy.canShootBack = true;
        copy.stopDistance = this.stopDistance;
		copy.bashed = this.bashed;
        copy.canShootBack = this.canShootBack;
        copy.shootingOnlyOneLine = this.shootingOnlyOneLine;
		copy.experience = this.experience;
		copy.type = this.type;
		copy.prefab = this.prefab;

        return copy;
	}

    /// <summary>
    /// Candidates must share this unit's z lane and lie at or left of its x, and a stopGenerator
    /// enemy only considers units whose type is generator. When nothing qualifies, the result is a
    /// fresh BaseUnit with no unitObj rather than null.
    /// </summary>
    public override BaseUnit ReturnEnemyUnit(int condition = 0)
	{
        
        base.ReturnEnemyUnit();

		// Если неатакующий, то выходим
		if (enemyTransperency == Transparency.notAttack)
			return null;

		BaseUnit resultUnit = new BaseUnit();

		Vector3 enemyPosition = unitObj.transform.position;

		// Because the search starts at 1000, only units closer than that can be chosen.
		float distance = 1000;
        if (DBUnitsScript.UnitsDB.Count > 0)
		{
			foreach (BaseUnit item in DBUnitsScript.UnitsDB)
			{
                if (item is Enemy)
                    continue;

				if (item.unitObj.transform.position.z != unitObj.transform.position.z)
					continue;

				if (item.unitObj.transform.position.x > unitObj.transform.position.x)
					continue;
                
                if (this.enemyTransperency == Transparency.stopGenerator && (item as Turret).type != "generator")
                    continue;

				float curdistance = Vector3.Distance(enemyPosition, item.unitObj.transform.position);

				if (curdistance < distance)
				{
					distance = curdistance;
					resultUnit = item;
				}
			}
		}

		return resultUnit;
	}

    /// <summary>
    /// The first switch adjusts by attack type and the second by this unit's type. For example, 10
    /// electro damage on a fly unit becomes 6.6, then 1.32, and 10 gun damage on a tech unit
    /// becomes 7.
    /// </summary>
    public override float GotDamage(float dmg, string atttype, float additional = 0f)
	{
        
		// Считаем дополнительные модификаторы
		switch (atttype) {
			case "bash":
				// A bash hit has a 20% chance to stun, then slows like a slow hit unless the type
				// is immune; the damage value is also passed in as the slow strength.
				if (UnityEngine.Random.value < 0.2f)
					unitObj.GetComponent<EnemyController>().Bashed();
				if (this.type != "immune")
					unitObj.GetComponent<EnemyController>().AttackedBySlower(dmg,additional);
				break;
			case "slow":
                if (this.type != "immune")
    				unitObj.GetComponent<EnemyController>().AttackedBySlower(dmg,additional);
    			break;
			case "aa":
				if (this.type != "fly")
					dmg = 0;
				break;
			case "rocket":
				if (this.type == "fly")
					dmg = 0;
				break;
			case "electro":
				if (this.type != "tech")
					dmg *= 0.66f;
				break;
			
		}

		switch (type) {
			case "fly":
				if (atttype != "aa")
					dmg /= 5;
				break;

			case "dodge":
				// A dodge unit ignores non-rocket hits 15% of the time and returns its HP
				// unchanged.
				if (atttype != "rocket" && (UnityEngine.Random.value < 0.15f))
					return unitHP;
				break;

			case "tech":
				if (atttype == "gun")
					dmg *= 0.7f;
				break;
			
		}

       
		this.unitHP -= dmg;

		if (unitHP > 0)
		{
			unitObj.GetComponent<EnemyController>().ApplyDamage(dmg);
		}
        else
        {
			if (DBUnitsScript != null) DBUnitsScript.DestroyUnit(this,true);
        }

		return unitHP;
	}

	public override void ApplyDamageToPlayer()
	{
        
		// Отнимаем жизни у игрока
		base.ApplyDamageToPlayer();
		GameController.Instance.ReceiveDamageToPlayer(damageToPlayer);

	}

	public override void Die()
	{
        
		unitObj.GetComponent<EnemyController>().Die();

	}

	#region TRANSPARENCY_ENUM
	public enum Transparency {

		stopAll		 = 0,   // не проходит, не атакует
        stopGenerator = 1,   // не проходит, атакует генератор
		stopNothing = 2,	 // проходит, стреляет
		notAttack	 = 3,     // проходит, не стреляет

	}
    #endregion
}
