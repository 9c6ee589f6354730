// Stand-in for the ObjectPool script's ObjectPoolExtensions (a third-party object pool): pools of inactive copies per prefab.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolExtensions
{
    // Inactive copies waiting in each prefab's pool, and the prefab of every copy handed out.
    static readonly Dictionary<Component, List<Component>> pools = new Dictionary<Component, List<Component>>(ReferenceEqualityComparer.Instance);
    static readonly Dictionary<Component, Component> spawned = new Dictionary<Component, Component>(ReferenceEqualityComparer.Instance);

    /// <summary>Fills the prefab's pool up to count inactive copies.</summary>
    public static void CreatePool<T>(T prefab, int count) where T : Component
    {
        Prune();
        List<Component> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new List<Component>();
            pools.Add(prefab, pool);
        }
        while (pool.Count < count)
        {
            T copy = Copy(prefab);
            copy.gameObject.SetActive(false);
            pool.Add(copy);
        }
    }

    /// <summary>Activates a pooled copy of the prefab, or makes a new one when the pool is empty.</summary>
    public static T Spawn<T>(T prefab) where T : Component
    {
        T obj = null;
        List<Component> pool;
        if (pools.TryGetValue(prefab, out pool))
        {
            // Copies destroyed since they were pooled (a scene load) are skipped.
            while (Gone(obj) && pool.Count > 0)
            {
                obj = (T)pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
        }
        if (Gone(obj))
            obj = Copy(prefab);
        spawned[obj] = prefab;
        obj.gameObject.SetActive(true);
        return obj;
    }

    /// <summary>Deactivates a spawned copy back into its prefab's pool; an object that came from no pool is destroyed.</summary>
    public static void Recycle<T>(this T obj) where T : Component
    {
        if (Gone(obj))
            return;
        Component prefab;
        if (spawned.TryGetValue(obj, out prefab))
        {
            spawned.Remove(obj);
            List<Component> pool;
            if (!pools.TryGetValue(prefab, out pool))
            {
                pool = new List<Component>();
                pools.Add(prefab, pool);
            }
            obj.gameObject.SetActive(false);
            pool.Add(obj);
        }
        else if (!IsPooled(obj))
        {
            Object.Destroy(obj.gameObject);
        }
    }

    static T Copy<T>(T prefab) where T : Component
    {
        GameObject go = (GameObject)Object.Instantiate(prefab.gameObject);
        return go.GetComponent<T>();
    }

    // A destroyed object compares equal to null through the engine's Object operator.
    static bool Gone(Component c)
    {
        return c == null;
    }

    static bool IsPooled(Component obj)
    {
        foreach (List<Component> pool in pools.Values)
            if (pool.Contains(obj))
                return true;
        return false;
    }

    // Forgets copies and prefabs that have been destroyed.
    static void Prune()
    {
        List<Component> dead = new List<Component>();
        foreach (KeyValuePair<Component, Component> pair in spawned)
            if (pair.Key == null)
                dead.Add(pair.Key);
        foreach (Component c in dead)
            spawned.Remove(c);
        dead.Clear();
        foreach (KeyValuePair<Component, List<Component>> pair in pools)
        {
            pair.Value.RemoveAll(c => c == null);
            if (pair.Key == null)
                dead.Add(pair.Key);
        }
        foreach (Component c in dead)
            pools.Remove(c);
    }
}
