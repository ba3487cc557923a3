/*
 * A destructible tile that takes hitsRequired digs to break. Each dig lowers hitsLeft, maps the
 * remaining fraction to a damage level, and asks TM.inst to apply that level's mesh and material.
 * Leaving the pool resets the damage level, theme index, shake position and join state. Preview
 * instances skip this reset. The first dig also breaks the neighbour joins. The final dig calls
 * DestroyTile.
 */
using UnityEngine;

public class Tile_Destructible : Tile
{
	public Transform shakeTransform;

	public int hitsRequired = 5;

	public int damageLevels = 5;

	private int currentLevel;

	private int hitsLeft;

	/// <summary>
	/// Set only just before the SetDamageLevel(0) call in OnRemovedFromPool, which clears it again.
	/// While it is set, Dig does nothing.
	/// </summary>
	private bool fresh;

	private Vector3 shakePos = Vector3.zero;

	public ParticleSystem digParticles;

	public bool isPreview;

	private void Start()
	{
		// The rest position is captured once, so OnEnable and pool reuse can undo the offset left
		// by a shake.
		shakePos = shakeTransform.localPosition;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		hitsLeft = hitsRequired;
		hasFixedNeighbours = false;
		shakeTransform.localPosition = shakePos;
	}

	public override void OnRemovedFromPool()
	{
		if (!isPreview)
		{
			base.OnRemovedFromPool();
			currentThemeIndex = TM.inst.currentIndex;
			shakeTransform.localPosition = shakePos;
			hasFixedNeighbours = false;
			fresh = true;
			SetDamageLevel(0);
		}
	}

	public void ChangeThemeMesh()
	{
		if (TM.inst.current.themeMeshJoins[neighborCost] != null)
		{
			_meshFilter.mesh = TM.inst.themeItems[currentThemeIndex].theme.themeMeshJoins[neighborCost];
		}
		else
		{
			_meshFilter.mesh = null;
		}
		SetDamageLevel(0);
	}

	public void SetDamageLevel(int level)
	{
		if (_meshFilter != null)
		{
			currentLevel = level;
			// Level 0 or a fresh tile takes the theme index that TM.inst returns. The shake root
			// is then stretched in z, 1.5 for normal tiles and 3 for tough ones. Dig particles are
			// tinted with the edge colour.
			if (level == 0 || fresh)
			{
				currentThemeIndex = TM.inst.SetTile(tileType, _renderer, _meshFilter, level, currentThemeIndex, _transform.position.y);
				if (tileType == TileType.Destructible)
				{
					shakeTransform.localScale = new Vector3(1f, 1f, 1.5f);
				}
				else if (tileType == TileType.DestructibleTough)
				{
					shakeTransform.localScale = new Vector3(1f, 1f, 3f);
				}
				digParticles.startColor = _renderer.sharedMaterial.GetColor("_EdgeColour");
			}
			else
			{
				TM.inst.SetTile(tileType, _renderer, _meshFilter, level, currentThemeIndex, _transform.position.y);
			}
		}
		else
		{
			shakeTransform.localScale = Vector3.one;
		}
		fresh = false;
	}

	public override void Dig(Digger by)
	{
		if (fresh)
		{
			return;
		}
		// For a player with a drill multiplier above 0.8, no sound plays. For a player with a
		// multiplier below 0.8, the sound plays on every hit. Any other digger hears it only on
		// the first hit, when hitsLeft still equals hitsRequired.
		if (!(by != null && by.Player != null && CardM.inst.currentCardBonusInfo.drillSpeedMultiplier > 0.8f) && (hitsLeft == hitsRequired || (by != null && by.Player != null && CardM.inst.currentCardBonusInfo.drillSpeedMultiplier < 0.8f)))
		{
			SM.inst.PlaySFX(drillSfx, _transform.position);
		}
		hitsLeft--;
		if (tileType == TileType.Destructible || tileType == TileType.DestructibleTough || tileType == TileType.DestructibleKill)
		{
			// Digging breaks the tile's joins, so it and its neighbours switch to unjoined meshes.
			FixNeighbours();
			ClearNeighbours();
		}
		if (hitsLeft <= 0)
		{
			DestroyTile(by, KillReason.Digger);
			return;
		}
		// With hitsRequired 5 and damageLevels 5, hitsLeft 4 gives 5 - round(4 / 5 * 5) = 1, and
		// hitsLeft 1 gives level 4.
		int level = damageLevels - Mathf.RoundToInt((float)hitsLeft / hitsRequired * damageLevels);
		SetDamageLevel(level);
		if (CM.inst.CheckEffectPosition(_transform.position))
		{
			if (shakeTransform != null)
			{
				// Shake and particles run only where CM.inst allows effects. The shake length is
				// scaled by GameTime.multiplier.
				shakeTransform.shake(0.25f * GameTime.multiplier, Vector3.one * 0.2f, GoShakeType.Position, 1, true);
			}
			if (digParticles != null)
			{
				digParticles.Emit((int)(5f * GM.inst.currentSaveData.GetParticleMultiplier()));
			}
		}
	}
}
