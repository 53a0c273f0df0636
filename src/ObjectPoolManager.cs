using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps unspawned copies of each prefab for reuse.
/// </summary>
public static class ObjectPoolManager
{
	static Dictionary<GameObject, Stack<GameObject>> pools;
	static Dictionary<GameObject, GameObject> prefabs;

	public static void Init()
	{
		pools = new Dictionary<GameObject, Stack<GameObject>>();
		prefabs = new Dictionary<GameObject, GameObject>();
	}

	/// <summary>
	/// An inactive copy of the prefab, from its pool or new.
	/// </summary>
	public static GameObject Spawn(GameObject prefab)
	{
		Stack<GameObject> pool;
		if (pools.TryGetValue(prefab, out pool) && pool.Count != 0)
			return pool.Pop();
		var go = GameObject.Instantiate(prefab);
		go.SetActive(false);
		prefabs[go] = prefab;
		return go;
	}

	/// <summary>
	/// Deactivates the object; one the pool made goes back to its prefab's pool.
	/// </summary>
	public static void Unspawn(GameObject go)
	{
		go.SetActive(false);
		GameObject prefab;
		if (!prefabs.TryGetValue(go, out prefab))
			return;
		Stack<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
			pools[prefab] = pool = new Stack<GameObject>();
		if (!pool.Contains(go))
			pool.Push(go);
	}
}
