/*
 * Builds the run's objects in code instead of loading assets. BuildRun sets which physics layers
 * ignore each other, creates LM under the scene root, and makes tile, digger, rock, effect and
 * chunk templates under an inactive holder, then hands them to LM. WireRun then passes the player
 * templates to TM. DescribeRun reads live run state back into a text summary with a small
 * character map around the player. Each template is pruned with RunPrune once its fields are set,
 * so fields must be assigned before their prune.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

// The run's part of the scene: LM, the world root, the tile, chunk (src/Data/Chunks.txt), digger, rock and effect prefabs, the kill volume and depth markers.
public static partial class Scene {
	/// <summary>
	/// Physics layers for the run. The masks below are built from these, so RunTileLayer 8 gives a
	/// mask of 1 &lt;&lt; 8 = 256.
	/// </summary>
	const int RunTileLayer = 8, RunBackgroundLayer = 9, RunTriggerLayer = 10, RunDiggerLayer = 11, RunRockLayer = 12;
	static GameObject runPrefabs;
	/// <summary>
	/// One player template per skin, filled in BuildRun and read by WireRun, so WireRun must run
	/// after BuildRun.
	/// </summary>
	static List<Digger_Player> playerPrefabs;

	static partial void BuildRun(){
		// Each pair stops both contacts and trigger events between its two layers. Afterwards,
		// trigger-layer colliders still meet diggers, and rocks still meet tiles and diggers, but
		// not each other or triggers.
		foreach((int a, int b) in new[]{ (RunDiggerLayer, RunTileLayer), (RunDiggerLayer, RunBackgroundLayer), (RunDiggerLayer, RunDiggerLayer), (RunTriggerLayer, RunTileLayer), (RunTriggerLayer, RunBackgroundLayer), (RunTriggerLayer, RunTriggerLayer), (RunTriggerLayer, RunRockLayer), (RunRockLayer, RunRockLayer) })
			Physics.IgnoreLayerCollision(a, b);
		runPrefabs = new GameObject("RunPrefabs");
		// Kept inactive so the templates under it don't run Awake or Update.
		runPrefabs.SetActive(false);

		LM lm = Add<LM>("LM");
		lm.poolRoot = new GameObject("World").transform;
		lm.poolRoot.SetParent(root.transform, false);
		lm.emptySpaceMask = 1 << RunTileLayer;
		lm.killVolume = Add<KillVolume>("KillVolume", lm.poolRoot);
		lm.nextLevelDisplay = Add<DepthMarker>("NextLevelMarker", lm.poolRoot);
		lm.bestDepthDisplay = Add<DepthMarker>("BestDepthMarker", lm.poolRoot);
		lm.killVolume._transform = Replace(lm.killVolume._transform, lm.killVolume.transform);
		foreach(DepthMarker m in new[]{ lm.nextLevelDisplay, lm.bestDepthDisplay }) m._transform = Replace(m._transform, m.transform);

		ParticleKill dust = RunPrefab<ParticleKill>("Dust");
		lm.explosionEffect = RunPrefab<ParticleKill>("Explosion");
		ParticleKill_Player playerDeath = RunPrefab<ParticleKill_Player>("PlayerDeathEffect");
		// Three spark systems are made as children of the death effect and fill colouredSystems in
		// that order.
		playerDeath.colouredSystems = new[]{ Add<ParticleSystem>("Sparks0", playerDeath.transform), Add<ParticleSystem>("Sparks1", playerDeath.transform), Add<ParticleSystem>("Sparks2", playerDeath.transform) };

		BackgroundTile background = lm.backgroundTilePrefab = RunPrefab<BackgroundTile>("BackgroundTile", RunBackgroundLayer);
		// The background gets its own BoxCollider on the background layer, which diggers and
		// triggers ignore.
		background._collider = Replace(background._collider, background.gameObject.AddComponent<BoxCollider>());

		// Indexed by (int)TileType up to Laser. Any type with no RunTile call below stays null.
		lm.tilePrefabs = new Tile[(int)TileType.Laser + 1];
		// The third argument is tileValue: 0 for plain, kill and explode tiles, 1 for tough and 2
		// for the laser. Jewels take theirs from jewelValues.
		RunTile<Tile_Destructible>(lm, TileType.Destructible, 0, dust).hitsRequired = 3;
		RunTile<Tile_Destructible>(lm, TileType.DestructibleTough, 1, dust).hitsRequired = 8;
		RunTile<Tile_Kill>(lm, TileType.DestructibleKill, 0, dust).canAiDig = false;
		RunTile<Tile_Explode>(lm, TileType.DestructibleExplode, 0, dust).explodeRadius = 2.5f;
		RunTile<Tile_StaticInvincible>(lm, TileType.InvincibleVisible, 0, null).isInvincible = true;
		int[] jewelValues = { 5, 10, 15, 20, 25, 30, 40, 50, 60, 75 };
		// Jewel values go by offset from Gem: Gem gets 5, the next type 10, and so on. The types
		// from Gem to JewelWhite must be contiguous and no more than the ten values listed.
		for(TileType t = TileType.Gem; t <= TileType.JewelWhite; t++) RunTile<Tile_Jewel>(lm, t, jewelValues[t - TileType.Gem], dust).hitsRequired = 3;
		Tile_Laser laser = RunTile<Tile_Laser>(lm, TileType.Laser, 2, dust);
		laser.hitsRequired = 3;
		// All four laser effects reuse the dust template.
		laser.redKillEffect = laser.yellowKillEffect = laser.redDeathEffect = laser.yellowDeathEffect = dust;
		// The beam collider is a trigger on the trigger layer, with a LaserTrigger pointing back
		// at its laser. It starts inactive.
		laser._triggerCollider.isTrigger = true;
		laser._triggerCollider.gameObject.layer = RunTriggerLayer;
		LaserTrigger trigger = laser._triggerCollider.gameObject.AddComponent<LaserTrigger>();
		trigger.laser = Replace(trigger.laser, laser);
		laser._triggerCollider.gameObject.SetActive(false);
		// Pruned a second time now that the trigger is set up, so children still referenced by a
		// field are kept.
		RunPrune(laser);

		lm.badGuyPrefabs = new Digger_BadGuy[]{ RunDigger<Digger_BadGuy>("BadGuy_Exploder", dust), RunDigger<Digger_BadGuy_Horizontal>("BadGuy_HorizontalTunneller", dust) };
		// Only the second template is given a type here. DescribeRun draws HorizontalTunneller as
		// 'H' and Exploder as 'E'.
		lm.badGuyPrefabs[1].badGuyType = BadGuyType.HorizontalTunneller;

		CaveInRock rock = RunPrefab<CaveInRock>("CaveInRock", RunRockLayer);
		rock._transform = Replace(rock._transform, rock.transform);
		BoxCollider rockBox = rock.gameObject.AddComponent<BoxCollider>();
		rockBox.isTrigger = true;
		// A trigger box just under one cell (0.9) on the rock layer, which ignores other rocks and
		// trigger colliders.
		rockBox.size = new Vector3(0.9f, 0.9f, 1f);
		rock.tileMask = 1 << RunTileLayer;
		rock.meshes = new[]{ Add<Transform>("Mesh", rock.transform) };
		rock.particles = new[]{ Add<ParticleSystem>("Dust", rock.transform) };
		rock.particlesT = new[]{ rock.particles[0].transform };
		lm.caveInRockPrefab = rock;

		playerPrefabs = new List<Digger_Player>();
		foreach(PlayerSkin skin in Enum.GetValues(typeof(PlayerSkin))){
			// Random gets no template of its own.
			if(skin == PlayerSkin.Random) continue;
			Digger_Player p = RunDigger<Digger_Player>("Player_" + skin, dust);
			p.skinType = skin;
			p.skinName = skin.ToString();
			// These override the RunDigger defaults of 2 and 0.25.
			p.moveSpeed = 3f;
			p.digSpeed = 0.08f;
			p.playerDeathEffect = playerDeath;
			p.skinPreview = RunPrefab<SkinPreview>("SkinPreview_" + skin);
			p.skinPreview.skinType = skin;
			p.deathTransform = p.deathRenderer.transform;
			// With these nulled before the prune, a child named after any of these fields is
			// removed.
			p.lastTriggerHit = null;
			p.cachedDeathBy = null;
			p.cachedDeathTile = null;
			RunPrune(p);
			playerPrefabs.Add(p);
		}

		RunLoadChunks(lm);
		// LM is pruned last, once every field it refers to, including the chunks, has been set.
		RunPrune(lm);
	}

	static partial void WireRun(){
		// Relies on BuildRun having filled playerPrefabs; before that the list is null.
		Find<TM>().players = playerPrefabs;
	}

	// During a run: the figures, then a map of the tiles around the player.
	static partial void DescribeRun(StringBuilder sb){
		LM lm = LM.inst;
		Digger_Player p = Digger_Player.PrimaryPlayer;
		// Writes nothing unless a level is live and a primary player exists. The cash figure adds
		// still-queued amounts to cash already earned.
		if(lm == null || p == null || lm.currentState == LevelState.None) return;
		// Placeholder {7} is the theme and comes before the flag words, each of which brings its
		// own leading space.
		sb.AppendLine(string.Format("run: {0} depth {1}m gems {2} level {3} theme {7}{4}{5}{6}", lm.currentState, p.bestDepth, p.cashEarned + p.cashQueue.Sum(), p.level,
			lm.practiceMode ? " practice" : "", lm.tutorialActive ? " tutorial" : "", p.IsDead ? " dead" : "", TM.inst.current.themType));
		// Later writes win, so the order below sets priority: tiles, then laser beams, rocks and
		// bad guys, then the living player '@' on top.
		Dictionary<(int, int), char> map = new Dictionary<(int, int), char>();
		foreach(Chunk c in lm.spawnedChunks)
			foreach(Tile t in c.spawnedTiles)
				if(t.gameObject.activeInHierarchy) map[RunCell(t.transform.position)] = t.Explode != null && t.Explode.IsTickingDown ? '!' : ".TLB#GJJJJJJJJJZ"[(int)t.tileType];
		// Beam cells lie strictly between a laser and its partner, on the laser's row, and only
		// while the beam trigger is active. For example, lasers at x -3 and 2 fill x -2 to 1.
		foreach(Tile_Laser l in lm.spawnedChunks.SelectMany(c => c.spawnedTiles).OfType<Tile_Laser>())
			if(l.gameObject.activeInHierarchy && l.partner != null && l._triggerCollider.gameObject.activeInHierarchy)
				for(float x = Mathf.Min(l.transform.position.x, l.partner.transform.position.x) + 1; x < Mathf.Max(l.transform.position.x, l.partner.transform.position.x); x++) map[RunCell(new Vector3(x, l.transform.position.y))] = '=';
		foreach(CaveInRock r in CaveInRock.activeRocks) map[RunCell(r.transform.position)] = 'R';
		foreach(Digger_BadGuy b in Digger_BadGuy.badGuys) map[RunCell(b.transform.position)] = b.badGuyType == BadGuyType.Exploder ? 'E' : 'H';
		if(!p.IsDead) map[RunCell(p.transform.position)] = '@';
		(int px, int py) = RunCell(p.transform.position);
		// The kill volume's row is the floor of its y. That row is framed with '~' instead of '|'.
		int kv = Mathf.FloorToInt(lm.killVolume._transform.position.y);
		// Thirteen rows, from 4 above the player to 8 below. Columns are fixed world x -6 to 6,
		// not relative to the player; chunk tiles are centred on x 0.
		for(int y = py + 4; y >= py - 8; y--){
			sb.Append(y == kv ? "~" : "|");
			for(int x = -6; x <= 6; x++) sb.Append(map.TryGetValue((x, y), out char ch) ? ch : ' ');
			sb.AppendLine(y == kv ? "~ kill volume" : "|");
		}
	}

	/// <summary>
	/// Mathf.RoundToInt rounds halves to even, so 2.5 maps to cell 2 and 3.5 to cell 4.
	/// </summary>
	static (int, int) RunCell(Vector3 v){
		return (Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
	}

	// ---- prefabs (children of an inactive holder, as assets are) ----
	static T RunPrefab<T>(string name, int layer = 0) where T : Component {
		// Made under the inactive holder. The layer defaults to 0.
		T c = Add<T>(name, runPrefabs.transform);
		c.gameObject.layer = layer;
		return c;
	}

	// Replace for many fields at once: drops the children named after the component's fields that no field points at any more.
	static void RunPrune(Component c){
		// Only public instance fields count. Transform.Find with a bare name checks direct
		// children only.
		foreach(FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)){
			Transform child = c.transform.Find(f.Name);
			if(child == null) continue;
			object v = f.GetValue(c);
			// A child survives only if its field holds that very GameObject or a live component on
			// it. For example, once RunTile points _collider at a BoxCollider on the tile itself,
			// a child named _collider is destroyed.
			if(!(v is GameObject g && g == child.gameObject) && !(v is Component k && k != null && k.gameObject == child.gameObject))
				UnityEngine.Object.DestroyImmediate(child.gameObject);
		}
	}

	/// <summary>
	/// Makes a tile template on the tile layer named Tile_ plus the type, with its own BoxCollider
	/// and material. It prunes the template and registers it in lm.tilePrefabs. Callers set
	/// type-specific fields after it returns.
	/// </summary>
	static T RunTile<T>(LM lm, TileType type, int value, PooledObject effect) where T : Tile {
		T t = RunPrefab<T>("Tile_" + type, RunTileLayer);
		t.tileType = type;
		t.tileValue = value;
		// Death and kill effect share one template, which is null for the invincible tile.
		t.deathEffect = t.killEffect = effect;
		t._transform = t.transform;
		t._collider = t.gameObject.AddComponent<BoxCollider>();
		// Each type gets its own material, named after the type, so changing one type's material
		// leaves the others alone.
		t._renderer.sharedMaterial = new Material { name = type.ToString() };
		RunPrune(t);
		lm.tilePrefabs[(int)type] = t;
		return t;
	}

	/// <summary>
	/// Digger template: a 0.8 trigger box on the digger layer, which ignores tiles, background and
	/// other diggers. Both masks hold only the tile layer. Callers may override the speeds
	/// afterwards.
	/// </summary>
	static T RunDigger<T>(string name, PooledObject effect) where T : Digger {
		T d = RunPrefab<T>(name, RunDiggerLayer);
		BoxCollider box = d.gameObject.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(0.8f, 0.8f, 0.8f);
		d._transform = d.transform;
		d._collider = box;
		d.animatorTransform = d.animator.transform;
		d.tileMask = 1 << RunTileLayer;
		d.emptySpaceMask = 1 << RunTileLayer;
		d.deathObject = effect;
		d.moveSpeed = 2f;
		d.digSpeed = 0.25f;
		RunPrune(d);
		return d;
	}

	// ---- chunk prefabs from the plain layouts ----
	static void RunLoadChunks(LM lm){
		// Reads Data/Chunks.txt under the application's base directory. File.ReadAllLines throws
		// if the file is missing.
		string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Data", "Chunks.txt"));
		List<Chunk> chunks = new List<Chunk>();
		Chunk chunk = null;
		List<List<string>> grids = null;
		int top = 0;
		// Runs one step past the end and feeds in a made-up "chunk" line, so the last chunk is
		// filled before the loop breaks.
		for(int i = 0; i <= lines.Length; i++){
			string line = i < lines.Length ? lines[i] : "chunk";
			// A comment needs "# " with the space. A row like "#.#" is layout, but a row starting
			// with "# " is skipped.
			if(line.StartsWith("# ") || line.Length == 0) continue;
			string[] w = line.Split(' ');
			if(w[0] == "chunk"){
				if(chunk != null) RunFillChunk(chunk, grids, top);
				if(i == lines.Length) break;
				Dictionary<string, string> opts = new Dictionary<string, string>();
				// Options come from the third word on, as key=value, and a bare key maps to an
				// empty string. For example, "chunk A order=3 top=2 start" gives order 3, top 2
				// and a start flag.
				for(int k = 2; k < w.Length; k++){ string[] kv = w[k].Split('='); opts[kv[0]] = kv.Length > 1 ? kv[1] : ""; }
				string tutorial = opts.GetValueOrDefault("tutorial");
				// tutorial=FirstPlay or tutorial=Bomb picks a tutorial subclass. Any other value,
				// or none, gives a plain Chunk.
				chunk = tutorial == "FirstPlay" ? RunPrefab<Chunk_FirstPlayTutorial>("Chunk_" + w[1]) : tutorial == "Bomb" ? RunPrefab<Chunk_BombTutorial>("Chunk_" + w[1]) : RunPrefab<Chunk>("Chunk_" + w[1]);
				// order is required; a header without it throws KeyNotFoundException.
				chunk.chunkOrder = int.Parse(opts["order"]);
				chunk.isStartChunk = opts.ContainsKey("start");
				chunk.isTutorialChunk = tutorial != null;
				top = int.Parse(opts.GetValueOrDefault("top", "0"));
				grids = new List<List<string>>{ new List<string>() };
				// A start chunk is kept apart even if it is also a tutorial, and a later start
				// chunk replaces an earlier one. Only plain chunks go into the list.
				if(chunk.isStartChunk) lm.startChunk = chunk;
				else if(tutorial == "FirstPlay") lm.firstPlayTutorialChunk = chunk;
				else if(tutorial == "Bomb") lm.bombTutorialChunk = chunk;
				else chunks.Add(chunk);
			}
			else if(w[0] == "+") grids.Add(new List<string>());
			else if(w[0] == "trigger"){
				// Line format: trigger x y restriction direction [call,call...]. The trigger is
				// placed at (x, y) under the current chunk's _root, and the enum words are parsed
				// by name.
				PlayerTrigger trigger = Add<PlayerTrigger>("Trigger_" + w[1] + "_" + w[2], chunk._root.transform);
				trigger.transform.localPosition = new Vector3(int.Parse(w[1]), int.Parse(w[2]), 0f);
				trigger.gameObject.layer = RunTriggerLayer;
				BoxCollider box = trigger.gameObject.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = Vector3.one * 0.2f;
				trigger.inputRestriction = Enum.Parse<Digger_Player.InputRestriction>(w[3]);
				trigger.requiredMoveDirection = Enum.Parse<DiggerMoveDirection>(w[4]);
				trigger.chunk = Replace(trigger.chunk, chunk);
				// With no sixth word, calls is an empty array.
				trigger.calls = w.Length > 5 ? w[5].Split(',') : new string[0];
			}
			else grids[grids.Count - 1].Add(line);
		}
		// Only non-start, non-tutorial chunks end up here, in file order.
		lm.chunks = chunks.ToArray();
	}

	/// <summary>
	/// Turns a chunk's grids into tile data. The first grid becomes the root set, and each grid
	/// after a "+" line becomes an addition set.
	/// </summary>
	static void RunFillChunk(Chunk chunk, List<List<string>> grids, int top){
		List<string> rows = grids[0];
		// Width comes from the first row of the root grid, and every grid is read to that width
		// and centred with x - half. A width of 9 gives columns -4 to 4.
		int width = rows[0].Length, half = width / 2;
		// Rows run down from top. With top 0, 5 rows and width 9, cells span y 0 to -4, and the
		// bounds are centred at y -2 with size 9 by 5.
		chunk.chunkBounds = new Bounds(new Vector3(0f, top - (rows.Count - 1) * 0.5f, 0f), new Vector3(width, rows.Count, 1f));
		ChunkDataSet[] sets = new ChunkDataSet[grids.Count];
		for(int g = 0; g < grids.Count; g++){
			List<ChunkTileData> tiles = new List<ChunkTileData>();
			Dictionary<(int, int), int> index = new Dictionary<(int, int), int>();
			for(int r = 0; r < grids[g].Count; r++)
				for(int x = 0; x < width; x++){
					// Characters outside "#.TLBGJZ", such as spaces, leave the cell empty. The
					// rest map in order to the types in the array below, '#' to InvincibleVisible
					// through 'Z' to Laser.
					int type = "#.TLBGJZ".IndexOf(grids[g][r][x]);
					if(type < 0) continue;
					// Cells are keyed by local position, so neighbours are looked up within this
					// grid only.
					index[(x - half, top - r)] = tiles.Count;
					tiles.Add(ChunkTileData.Create(new[]{ TileType.InvincibleVisible, TileType.Destructible, TileType.DestructibleTough, TileType.DestructibleKill, TileType.DestructibleExplode, TileType.Gem, TileType.JewelRed, TileType.Laser }[type], new Vector3(x - half, top - r, 0f)));
				}
			for(int i = 0; i < tiles.Count; i++){
				ChunkTileData d = tiles[i];
				d.neighbourIndices = new int[8];
				// Each of the 8 neighbours is the tile index at pos plus
				// Chunk.neighborDirections[n], or -1 when that cell has no tile in the same grid.
				for(int n = 0; n < 8; n++) d.neighbourIndices[n] = index.GetValueOrDefault(((int)(d.pos.x + Chunk.neighborDirections[n].x), (int)(d.pos.y + Chunk.neighborDirections[n].y)), -1);
				tiles[i] = d;
			}
			sets[g] = new ChunkDataSet{ tileData = tiles.ToArray() };
		}
		chunk.rootChunk = sets[0];
		// Grids after the first become additions. A chunk with no "+" lines gets an empty list.
		chunk.chunkAdditions = new List<ChunkDataSet>(sets[1..]);
	}
}
