using UnityEngine;

public class Tile_StaticInvincible : Tile
{
	public override void DestroyTile(Digger instigator, KillReason reason)
	{
		//Invincible
	}

	public override void Dig(Digger by)
	{
		//Invincible
	}

	/// <summary>
	/// Left empty so the base OnDisable logic never runs for this tile.
	/// </summary>
	protected override void OnDisable()
	{
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		bool hide = true;
		//Icky hack, make sure wall tiles are always visible
		if (_transform.position.y > 0 && _transform.position.x >= -1 && _transform.position.x <= 1)
		{
			hide = false;
		}

		if (_renderer != null)
		{
			_renderer.enabled = hide;
		}
	}
}
