/*
 * A destructible jewel tile. Each time it leaves the pool, its rotator turns to a random yaw
 * between 155 and 205 degrees.
 */
using UnityEngine;

public class Tile_Jewel : Tile_Destructible
{
	public Transform rotator;

	public override void OnRemovedFromPool()
	{
		base.OnRemovedFromPool();
		if (rotator != null)
		{
			float angle = 180f + Random.Range(-25f, 25f);
			rotator.localEulerAngles = new Vector3(0f, angle, 0f);
		}
	}
}
