using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named object pools (GameManager's *PoolName values). A spawned object is a pooled inactive one
/// when there is one, otherwise a new copy of the pool's prefab; a despawned one is deactivated
/// and kept under its pool's container until it is spawned again.
/// </summary>
public class PoolManager : MonoBehaviour
{
    public static PoolManager Instance;

    [Serializable]
    public class Pool
    {
        public string name;
        public GameObject prefab;
        public int size;
    }

    public List<Pool> pools;

    private Dictionary<string, Pool> poolDictionary = new Dictionary<string, Pool>();
    private Dictionary<string, Transform> containerDictionary = new Dictionary<string, Transform>();
    private Dictionary<string, List<GameObject>> inactiveObjectDictionary = new Dictionary<string, List<GameObject>>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;

            for (int i = 0; i < pools.Count; i++)
            {
                Pool pool = pools[i];
                GameObject container = new GameObject(pool.name + "Pool");
                container.transform.SetParent(transform, false);

                poolDictionary[pool.name] = pool;
                containerDictionary[pool.name] = container.transform;
                inactiveObjectDictionary[pool.name] = new List<GameObject>();

                for (int j = 0; j < pool.size; j++)
                {
                    inactiveObjectDictionary[pool.name].Add(NewPooledObject(pool));
                }
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// A new copy is made in the pool's container, so it wakes up there even when it is handed to a
    /// parent that is not active yet.
    /// </summary>
    private GameObject NewPooledObject(Pool pool)
    {
        GameObject pooledObject = Instantiate(pool.prefab, containerDictionary[pool.name]);
        pooledObject.SetActive(false);
        return pooledObject;
    }

    /// <summary>
    /// A pooled object of that pool, or a new copy when none is left; null for an unknown pool.
    /// </summary>
    private GameObject Take(string poolName, out Pool pool)
    {
        if (!poolDictionary.TryGetValue(poolName, out pool))
        {
            Debug.LogWarning("PoolManager: no pool named " + poolName);
            return null;
        }

        return TakeInactiveObject(poolName) ?? NewPooledObject(pool);
    }

    public GameObject Spawn(string poolName)
    {
        return Spawn(poolName, null);
    }

    /// <summary>
    /// Places the object under parent as Instantiate(prefab, parent) would: with the prefab's local
    /// position, rotation and scale.
    /// </summary>
    public GameObject Spawn(string poolName, Transform parent)
    {
        Pool pool;
        GameObject spawnedObject = Take(poolName, out pool);
        if (spawnedObject == null)
        {
            return null;
        }

        spawnedObject.transform.SetParent(parent, false);
        spawnedObject.transform.localPosition = pool.prefab.transform.localPosition;
        spawnedObject.transform.localRotation = pool.prefab.transform.localRotation;
        spawnedObject.transform.localScale = pool.prefab.transform.localScale;

        spawnedObject.SetActive(true);
        return spawnedObject;
    }

    public GameObject Spawn(string poolName, Vector3 position, Quaternion rotation, Transform parent)
    {
        Pool pool;
        GameObject spawnedObject = Take(poolName, out pool);
        if (spawnedObject == null)
        {
            return null;
        }

        spawnedObject.transform.SetParent(parent, false);
        spawnedObject.transform.localScale = pool.prefab.transform.localScale;
        spawnedObject.transform.position = position;
        spawnedObject.transform.rotation = rotation;

        spawnedObject.SetActive(true);
        return spawnedObject;
    }

    public void Despawn(string poolName, GameObject pooledObject)
    {
        if (pooledObject == null)
        {
            return;
        }

        List<GameObject> inactiveObjects;
        if (!inactiveObjectDictionary.TryGetValue(poolName, out inactiveObjects))
        {
            Debug.LogWarning("PoolManager: no pool named " + poolName);
            return;
        }

        // Despawning twice keeps one entry, so the object is never handed out twice.
        pooledObject.SetActive(false);
        pooledObject.transform.SetParent(containerDictionary[poolName], false);
        if (!inactiveObjects.Contains(pooledObject))
        {
            inactiveObjects.Add(pooledObject);
        }
    }

    private GameObject TakeInactiveObject(string poolName)
    {
        List<GameObject> inactiveObjects = inactiveObjectDictionary[poolName];
        if (inactiveObjects.Count == 0)
        {
            return null;
        }

        GameObject pooledObject = inactiveObjects[inactiveObjects.Count - 1];
        inactiveObjects.RemoveAt(inactiveObjects.Count - 1);
        return pooledObject;
    }
}
