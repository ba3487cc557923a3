/*
 * Tests start runs on a fresh folder, move the player with keys and swipes or place tiles
 * directly, then check positions, deaths, level state and tile links. TileAt finds the active tile
 * at an exact world position in any spawned chunk.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// The run core: a run from the menu's tap, its hazards and death, the first play; then the rules they rest on.
public class RunTests
{
	static Digger_Player Player => Digger_Player.PrimaryPlayer;

	/// <summary>
	/// Except on a first play, both tutorials are marked seen and five runs are logged. bestDepth
	/// seeds the depth stat.
	/// </summary>
	static void Boot(bool firstPlay = false, int bestDepth = 10)
	{
		Start();
		if (!firstPlay)
		{
			Save.seenSwipeMovementTutorial = Save.seenFirstDrillBotTutorial = true;
			Save.depthStat.LogStat(bestDepth);
			Save.NumRuns = 5;
		}
		EngineLoop.Run(6f);
	}

	static Tile TileAt(float x, float y)
	{
		// Positions compare exactly, so callers pass whole numbers. The result is null when no
		// active tile is there.
		return LM.inst.spawnedChunks.SelectMany(c => c.spawnedTiles).FirstOrDefault(t => t.gameObject.activeSelf && t.transform.position == new Vector3(x, y, 0f));
	}

	[Fact]
	public void TapStartsARunAndSwipesDigForGemsDepthAndLevel()
	{
		Boot();
		// Two moves down and one left end at (-1,-1,0). The gems total 5, whether paid or still
		// queued, with the player at level 1 and a level cost of 125.
		Save.currentDepthTotal = 98;
		Do("tap", "wait 1");
		Assert.Equal(LevelState.Playing, LM.inst.currentState);
		Do("key down", "wait 1", "key down", "wait 1", "key left", "wait 1");
		Assert.Equal(new Vector3(-1f, -1f, 0f), Player.transform.position);
		Assert.Equal(5, Player.cashEarned + Player.cashQueue.Sum());
		Assert.Equal(1, Player.level);
		Assert.Equal(125, LM.inst.levelCost);
		Do("swipe down", "wait 3");
		Assert.True(Player.bestDepth >= 4);
		string screen = Commands.Execute("screen");
		Assert.Contains("run: Playing depth " + Player.bestDepth + "m", screen);
		Assert.Contains("@", screen);
	}

	[Fact]
	public void LavaKillsThePlayerAndTheRunEndsOnTheGameOver()
	{
		Boot();
		Do("tap", "wait 1");
		Chunk start = LM.inst.spawnedChunks[0];
		Tile below = TileAt(0f, 0f);
		// The tile below the start becomes a kill tile, so the next move down ends the run by
		// lava.
		below.DestroyObject();
		LM.inst.SpawnTile(TileType.DestructibleKill, new Vector3(0f, 0f, 0f), start);
		Do("key down", "wait 5");
		Assert.True(Player.IsDead);
		Assert.Equal(KillReason.Lava, Player.cachedDeathReason);
		Assert.Equal(LevelState.GameOver, LM.inst.currentState);
		Assert.IsType<Panel_GameOver>(UIContainer.currentContainer);
	}

	[Fact]
	public void FirstPlayIsAPracticeTutorialThatSavesTheLife()
	{
		Boot(true);
		Assert.IsType<Chunk_FirstPlayTutorial>(LM.inst.spawnedChunks[1]);
		Do("tap", "wait 1");
		Assert.Equal(LevelState.Playing, LM.inst.currentState);
		Assert.True(LM.inst.practiceMode && LM.inst.tutorialActive);
		Assert.Equal(2, Digger_BadGuy.badGuys.Count);
		// A blast on the player's own spot during the practice tutorial leaves the player alive
		// and the run going.
		LM.inst.TriggerExplosion(new ExplosionInfo(Player.transform.position, 2f, null, null, true, false, SFXType.TILE_BOMB_EXPLODE, true));
		Do("wait 4");
		Assert.False(Player.IsDead);
		Assert.Equal(LevelState.Playing, LM.inst.currentState);
	}

	[Fact]
	public void APracticeChunkWithoutItsBombJoinsTheRightNeighbours()
	{
		Start();
		// Practice mode is set before the engine runs, so chunks spawn under it.
		LM.inst.practiceMode = true;
		EngineLoop.Run(6f);
		Chunk tutorial = LM.inst.spawnedChunks[1];
		Assert.DoesNotContain(tutorial.spawnedTiles, t => t.tileType == TileType.DestructibleExplode);
		Assert.Contains(tutorial.spawnedTiles, t => t.neighbours.Any(n => n != null));
		// Each filled slot d holds the tile exactly one step along neighborDirections[d].
		foreach (Tile t in tutorial.spawnedTiles)
			for (int d = 0; d < 8; d++)
				if (t.neighbours[d] != null)
					Assert.Equal(t.transform.position + (Vector3)(Vector2)Chunk.neighborDirections[d], t.neighbours[d].transform.position);
	}

	[Fact]
	public void ABombDestroysTilesInItsRadiusAndChainsToTheNextBomb()
	{
		// Digging the bomb at (-1,-13) and waiting 2.1 seconds clears the tile 2 away but not the
		// one 4 away. The second bomb then ticks with chain 1.
		Boot(bestDepth: 0);
		Tile_Explode first = (Tile_Explode)TileAt(-1f, -13f), second = (Tile_Explode)TileAt(1f, -13f);
		Tile near = TileAt(-3f, -13f), far = TileAt(-5f, -13f);
		first.Dig(null);
		EngineLoop.Run(2.1f);
		Assert.False(first.gameObject.activeSelf);
		Assert.False(near.gameObject.activeSelf);
		Assert.True(far.gameObject.activeSelf);
		Assert.True(second.IsTickingDown);
		Assert.Equal(1, second.explosionInfo.chain);
	}

	[Fact]
	public void LasersOnARowPairAndTheirBeamKills()
	{
		Boot();
		Do("tap", "wait 1");
		Chunk start = LM.inst.spawnedChunks[0];
		foreach (float x in new[]{ -5f, 5f }) TileAt(x, -6f).DestroyObject();
		Tile_Laser a = (Tile_Laser)LM.inst.SpawnTile(TileType.Laser, new Vector3(-5f, -6f, 0f), start);
		// The first laser joins the chunk's tile list before the second spawns. The pairing is
		// checked both ways, then the beam kills a bad guy between them within half a second.
		start.spawnedTiles.Add(a);
		Tile_Laser b = (Tile_Laser)LM.inst.SpawnTile(TileType.Laser, new Vector3(5f, -6f, 0f), start);
		Assert.Same(b, a.partner);
		Assert.Same(a, b.partner);
		Digger_BadGuy guy = LM.inst.SpawnBadGuy(BadGuyType.Exploder, new Vector3(0f, -6f, 0f), Quaternion.identity);
		EngineLoop.Run(0.5f);
		Assert.True(guy.IsDead);
	}

	[Fact]
	public void NeighbouringTilesJoinAndADugTileLeavesTheJoin()
	{
		Boot();
		Tile left = TileAt(-2f, -4f), right = TileAt(-1f, -4f), under = TileAt(-2f, -5f);
		Assert.Same(right, left.neighbours[3]);
		Assert.Same(left, right.neighbours[7]);
		Assert.Same(under, left.neighbours[5]);
		// neighborCost sets bit i for each filled slot i. For example, slots 3, 5 and 7 give 8 +
		// 32 + 128 = 168.
		Assert.Equal(left.neighborCost, left.neighbours.Select((n, i) => n != null ? 1 << i : 0).Sum());
		right.DestroyTile(null, KillReason.Digger);
		Assert.Null(left.neighbours[3]);
	}
}
