/*
 * A hazard tile. Digging it kills the digger with killReason. A player whose card allows digging
 * through lava destroys the tile instead, but only when killReason is Lava. A giant bad guy also
 * destroys it instead.
 */
using UnityEngine;

public class Tile_Kill : Tile
{
	/// <summary>
	/// A static value shared by every Tile_Kill instance.
	/// </summary>
	public static float LastLavaSpawnDepth = 0f;

	public KillReason killReason = KillReason.Lava;

	public override void Dig(Digger by)
	{
		base.Dig(by);
		if (by.Player != null && CardM.inst.currentCardBonusInfo.canDigThroughLava && killReason == KillReason.Lava)
		{
			DestroyTile(by, KillReason.Digger);
		}
		else if (by.BadGuy != null && by.BadGuy.IsGiant)
		{
			DestroyTile(by, KillReason.Digger);
		}
		else
		{
			by.Kill(null, this, killReason);
		}
	}

	public float LavaEnemySpawnInterval
	{
		get
		{
			// A depth under 100 gives 999, from 100 up to under 200 gives 50, and deeper gives 25.
			// For example, y = -150 gives 50.
			float depth = Mathf.Abs(_transform.position.y);
			if (depth < 100f)
			{
				return 999f;
			}
			if (depth >= 100f && depth < 200f)
			{
				return 50f;
			}
			if (depth >= 200f || depth < 200f)
			{
				return 25f;
			}
			return 10f;
		}
	}

	public override void DestroyTile(Digger instigator, KillReason reason)
	{
		base.DestroyTile(instigator, reason);
	}
}
