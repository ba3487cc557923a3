/*
 * An enemy digger that joins a shared static list while enabled and leaves it when disabled, so
 * other code can reach every live enemy. Each playing frame it checks contact with the primary
 * player: a card bonus lets the player win, an exploder lights its fuse, and any other enemy kills
 * the player. After each player move, an exploder in range steps along the larger axis toward the
 * player, or lights its fuse when close. When it dies, the killing player is told and paid, and
 * the object goes through DestroyObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Digger_BadGuy : Digger
{
	/// <summary>
	/// Every enabled enemy. LM clears it in Awake, and KillVolume and explosions walk it.
	/// </summary>
	public static List<Digger_BadGuy> badGuys = new List<Digger_BadGuy>();

	public BadGuyType badGuyType;
	public float chaseRange = 6f;
	public float explodeRadius = 1.5f;
	public float fuseTime = 0.5f;

	[System.NonSerialized]
	public bool isGiant;
	/// <summary>
	/// Set once per enable, so repeated contacts during the fuse start only one fuse coroutine.
	/// </summary>
	bool exploding;

	public bool IsGiant
	{
		get { return isGiant; }
	}

	public override Digger_BadGuy BadGuy
	{
		get { return this; }
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		exploding = false;
		if (!badGuys.Contains(this))
			badGuys.Add(this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		badGuys.Remove(this);
	}

	protected override void Update()
	{
		base.Update();
		Digger_Player p = Digger_Player.PrimaryPlayer;
		if (isDead || p == null || p.IsDead || LM.inst.currentState != LevelState.Playing || UIContainer.currentContainer != null)
			return;

		// Contact means the centres are less than 0.8 units apart.
		if (Vector3.Distance(p._transform.position, _transform.position) < 0.8f)
		{
			if (CardM.inst.currentCardBonusInfo.playerCanDrillThroughEnemies)
				Kill(p, null, KillReason.Digger);
			else if (badGuyType == BadGuyType.Exploder)
				Explode();
			else
				p.Kill(this, null, KillReason.Digger);
		}
	}

	public void OnPlayerMoveEnded(Vector3 playerPosition)
	{
		if (badGuyType != BadGuyType.Exploder || isDead || moving)
			return;

		Vector3 d = playerPosition - _transform.position;
		if (d.magnitude > chaseRange)
			return;
		if (d.magnitude < explodeRadius)
			Explode();
		else if (Mathf.Abs(d.x) > Mathf.Abs(d.y))
			Move(d.x > 0f ? DiggerMoveDirection.Right : DiggerMoveDirection.Left);
		else
			Move(d.y > 0f ? DiggerMoveDirection.Up : DiggerMoveDirection.Down);
	}

	void Explode()
	{
		if (!exploding)
		{
			exploding = true;
			StartCoroutine(ExplodeAfterFuse());
		}
	}

	IEnumerator ExplodeAfterFuse()
	{
		yield return new WaitForSeconds(fuseTime);
		// A bad guy killed while its fuse burns never explodes.
		if (!isDead)
			LM.inst.TriggerExplosion(new ExplosionInfo(_transform.position, explodeRadius, this, null, false, false, SFXType.ENEMY_EXPLODER_EXPLODE, true));
	}

	protected override void ProcessDeath(Digger by, Tile tile, KillReason reason)
	{
		base.ProcessDeath(by, tile, reason);
		if (by != null && by.Player != null)
		{
			by.Player.OnBadGuyKilled(this);
			by.Player.AwardCash(CardM.inst.currentCardBonusInfo.cashForEnemyKill, null, this, reason);
		}
		DestroyObject();
	}
}
