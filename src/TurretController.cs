/*
 * Runs one turret: InitTurret wires in its data, health bar, animator and projectile prefab, and
 * FixedUpdate then drives a bit-flag state machine. Idle looks up a target at most every
 * checkInterval seconds. Targeting turns a hidden fakeTurret toward the target and feeds its
 * facing to the animator. Shooting fires once per cooldown, either hitting the enemy directly or
 * spawning a pooled projectile. Generators skip targeting: they go from Generating to Shooting,
 * hold no flags after spawning an energy ball, and return through EnergyRealised.
 */
using UnityEngine;
using System.Collections;
using System;

public class TurretController : MonoBehaviour {
    /// <summary>
    /// Flags combine, and FixedUpdate tests each bit separately, so Idle and Targeting can hold
    /// together. AFK has value 0, so no branch runs for it.
    /// </summary>
    [Flags]
    enum State
    {
        AFK = 0, Idle = 1, Targeting = 2, Shooting = 4, Generating = 8
    }

    [SerializeField]
    State currentState = State.Idle;
    GameController gCScript;
    public GameController GCScript
    {
        get
        {
            if (gCScript == null)
                gCScript = GameController.Instance;
            return gCScript;
        }
    }
    Turret thisTurret;
    Transform thisTransform;

    [SerializeField]
    DBUnits DBUnitsScript;

    [SerializeField]
    GameObject healthBarPrefab;
    GameObject healthBar;
    Camera mainCamera;
    GameObject healthSlider;
    Transform SliderRect;
    [SerializeField]
    float maxHealth;
    [SerializeField]
    float currentHealth;

    //движение и атака
    [SerializeField]
    Enemy targetEnemy;
    [SerializeField]
    float damage;
    [SerializeField]
    float attackSpeed;
    /// <summary>
    /// This is the Time.time after which a shot may fire; Start, MakeShot, EnergyRealised and Die
    /// move it.
    /// </summary>
    [SerializeField]
    float nextShotTime;

    //PSYCHO
    [SerializeField]
    float buffDamage;
    [SerializeField]
    float buffAttackSpeed;

    //снаряды
    [SerializeField]
    bool shootingProjectile;
    /// <summary>
    /// This is an inactive scene copy of the loaded resource, and it also serves as the key of its
    /// FastPoolManager pool.
    /// </summary>
    private GameObject projectilePref;
    private int projID;
    private GameObject proj;

    float healthPanelOffset = 0.5f;
    [SerializeField]
    GameObject fakeTurret;
    Quaternion _lookRotation;
    Vector3 _direction;
    [SerializeField]
    public GameObject TurretImage;
    public Animator anim;
    Vector3 turretAnimPointerPos;
    [SerializeField]
    GameObject Pointer;
    AudioSource AS;

    [SerializeField]
    public Sprite buttonSprite;
    public Sprite ButtonSprite
    {
        get { return buttonSprite; }
    }

    public float lastCheckTime;
    public float checkInterval = 0.3f;
    void Awake()
    {
        thisTransform = gameObject.transform;
        currentState = State.Idle;
    }
    void Start()
    {
        // The first shot comes 10 / attackSpeed seconds in, a third of the unbuffed 30 /
        // attackSpeed cooldown.
        nextShotTime = Time.time + 10 / attackSpeed;
    }

