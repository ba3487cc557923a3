/*
 * A pooled background tile that switches between two theme materials: slot 1 while in its on state
 * and slot 0 once anything enters its trigger. Taking it from the pool reloads both slots from
 * TM.inst and returns it to the on state.
 */
using UnityEngine;

public class BackgroundTile : PooledObject
{
	public Renderer tile;

	public Collider _collider;

	private bool currentState = true;

	public Material[] cachedMaterials = new Material[2];

	public bool CurrentState => currentState;

	public override void OnRemovedFromPool()
	{
		base.OnRemovedFromPool();
		SetTheme();
		SetState(state: true);
	}

	public void SetTheme()
	{
		cachedMaterials[0] = TM.inst.GetBackground(1);
		cachedMaterials[1] = TM.inst.GetBackground(0);
		// Reapplies the material that matches the current state, so a theme change also restyles
		// tiles that are already switched off.
		tile.material = cachedMaterials[currentState ? 1 : 0];
	}

	private void OnTriggerEnter(Collider other)
	{
		SetState(state: false);
	}

	public void SetState(bool state)
	{
		if (state)
		{
			tile.material = cachedMaterials[1];
			if (!tile.gameObject.activeSelf)
			{
				tile.gameObject.SetActive(value: true);
			}
		}
		else
		{
			tile.material = cachedMaterials[0];
		}
		currentState = state;
		// Turning the collider off in the off state stops further trigger calls until
		// SetState(true) turns it back on.
		_collider.enabled = state;
	}
}
