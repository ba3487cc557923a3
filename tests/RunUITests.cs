/*
 * Each test boots with tutorials seen, five runs and a best depth of 2. It then plays or sets up a
 * run and checks the game-over sequence, pausing, theming or the gems-to-coins rule. Widget looks
 * up a game-over widget by its state so its progress and visibility can be read.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// Themes, HUD and game over: the game over's widgets and the way back to the menu, re-theming a run; then the gems-to-coins rule.
public class RunUITests
{
	static Digger_Player Player => Digger_Player.PrimaryPlayer;

	static string Boot(string data = null)
	{
		data = Start(data);
		Save.seenSwipeMovementTutorial = Save.seenFirstDrillBotTutorial = true;
		Save.NumRuns = 5;
		Save.depthStat.LogStat(2);
		EngineLoop.Run(4f);
		return data;
	}

	static UIGameOverState Widget(Panel_GameOver.GameOverState state) => Panel_GameOver.inst.states.First(s => s.state == state);

	[Fact]
	public void GameOverPlaysTheRunsWidgetsPaysCoinsAndRestartsFromTheMenu()
	{
		string data = Boot();
		// 40 leftover gems plus this run's earnings, doubled by OK on the double-gems panel, give
		// the total that is converted at level 2.
		Save.leftOverGems = 40;
		Save.currentDepthTotal = 123;
		Save.maxBotCount = 1;
		Do("tap", "wait 1", "swipe down", "wait 4");
		Assert.Equal(2, Player.level);
		Player.Kill(null, null, KillReason.Volume);
		Assert.Contains("panel: Panel_DoubleGems", Do("wait 3"));
		string screen = Do("click Panel_DoubleGems.OnClicked_OK", "wait 4");
		int gems = 40 + 2 * Player.cashEarned;
		Assert.Contains("panel: Panel_GameOver", screen);
		// The widgets appear in turn. At first only beat-score shows, and after twenty seconds all
		// five are done and visible.
		Assert.True(Widget(Panel_GameOver.GameOverState.BeatScore)._root.activeSelf);
		Assert.False(Widget(Panel_GameOver.GameOverState.Resource)._root.activeSelf);
		screen = Do("wait 20");
		foreach (var s in new[]{ Panel_GameOver.GameOverState.BeatScore, Panel_GameOver.GameOverState.Level, Panel_GameOver.GameOverState.Resource, Panel_GameOver.GameOverState.BotUnlock, Panel_GameOver.GameOverState.MissionUnlocked })
			Assert.True(Widget(s).isDone && Widget(s)._root.activeSelf, s.ToString());
		// The remainder from this conversion must match the leftover gems read after the reboot.
		int coins = UIGameOverState_Resource.GemsToCoins(gems, 2, out int left);
		Assert.Equal(coins, Save.coins);
		Assert.Contains("coinsText: " + coins, screen);
		Assert.Contains("statDepth: " + Player.bestDepth + "m", screen);
		Do("key cancel", "wait 3");
		Assert.Contains("panel: Panel_PreGame", Do("wait 1"));
		// Leaving the game over returns to the menu with no level running. The next tap starts at
		// zero cash.
		Assert.Equal(LevelState.None, LM.inst.currentState);
		Do("tap", "wait 1");
		Assert.Equal(LevelState.Playing, LM.inst.currentState);
		Assert.Equal(0, Player.cashEarned);
		Boot(data);
		Assert.Equal(coins, Save.coins);
		Assert.Equal(left, Save.leftOverGems);
		Assert.Equal(2, Save.level);
	}

	[Fact]
	public void PauseStopsTheRunAndResumesAfterACountdownThatThenLeaves()
	{
		Boot();
		Do("tap", "wait 5", "key pause");
		Assert.IsType<Panel_Pause>(UIContainer.currentContainer);
		Assert.Equal(0f, Time.timeScale);
		// Pausing stops time. After Resume, a countdown shows 2 at 1.5 seconds and is gone two
		// seconds later, with no panel focused and time running.
		Assert.Contains("countdownText: 2", Do("click Panel_Pause.OnClickedResume", "wait 1.5"));
		Assert.DoesNotContain("countdownText", Do("wait 2"));
		Assert.Null(UIContainer.currentContainer);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ChoosingAnotherThemeRethemesTheRunsTiles()
	{
		Boot();
		// With level 5, choosing Lava re-themes the camera, base and background materials, joined
		// meshes and the last chunk's tough tile.
		Save.level = 5;
		Do("click Panel_PreGame.OnClickedCustomise", "click Panel_Customisation.SetSelectedTheme Lava", "click Panel_Customisation.OnClickedSelectTheme", "key cancel", "wait 1");
		TileTheme lava = TM.inst.GetTheme(ThemeTypes.Lava);
		Assert.Same(lava, TM.inst.current);
		Assert.Equal(ThemeTypes.Lava, Save.CurrentTheme);
		Assert.Equal(lava.cameraBackgroundColor, CM.inst.theCamera.backgroundColor);
		Do("tap", "wait 1", "swipe down", "wait 2");
		Chunk start = LM.inst.spawnedChunks[0];
		Tile dirt = start.spawnedTiles.First(t => t.gameObject.activeSelf && t.tileType == TileType.Destructible);
		Assert.Contains(dirt._renderer.sharedMaterial, lava.baseTileMaterial);
		Assert.Contains(dirt._meshFilter.mesh, lava.themeMeshJoins);
		Assert.Contains(LM.inst.poolRoot.GetComponentInChildren<BackgroundTile>().tile.sharedMaterial, lava.tilesBackgroundMaterial);
		Assert.Equal((int)ThemeTypes.Lava, LM.inst.spawnedChunks.Last().spawnedTiles.First(t => t.tileType == TileType.DestructibleTough).currentThemeIndex);
	}

	[Fact]
	public void ATilesDamageAndDepthStayWithinItsThemesMeshesAndMaterials()
	{
		Boot();
		Tile dirt = LM.inst.spawnedChunks[0].spawnedTiles.First(t => t.tileType == TileType.Destructible);
		TileTheme theme = TM.inst.current;
		// Damage 5 picks medium mesh index 4. A tough tile at 9 takes tough mesh index 8 and the
		// first tough material, even with an extra base material appended.
		theme.SetTile(TileType.Destructible, dirt._renderer, dirt._meshFilter, 5, 0f);
		Assert.Same(theme.tileMeshesMedium[4], dirt._meshFilter.mesh);
		theme.baseTileMaterial = theme.baseTileMaterial.Append(new Material(theme.baseTileMaterial[0])).ToArray();
		theme.SetTile(TileType.DestructibleTough, dirt._renderer, dirt._meshFilter, 9, -70f);
		Assert.Same(theme.tileMeshesTough[8], dirt._meshFilter.mesh);
		Assert.Equal(theme.baseTileMaterials_Tough[0].name, dirt._renderer.sharedMaterial.name);
	}

	[Fact]
	public void AGifRunKeepsOnlyItsLastSecondsOfFrames()
	{
		Boot();
		Save.ShareMode = ShareMode.Gif;
		Do("tap", "wait 1");
		Recorder recorder = LM.inst.recorder;
		// Unity's == treats a destroyed texture as null. So once 45 frames are held, a null first
		// frame shows it was dropped.
		Texture first = recorder.snapshots[0];
		Do("wait 4");
		Assert.Equal(45, recorder.snapshots.Count);
		Assert.True(first == null);
	}

	[Fact]
	public void GemsTurnIntoCoinsAtTheLevelsRateKeepingTheRemainder()
	{
		// Level 1: 100 gems give 3 coins with none left, 50 give 1 keeping 17, and 33 give none.
		// Level 2: 200 give 6 keeping 4.
		Assert.Equal(3, UIGameOverState_Resource.GemsToCoins(100, 1, out int left));
		Assert.Equal(0, left);
		Assert.Equal(1, UIGameOverState_Resource.GemsToCoins(50, 1, out left));
		Assert.Equal(17, left);
		Assert.Equal(6, UIGameOverState_Resource.GemsToCoins(200, 2, out left));
		Assert.Equal(4, left);
		Assert.Equal(0, UIGameOverState_Resource.GemsToCoins(33, 1, out left));
		Assert.Equal(33, left);
	}
}
