/*
 * Carries one explosion to LM.TriggerExplosion: its centre, radius, instigator and triggering
 * tile, which the hit loop skips. When safe is set, the player is spared. The chain field starts
 * at zero.
 */
using UnityEngine;

public struct ExplosionInfo
{
	public Vector3 source;
	public float radius;
	public Digger instigator;
	public Tile tile;
	public bool isBomb;
	public bool safe;
	public SFXType sfx;
	public bool shake;
	public int chain;

	public ExplosionInfo(Vector3 source, float radius, Digger instigator, Tile tile, bool isBomb, bool safe, SFXType sfx, bool shake)
	{
		this.source = source;
		this.radius = radius;
		this.instigator = instigator;
		this.tile = tile;
		this.isBomb = isBomb;
		this.safe = safe;
		this.sfx = sfx;
		this.shake = shake;
		chain = 0;
	}
}
