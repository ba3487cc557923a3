/*
 * A singleton level manager. It builds the world as a downward run of chunks, spawns new chunks
 * below the player, recycles chunks far above, and lowers the kill volume behind the player. It
 * also pools tiles, enemies and effects, spawns enemies and cave-ins, resolves explosions against
 * every spawned tile and digger, and drives the flow from menu through pre-game, playing and game
 * over to reset. Awake clears the static enemy, rock and exploding-tile lists so a new scene
 * starts empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LM : MonoBehaviour
{
	public static LM inst = null;

	public static event System.Action onCoinsModified;

	public LevelState currentState = LevelState.None;
	public Transform poolRoot;
	public bool practiceMode;
	public bool tutorialActive;
	public bool overrideSpawnPoint;
	public Vector3 newSpawnPoint;
	public Vector3 DepthCalculationPoint = Vector3.up;
	public int levelCost;
	/// <summary>
	/// Counts explosions still inside their half-second window. Tutorial tile records are dropped
	/// only when it returns to zero.
	/// </summary>
	public int explosionsInProgress;
	public LayerMask emptySpaceMask;
	public BackgroundTile backgroundTilePrefab;
	public List<Chunk> spawnedChunks = new List<Chunk>();
	public KillVolume killVolume;
	public Recorder recorder;
	public DepthMarker nextLevelDisplay;
	public DepthMarker bestDepthDisplay;

	[Header("Prefabs")]
	public Tile[] tilePrefabs;
	public Chunk startChunk;
	public Chunk firstPlayTutorialChunk;
	public Chunk bombTutorialChunk;
	public Chunk[] chunks;
	public Digger_BadGuy[] badGuyPrefabs;
	public CaveInRock caveInRockPrefab;
	public PooledObject explosionEffect;

	[Header("Hazards")]
	public float chunksAhead = 30f;
	public float killVolumeDistance = 20f;
	public float killVolumeSpeed = 0.75f;
	public float caveInDepth = 40f;
	public float caveInInterval = 12f;

	/// <summary>
	/// The tutorial chunk placed second in the run. It is null once the swipe tutorial is seen and
	/// a best depth exists.
	/// </summary>
	Chunk specialChunk;
	int chunksSpawned;
	/// <summary>
	/// True while SpawnNextChunk runs, so Update starts only one chunk load at a time.
	/// </summary>
	bool loadingChunk;
	float nextCaveIn;
	List<(TileType type, Vector3 position, Chunk chunk)> tutorialTiles = new List<(TileType, Vector3, Chunk)>();

	void Awake()
	{
		inst = this;
		Digger_BadGuy.badGuys.Clear();
		CaveInRock.activeRocks.Clear();
		Tile_Explode.explodingTiles.Clear();
	}

	void Start()
	{
		BuildWorld();
		StartCoroutine(ShowMenu(true));
	}

	void Update()
	{
		if (currentState == LevelState.Resetting)
			return;

		Digger_Player p = Digger_Player.PrimaryPlayer;
		float y = p != null ? p._transform.position.y : DepthCalculationPoint.y;
		// A chunk is needed while the lowest chunk's bottom is less than chunksAhead below the
		// tracked y. For example, with the player at -10, the last bottom at -35 and 30 ahead, -35
		// > -40, so a chunk spawns.
		if (!loadingChunk && (spawnedChunks.Count == 0 || spawnedChunks[spawnedChunks.Count - 1].GetBottomOfChunk().y > y - chunksAhead))
			StartCoroutine(SpawnNextChunk());

		if (currentState != LevelState.Playing || p == null || p.IsDead)
			return;

		Vector3 kv = killVolume._transform.position;
		// The volume creeps down only outside the tutorial and headstart. It is then clamped to at
		// most killVolumeDistance above the player, so it follows the player deeper.
		if (!tutorialActive && !p.headstart)
			kv.y -= killVolumeSpeed * Time.deltaTime;
		kv.y = Mathf.Min(kv.y, y + killVolumeDistance);
		killVolume._transform.position = kv;

		// The top chunk is recycled once its bottom is 15 units above the player, and at least one
		// chunk is always kept.
		if (spawnedChunks.Count > 1 && spawnedChunks[0].GetBottomOfChunk().y > y + 15f)
		{
			Chunk c = spawnedChunks[0];
			spawnedChunks.RemoveAt(0);
			c.StartCoroutine(c.CleanupChunk(false));
		}

		if (!practiceMode && !tutorialActive && p.bestDepth > caveInDepth && Time.time > nextCaveIn)
			SpawnCaveIn(p);
	}

	#region World

	void BuildWorld()
	{
		// Resetting the marker lets lava exploders spawn again from the top of the new world.
		Tile_Kill.LastLavaSpawnDepth = 0f;
		chunksSpawned = 0;
		overrideSpawnPoint = false;
		SaveData save = GM.inst.currentSaveData;
		specialChunk = !save.seenSwipeMovementTutorial ? firstPlayTutorialChunk : save.BestDepth == 0 ? bombTutorialChunk : null;
		tutorialActive = specialChunk != null;
		// SpawnNextChunk runs up to its first yield at once, so the start chunk is placed before
		// the player is created.
		StartCoroutine(SpawnNextChunk());

		Digger_Player prefab = save.shuffleSkin ? TM.inst.GetRandomPlayer(save.CurrentPlayerSkin) : TM.inst.GetPlayer(save.CurrentPlayerSkin);
		Digger_Player player = Instantiate(prefab, DepthCalculationPoint, Quaternion.identity, poolRoot);
		CM.inst.target = player._transform;
		killVolume._transform.position = DepthCalculationPoint + Vector3.up * killVolumeDistance;
	}

	void ClearWorld()
	{
		for (int i = 0; i < spawnedChunks.Count; i++)
		{
			// Each chunk's coroutines are stopped before cleanup, so a load still in progress
			// stops working on it.
			spawnedChunks[i].StopAllCoroutines();
			spawnedChunks[i].StartCoroutine(spawnedChunks[i].CleanupChunk(true));
		}
		spawnedChunks.Clear();
		foreach (Digger_BadGuy b in Digger_BadGuy.badGuys.ToArray())
			b.DestroyObject();
		foreach (CaveInRock r in CaveInRock.activeRocks.ToArray())
			r.DestroyObject();
		tutorialTiles.Clear();
		Digger_Player p = Digger_Player.PrimaryPlayer;
		if (p != null)
		{
			Destroy(p.animatorTransform.gameObject);
			Destroy(p.gameObject);
		}
	}

	Chunk NextChunkPrefab()
	{
		// The start chunk comes first, then any tutorial chunk, then a random chunk whose
		// chunkOrder equals the count spawned, capped at the highest order. For example, with
		// orders 1 to 3, the fifth chunk draws from order 3.
		if (chunksSpawned == 0)
			return startChunk;
		if (chunksSpawned == 1 && specialChunk != null)
			return specialChunk;
		int maxOrder = 0;
		for (int i = 0; i < chunks.Length; i++)
			maxOrder = Mathf.Max(maxOrder, chunks[i].chunkOrder);
		int order = Mathf.Min(chunksSpawned, maxOrder);
		List<Chunk> options = new List<Chunk>(chunks).FindAll(c => c.chunkOrder == order);
		return options.GetRandom();
	}

	IEnumerator SpawnNextChunk()
	{
		loadingChunk = true;
		Chunk prefab = NextChunkPrefab();
		// Tutorial chunks are fresh copies. Other chunks come from the pool, so their cleared-tile
		// and join lists are emptied.
		Chunk c = prefab.isTutorialChunk ? Instantiate(prefab, poolRoot) : (Chunk)InstantiatePooledObject(prefab, Vector3.zero, Quaternion.identity);
		c.clearedTiles.Clear();
		c.tileJoins.Clear();
		// Normal chunks get a random rotation value from 0 to 3, applied as a negative x and/or y
		// scale on the root. Start and tutorial chunks stay unflipped.
		c.currentRotationType = prefab.isStartChunk || prefab.isTutorialChunk ? Chunk.ChunkRotationType.Normal : (Chunk.ChunkRotationType)Random.Range(0, 4);
		bool flipX = c.currentRotationType == Chunk.ChunkRotationType.FlipX || c.currentRotationType == Chunk.ChunkRotationType.FlipX_FlipY;
		bool flipY = c.currentRotationType == Chunk.ChunkRotationType.FlipY || c.currentRotationType == Chunk.ChunkRotationType.FlipX_FlipY;
		c._root.localScale = new Vector3(flipX ? -1f : 1f, flipY ? -1f : 1f, 1f);
		if (spawnedChunks.Count > 0)
		{
			// The chunk is shifted so its top meets the previous chunk's bottom, or the one-off
			// override point when one is set.
			float top = overrideSpawnPoint ? newSpawnPoint.y : spawnedChunks[spawnedChunks.Count - 1].GetBottomOfChunk().y;
			c.transform.position += Vector3.up * (top - c.GetTopOfChunk().y);
			overrideSpawnPoint = false;
		}
		spawnedChunks.Add(c);
		chunksSpawned++;

		// Tiles load and flood-fill before enemies spawn, and loadingChunk stays true until all
		// three finish.
		yield return c.StartCoroutine(c.LoadChunk());
		yield return c.StartCoroutine(c.FloodFillTiles());
		SpawnEnemies(c);
		loadingChunk = false;
	}

	public void ReAssignTileThemes()
	{
		for (int i = 0; i < spawnedChunks.Count; i++)
			spawnedChunks[i].UpdateTheme();
	}

	#endregion

	#region Pooling

	public PooledObject InstantiatePooledObject(PooledObject prefab, Vector3 position, Quaternion rotation)
	{
		return TakeFromPool(prefab, position, rotation, null);
	}

	PooledObject TakeFromPool(PooledObject prefab, Vector3 position, Quaternion rotation, Transform parent)
	{
		// Each prefab keeps its own free stack. A popped object keeps its old parent when none is
		// given and is then placed and reactivated. A new object is instantiated under the parent
		// or poolRoot and records its prefab.
		if (prefab.free == null)
			prefab.free = new Stack<PooledObject>();
		PooledObject o;
		if (prefab.free.Count > 0)
		{
			o = prefab.free.Pop();
			if (parent != null)
				o.transform.SetParent(parent, false);
			o.transform.position = position;
			o.transform.rotation = rotation;
			o.gameObject.SetActive(true);
		}
		else
		{
			o = Instantiate(prefab, position, rotation, parent != null ? parent : poolRoot);
			o.prefab = prefab;
		}
		o.inPool = false;
		o.OnRemovedFromPool();
		return o;
	}

	public Tile SpawnTile(TileType type, Vector3 position, Chunk chunk)
	{
		CardBonusInfo info = CardM.inst.currentCardBonusInfo;
		// A card can turn lasers into destructible tiles before the prefab is picked by the tile
		// type's index.
		if (type == TileType.Laser && info != null && info.suppressLasers)
			type = TileType.Destructible;
		Tile t = (Tile)TakeFromPool(tilePrefabs[(int)type], position, Quaternion.identity, chunk._root);
		Tile_Laser laser = t as Tile_Laser;
		if (laser != null)
		{
			laser.tileValue = tilePrefabs[(int)type].tileValue * (info != null && info.doubleLasers ? 2 : 1);
			// Pairs the laser with an active, unpaired laser in the chunk within 0.1 on y, linking
			// both ways. The first laser in a row waits unpaired.
			laser.partner = (Tile_Laser)chunk.spawnedTiles.Find(o => o is Tile_Laser && ((Tile_Laser)o).partner == null && o.gameObject.activeSelf && Mathf.Abs(o._transform.position.y - position.y) < 0.1f);
			if (laser.partner != null)
				laser.partner.partner = laser;
		}
		return t;
	}

	public void ClearTile(Vector3 localPosition, Chunk chunk, bool effect)
	{
		// The local position is turned into world space and matched to an active tile within 0.1
		// units. With no match, nothing happens.
		Vector3 p = chunk._root.TransformPoint(localPosition);
		Tile t = chunk.spawnedTiles.Find(o => o.gameObject.activeSelf && (o._transform.position - p).sqrMagnitude < 0.01f);
		if (t == null)
			return;
		if (effect && t.deathEffect != null && CM.inst.CheckEffectPosition(p))
			InstantiatePooledObject(t.deathEffect, p, t.deathEffect.transform.rotation);
		t.FixNeighbours();
		t.ClearNeighbours();
		t.DestroyObject();
		chunk.clearedTiles.Add(t);
	}

	#endregion

	#region Hazards

	public Digger_BadGuy SpawnBadGuy(BadGuyType type, Vector3 position, Quaternion rotation)
	{
		CardBonusInfo info = CardM.inst.currentCardBonusInfo;
		// Returns null for enemy types a card suppresses, so callers must check the result.
		if (info != null && info.suppressedEnemies.Contains(type))
			return null;
		Digger_BadGuy prefab = badGuyPrefabs[(int)type];
		Digger_BadGuy b = (Digger_BadGuy)InstantiatePooledObject(prefab, position, rotation);
		// The card value is subtracted from 1. For example, 0.25 gives 75% of the prefab's speed.
		b.moveSpeed = prefab.moveSpeed * (1f - (info != null ? info.enemySpeedMultiplier : 0f));
		// A pooled enemy may come back as a giant, so the flag and scale are reset.
		b.isGiant = false;
		b._transform.localScale = Vector3.one;
		return b;
	}

	void SpawnEnemies(Chunk c)
	{
		if (c.isStartChunk || c.isTutorialChunk)
			return;
		CardBonusInfo info = CardM.inst.currentCardBonusInfo;
		float depth = DepthCalculationPoint.y - c.GetTopOfChunk().y;
		// Count is one enemy per 60 units of depth, up to 4, scaled by the card and rounded. For
		// example, depth 90 gives 1.5, which rounds to 2.
		int count = Mathf.RoundToInt(Mathf.Min(depth / 60f, 4f) * (info != null ? info.enemyCountMultiplier : 1f));
		for (int i = 0; i < count; i++)
		{
			// Local x runs from -4 to 4 and y from -1 to -(height-2). A row listed in avoidYs
			// loses that spawn.
			Vector3 local = new Vector3(Random.Range(-4, 5), -Random.Range(1, (int)c.chunkBounds.size.y - 1), 0f);
			if (System.Array.IndexOf(c.avoidYs, local.y) >= 0)
				continue;
			ClearTile(local, c, false);
			Digger_BadGuy b = SpawnBadGuy((BadGuyType)Random.Range(0, badGuyPrefabs.Length), c._root.TransformPoint(local), Quaternion.identity);
			// Below depth 150, a spawned enemy has a 10% chance, or 20% with the card, to become a
			// double-size giant.
			if (b != null && depth > 150f && Random.value < (info != null && info.doubleGiants ? 0.2f : 0.1f))
			{
				b.isGiant = true;
				b._transform.localScale = Vector3.one * 2f;
			}
		}
		for (int i = 0; i < c.spawnedTiles.Count; i++)
		{
			Tile_Kill lava = c.spawnedTiles[i] as Tile_Kill;
			if (lava == null || !lava.gameObject.activeSelf)
				continue;
			float d = Mathf.Abs(lava._transform.position.y);
			// Lava exploders are spaced out: one spawns above a lava tile only when its absolute y
			// is at least the tile's interval beyond the last spawn.
			if (d - Tile_Kill.LastLavaSpawnDepth < lava.LavaEnemySpawnInterval)
				continue;
			Tile_Kill.LastLavaSpawnDepth = d;
			Vector3 above = lava._transform.position + Vector3.up;
			ClearTile(c._root.InverseTransformPoint(above), c, false);
			SpawnBadGuy(BadGuyType.Exploder, above, Quaternion.identity);
		}
	}

	void SpawnCaveIn(Digger_Player p)
	{
		CardBonusInfo info = CardM.inst.currentCardBonusInfo;
		// The next cave-in comes after the interval times a random 0.75 to 1.25, quartered by the
		// endless card. For example, 12 s gives 9 to 15 s.
		nextCaveIn = Time.time + caveInInterval * Random.Range(0.75f, 1.25f) * (info.endlessCaveIn ? 0.25f : 1f);
		// The rock appears 8 units above the player's rounded position, offset -2 to 2 in x and
		// clamped to -4 to 4.
		Vector3 pos = new Vector3(Mathf.Clamp(Mathf.Round(p._transform.position.x) + Random.Range(-2, 3), -4f, 4f), Mathf.Round(p._transform.position.y) + 8f, 0f);
		((CaveInRock)InstantiatePooledObject(caveInRockPrefab, pos, Quaternion.identity)).Initialise();
	}

	public void TriggerExplosion(ExplosionInfo info)
	{
		explosionsInProgress++;
		StartCoroutine(Explode(info));
	}

	IEnumerator Explode(ExplosionInfo info)
	{
		SM.inst.PlaySFX(info.sfx, info.source);
		if (info.shake)
			CM.inst.ShakeCamera(info.source, 0.5f, 0.3f);
		if (explosionEffect != null && CM.inst.CheckEffectPosition(info.source))
			InstantiatePooledObject(explosionEffect, info.source, Quaternion.identity);
		if (info.isBomb && info.instigator != null && info.instigator.Player != null)
			info.instigator.Player.miscellaneousEvents.Add((int)MiscellaneousEvent.CausedExplosion, 1);

		float r2 = info.radius * info.radius;
		// In the tutorial, the triggering tile and each non-invincible hit tile with no Explode
		// set are recorded for respawning.
		if (tutorialActive && info.tile != null)
			tutorialTiles.Add((info.tile.tileType, info.tile._transform.position, info.tile.currentChunk));
		for (int c = 0; c < spawnedChunks.Count; c++)
		{
			List<Tile> tiles = spawnedChunks[c].spawnedTiles;
			for (int i = 0; i < tiles.Count; i++)
			{
				Tile t = tiles[i];
				if (t == info.tile || !t.gameObject.activeSelf || (t._transform.position - info.source).sqrMagnitude > r2)
					continue;
				if (tutorialActive && !t.isInvincible && t.Explode == null)
					tutorialTiles.Add((t.tileType, t._transform.position, t.currentChunk));
				t.Exploded(info.instigator, info);
			}
		}

		Digger_Player p = Digger_Player.PrimaryPlayer;
		// The player dies inside the radius unless the explosion is safe. Enemies have no such
		// exemption and are checked from a copy of the list.
		if (p != null && !info.safe && (p._transform.position - info.source).sqrMagnitude <= r2)
			p.Kill(info.instigator, null, KillReason.Explosion);
		foreach (Digger_BadGuy b in Digger_BadGuy.badGuys.ToArray())
		{
			if ((b._transform.position - info.source).sqrMagnitude <= r2)
				b.Kill(info.instigator, null, KillReason.Explosion);
		}

		yield return new WaitForSeconds(0.5f);
		explosionsInProgress--;
		// Records are dropped only when no explosion is pending and the player is alive. After a
		// death they remain for RestoreTilesDestroyedDuringTutorial.
		if (explosionsInProgress == 0 && p != null && !p.IsDead)
			tutorialTiles.Clear();
	}

	public void RestoreTilesDestroyedDuringTutorial()
	{
		for (int i = 0; i < tutorialTiles.Count; i++)
		{
			var d = tutorialTiles[i];
			RespawnTile(d.type, d.position, d.chunk);
		}
		tutorialTiles.Clear();
	}

	// A tile put back into a built chunk: it joins the chunk's tiles and its neighbours.
	void RespawnTile(TileType type, Vector3 position, Chunk chunk)
	{
		Tile t = SpawnTile(type, position, chunk);
		t.currentChunk = chunk;
		chunk.spawnedTiles.Add(t);
		t.SetupNeighbours();
	}

	#endregion

	#region States

	public void SwitchState(LevelState state)
	{
		currentState = state;
		if (state == LevelState.GameOver)
		{
			StartCoroutine(ShowGameOver());
		}
		else if (state == LevelState.Resetting)
		{
			// Stops every LM coroutine, including pending explosions and chunk loads. ResetLevel
			// then zeroes their counter and flag.
			StopAllCoroutines();
			StartCoroutine(ResetLevel());
		}
	}

	public IEnumerator PreGameProcess()
	{
		// An empty loadout slot and a card that could fill it: the forced pick first (its close uses the loadout); else the loadout is used now.
		SaveData save = GM.inst.currentSaveData;
		if (!practiceMode && save.GetNumberOfEmptyLoadoutSlots() > 0 && save.GetNumberOfValidCardsInCollection() > 0)
		{
			Panel_CardInventory.inst.ShowForced();
			while (Panel_CardInventory.inst.IsInContainerStack())
				yield return null;
		}
		else
			UICardSlotManager.inst.Use();
		Panel_PreGame.inst.Show_Logo(LogoState.Hide);
		UIContainer.ClearContainerStack();
		yield return null;

		// Bonuses are computed before ApplyTileSwaps, which reads them.
		CardM.inst.CalculateCardBonuses();
		ApplyTileSwaps();
		CM.inst.target = Digger_Player.PrimaryPlayer._transform;
		if (!practiceMode)
			Panel_CardRevive.inst.SetupInGameCards();
		if (GM.inst.currentSaveData.seenSwipeMovementTutorial)
		{
			SetupProgressDisplays();
			InGameHUD.inst.Toggle(true, true);
		}
		if (GM.inst.currentSaveData.ShareMode == ShareMode.Gif)
			recorder.ResumeRecording();

		nextCaveIn = Time.time + caveInInterval;
		SwitchState(LevelState.Playing);

		// Outside the tutorial, a used card with a headstart accessor plays a revive sequence at
		// the start.
		Card headstartCard = CardM.inst.currentCardBonusInfo.usedCards.Find(c => c != null && c.HeadstartAccessor != null);
		if (!tutorialActive && headstartCard != null)
		{
			Panel_CardRevive.inst.reviveInProcess = true;
			StartCoroutine(PlayHeadstartSequence(headstartCard));
		}
	}

	// The chunks built at the menu came before the loadout's swaps were known: their tiles take the swaps now.
	void ApplyTileSwaps()
	{
		for (int i = 0; i < spawnedChunks.Count; i++)
		{
			Chunk c = spawnedChunks[i];
			// Walks a copy because replacing a tile edits the chunk's list. Tiles that are
			// unchanged, inactive or owned by another chunk are skipped.
			foreach (Tile t in c.spawnedTiles.ToArray())
			{
				TileType type = CardM.inst.currentCardBonusInfo.ProcessTileSwap(t.tileType);
				if (type == t.tileType || !t.gameObject.activeSelf || t.currentChunk != c)
					continue;
				t.FixNeighbours();
				t.ClearNeighbours();
				t.DestroyObject();
				c.spawnedTiles.Remove(t);
				RespawnTile(type, t._transform.position, c);
			}
		}
	}

	public IEnumerator PlayHeadstartSequence(Card c)
	{
		yield return new WaitForSecondsRealtime(1f);
		Time.timeScale = 1f;
		yield return StartCoroutine(RampTime(-2f));
		yield return StartCoroutine(Panel_CardRevive.inst.PlayReviveSequence(c, Digger_Player.PrimaryPlayer));
		yield return StartCoroutine(RampTime(2f));
	}

	IEnumerator RampTime(float speed)
	{
		// Runs for half a second of unscaled time, changing timeScale by speed per real second,
		// clamped to 0.1 through 1. For example, -2 takes 1 down to the 0.1 floor.
		for (float t = 0.5f; t > 0f; t -= Time.unscaledDeltaTime)
		{
			Time.timeScale = Mathf.Clamp(Time.timeScale + Time.unscaledDeltaTime * speed, 0.1f, 1f);
			yield return null;
		}
	}

	IEnumerator ShowGameOver()
	{
		yield return null;
		Panel_CardRevive.inst.HideInGameCards();
		Panel_GameOver.inst.FocusOnThis(ContainerFocusReason.CameFromSomewhere);
	}

	IEnumerator ResetLevel()
	{
		Time.timeScale = 1f;
		practiceMode = false;
		explosionsInProgress = 0;
		loadingChunk = false;
		UIContainer.ClearContainerStack();
		InGameHUD.inst.Toggle(false, true);
		ClearWorld();
		// The chunks rebuilt next see no card bonuses, which SpawnTile, SpawnBadGuy and
		// SpawnEnemies handle through null checks.
		CardM.inst.currentCardBonusInfo = null;
		yield return null;
		BuildWorld();
		yield return StartCoroutine(ShowMenu(false));
	}

	IEnumerator ShowMenu(bool boot)
	{
		Panel_PreGame.inst.FocusOnThis();
		if (boot)
			Panel_PreGame.inst.Show_Logo(LogoState.Show);
		yield return new WaitForSeconds(1.5f);
		// After 1.5 s, waits for GM startup to finish and for showUpdateMessage to clear.
		while (!GM.inst.finishedProcessingAndroid || GM.inst.showUpdateMessage)
			yield return null;
		currentState = LevelState.None;
		Panel_PreGame.inst.Show_Logo(LogoState.Half);
	}

	#endregion

	#region Displays

	public void SetupProgressDisplays()
	{
		Digger_Player p = Digger_Player.PrimaryPlayer;
		int best = GM.inst.currentSaveData.BestDepth;
		bestDepthDisplay.value = best;
		// One world unit per metre below the origin. For example, a best depth of 120 sits at the
		// origin's y minus 120.
		bestDepthDisplay._transform.position = DepthCalculationPoint + Vector3.down * best;
		if (best > 0 && !practiceMode)
			InGameHUD.inst.bestDepthMarker.Setup(bestDepthDisplay._transform, best.ToString(), "STATS_BEST_DEPTH");
		// Sits below the best depth by the cost left to dig. For example, with origin 1, best 50,
		// cost 100 and 30 dug, 1 - 50 - 70 = -119.
		SetNextLevelMarker((int)DepthCalculationPoint.y - (int)p.bestDepth - (p.levelCost - p.currentDepthTotal), p.level + 1);
	}

	public void SetNextLevelMarker(int worldY, int level)
	{
		nextLevelDisplay.value = level;
		nextLevelDisplay._transform.position = new Vector3(0f, worldY, 0f);
	}

	public void NotifyCoinsModified()
	{
		if (onCoinsModified != null)
			onCoinsModified();
	}

	#endregion
}
