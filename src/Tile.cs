/*
 * Base class for pooled grid tiles. It keeps eight neighbour links and encodes which links are
 * filled as a bitmask, which selects a joined mesh from the theme. SetupNeighbours finds
 * neighbours by raycasting and writes links in both directions. UpdateNeighborVisual turns the
 * links into a mesh. DestroyTile and FixNeighbours remove this tile from its neighbours' links, so
 * those tiles rebuild their meshes before this one goes back to the pool. Subclasses override Dig,
 * Exploded, DestroyTile and the cave-in hook to change how a tile responds.
 */
using UnityEngine;

public class Tile : PooledObject
{
	public TileType tileType;

	public Transform _transform;

	public Collider _collider;

	public Renderer _renderer;

	public MeshFilter _meshFilter;

	private Transform _meshTransform;

	public bool isInvincible;

	/// <summary>
	/// Slot i holds the neighbour in Chunk.neighborDirections[i]. The code treats slots i and i+4
	/// as opposite sides.
	/// </summary>
	public Tile[] neighbours = new Tile[8];

	public bool canAiDig = true;

	public PooledObject deathEffect;

	public PooledObject killEffect;

	public SFXType deathSfx;

	public SFXType drillSfx;

	/// <summary>
	/// Bitmask of the filled neighbour slots, from 0 to 255. It indexes the theme join-mesh arrays,
	/// so those arrays need 256 entries.
	/// </summary>
	public int neighborCost;

	public Chunk currentChunk;

	public int tileValue;

	public int currentThemeIndex;

	public bool hasFixedNeighbours;

	public ExplosionInfo explosionInfo;

	public override void OnRemovedFromPool()
	{
		base.OnRemovedFromPool();
		if (!_collider.enabled)
		{
			_collider.enabled = true;
		}
	}

	public bool IsEditorSelected => false;

	public virtual Tile_Explode Explode => null;

	protected virtual void OnEnable()
	{
		explosionInfo = default(ExplosionInfo);
		// Pooled reuse starts with a fresh, empty array, so links from a previous life cannot
		// carry over.
		neighbours = new Tile[8];
	}

	protected virtual void OnDisable()
	{
	}

	public virtual void UpdateNeighborVisual()
	{
		neighborCost = 0;
		if (tileType == TileType.Destructible || tileType == TileType.DestructibleTough || tileType == TileType.DestructibleKill || tileType == TileType.InvincibleVisible)
		{
			for (int i = 0; i < neighbours.Length; i++)
			{
				if (neighbours[i] != null)
				{
					// Slot i adds 2^i. For example, neighbours in slots 0 and 2 give 1 + 4 = 5.
					neighborCost += Mathf.RoundToInt(Mathf.Pow(2f, i));
				}
			}
			if (_meshFilter != null)
			{
				if (tileType == TileType.DestructibleKill)
				{
					// The current theme's slot decides whether the mesh is null, while the mesh
					// itself is read from the theme at this tile's own currentThemeIndex.
					_meshFilter.mesh = ((TM.inst.current.themeLavaJoins[neighborCost] == null) ? null : TM.inst.themeItems[currentThemeIndex].theme.themeLavaJoins[neighborCost]);
				}
				else if (tileType == TileType.InvincibleVisible)
				{
					_meshFilter.mesh = ((TM.inst.themeInvincibleJoins[neighborCost] == null) ? null : TM.inst.themeInvincibleJoins[neighborCost]);
					if (_meshTransform == null)
					{
						_meshTransform = _meshFilter.transform;
					}
					// Invincible joins come from TM.inst directly and are pushed 0.3 units along
					// local z.
					_meshTransform.localPosition = new Vector3(0f, 0f, 0.3f);
				}
				else
				{
					_meshFilter.mesh = ((TM.inst.current.themeMeshJoins[neighborCost] == null) ? null : TM.inst.themeItems[currentThemeIndex].theme.themeMeshJoins[neighborCost]);
				}
				_meshFilter.gameObject.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
			}
		}
	}

	public virtual void UpdateNeighborVisual_Join()
	{
		// Only tiles at or above 0.5 units below the chunk top link back to their neighbours in
		// slots 0 to 2.
		float y = currentChunk.GetTopOfChunk().y;
		neighborCost = 0;
		if (tileType == TileType.Destructible || tileType == TileType.DestructibleTough || tileType == TileType.DestructibleKill)
		{
			for (int i = 0; i < neighbours.Length; i++)
			{
				if (neighbours[i] != null)
				{
					neighborCost += Mathf.RoundToInt(Mathf.Pow(2f, i));
					if (i < 3 && _transform.position.y > y - 0.5f)
					{
						// Writes the reverse link into the neighbour's opposite slot and records
						// the neighbour in the chunk's tileJoins.
						neighbours[i].neighbours[i + 4] = this;
						currentChunk.tileJoins.Add(neighbours[i]);
					}
				}
				if (_meshFilter == null)
				{
					continue;
				}
				// This mesh assignment runs inside the loop, so it repeats with a growing cost.
				// Only the pass for slot 7, which sees the full mask, decides the final mesh.
				if (tileType == TileType.DestructibleKill)
				{
					if (TM.inst.current.themeLavaJoins[neighborCost] != null)
					{
						_meshFilter.mesh = TM.inst.themeItems[currentThemeIndex].theme.themeLavaJoins[neighborCost];
					}
					else
					{
						_meshFilter.mesh = null;
					}
				}
				else if (TM.inst.current.themeMeshJoins[neighborCost] != null)
				{
					_meshFilter.mesh = TM.inst.themeItems[currentThemeIndex].theme.themeMeshJoins[neighborCost];
				}
				else
				{
					_meshFilter.mesh = null;
				}
				_meshFilter.gameObject.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
			}
		}
	}

