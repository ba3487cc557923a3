/*
 * A bomb tile. Digging it, or catching it in an explosion, starts the WaitAndExplode coroutine.
 * The bomb flashes, its rim spins up, and then it fires an explosion through LM.inst and destroys
 * itself. tickingDown stops a second countdown from starting, and StopExploding cancels a running
 * one. A static list, kept up to date by OnEnable and OnDisable, holds the enabled bombs so other
 * code can find a countdown a player started. Each explosion's chain value is one more than the
 * explosion that set this bomb off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Tile_Explode : Tile
{
	/// <summary>
	/// Contains only enabled bombs, because OnEnable adds each one once and OnDisable removes it.
	/// </summary>
	public static List<Tile_Explode> explodingTiles = new List<Tile_Explode>();

	private bool tickingDown;

	public float tickDownTime = 2f;

	public ParticleSystem sparksParticle;

	public float explodeRadius = 5f;

	public Material flashMat;

	public GameObject flashRoot;

	public Transform bodySpinner;

	public Transform rimSpinner;

	public float bodySpeed = 10f;

	private Digger explodedBy;

	public SFXType spinUpSFX = SFXType.TILE_BOMB_SPINUP;

	public SFXType explodeSfx = SFXType.TILE_BOMB_EXPLODE;

	private Coroutine currentExplodeCoroutine;

	/// <summary>
	/// Returns the first enabled bomb in the list that is counting down and was started by a digger
	/// with a Player.
	/// </summary>
	public static bool IsATileExplodingByPlayer(out Tile t)
	{
		t = null;
		for (int i = 0; i < explodingTiles.Count; i++)
		{
			if (explodingTiles[i] != null && explodingTiles[i].gameObject.activeInHierarchy && explodingTiles[i].tickingDown && explodingTiles[i].explodedBy != null && explodingTiles[i].explodedBy.Player != null)
			{
				t = explodingTiles[i];
				return true;
			}
		}
		return false;
	}

	public bool IsTickingDown => tickingDown;

	public override Tile_Explode Explode => this;

	protected override void OnEnable()
	{
		base.OnEnable();
		if (!explodingTiles.Contains(this))
		{
			explodingTiles.Add(this);
		}
		flashRoot.SetActive(value: false);
		explodedBy = null;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if (explodingTiles.Contains(this))
		{
			explodingTiles.Remove(this);
		}
		flashRoot.SetActive(value: false);
	}

	public override void OnRemovedFromPool()
	{
		base.OnRemovedFromPool();
		tickingDown = false;
		_transform.localScale = Vector3.one;
		flashRoot.SetActive(value: false);
	}

	/// <summary>
	/// The base class plays the drill sound on every dig, but only the first dig starts the
	/// countdown. It also pops the scale to 1.25 and tweens it back to 1 over 0.15 seconds.
	/// </summary>
	public override void Dig(Digger by)
	{
		base.Dig(by);
		if (!tickingDown)
		{
			tickingDown = true;
			explodedBy = by;
			_transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
			_transform.scaleTo(0.15f, Vector3.one);
			currentExplodeCoroutine = StartCoroutine(WaitAndExplode());
		}
	}

	private void Update()
	{
		// The body spin uses Time.deltaTime, while the countdown below uses GameTime.deltaTime.
		bodySpinner.Rotate(Vector3.up, bodySpeed * Time.deltaTime, Space.Self);
	}

	private IEnumerator WaitAndExplode()
	{
		float t = tickDownTime;
		if (CardM.inst != null && CardM.inst.currentCardBonusInfo != null)
		{
			// A card bonus multiplier stretches or shortens the fuse. For example, 2 seconds with
			// a multiplier of 0.5 gives 1 second.
			t *= CardM.inst.currentCardBonusInfo.bombExplodeDurationMultiplier;
		}
		// Starting below zero makes the first loop pass show the flash immediately.
		float flash = -1f;
		bool mat = false;
		if (sparksParticle != null)
		{
			sparksParticle.Play();
		}
		SM.inst.PlaySFX(spinUpSFX, _transform.position);
		while (t > 0f)
		{
			t -= GameTime.deltaTime;
			flash -= GameTime.deltaTime;
			if (flash < 0f)
			{
				// The flash interval shrinks as the fuse runs down. For example, 2 seconds left
				// gives 0.4 seconds, and 1 second left gives 0.25 seconds.
				flash = Mathf.Clamp(t * 0.2f, 0.25f, t);
				mat = !mat;
				if (flashRoot != null)
				{
					flashRoot.SetActive(mat);
				}
			}
			// With the card multiplier at 1, the rim speed rises from 0 toward 720 degrees per
			// second as the fuse runs out.
			rimSpinner.Rotate(Vector3.up, 720f * (1f - t / tickDownTime) * Time.deltaTime, Space.Self);
			yield return null;
		}
		// The explosion is triggered first, while the tile is still active. Destroying it with
		// Explosion as the reason does not call ExplodeNow a second time.
		ExplodeNow();
		DestroyTile(explodedBy, KillReason.Explosion);
		tickingDown = false;
		currentExplodeCoroutine = null;
	}

	private void ExplodeNow()
	{
		// A dug bomb starts from the default info, so its chain is 1. A bomb set off by that
		// explosion gets 2.
		int chain = explosionInfo.chain + 1;
		explosionInfo = new ExplosionInfo(_transform.position, explodeRadius, explodedBy, this, true, false, explodeSfx, true);
		explosionInfo.chain = chain;
		LM.inst.TriggerExplosion(explosionInfo);
		if (currentChunk != null)
		{
			// When the chunk has a bomb tutorial, that tutorial is notified. Otherwise, a
			// first-play tutorial gets its final trigger, but only while the primary player is
			// alive.
			if (currentChunk.BombTutorialAccessor != null)
			{
				currentChunk.BombTutorialAccessor.OnBombExploded();
			}
			else if (currentChunk.FirstPlayTutorialAccessor != null && Digger_Player.PrimaryPlayer != null && !Digger_Player.PrimaryPlayer.IsDead)
			{
				currentChunk.FirstPlayTutorialAccessor.ActivateFinalTrigger();
			}
		}
	}

	/// <summary>
	/// Unlike the base class, an explosion does not destroy the bomb at once. It starts the bomb's
	/// own countdown and keeps the incoming info for the chain count.
	/// </summary>
	public override void Exploded(Digger instigator, ExplosionInfo info)
	{
		if (!tickingDown)
		{
			explosionInfo = info;
			explodedBy = instigator;
			tickingDown = true;
			currentExplodeCoroutine = StartCoroutine(WaitAndExplode());
		}
	}

	public override void DestroyTile(Digger instigator, KillReason reason)
	{
		// A cave-in skips the countdown and explodes at once before the tile is removed.
		if (reason == KillReason.CaveIn)
		{
			ExplodeNow();
		}
		base.DestroyTile(instigator, reason);
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.DrawWireSphere(_transform.position, explodeRadius);
	}

	public override void OnAboutToBeKilledByCaveIn(CaveInRock rock)
	{
		base.OnAboutToBeKilledByCaveIn(rock);
		// The warning flash starts only when no countdown is running, because the countdown
		// controls flashRoot itself.
		if (!tickingDown && flashRoot != null)
		{
			StartCoroutine(FlashWarningForCaveIn());
		}
	}

	private IEnumerator FlashWarningForCaveIn()
	{
		float flash = -1f;
		bool mat = false;
		// Toggles the flash once a second until the tile is disabled or a countdown begins.
		while (base.gameObject.activeInHierarchy && !tickingDown)
		{
			flash -= GameTime.deltaTime;
			if (flash < 0f)
			{
				flash = 1f;
				mat = !mat;
				if (flashRoot != null)
				{
					flashRoot.SetActive(mat);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Clearing tickingDown lets a later Dig or Exploded call start a new countdown.
	/// </summary>
	public void StopExploding()
	{
		if (currentExplodeCoroutine != null)
		{
			StopCoroutine(currentExplodeCoroutine);
		}
		currentExplodeCoroutine = null;
		tickingDown = false;
		if (flashRoot.activeSelf)
		{
			flashRoot.SetActive(value: false);
		}
	}
}
