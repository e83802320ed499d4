using System.Collections.Generic;
using UnityEngine;

public class Aura : MonoBehaviour {

	GameObject thisUnit;

	[SerializeField]
	private string bufftype;

	[SerializeField]
	private string targetTypes;
	[SerializeField]
	private float health;
	[SerializeField]
	private float damage;
	[SerializeField]
	private float AS;

	[SerializeField]
	private HashSet<GameObject> targets = new HashSet<GameObject>();

	/// <summary>
	/// Sums damage, health and attack speed into the left operand. That operand is changed in place
	/// and returned.
	/// </summary>
	public static Aura operator + (Aura a, Aura b) {
		a.damage += b.damage;
		a.health += b.health;
		a.AS += b.AS;
		return a;
	}

	// Use this for initialization
	void Start () {

		// The aura sits under its unit, and the parent's tag decides which units count as allies
		// on entry.
		thisUnit = transform.parent.gameObject;

		LeanTween.scale(this.gameObject, new Vector3(1.1f,1.1f,1.1f), 0.5f)
		.setLoopPingPong();

	}
	
	// Update is called once per frame
	void Update () {

	}

	void OnTriggerEnter(Collider other) {

		if (other.tag != thisUnit.tag) // находим только своих
			return;

		bool noTypeMatched = true;

		// targetTypes is a colon-separated list, and a unit is affected only if its UnitStats type
		// matches one entry. Units without UnitStats never match.
		foreach (string targetType in targetTypes.Split(':'))
		{

			UnitStats stats = other.GetComponent<UnitStats>();

			if (stats == null)
				continue;

			if (targetType == stats.type)
			{
				noTypeMatched = false;
				break;
			}

		}

		if (noTypeMatched)
			return;

		this.targets.Add(other.gameObject);

		// An aura tagged Enemy heals the ally. Any other aura buffs a turret's damage and attack
		// speed.
		if (this.tag == "Enemy")
		{
			EnemyController script = other.GetComponent<EnemyController>();
			script.startHeal(this.health);
		}
		else
		{
			TurretController script = other.GetComponent<TurretController>();

			if (script != null)
				script.getPsychoBuff(this.damage, this.AS);
		}

	}

	/// <summary>
	/// On exit, the unit leaves the targets, a turret's buff is reset to zero and an enemy's healing
	/// stops. The tag check here uses the aura's own tag.
	/// </summary>
	void OnTriggerExit(Collider other) {

		if (other.gameObject == null)
			return;

		if (other.tag != this.tag)
			return;

		this.targets.Remove(other.gameObject);

		if (other.tag == "Turret")
		{

			if (other.GetComponent<TurretController>())
				other.GetComponent<TurretController>().getPsychoBuff(0f,0f);

		}

		else

		{

			if (other.GetComponent<EnemyController>()) {

				other.GetComponent<EnemyController>().stopHeal();

			}

		}

	}

	void OnDestroy() {

		LeanTween.cancel(gameObject);

		// Every unit in targets that still exists gets the exit handling, so buffs and heals are
		// cleared when the aura goes away.
		foreach (GameObject unit in new List<GameObject>(this.targets))
		{
			if (unit != null)
				this.OnTriggerExit(unit.GetComponent<Collider>());
		}

	}
}
