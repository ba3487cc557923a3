/*
 * Laser emitter tile linked to a partner on the same row, with one beam drawn between the two.
 * While the game is unpaused and the level is playing, both tiles of a linked pair spin. Only the
 * tile with the larger cachedID drives the beam: it picks the beam type once per pool use, sizes
 * the trigger and line, toggles or holds the beam, and pushes its glow colour to the partner. The
 * other tile takes the passive path, mirroring the partner's charge particles and fading its glow
 * once no active partner remains.
 */
using UnityEngine;

public class Tile_Laser : Tile_Destructible
{
	public Tile_Laser partner;

	public int cachedID;

	public BoxCollider _triggerCollider;

	public LineRenderer laserRenderer;

	public LaserType laserType = LaserType.Persistent;

	public float laserTimeGap = 3;
	float nextToggle;
	bool laserState = false;

	public LayerMask awakeRaycastMask = 1 << 11;

	public GameObject chargeParticles;

	public Material permanentLaserMaterial;
	public Color permanentGlowColor;

	public Material timedLaserMaterial;
	public Color timedGlowColor;

	Color laserGlowColor;

	public Transform orientationTransform;

	public Transform spinTransform;

	public float spinSpeed = 180;

	public ParticleKill redKillEffect;
	public ParticleKill yellowKillEffect;

	public ParticleKill redDeathEffect;
	public ParticleKill yellowDeathEffect;

	public Renderer laserGlow;

	public SFXType powerUpSfx = SFXType.TILE_LASER_POWERUP;

	RaycastHit[] awakeHits = new RaycastHit[32];
	Digger awakeDigger;

	bool setup;

	public override void OnRemovedFromPool()
	{
		base.OnRemovedFromPool();

		setup = false;
		_triggerCollider.gameObject.SetActive(false);
	}

	void Start()
	{
		// Instance IDs are unique per object, so comparing cachedID lets one tile of a pair act as
		// the driver.
		cachedID = GetInstanceID();
	}

	void Update()
	{
		if (Time.timeScale == 0)
		{
			return;
		}

		ProcessLaser();
	}

