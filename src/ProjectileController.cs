/*
 * Flies a pooled projectile along a quadratic Bézier curve from its spawn point to the target,
 * then explodes it and returns it to its pool. Init must run first: it sets the curve ends, the
 * control point and the estimated length. FixedUpdate then advances a 0-to-1 curve parameter and
 * turns the image along the path. Explode deals area damage through DBUnits, and one second later
 * the object goes back to the pool keyed by the prefab given to Init.
 */
using UnityEngine;
using System.Collections;

public class ProjectileController : MonoBehaviour {

    private Transform thisTransform;
    private bool moving = false;

    [SerializeField]
    private Vector3 endPosition;
    private Vector3 startPosition;
    private Vector3 curveCenter;

    [SerializeField]
    private float speed = 1;
    private float currentTime = 0;
    private float curveLength;

    [SerializeField]
    private float damage;
    [SerializeField]
    public string type;

    private float distanceToEndPos;
    private DBUnits DBUnitsScript;

    [SerializeField]
    public GameObject Image;
    [SerializeField]
    public GameObject Explosion;
    private GameObject thisPrefab;

    public bool readyToDestroy = false;
    private Vector3 myVector;

    private void Start()
    {
        thisTransform = gameObject.transform;
    }


    void FixedUpdate () {
        
        if(moving)
        {
            
            // Dividing by the curve length makes speed roughly world units per second. With length
            // 5 and speed 10, t grows by 2 per second, so the flight lasts half a second.
            currentTime += speed * Time.fixedDeltaTime / curveLength;
            if (currentTime >= 1)
            {
                Explode();
            }
            else
            {
                Vector3 temp_pos = Beize(currentTime);
                // Dir points from the new point back to the current one. Its angle in the XZ plane
                // becomes the image's Z rotation, eased halfway there each step.
                Vector3 Dir = thisTransform.position - temp_pos;
                float angle = Mathf.Atan2(Dir.z, Dir.x) * Mathf.Rad2Deg;
                Quaternion q = Quaternion.AngleAxis(angle, Vector3.forward);
                Vector3 euler = q.eulerAngles;
                euler.x = 90;
                euler.y = 0;
                q = Quaternion.Euler(90, 0, euler.z);
                Image.transform.rotation = Quaternion.Lerp(Image.transform.rotation, q, 0.5f);

                thisTransform.position = temp_pos;
            }
        }
    }

    private Vector3 Beize(float time) //t - между 0 и 1
    {
        return (1 - time) * (1 - time) * startPosition + 2 * (1 - time) * time * curveCenter + time * time * endPosition;
    }

    private float BeizeLength()
    {
        // The length estimate is the average of the chord and the control-polygon length. With
        // ends 4 apart and the control point 2 off the midpoint, this gives (4 + 2.83 + 2.83) / 2
        // ≈ 4.83.
        return ((startPosition - endPosition).magnitude + (startPosition - curveCenter).magnitude + (curveCenter - endPosition).magnitude)/2;
    }

    public void Init (Transform _enemyTransform, float _damage, DBUnits _script, Vector3 _curveCenter, string t, GameObject prefab)
    {
        
        thisPrefab = prefab;
        type = t;
        damage = _damage;
        DBUnitsScript = _script;
        curveCenter = _curveCenter;

        Image.SetActive(true);
        Explosion.SetActive(false);

        endPosition = _enemyTransform.position + PositionChanger.MovePosition(gameObject, 7);
        startPosition = gameObject.transform.position;

        moving = true;
        curveLength = BeizeLength();
        currentTime = 0;
    }
	
    public void Explode()
    {
        Image.SetActive(false);
        Explosion.SetActive(true);

        // Damage lands where the projectile stands on the step t reaches 1, which is not set to
        // endPosition first.
        DBUnitsScript.ApplyAreaDamage(thisTransform.position, damage, type);
        moving = false;
        readyToDestroy = true;
        StartCoroutine(FastDestroy());
    }

    IEnumerator FastDestroy()
    {
        thisTransform.rotation = Quaternion.Euler(Vector3.zero);
        yield return new WaitForSeconds(1f);
        FastPoolManager.GetPool(thisPrefab).FastDestroy(gameObject);
    }

    private void OnDestroy()
    {
        thisPrefab = null;
    }
}
