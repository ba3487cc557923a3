/*
 * A pooled effect that plays on leaving the pool and returns itself after lifetime seconds.
 */
using UnityEngine;

public class ParticleKill : PooledObject
{
	public ParticleSystem _particleSystem;
	public float lifetime = 1f;
	float killTime;

	public override void OnRemovedFromPool()
	{
		base.OnRemovedFromPool();
		killTime = Time.time + lifetime;
		_particleSystem.Play();
	}

	void Update()
	{
		if (Time.time > killTime)
		{
			DestroyObject();
		}
	}
}