	public void ProcessLaser()
	{
		if (LM.inst.currentState != LevelState.Playing)
		{
			return;
		}

		if (partner != null && !partner.gameObject.activeInHierarchy)
		{
			if (partner._transform.position.x != _transform.position.x && partner._transform.position.y != _transform.position.y)
			{
				partner = null;
			}
		}

		if (partner != null)
		{
			// Partners must share the same y position; a partner on another row is dropped.
			if (partner._transform.position.y != _transform.position.y)
			{
				partner = null;
			}
		}

		if (partner != null && partner.gameObject.activeInHierarchy)
		{
			spinTransform.Rotate(Vector3.forward, spinSpeed * Time.deltaTime, Space.Self);
		}

		//A laser only processes if its partner is active
		if (partner != null && partner.gameObject.activeInHierarchy && partner.cachedID < cachedID)
		{
			if (IsEditorSelected)
			{
				Debug.Log("Active path");
			}

			if (_triggerCollider != null)
			{
				//Setup the laser
				if (!_triggerCollider.gameObject.activeInHierarchy)
				{
					if (!setup)
					{
						// Random.Range(0, 100) returns 0 to 99, so values 51 to 99 (49%) pick
						// Persistent. While the primary player's bestDepth is under 80, the beam
						// is always Persistent.
						if (Random.Range(0, 100) > 50 || ((Digger_Player.PrimaryPlayer.bestDepth < 80)))
						{
							laserType = LaserType.Persistent;
						}
						else
						{
							laserType = LaserType.Timed;
						}

						setup = true;

						SetupTrigger(partner);
					}
				}
			}

			// Persistent beams switch on and off every laserTimeGap seconds (3 s on, 3 s off by
			// default). The other type stays lit.
			if (laserType == LaserType.Persistent)
			{
				if (GameTime.time > nextToggle)
				{
					laserState = !laserState;
					nextToggle = GameTime.time + laserTimeGap;

					_triggerCollider.gameObject.SetActive(laserState);

					//Manually "fire" the laser, killing instances of diggers hit.
					if (laserState)
					{
						// The ray runs the full distance to the partner on awakeRaycastMask and
						// includes triggers. Only the first 32 hits fit in awakeHits.
						int hits = Physics.RaycastNonAlloc(_transform.position, (partner._transform.position - _transform.position).normalized, awakeHits, Vector3.Distance(_transform.position, partner._transform.position), awakeRaycastMask, QueryTriggerInteraction.Collide);
						awakeDigger = null;

						for (int i = 0; i < hits; i ++)
						{
							awakeDigger = awakeHits[i].collider.GetComponent<Digger>();
							if (awakeDigger != null)
							{
								awakeDigger.Kill(null, this, KillReason.Laser);
							}
						}
					}
				}

				if (laserRenderer.gameObject.activeSelf != laserState)
				{
					laserRenderer.gameObject.SetActive(laserState);
				}

				//Show particle effect to charge up next visual indicator
				if (!laserState && nextToggle - GameTime.time < laserTimeGap * 0.5f)
				{
					// With a 3 s gap, charging shows during the last 1.5 s before the beam turns
					// on. The sound plays only on the frame the particles first appear.
					if (!chargeParticles.activeSelf)
					{
						SM.inst.PlaySFX(powerUpSfx, Vector3.zero);
					}

					chargeParticles.SetActive(true);
					partner.chargeParticles.SetActive(true);
				}
				else
				{
					chargeParticles.SetActive(false);
					partner.chargeParticles.SetActive(false);
				}
			}
			else
			{
				chargeParticles.SetActive(false);

				if (!laserRenderer.gameObject.activeSelf)
				{
					laserRenderer.gameObject.SetActive(true);
				}
			}

			//Update laser vfx
			var start = Mathf.PingPong((Time.time + 0.5f) * 2, 1) * 0.5f;
			// Both ends range from 0 to 0.5 and are clamped to 0.25 to 0.5. They are offset by
			// half a cycle, so the width ripples along the beam.
			var end = Mathf.PingPong(Time.time * 2, 1) * 0.5f;
			laserRenderer.SetWidth(Mathf.Clamp(start, 0.25f, 0.5f), Mathf.Clamp(end, 0.25f, 0.5f));

			// Glow alpha swings between 0.1 and 0.25 over a 2 s cycle.
			var value = Mathf.PingPong(Time.time, 1) * 0.15f;
			laserGlowColor.a = value + 0.1f;

			laserGlow.material.SetColor("_TintColor", laserGlowColor);

			if (partner != null)
			{
				partner.laserGlow.material.SetColor("_TintColor", laserGlowColor);
				// Copying the colour lets the partner's fade on the passive path start from the
				// same tint.
				partner.laserGlowColor = laserGlowColor;
			}
		}
		else
		{
			if (IsEditorSelected)
			{
				Debug.Log("Inactive path");
			}

			if (_triggerCollider != null && _triggerCollider.gameObject.activeInHierarchy)
			{
				_triggerCollider.gameObject.SetActive(false);
			}

			bool value = false;
			if (partner != null && partner.gameObject.activeInHierarchy)
			{
				//Deactive laser but our partner charging up
				value = partner.chargeParticles.activeInHierarchy;
			}

			chargeParticles.SetActive(value);

			if ((partner == null || !partner.gameObject.activeInHierarchy))
			{
				// Fades by 0.5 alpha per second, so a 0.25 glow is gone in half a second.
				laserGlowColor.a -= Time.deltaTime * 0.5f;
				laserGlow.material.SetColor("_TintColor", laserGlowColor);
			}
		}
	}

	void SetupTrigger(Tile_Laser other)
	{
		// The box sits midway between the tiles, faces the partner, and is one unit shorter than
		// their distance. Tiles 5 apart give a 1×1×4 trigger.
		Vector3 pos = Vector3.Lerp(_transform.position, other._transform.position, 0.5f);

		_triggerCollider.transform.position = pos;
		_triggerCollider.transform.forward = (other._transform.position - _transform.position).normalized;
		_triggerCollider.size = new Vector3(1f, 1f, Vector3.Distance(_transform.position, other._transform.position) - 1);

		_triggerCollider.gameObject.SetActive(true);

		laserRenderer.SetPosition(0, _transform.position - new Vector3(0, 0, 0.25f));
		laserRenderer.SetPosition(1, other._transform.position - new Vector3(0, 0, 0.25f));

		laserRenderer.material = laserType == LaserType.Persistent ? permanentLaserMaterial : timedLaserMaterial;
		// Both tiles get the kill and death effects that match the chosen beam type.
		deathEffect = other.deathEffect = (laserType == LaserType.Persistent) ? redDeathEffect : yellowDeathEffect;
		killEffect = other.killEffect = (laserType == LaserType.Persistent) ? redKillEffect : yellowKillEffect;
		laserGlowColor = (laserType == LaserType.Persistent) ? permanentGlowColor : timedGlowColor;

		orientationTransform.LookAt(other.orientationTransform);
		other.orientationTransform.LookAt(orientationTransform);
	}
}
