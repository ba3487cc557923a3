/*
 * DestroyObject deactivates the object and pushes it onto its prefab's free stack; inPool keeps a
 * repeat call from pushing it twice.
 */
using System.Collections.Generic;
using UnityEngine;

public class PooledObject : MonoBehaviour
{
	[System.NonSerialized]
	public PooledObject prefab;

	[System.NonSerialized]
	public Stack<PooledObject> free;

	[System.NonSerialized]
	public bool inPool;

	public virtual void OnRemovedFromPool()
	{
	}

	public void DestroyObject()
	{
		gameObject.SetActive(false);
		if (prefab != null && !inPool)
		{
			inPool = true;
			prefab.free.Push(this);
		}
	}
}