    public void InitTurret(Turret turret, Canvas canv, DBUnits uScript, Camera mainCm)
    {
        foreach (Transform child in transform)
        {
            if (child.tag == "animation")
            {
                TurretImage = child.gameObject;
            }
        }
        anim = TurretImage.GetComponent<Animator>();
        AS = GetComponent<AudioSource>();
        thisTurret = turret;
        maxHealth = thisTurret.unitHP;
        currentHealth = maxHealth;
        mainCamera = mainCm;
        DBUnitsScript = uScript;
        attackSpeed = thisTurret.attackSpeed;
        damage = thisTurret.damage;


        //Вcтавляем healthBar0 на 0,5 дальше, чем позиция башни при старте
        //Вычисляем координаты healthBar в игре
        Vector3 newPosition = new Vector3(thisTransform.position.x, thisTransform.position.y, thisTransform.position.z + healthPanelOffset);
        Vector3 HealthBarPosition = mainCamera.WorldToScreenPoint(newPosition);

        //Ставим его в сортированный список и ставим позицию
        healthBarPrefab = uScript.healthBarsSet;
        healthBar = Instantiate(healthBarPrefab, HealthBarPosition, Quaternion.identity);
        healthBar.transform.SetParent(turret.unitObj.transform, false);
        healthBar.transform.SetAsFirstSibling();
        healthBar.transform.position = HealthBarPosition;

        float _panelOffset = 0.6f;
        // The bar goes at the turret's local position shifted by its up vector, plus 0.6 more
        // along z.
        Vector3 barPosition = new Vector3(thisTransform.localPosition.x + gameObject.transform.up.x, thisTransform.localPosition.y + gameObject.transform.up.y, thisTransform.localPosition.z + gameObject.transform.up.z + _panelOffset);
        healthBarPrefab = uScript.healthBarsSet;
        healthBar = Instantiate(healthBarPrefab, HealthBarPosition, Quaternion.Euler(70,0,0));
        healthBar.transform.SetParent(GameObject.Find("HealthBars").transform, false);
        healthBar.transform.SetAsFirstSibling();
        healthBar.transform.position = barPosition;


        // The bar prefab needs a child named slider, which ApplyDamage scales and shifts.
        SliderRect = healthBar.transform.Find("slider");
        SliderRect.transform.localPosition = new Vector3(0, 0, -0.001f);


        Vector3 lookPointer = new Vector3(1,0,0);
        anim.SetFloat("posX", lookPointer.x);
        anim.SetFloat("posY", lookPointer.z);

        int imgLayer = 3;
        PositionChanger.MovePosition(TurretImage, imgLayer);
        // Psycho turrets get no flags, so they never scan or shoot. Generators wait in Generating
        // until nextShotTime passes.
        if(turret.type == "psycho")
        {
            currentState = State.AFK;
        }
        if(turret.type == "generator")
        {
            currentState = State.Generating;
        }

        // Only these four types get a projectile prefab. Any other type leaves projectilePref
        // null, so MakeShot then only plays sound and animation.
        switch (turret.type)
        {
            case "electro":
                projectilePref = Instantiate(Resources.Load("turrets/bolt") as GameObject);
                break;
            case "generator":
                projectilePref = Instantiate(Resources.Load("turrets/eBall") as GameObject);
                break;
            case "rocket":
                projectilePref = Instantiate(Resources.Load("turrets/rocket_proj") as GameObject);
                break;
            case "aa":
                projectilePref = Instantiate(Resources.Load("turrets/aa_proj") as GameObject);
                break;
        }

        if(projectilePref !=null)
        {
            projectilePref.SetActive(false);
        }
    }


    void FixedUpdate()
    {
        // Branches run in order within one step, so an earlier branch's change acts at once.
        // EnemyCheck switching to Targeting, or Targeting adding Shooting, lets the next branch
        // run in the same FixedUpdate.
        if ((currentState & State.Idle) != 0)
        {
            EnemyCheck();
        }
        if ((currentState & State.Targeting) != 0)
        {
            Targeting();
        }
        if ((currentState & State.Shooting) != 0)
        {
            MakeShot();
        }
        if ((currentState & State.Generating) != 0)
        {
            // This replaces all flags with Shooting. MakeShot then clears that bit, leaving no
            // flags until EnergyRealised sets Generating again.
            if (nextShotTime < Time.time)
            {
              currentState =  State.Shooting;
            }
        }


    }

    void EnemyCheck()
    {
        if (Time.time - lastCheckTime < checkInterval)
            return;

        lastCheckTime = Time.time;


        // The result is cast with as, so a unit that is not an Enemy becomes a null target, which
        // Targeting drops on its next pass.
        BaseUnit nerestEnemy = thisTurret.ReturnEnemyUnit(0);//возврат ближайшего к трону

        if (nerestEnemy !=null)
        {
            targetEnemy = nerestEnemy as Enemy;
            // Assigning instead of or-ing clears Idle, so scanning stops while a target is held.
            currentState = State.Targeting;
        }
    }

    void Targeting()
    {
        bool targetLost;
        
        if (targetEnemy == null || targetEnemy.unitHP <=0 || (targetEnemy.Position() - thisTransform.position).magnitude >= thisTurret.fireDistance || targetEnemy.unitObj.tag == "shadow")
        {

            targetEnemy = null;
            targetLost = true;
        }
        else
        {
            targetLost = false;
        }

        bool roteted = Rotate(!targetLost);

        if (targetLost)// идем вычислять цель
        {
            anim.SetBool("idle", true);
            currentState = currentState | State.Idle;
            // Targeting is set here, so XOR clears it. Once the turret is back at rest, only Idle
            // remains.
            if (roteted)
                currentState = currentState ^ State.Targeting;
        }
        if (!targetLost && roteted && nextShotTime < Time.time) //вроде выбрали и повернулись, время выстрела =) пушим в очередь на выстрел
        {
            // Shooting is added rather than swapped in, so Targeting stays on and tracking
            // continues after the shot.
            currentState = currentState | State.Shooting;
        }
    }

