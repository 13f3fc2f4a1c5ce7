using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of prefabs. Spawn hands out an active copy, taken from the prefab's pool when one
/// is free; Destroy deactivates a pooled copy and gives it back. Copies that went with their scene
/// are dropped from the pool.
/// </summary>
public static class GameObjectPoolManager
{
    private static Dictionary<GameObject, PoolObjectModel> _pools = new Dictionary<GameObject, PoolObjectModel>();

    public static GameObject Spawn(GameObject prefab)
    {
        return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
    }

    public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        PoolObjectModel pool;
        if (!_pools.TryGetValue(prefab, out pool))
        {
            pool = new PoolObjectModel { Prefab = prefab, PrefabName = prefab.name, All = new ArrayList(), Available = new Stack() };
            _pools[prefab] = pool;
        }

        while (pool.Available.Count > 0)
        {
            GameObject go = (GameObject)pool.Available.Pop();
            if (go == null)
            {
                pool.All.Remove(go);
                continue;
            }
            go.transform.position = position;
            go.transform.rotation = rotation;
            go.SetActive(true);
            return go;
        }

        GameObject copy = Object.Instantiate(pool.Prefab, position, rotation);
        copy.name = pool.PrefabName;
        pool.All.Add(copy);
        return copy;
    }

    /// <summary>
    /// An object that no pool handed out is destroyed as usual.
    /// </summary>
    public static void Destroy(GameObject go)
    {
        foreach (PoolObjectModel pool in _pools.Values)
        {
            if (pool.All.Contains(go))
            {
                go.SetActive(false);
                pool.Available.Push(go);
                return;
            }
        }
        Object.Destroy(go);
    }
}
