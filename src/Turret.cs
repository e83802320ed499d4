/*
 * Holds a turret's stats and its target choice. ReturnEnemyUnit keeps the current target while it
 * stays alive, visible and in range, and otherwise rescans DBUnitsScript.UnitsDB. GotDamage and
 * Die hand their results to TurretController, and the + operator adds a UnitStats' numbers into
 * the turret in place.
 */
using System;
using UnityEngine;

[Serializable]
public class Turret : BaseUnit
{
	public int price;

	public bool shootingProjectile; //цепляем снаряд 

	public GameObject projectile; 
	public float rotatingSpeed = 75;

	public bool charged; // На всякий случай если появятся монстры заряжающие атакующую башню 

	public Turret(){}

	public static Turret operator + (Turret turret, UnitStats unitStats ){

		turret.unitHP += unitStats.unitHP;
		turret.damage += unitStats.damage;
		turret.attackSpeed += unitStats.attackSpeed;
		turret.fireDistance += unitStats.fireDistance;
		return turret;
	}

    public Turret Copy()
	{
		return new Turret()
		{
			ID = this.ID,
			name = this.name,
			unitHP = this.unitHP,
			attackSpeed = this.attackSpeed,
			damage = this.damage,
			fireDistance = this.fireDistance,
			unitObj = this.unitObj,
			price = this.price,
			type = this.type,
			shootingProjectile = this.shootingProjectile,
			projectile = this.projectile,
            DBUnitsScript = this.DBUnitsScript,
            rotatingSpeed = this.rotatingSpeed,
            charged = this.charged,
            canShootBack = this.canShootBack,
            shootingOnlyOneLine = this.shootingOnlyOneLine
			};
    }

    public override BaseUnit ReturnEnemyUnit(int condition = 0)
	{

        // A target that is dead, tagged shadow, out of range or without a unitObj is dropped and a
        // new search starts.
        if ((this.targetUnit != null) && (this.targetUnit.unitHP > 0) && (this.targetUnit.unitObj != null) && (this.targetUnit.unitObj.tag != "shadow"))
        {

            float distance = Vector3.Distance(unitObj.transform.position, this.targetUnit.unitObj.transform.position);

			if (distance < this.fireDistance)
			{
				return this.targetUnit;
			}
        }

		this.targetUnit = null;

		BaseUnit groundEnemy = null; // Ближайший юнит земли
		BaseUnit airEnemy = null; // Ближайший юнит воздуха

		// Выбираем юнитов на земле
		Vector3 towerPosition = unitObj.transform.position;

        if (DBUnitsScript.UnitsDB.Count > 0)
		{

			foreach (BaseUnit item in DBUnitsScript.UnitsDB)
			{
                if (item is Turret)
					continue;

				
				if (item.unitObj.tag == "shadow") // Если он уже мертв
					continue;
                
				if (this.shootingOnlyOneLine){
                    if (item.unitObj.transform.position.z != unitObj.transform.position.z)
						continue;
				}

                // Slow and bash turrets skip enemies whose x is smaller than the turret's, so they
                // only pick those at or to the right of it.
                if (this.type == "slow" || this.type == "bash"){
                    if (item.unitObj.transform.position.x < unitObj.transform.position.x)
					continue;
				}

				// Fly enemies can't be picked by rocket, slow, bash or electro turrets, and an aa
				// turret picks nothing but fly enemies.
				if (item.type == "fly")
				{
					if (this.type == "rocket" || this.type == "slow" || this.type == "bash" || this.type == "electro")
						continue;
				}
				else
				{
					if (this.type == "aa")
						continue;
				}

				float curdistance = Vector3.Distance(towerPosition, item.unitObj.transform.position);

				if (curdistance > this.fireDistance)
					continue;

				if (item.type == "fly")
				{
                    // The nearest air enemy and the nearest ground enemy are tracked apart. An
                    // equal distance replaces the earlier pick, so the later item wins a tie.
                    if ((airEnemy!= null) && (curdistance > Vector3.Distance(towerPosition, airEnemy.unitObj.transform.position)))
						continue;

					airEnemy = item;
				}
				else
				{
                    if ((groundEnemy != null) && (curdistance > Vector3.Distance(towerPosition, groundEnemy.unitObj.transform.position)))
						continue;

					groundEnemy = item;
				}
				
			}
		}


		// Otherwise ground targets win: with a ground enemy at 4 and a fly enemy at 2, a non-aa
		// turret picks the ground one.
		if ((this.type == "aa") || (groundEnemy == null)) // Если башня - ПВО, или нет наземных противников
		{
			targetUnit = airEnemy;
		}
		else
			
			targetUnit = groundEnemy;

		return targetUnit;
	}

	public override float GotDamage(float dmg, string atttype, float additional = 0f)
	{

		// Unlike BaseUnit.GotDamage, HP isn't clamped here, so it can go negative before the unit
		// is destroyed.
		this.unitHP -= dmg;

		if (unitHP > 0)
		{
			unitObj.GetComponent<TurretController>().ApplyDamage(dmg);                       
		}
        else
        {
			if (DBUnitsScript != null) DBUnitsScript.DestroyUnit(this,false);
        }

		return unitHP;
	}

	public override void Die()
	{
		unitObj.GetComponent<TurretController>().Die();
	}
}
