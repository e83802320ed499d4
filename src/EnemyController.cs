using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyController : MonoBehaviour {
  
	// Скрипты 
	[SerializeField]
    private DBUnits DBUnitsScript;		// DBUnits сцены

	[SerializeField]
	Enemy					thisUnit;					// это мы

	private Transform		thisTransform;

	[SerializeField]
	public bool				moveAllowed;				// движемся ли

	[SerializeField]
	private	float			speed;						// ед/с      СКОРОСТЬ КОРАБЛЯ
	[SerializeField]
	private float			currentSpeed;				// ед/с

	private BaseUnit		targetUnit;					// цель, кторой наносим урон

	[SerializeField]
	private float				damage;					// урон
	[SerializeField]
	private float				delayBetweenShots;		// задержка между выстрелами
	[SerializeField]
	private float				currentDelayBetweenShots;	// задержка между выстрелами
	private float				nextShootingTime;		// ВОТ ТУТ СТРЕЛЯЕМ

	// Отображение текущего здоровья
	[SerializeField]
	private GameObject			healthBarPrefab;
	private GameObject			healthBar;
	private Camera 				mainCamera;

	private Transform			SliderRect;

	[SerializeField]
	private float				maxHealth;

	[SerializeField]
	private float				currentHealth;

	[SerializeField]
	private GameObject 			unitPrefab;

    [SerializeField]
	public GameObject			Image;
	private Animator			anim;

	private Vector3 			animPointerPos;

	private AudioSource			AS;

	public int 		shadowStatus;

	float			slowDuration = 3f;
	float 			bashDuration = 2f;

	float			healthPanelOffset = 0.5f;

	bool			fall = false;

	// Статусы
	[System.Flags]
	private enum Status {

		Idle	= 0,
		Move	= 1 << 0,
		Shoot	= 1 << 1,
		Die		= 1 << 2,

	}
	private Status unitStatus;                              // какое действие выполняем

	// Инициализация на Awake()
	void Awake()
	{
		// Default values
		thisTransform   = gameObject.transform;
	}

    // Update is called once per frame
    void FixedUpdate () {

		// fall keeps a dying flyer drifting even after movement has been disabled.
		if (moveAllowed || fall)
			{
	            // Двигаемся только в том случае, если движение
	            // было разрешенно 
	            thisTransform.Translate(Vector3.left * currentSpeed * Time.fixedDeltaTime);

				// А если fall, то перемещаем хэлсбар и анимацию
				if (healthBar != null)
				{
					// Bar width is HP * 0.035, capped at 0.5. For example, 10 HP gives 0.35 and 20
					// HP is capped at 0.5.
					float sliderScale = thisUnit.unitHP * 0.035f;

					float xScale = (sliderScale <= 0.5f) ? sliderScale : 0.5f;

					healthBar.transform.position = new Vector3(gameObject.transform.Find("GameObject").position.x,
					                                          gameObject.transform.Find("GameObject").position.y,
					                                          gameObject.transform.Find("GameObject").position.z + 0.6f * gameObject.transform.Find("GameObject").up.z);

					healthBar.transform.localScale = new Vector3(xScale, 0.15f, thisUnit.unitHP*0.15f);


				}

				// Вылетание за границу экрана с утроном игроку (a dying flyer that falls past it is
				// already gone from the units)
				if (moveAllowed && thisTransform.position.x < -13)
				   { 
				       // Делаем вылет юнита за экран
				       DBUnitsScript.DestroyUnit(thisUnit,false);
				   }
	        }

		// A shot fires on the first fixed step after nextShootingTime, and only while the Shoot
		// flag is set.
		if (((unitStatus & Status.Shoot) != 0) && (nextShootingTime < Time.time))
		    {
		        // Если можем и хотим атаковать, а также
		        // если уже можно стрелять, то стреляем.
		        MakeAShot();
		    }
    }

	void Update()
	{

		// Выход из тени
		if (shadowStatus == 0)
			if ((thisTransform.position.x < 0) || ((unitStatus & Status.Shoot) != 0))
		{

			tag = "Enemy";

			shadowStatus = 1;

		}

		// Если только что показался тень
		if (shadowStatus == 1)
		if (thisTransform.position.x < -10)
		{
			tag = "shadow";
			unitStatus = Status.Die;
			GameController.Instance.ReceiveDamageToPlayer(thisUnit.damageToPlayer);
			shadowStatus = 2;
		}


		// Летящий ударивщийся о землю враг

		if (fall)
		{
			thisTransform.Translate(Vector3.down * 1.3f/1.5f * Time.deltaTime);
		}

	}
		 

	// Определяем, будем ли мы двигаться или стрелять
	private void DefineActionState()
	{
		bool shouldShoot	= false;
		bool shouldMove		= true;

		// This local hides the field. The field is assigned only when the target is in range,
		// otherwise it keeps its previous value.
		BaseUnit targetUnit = thisUnit.ReturnEnemyUnit();

		if (targetUnit != null && targetUnit.unitObj != null)
		{
			float distance = Vector3.Distance(thisTransform.position, targetUnit.unitObj.transform.position);

			// Возможно, для усложнения логики нужно будет
			// добавлять условие и для направления атак
			if (distance < thisUnit.fireDistance)
			{
                // Если мы способны хоть чем-то атаковать,
				// то определяем юнита, как возможную цель
				shouldShoot = true;
				this.targetUnit = targetUnit;

				// Проверяем, нужно ли останавливаться для боя
                if ((thisUnit.enemyTransperency != Enemy.Transparency.stopNothing) && distance < thisUnit.fireDistance)
				{                                    
					// Если расстояние до башни меньше максимального и мы
					// ей мешаем (ибо транспаренси стоп) или уже запутались с другими
					// врагами, то останавливаем движение
					shouldMove = false;
				}
			}
		}

		// Задаем состояние юнита на основании
		// возможности и необходимости стрелять и двигаться

		Status actionStatus = Status.Idle;


		// Противник будет двигаться, если может это сделать
		if (shouldMove == true)
			actionStatus |= Status.Move;


		// Противник будет стрелять, если может и хочет
		if (shouldShoot == true)
			actionStatus |= Status.Shoot;


		// Если статус изменился, то назначаем новый
		if (actionStatus != unitStatus)
		{
			AssignNewStatus(actionStatus);
		}

	}

	// Изменяем анимации и задаём движение.
	private void AssignNewStatus(Status _status)
	{
		// Обнуляем скорость анимации
		anim.speed = 1;

		// Парсим статус на состояние
		bool startMoving = !((_status & Status.Move)	== 0);
		// Flags are tested bitwise, so Move and Shoot can both be set at once.
		bool startShoot  = !((_status & Status.Shoot)	== 0);

		// И устанавливаем коректные значения в аниматор и  
		// контроллер движения
		anim.SetBool("moving",		startMoving);
		anim.SetBool("shooting",	startShoot);
		// Также определяем будем ли двигаться и обновляем состояние юнита

        moveAllowed = startMoving;
		unitStatus  = _status;	



		// Теперь разбираемся со звуками

		// Если это летающий враг, то
		// идти ему повода нет, игнорим
		if (thisUnit.type == "fly")
			return;

		// Если начали идти, включаем звук
		if (startMoving == true)
			SoundControl.Instance.PlayEnemyWalkSound(thisUnit.ID, gameObject.GetInstanceID());
		else
			SoundControl.Instance.StopEnemyWalkSound(thisUnit.ID, gameObject.GetInstanceID());
	}

	// Устанавливаем значения, необходимые для логики 
	public void InitUnit(Enemy Unt, Canvas	canv, DBUnits uScript, Camera mainCm)
	{

		// A new enemy starts as shadow until it reveals itself in Update.
		this.tag = "shadow"; // Для облака dark magic

		shadowStatus = 0;

		thisUnit = Unt;

		// Each spawn varies its speed by ±10%.
		speed = thisUnit.speed * Random.Range(0.9f, 1.1f);
		this.currentSpeed = this.speed;

        // currentSTR above 1000 scales max health. For example, 2000 doubles it.
        if(Level.currentSTR > 1000)
        this.maxHealth = thisUnit.unitHP * (Level.currentSTR / 1000);
		else this.maxHealth = thisUnit.unitHP;
		thisUnit.unitHP = this.maxHealth;

		// Текущее здоровье
		this.currentHealth = maxHealth;


		// Для отображения здоровья
		mainCamera = mainCm;

		// Скрипты и сцены
		DBUnitsScript			= uScript;

		// Урон
		this.damage				= thisUnit.damage;
		// For example, attackSpeed 15 gives a 2 s delay, and the first shot comes after half of
		// that (1 s).
		this.delayBetweenShots	= 30 / thisUnit.attackSpeed; // Стратегия менять время задержки для уловия 1 атака в сек на 1 ХП
		nextShootingTime		= Time.time + this.delayBetweenShots / 2; //Таймер для первого выстрела

		// А теперь заводит систему здоровья
		Vector3 barPosition = new Vector3(thisTransform.position.x, 
		                                  thisTransform.position.y,
		                                  thisTransform.position.z + healthPanelOffset);

		Vector3 screen_point = mainCm.WorldToScreenPoint(barPosition);
		healthBarPrefab			= uScript.healthBarsSet;
		healthBar = Instantiate(healthBarPrefab, screen_point, Quaternion.identity);
		healthBar.transform.SetParent(Unt.unitObj.transform);
		healthBar.transform.SetAsFirstSibling();

		healthBar.transform.position = new Vector3(gameObject.transform.Find("GameObject").position.x,
		                                          gameObject.transform.Find("GameObject").position.y,
		                                          gameObject.transform.Find("GameObject").position.z + 0.6f * gameObject.transform.Find("GameObject").up.z);

		SliderRect = healthBar.transform.Find("slider");

		SliderRect.transform.localPosition = new Vector3(0,0,-0.001f);

        AS = this.GetComponent<AudioSource>();

        int position;

        // The sprite offset step depends on type and is passed to MovePosition.
        switch(thisUnit.type)
        {
            case "fly": position = 6; break;
            case "tech": position = 5; break;
            default : position = 4; break;
        }

		Image.GetComponent<SpriteRenderer>().color = new Color(1,1,1,1);

        // Ставим, что мы можем двигаться
		moveAllowed = true;
			
        anim = Image.GetComponent<Animator>();

        // Инициализация параметров базовых
        this.unitStatus                = Status.Move;

        // The action state is re-evaluated immediately and then every 0.5 s.
        InvokeRepeating("DefineActionState", 0, 0.5f);

		this.currentSpeed			   = speed;
		this.currentDelayBetweenShots  = delayBetweenShots;

        PositionChanger.MovePosition(Image,position);

		SoundControl.Instance.PlayEnemyWalkSound(thisUnit.ID, gameObject.GetInstanceID());
	}
        
	private void MakeAShot()
    {
		SoundControl.Instance.PlayEnemyShootSound(thisUnit.ID,AS);
		nextShootingTime = Time.time + currentDelayBetweenShots;

        if (targetUnit != null)
		    targetUnit.GotDamage(this.damage, thisUnit.type);
    }

	public void ApplyDamage(float dmg)
	{
		float xOffset = healthBarPrefab.transform.up.x;
		currentHealth -= dmg;
		if (SliderRect != null)
		{
			// Bar scale is 0.2 plus the health fraction, capped at 0.8. For example, half health
			// gives 0.7.
			float x = 0.2f + currentHealth/maxHealth;

			x = (x < 0.8f) ? x : 0.8f;

			SliderRect.transform.localScale = new Vector3(x,1,1);



			// A local x of 0 marks the first hit, and only then is the slider shifted left.
			if (SliderRect.transform.localPosition.x == 0) // Первое попадание
				SliderRect.transform.localPosition = new Vector3(-(1-(currentHealth/maxHealth)) - xOffset,0,-0.001f);
		}	
	}

	public void startHeal(float HP) {

		// The coroutine is started by name so that StopCoroutine("Heal") can end it.
		StartCoroutine("Heal", HP);

	}

	public IEnumerator Heal(float HP) {

		while (true) {

			// Heals the unit's health and its bar by HP/2 every 0.5 s, which is HP per second,
			// with no cap at maxHealth (negative damage for the bar).
			thisUnit.unitHP += HP/2;
			ApplyDamage(-HP/2);
			yield return new WaitForSeconds(0.5f);

		}

	}

	public void stopHeal() {

		StopCoroutine("Heal");

	}
	public void Die(){

		currentHealth = 0;
		// Останавливаем дижение

		SoundControl.Instance.StopEnemyWalkSound(thisUnit.ID, gameObject.GetInstanceID());
        
        // The death sound plays only if the enemy is still right of x = -12.
        if (this.transform.position.x > -12)
        SoundControl.Instance.PlayEnemyDieSound(thisUnit.ID,AS);

        PositionChanger.MovePosition(Image,2);

		// Pushing the shot timer forward and cancelling polling (and a stun's restart of it) keep a
		// dying enemy from firing or re-evaluating.
		nextShootingTime = nextShootingTime + 10;
		moveAllowed		 = false;        

        anim.speed = 1;

    	anim.SetTrigger("die");
    	CancelInvoke();
    	StopCoroutine("Bash");
    	unitStatus = Status.Die;

		// Отображение полоски здоровья
		if (healthBar != null)
		{					
			Destroy(healthBar);
		}

		// Flyers fade over 1.5 s and other enemies over 1 s.
		StartCoroutine(BeautifulDeath((thisUnit.type == "fly" ? 1.5f : 1)));

	}

	IEnumerator BeautifulDeath(float deathtime) {

		// Flyers fall while fading, except the one with ID 17.
		if ((thisUnit.type == "fly") && (thisUnit.ID != 17))
		{
			fall = true;
		}

		float timestamp = Time.time;

		while (Time.time - timestamp < deathtime) {

			// Alpha falls linearly from 1 to 0 over deathtime.
			float alpha = 1 - (Time.time - timestamp)/deathtime;

			Image.GetComponent<SpriteRenderer>().color = new Color(1,1,1,alpha);

			yield return null;
		}

		fall = false;

		// The object is returned to its pool instead of being destroyed.
		FastPoolManager.GetPool(thisUnit.prefab, true).FastDestroy(this.gameObject);


	}

	public void AttackedBySlower(float speedSlow, float asSlow)
	{
		// A new slow cancels the pending restore, so only the latest slow sets when speed returns.
		if (thisUnit.slowed) 
			StopCoroutine("ReturnSpeed");

		// For example, speedSlow 1.5 gives half speed and a 0.5, 0.5, 1 tint. asSlow 25 makes the
		// shot delay 1.5 times longer.
		float koef = 2 - speedSlow;

		this.currentSpeed = this.speed * koef;
        this.currentDelayBetweenShots = this.delayBetweenShots * (1 + asSlow/50);

		thisUnit.slowed = true;

		SpriteRenderer renderer = this.Image.GetComponent<SpriteRenderer> ();

		renderer.color = new Color (koef, koef, 1, 1);

		StartCoroutine("ReturnSpeed");
	}

	IEnumerator ReturnSpeed()
	{

		// While bashed, the slow lasts slowDuration + bashDuration, which is 5 s.
		if (thisUnit.bashed)
			yield return new WaitForSeconds(this.slowDuration + this.bashDuration);
		else
			yield return new WaitForSeconds(this.slowDuration);

		thisUnit.slowed = false;

		this.currentSpeed = this.speed;
		this.currentDelayBetweenShots = this.delayBetweenShots;

		SpriteRenderer renderer = this.Image.GetComponent<SpriteRenderer>();
		renderer.color = new Color(1,1,1,1);
	}

	public void Bashed()
	{
		if (thisUnit.bashed) StopCoroutine("Bash");

		thisUnit.bashed = true;

		// A stun stops decision polling and idles the enemy. Bash resumes polling after 2 s.
		CancelInvoke();
        this.AssignNewStatus(Status.Idle);

		StartCoroutine("Bash");
	}

	IEnumerator Bash()
	{

		yield return new WaitForSeconds(this.bashDuration);

		thisUnit.bashed = false;

		InvokeRepeating("DefineActionState", 0, 0.5f);


	}

}
