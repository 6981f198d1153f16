using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the prefabs and the objects handed back, so that pieces and hint markers are reused.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public static ObjectPool instance;
    public GameObject[] objectPrefabs;
    Dictionary<string, List<GameObject>> pooledObjects;

    void Awake()
    {
        instance = this;
        pooledObjects = objectPrefabs.ToDictionary(prefab => prefab.name, prefab => new List<GameObject>());
    }

    /// <summary>
    /// Hands out an active object named exactly as its prefab: a pooled one first, else a new copy
    /// unless onlyPooled.
    /// </summary>
    public GameObject GetObjectForType(string objectType, bool onlyPooled)
    {
        List<GameObject> pooled = pooledObjects[objectType];
        if (pooled.Count > 0)
        {
            GameObject obj = pooled[pooled.Count - 1];
            pooled.RemoveAt(pooled.Count - 1);
            obj.transform.parent = null;
            obj.SetActive(true);
            return obj;
        }

        if (onlyPooled)
        {
            return null;
        }

        GameObject copy = Instantiate(objectPrefabs.First(prefab => prefab.name == objectType));
        copy.name = objectType;
        return copy;
    }

    /// <summary>
    /// Takes an object back at once, inactive.
    /// </summary>
    public void PoolObject(GameObject obj, float delay)
    {
        obj.SetActive(false);
        obj.transform.parent = transform;
        pooledObjects[obj.name].Add(obj);
    }
}
