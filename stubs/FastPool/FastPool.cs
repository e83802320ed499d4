// Stands in for the FastPool object-pooling package: one pool per prefab (keyed by the prefab's
// instance id). FastInstantiate reuses an inactive clone or makes one with Object.Instantiate,
// FastDestroy deactivates a clone and keeps it for reuse; FPUniversalDespawner returns its object
// to a pool after a delay.
using System.Collections.Generic;
using UnityEngine;

public static class FastPoolManager
{
    private static readonly Dictionary<int, FastPool> pools = new Dictionary<int, FastPool>();

    /// <summary>The pool of this prefab, made when missing (the game always asks for that).</summary>
    public static FastPool GetPool(GameObject prefab, bool createIfNotExists = true)
    {
        int id = prefab.GetInstanceID();
        FastPool pool;
        // A pool whose prefab is destroyed belongs to an earlier object with the same id: replace it.
        if (!pools.TryGetValue(id, out pool) || pool.prefab == null)
            pools[id] = pool = new FastPool(prefab);
        return pool;
    }

    /// <summary>The pool of the prefab with this instance id.</summary>
    public static FastPool GetPool(int prefabInstanceId)
    {
        return pools[prefabInstanceId];
    }
}

public class FastPool
{
    internal readonly GameObject prefab;
    private readonly List<GameObject> cache = new List<GameObject>();

    internal FastPool(GameObject prefab)
    {
        this.prefab = prefab;
    }

    /// <summary>
    /// An inactive clone from the cache, or a new one, placed at position and rotation (world) under
    /// parent and activated.
    /// </summary>
    public GameObject FastInstantiate(Vector3 position, Quaternion rotation, Transform parent = null)
    {
        GameObject obj = null;
        while (cache.Count > 0 && obj == null)
        {
            GameObject candidate = cache[cache.Count - 1];
            cache.RemoveAt(cache.Count - 1);
            // Clones destroyed meanwhile (with their scene) or switched on again are not reused.
            if (candidate != null && !candidate.activeSelf)
                obj = candidate;
        }
        if (obj == null)
            obj = Object.Instantiate(prefab);

        obj.transform.SetParent(parent, false);
        obj.transform.position = position;
        obj.transform.rotation = rotation;
        obj.SetActive(true);
        return obj;
    }

    /// <summary>Deactivates the object and keeps it for the next FastInstantiate.</summary>
    public void FastDestroy(GameObject obj)
    {
        obj.SetActive(false);
        if (!cache.Contains(obj))
            cache.Add(obj);
    }
}

/// <summary>Returns its object to the pool TargetPoolID, delay seconds (scaled) after OnFastInstantiate.</summary>
public class FPUniversalDespawner : MonoBehaviour
{
    /// <summary>Instance id of the prefab whose pool takes the object back.</summary>
    public int TargetPoolID;

    /// <summary>Seconds from OnFastInstantiate to despawning.</summary>
    public float delay = 0.3f;

    private bool counting;
    private float left;

    public void OnFastInstantiate()
    {
        counting = true;
        left = delay;
    }

    private void Update()
    {
        if (!counting)
            return;
        left -= Time.deltaTime;
        if (left > 0f)
            return;

        counting = false;
        FastPoolManager.GetPool(TargetPoolID).FastDestroy(gameObject);
    }

    private void OnDisable()
    {
        // Switched off (returned to a pool or otherwise): the countdown ends with it.
        counting = false;
    }
}