    bool Rotate (bool toEnemy)
    {
        if (thisTurret.shootingOnlyOneLine)
            return true;
        if (toEnemy)
        {
            _direction = (targetEnemy.Position() - thisTransform.position).normalized; 
        }
        else
        {
            _direction = thisTransform.right;
        }
        // This facing is read before this step's turn, so the animator shows the previous step's
        // direction.
        Vector3 turretAnimPointerPos = fakeTurret.transform.forward.normalized;
        this.turretAnimPointerPos = turretAnimPointerPos;
        _lookRotation = Quaternion.LookRotation(_direction);
        fakeTurret.transform.rotation = Quaternion.RotateTowards(fakeTurret.transform.rotation, _lookRotation, Time.fixedDeltaTime * thisTurret.rotatingSpeed);
        anim.SetFloat("posX", turretAnimPointerPos.x);
        anim.SetFloat("posY", turretAnimPointerPos.z);

        // Both vectors are unit length, so the 0.03 tolerance is about a 1.7-degree cone.
        return (turretAnimPointerPos - _direction).magnitude < 0.03f;//когда башня готова выстрелить

    }

    void MakeShot()
    {

        // The cooldown is 30 / (attackSpeed + buffAttackSpeed) seconds; attackSpeed 15 with a buff
        // of 5 gives 1.5 s.
        nextShotTime = Time.time + 30 / (attackSpeed + buffAttackSpeed);
        SoundControl.Instance.PlayTurretShootSound(thisTurret.ID, AS);
        anim.SetBool("idle", false);
        anim.SetTrigger("shooting");
        if (!shootingProjectile)
        {
            if (thisTurret.type == "slow" || thisTurret.type == "bash")
            {
                targetEnemy.GotDamage(damage + buffDamage, thisTurret.type, attackSpeed + buffAttackSpeed);
            }
            else
            {
                targetEnemy.GotDamage(damage + buffDamage, thisTurret.type, 0);
            }
        }
        else if (projectilePref != null)
        {
            print("proj");
            proj = FastPoolManager.GetPool(projectilePref).FastInstantiate(transform.position, transform.rotation);
            proj.SetActive(true);
            switch(thisTurret.type)
            {
                case "electro":
 
                        proj.transform.position = proj.transform.position + new Vector3(0,0.65f,0);
                        Vector3 d = (targetEnemy.Position() - proj.transform.position);
                        proj.transform.localScale = new Vector3(1, 1, d.magnitude);
                        proj.transform.rotation = Quaternion.LookRotation(d);
                        targetEnemy.GotDamage(damage + buffDamage, thisTurret.type, 0);
                        proj.GetComponent<FPUniversalDespawner>().OnFastInstantiate();
                        proj.GetComponent<FPUniversalDespawner>().TargetPoolID = projectilePref.GetInstanceID();
                    break;
                case "generator":
                        print("generator");
                    proj.transform.position = proj.transform.position + transform.up * 2;
                    eBall = proj.GetComponent<EnergyBall>();
                    eBall.Init(this, projectilePref);
                    nextShotTime = Time.time + 30000;
                    break;
                default:
                    Vector3 curvePos = (targetEnemy.Position() + thisTurret.unitObj.transform.position) / 2;
                    // Rocket turrets whose ID ends in 6, 7 or 8 use a control point 3 units ahead
                    // along the turret's forward, and the rocket is lifted 0.1.
                    if (thisTurret.type == "rocket" && thisTurret.ID%10>5 && thisTurret.ID%10<9)
                    {
                        curvePos = thisTurret.unitObj.transform.position + transform.forward * 3;
                        proj.transform.position += new Vector3(0, 0.1f, 0); 
                    }
                    else
                    {
                        // Other shots start at the sector offset. Their control point lies from
                        // the turret toward that offset, half the turret-to-enemy distance away,
                        // so the path bends outward.
                        proj.transform.position = proj.transform.position + ProjectleTruePosition();
                        curvePos = thisTurret.unitObj.transform.position + (proj.transform.position - thisTransform.position).normalized * (thisTransform.position - targetEnemy.Position()).magnitude / 2;
                    }
                    proj.GetComponent<ProjectileController>().Init(targetEnemy.unitObj.transform, damage + buffDamage, DBUnitsScript, curvePos, thisTurret.type, projectilePref);
                    break;
            }


            
        }
        // FixedUpdate calls this only while Shooting is set, so XOR clears that bit and keeps the
        // others.
        currentState = currentState ^ State.Shooting;
    }