	public virtual void DestroyTile(Digger instigator, KillReason reason)
	{
		Go.killAllTweensWithTarget(_transform);
		// The death effect spawns only where CM.inst allows effects. Destructible tiles tint its
		// particles with their own material's edge colour, and tough tiles use the theme's tough
		// material colour.
		if (deathEffect != null && CM.inst.CheckEffectPosition(_transform.position))
		{
			PooledObject pooledObject = LM.inst.InstantiatePooledObject(deathEffect, _transform.position, deathEffect.transform.rotation);
			if (tileType == TileType.Destructible || tileType == TileType.DestructibleTough)
			{
				ParticleKill particleKill = pooledObject.GetComponent<ParticleKill>();
				if (particleKill != null)
				{
					if (tileType == TileType.Destructible)
					{
						particleKill._particleSystem.startColor = _renderer.sharedMaterial.GetColor("_EdgeColour");
					}
					else
					{
						particleKill._particleSystem.startColor = TM.inst.themeItems[currentThemeIndex].theme.baseTileMaterial_Tough.GetColor("_EdgeColour");
					}
				}
			}
		}
		if (instigator != null && instigator.Player != null)
		{
			// Only diggers with a Player component receive tileValue as cash.
			instigator.Player.AwardCash(tileValue, this, null, reason);
		}
		if (tileType == TileType.Destructible || tileType == TileType.DestructibleTough || tileType == TileType.DestructibleKill)
		{
			// This must run before ClearNeighbours, because it walks this tile's own links to find
			// the neighbours that point back at it.
			FixNeighbours();
		}
		SM.inst.PlaySFX(deathSfx, _transform.position);
		ClearNeighbours();
		// Returns the tile to the pool, where OnEnable and OnRemovedFromPool reset its state for
		// reuse.
		DestroyObject();
	}

	public void ClearNeighbours()
	{
		for (int i = 0; i < neighbours.Length; i++)
		{
			neighbours[i] = null;
		}
	}

	public void FixNeighbours()
	{
		// Nulls every back-link to this tile in each neighbour and rebuilds that neighbour's mesh,
		// so neighbours change to their edge shape.
		for (int i = 0; i < neighbours.Length; i++)
		{
			if (neighbours[i] == null)
			{
				continue;
			}
			for (int j = 0; j < neighbours[i].neighbours.Length; j++)
			{
				if (neighbours[i].neighbours[j] == this)
				{
					neighbours[i].neighbours[j] = null;
					neighbours[i].UpdateNeighborVisual();
				}
			}
		}
	}

	public virtual void OnDigStarted()
	{
	}

	public virtual void OnDigEnded()
	{
	}

	public virtual void Dig(Digger by)
	{
		SM.inst.PlaySFX(drillSfx, _transform.position);
	}

	public virtual void Exploded(Digger instigator, ExplosionInfo info)
	{
		if (!isInvincible)
		{
			// The explosion info is stored before destruction, so overrides and later explosions
			// can read it, including the chain count. Invincible tiles ignore explosions entirely.
			explosionInfo = info;
			DestroyTile(instigator, KillReason.Explosion);
		}
	}

	public virtual void OnAboutToBeKilledByCaveIn(CaveInRock rock)
	{
	}

	public void SetupNeighbours()
	{
		ClearNeighbours();
		bool foundNeighbour = false;
		Tile tile = null;
		for (int i = 0; i < Chunk.neighborDirections.Length; i++)
		{
			tile = null;
			RaycastHit hitInfo;
			// Each probe starts one direction offset away and casts one unit along +z against
			// emptySpaceMask, ignoring triggers.
			if (Physics.Raycast(_transform.position + Chunk.neighborDirections[i], Vector3.forward, out hitInfo, 1f, LM.inst.emptySpaceMask, QueryTriggerInteraction.Ignore))
			{
				tile = hitInfo.collider.GetComponent<Tile>();
				// A tile links only to tiles of the same type that share the same material
				// instance, so different materials never join.
				if (tile != null && tileType == tile.tileType && _renderer.sharedMaterial == tile._renderer.sharedMaterial)
				{
					foundNeighbour = true;
					neighbours[i] = tile;
					// The neighbour stores this tile in the opposite slot, i+4 or i-4, and
					// rebuilds its own mesh at once.
					if (i < 4)
					{
						tile.neighbours[i + 4] = this;
					}
					else
					{
						tile.neighbours[i - 4] = this;
					}
					tile.UpdateNeighborVisual();
				}
			}
		}
		if (foundNeighbour)
		{
			UpdateNeighborVisual();
		}
	}
}