    private Vector3 ProjectleTruePosition()
    {
        Vector3 direction = fakeTurret.transform.forward.normalized;
        // The facing maps to an angle in [0, 2π), which rounds to one of 16 sectors, with % 16
        // wrapping the top sector to 0. Facing +z gives atan2 = π/2, angle π/2, 4 + 0.5 truncated
        // to sector 4.
        float angle = Mathf.PI - (Mathf.Atan2(direction.z, direction.x));
        Vector3 pos;
        if (thisTurret.ID <30)
            pos = ProjectilePosition.RockPos[((int)(angle * 8 / Mathf.PI +0.5f)) % 16];
        else
        {
            pos = ProjectilePosition.PVOPos[((int)(angle * 8 / Mathf.PI + 0.5f)) % 16];
        }
            return pos;
    }

    public void ApplyDamage(float dmg)
    {
        float panelOffsetX = healthBarPrefab.transform.up.x;
        currentHealth -= dmg;
        if (SliderRect != null)
        {
            // The bar width is 0.2 plus the health fraction: full health gives 1.2 and half health
            // gives 0.7.
            SliderRect.transform.localScale = new Vector3(0.2f + currentHealth / maxHealth, 1, 1);
            // The slider moves left only while its x is still exactly 0, so only the first hit
            // shifts it and later hits only rescale it.
            if(SliderRect.transform.localPosition.x == 0)
            SliderRect.transform.localPosition = new Vector3(-(1-currentHealth / maxHealth) - panelOffsetX, 0, -0.001f);
        }
    }

    public void getPsychoBuff(float _damage, float _AS)
    {
        // Inputs are percentages of the base values, so _damage 50 on damage 20 gives buffDamage
        // 10. A new call replaces the old buff rather than adding to it.
        buffDamage = damage * (_damage / 100);
        buffAttackSpeed = attackSpeed * (_AS / 100);
    }


    EnergyBall eBall;

    public void EnergyRealised()
    {
        // Once the turret is back in Generating, further calls do nothing, so damage is reported
        // once per ball. The next ball comes 30 / attackSpeed seconds later, without the buff.
        if (currentState == State.Generating)
            return;
        currentState = State.Generating;
        GCScript.ReceivedEnergyInfo((int)damage, true);
        nextShotTime = Time.time + 30 / attackSpeed;
        eBall = null;
    }


    public void Die()
    {
        //1) выкл коллайдер 2) проиграть анимацию 3) выезд в другом кейсе
        currentState = State.AFK;
        int imgLayer = 7;
        PositionChanger.MovePosition(TurretImage, imgLayer);
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        anim.SetTrigger("die");
        CancelInvoke();

        Destroy(healthBar);
        Debug.Log("Start dying at " + Time.time);
        nextShotTime = nextShotTime + 10;
        StartCoroutine(DestoryObject());
    }

    IEnumerator DestoryObject()
    {
        // The delay is 3 s when DBUnits is set and 1 s otherwise; after it, any live energy ball
        // goes back to its pool before the turret is destroyed.
        if (DBUnitsScript != null)
        {
            yield return new WaitForSeconds(3f);
        }
        else yield return new WaitForSeconds(1f);
        if (eBall != null)
        {
            FastPoolManager.GetPool(projectilePref).FastDestroy(eBall.gameObject);
        }
        Destroy(gameObject);
    }

    public void TurretTapped()
    {
        // In X-mark mode a tap removes the turret through DBUnits, adds one to diggedTurrets and
        // calls ActivateXMark. A live energy ball receives the tap either way.
        if (GCScript.xMarkActive)
        {
            DBUnitsScript.DestroyUnit(thisTurret, false);
            PlayerController.Instance.localPlayer.diggedTurrets++;
            GCScript.ActivateXMark();
        }
        if(eBall !=null)
        {
            eBall.Tapped();
        }
    }
}
