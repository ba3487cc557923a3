/*
 * Drives the started game through typed commands and direct calls to check customisation, event
 * skins, digbots, missions and double gems, reading each result from the text screen a command
 * returns or from Save and the managers. Each test calls Boot first, which starts the game, lets
 * an optional hook change the save and then runs one second of frames. BotsAge and DragSkins fake
 * elapsed time and touch input between frames, and Buttons picks out the one line that lists a
 * screen's buttons.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// Customisation, event skins, digbots, missions and double gems, through the scene the start builds and the typed commands.
public class CustomiseTests
{

	/// <summary>
	/// The hook runs after Start but before any frame, so its save changes are in place when the
	/// scene first updates.
	/// </summary>
	static void Boot(Action before = null)
	{
		Start();
		before?.Invoke();
		EngineLoop.Run(1f);
	}

	/// <summary>
	/// Falls back to an empty string when no line starts with "buttons:", so a Contains check then
	/// fails instead of throwing.
	/// </summary>
	static string Buttons(string screen) => screen.Split('\n').FirstOrDefault(l => l.StartsWith("buttons:")) ?? "";

	// Time passing for the bots: their last dig moved back, then frames run.
	static void BotsAge(float seconds)
	{
		// Moving each last dig time back makes the bots see that many seconds pass without the
		// clock moving; the frames that follow let them act on it.
		foreach (DigBotData b in Save.bots) b.lastDigTime -= TimeSpan.FromSeconds(seconds);
		EngineLoop.Run(1.1f);
	}

	[Fact]
	public void ThemesBrowseAndEquipChangesTheRunsTiles()
	{
		Boot();
		// One step forward lands on Ice, which shows its unlock level and lists no select button
		// while the save is below level 2.
		string screen = Do("click Panel_PreGame.OnClickedCustomise", "click Panel_Customisation.CycleDirectionTheme 1");
		Assert.Contains("themeNameText: Ice", screen);
		Assert.Contains("lockedThemeLevel: UNLOCKS AT LEVEL 2", screen);
		Assert.DoesNotContain("selectThemeButton", Buttons(screen));
		// The level is raised on the save directly; a cycle of 0 stays on Ice but redraws it, now
		// with its select button.
		Save.level = 2;
		Assert.Contains("selectThemeButton", Buttons(Do("click Panel_Customisation.CycleDirectionTheme 0")));
		Assert.Contains("CURRENT THEME", Do("click Panel_Customisation.OnClickedSelectTheme"));
		Assert.Equal(ThemeTypes.Ice, Save.CurrentTheme);
		// Equipping reaches the chunks already spawned, so some tile carries Ice's theme index.
		Assert.Contains(LM.inst.spawnedChunks.SelectMany(c => c.spawnedTiles), t => t.currentThemeIndex == (int)ThemeTypes.Ice);
		// A step of 20 lands on the RANDOM entry, and selecting it turns on shuffleTheme.
		Assert.Contains("themeNameText: RANDOM", Do("click Panel_Customisation.CycleDirectionTheme 20", "click Panel_Customisation.OnClickedSelectTheme"));
		Assert.True(Save.shuffleTheme);
		Assert.Contains("panel: Panel_PreGame", Do("key cancel", "wait 1"));
	}

	[Fact]
	public void SkinsAreBoughtOnlyWithEnoughCoinsAndEquipReplacesThePlayer()
	{
		Boot();
		Save.AddCoins(60);
		string screen = Do("click Panel_PreGame.OnClickedCustomise", "click Panel_Customisation.CycleDirectionSkin 2");
		Assert.Contains("playerNameText: Robot", screen);
		Assert.DoesNotContain("buySkinButton", Buttons(screen));
		// The typed click is refused because the key is disabled, and the direct call that follows
		// still buys nothing, so the handler checks the coins as well.
		Assert.Equal("the key is disabled", Commands.Execute("click Panel_Customisation.OnClickedBuyPlayer"));
		Panel_Customisation.inst.OnClickedBuyPlayer();
		Assert.False(Save.DoesOwnSkin(PlayerSkin.Robot));
		// With 120 coins the buy succeeds and leaves 20, so Robot costs 100 here; the event panel
		// test below spends the same 100 down to 0.
		Save.AddCoins(60);
		Assert.Contains("CURRENT SKIN", Do("wait 0.1", "click Panel_Customisation.OnClickedBuyPlayer"));
		Assert.Equal(20, Save.coins);
		Assert.Equal(PlayerSkin.Robot, Digger_Player.PrimaryPlayer.skinType);
		Assert.Contains("playerNameText: RANDOM", Do("click Panel_Customisation.CycleDirectionSkin 10", "click Panel_Customisation.OnClickedSelectPlayer"));
		Assert.True(Save.shuffleSkin);
		Assert.NotEqual(PlayerSkin.Robot, Digger_Player.PrimaryPlayer.skinType);
	}

	// A finger dragged leftwards across the upper half of the screen.
	static string DragSkins(float pixels)
	{
		// Starts at x 540, y 1500 with the button down, then moves left in 30 equal steps of one
		// frame each, so a 1200-pixel drag moves 40 pixels a frame.
		Vector3 start = new Vector3(540f, 1500f, 0f);
		Input.SetMousePosition(start);
		Input.SetMouseButton(0, true);
		for (int i = 1; i <= 30; i++)
		{
			Input.SetMousePosition(start + Vector3.left * (pixels * i / 30f));
			EngineLoop.Step();
		}
		EngineLoop.Run(0.2f);
		Input.SetMouseButton(0, false);
		return Do("wait 1");
	}

	[Fact]
	public void EventSkinsPanelBrowsesByTouchBuysAndEquips()
	{
		Boot();
		Save.AddCoins(100);
		Assert.Contains("playerNameText: Default", Do("click Panel_Events.FocusOnThis"));
		// 1200 pixels carry the panel from Default on to Robot, and with 100 coins its buy button
		// is listed.
		string screen = DragSkins(1200f);
		Assert.Contains("playerNameText: Robot", screen);
		Assert.Contains("buySkinButton", Buttons(screen));
		Do("click Panel_Events.OnClickedBuyPlayer");
		Assert.Equal((true, 0), (Save.DoesOwnSkin(PlayerSkin.Robot), Save.coins));
		Assert.Equal(PlayerSkin.Robot, Digger_Player.PrimaryPlayer.skinType);
		// 4000 pixels run on past the skins to the RANDOM entry.
		Assert.Contains("playerNameText: RANDOM", DragSkins(4000f));
		Do("click Panel_Events.OnClickedSelectPlayer");
		Assert.True(Save.shuffleSkin);
		Assert.NotEqual(PlayerSkin.Robot, Digger_Player.PrimaryPlayer.skinType);
	}

	[Fact]
	public void DigbotsMineAreUpgradedEmptiedAndCashedOut()
	{
		Boot();
		Save.AddCoins(10);
		DBM.inst.AddNewDigBot();
		DigBotData bot = Save.bots[0];
		Panel_Digbots.inst.FocusOnThis();
		// A new bot starts with a full bucket of 50.
		Assert.Contains("bucketContentsText: 50 / 50 GEMS", Do());
		Do("click Panel_Digbots.OnClicked_EmptyBucket");
		Assert.Equal(50, Save.botGemStore);
		// After 125 seconds the emptied bucket holds 2 gems.
		BotsAge(125f);
		Assert.Contains("bucketContentsText: 2 / 50 GEMS", Do());
		Do("click Panel_Digbots.OnClicked_UpgradeSpeed", "click Panel_Digbots.OnClicked_UpgradeBucket");
		// Both upgrades together take coins from 10 to 8, and the bucket size goes from 50 to 60.
		Assert.Equal((1, 1, 8), (bot.speedLevel, bot.bucketLevel, Save.coins));
		Assert.Contains("bucketContentsText: 2 / 60 GEMS", Do("wait 0.3"));
		// Emptying adds 2 more gems, making 52 in the store, and the screen shows them as 2 coins;
		// converting then clears the store and takes coins from 8 to 10.
		Assert.Contains("convertedCoinsText: 2", Do("click Panel_Digbots.OnClicked_EmptyBucket"));
		Do("click Panel_Digbots.OnClicked_ConvertGems");
		Assert.Equal((0, 10), (Save.botGemStore, Save.coins));
	}

	[Fact]
	public void DigbotRenameRefusesAnUnreadableName()
	{
		Boot();
		DBM.inst.AddNewDigBot();
		Panel_Digbots.inst.FocusOnThis();
		Assert.Contains("nameText: Bob", Do("click Panel_Digbots.OnEndEdit_BotName Bob"));
		// The name holds a lone high surrogate, which is not valid UTF-16, so the rename is
		// refused, Bob stays and an error is shown.
		Panel_Digbots.inst.OnEndEdit_BotName("Bo\uD800b");
		Assert.Equal("Bob", Save.bots[0].botName);
		Assert.Contains("That name can't be used.", Do());
	}

	[Fact]
	public void ANewDigbotUnlocksByMetresDug()
	{
		Boot();
		Save.maxBotCount = 1;
		DBM.inst.AddNewDigBot();
		// With maxBotCount 1 and one bot, a best depth of 300 m is enough for ProcessProgress to
		// add a second bot; the next unlock is then shown at 500 m.
		Digger_Player.PrimaryPlayer.bestDepth = 300f;
		UIGameOverState_BotUnlock.ProcessProgress();
		Assert.Equal(2, Save.bots.Count);
		Panel_Digbots.inst.FocusOnThis();
		string screen = Do("click Panel_Digbots.CycleRight");
		Assert.Contains("indexText: DIGBOT 2 OF 2", screen);
		Assert.Contains("nameText: Steve", screen);
		Assert.Contains("nextBotDrillDepth: NEXT DIGBOT AT 500m", Do("click Panel_Digbots.CycleRight"));
	}

	[Fact]
	public void UpsellPurchaseEndsUnpaidAndItsAdGrantsTimedAutoEmpty()
	{
		Boot();
		DBM.inst.AddNewDigBot();
		Panel_Digbots.inst.FocusOnThis();
		Panel_Digbots_Upsell.inst.FocusOnThis();
		// The purchase grants nothing, so autoBots stays off.
		Do("click Panel_Digbots_Upsell.OnClicked_Upsell");
		Assert.False(Save.autoBots);
		UnityEngine.Advertisements.Advertisement.failNext = true;
		// A failed ad keeps the upsell open and grants nothing; the successful one returns to the
		// digbots, empties the 50-gem bucket and turns on auto buckets.
		Assert.Contains("panel: Panel_Digbots_Upsell", Do("click Panel_Digbots_Upsell.OnClicked_WatchAd", "wait 0.5"));
		Assert.Equal(0, Save.botGemStore);
		Assert.Contains("panel: Panel_Digbots", Do("click Panel_Digbots_Upsell.OnClicked_WatchAd", "wait 0.5"));
		Assert.Equal(50, Save.botGemStore);
		Assert.Contains("AUTO BUCKETS", Do("wait 1"));
		// The range allows for the seconds the waits add, with the period ending about 9 hours
		// after the ad.
		Assert.InRange((Save.digBotAdPeriod - GM.inst.GetNowTime()).TotalHours, 8.9, 9.0);
	}

	[Fact]
	public void MissionsShowProgressFromRunsAndBotsAndAreClaimedForCoins()
	{
		Boot();
		Save.level = 3;
		// Records a run of 300 m and 40 gems; together with the 50 gems emptied from the bot, this
		// completes only the 250 m dig mission.
		Save.RecordRun(300f, 40, 60f, KillReason.CaveIn, null, null, new StatContainer(), new StatContainer(), new StatContainer(), new StatContainer(), ThemeTypes.Classic);
		DBM.inst.AddNewDigBot();
		Panel_Digbots.inst.FocusOnThis();
		Do("click Panel_Digbots.OnClicked_EmptyBucket", "key cancel", "wait 1");
		Assert.Equal(1, MM.inst.NumMissionsComplete());
		string screen = Do("click Panel_PreGame.OnClickedMissions");
		Assert.Contains("missionDescription: DIG 250/250 METRES", screen);
		Assert.Contains("missionDescription: COLLECT 40/100 GEMS", screen);
		Assert.Contains("missionDescription: EMPTY 50/100 GEMS FROM DIGBOTS", screen);
		Assert.Contains("headerText: UNLOCKS AT LEVEL 5", screen);
		// Claiming pays 50 coins and moves the dig mission to a 1000 m target, already counting
		// the 300 m dug.
		screen = Do("click UIMissionWidget.OnClickedCompleteMission");
		Assert.Equal(50, Save.coins);
		Assert.Contains("missionDescription: DIG 300/1000 METRES", screen);
		Assert.Equal(0, MM.inst.NumMissionsComplete());
	}

	[Fact]
	public void DoubleGemsOfferAfterAGoodRunPaysOnlyTheRunsGemsWhenDeclined()
	{
		// The hook sets the tutorial flags and 100 leftover gems before the first frame, so the
		// tap starts a run without any tutorial.
		Boot(() => { Save.seenSwipeMovementTutorial = Save.seenFirstDrillBotTutorial = true; Save.NumRuns = 5; Save.depthStat.LogStat(2); Save.leftOverGems = 100; });
		Do("wait 3", "tap", "wait 1", "swipe down", "wait 4");
		Digger_Player.PrimaryPlayer.Kill(null, null, KillReason.Volume);
		int gems = Digger_Player.PrimaryPlayer.cashEarned;
		string screen = Do("wait 3");
		Assert.Contains("panel: Panel_DoubleGems", screen);
		Assert.Contains("gemLabel: " + gems + " x 2 =", screen);
		UnityEngine.Advertisements.Advertisement.failNext = true;
		// The failed ad leaves the offer open; cancelling converts the 100 leftovers plus the
		// run's gems once, with no ad bonus.
		Assert.Contains("panel: Panel_DoubleGems", Do("click Panel_DoubleGems.OnClicked_OK", "wait 1"));
		Assert.Contains("panel: Panel_GameOver", Do("click Panel_DoubleGems.OnClicked_Cancel", "wait 20"));
		Assert.Equal(0, Panel_GameOver.inst.adBonusGems);
		Assert.Equal(UIGameOverState_Resource.GemsToCoins(100 + gems, Digger_Player.PrimaryPlayer.level, out int left), Save.coins);
	}

	[Fact]
	public void DigTimeAndBucketSizeFollowTheBotsLevels()
	{
		Boot();
		DigBotData bot = new DigBotData { speedLevel = 5, bucketLevel = 3 };
		// Bucket size grows by 10 a level here, 50 + 10 × 3 = 80, and each upgrade cost is the
		// current level plus one: 5 gives 6 and 3 gives 4.
		Assert.Equal(55, DBM.inst.GetTimeToDigTileInSeconds(bot));
		Assert.Equal(80, DBM.inst.GetBucketSize(bot));
		Assert.Equal(6, DBM.inst.GetCostOfSpeedUpgrade(bot));
		Assert.Equal(4, DBM.inst.GetCostOfBucketUpgrade(bot));
	}

	[Fact]
	public void FullBucketsEmptyThemselvesOnlyWithAutoBuckets()
	{
		Boot();
		Save.level = 3;
		DBM.inst.AddNewDigBot();
		Save.bots[0].bucketContents = 0;
		BotsAge(3600f);
		// Without auto buckets an hour of digging stops at the 50-gem cap, with nothing moved to
		// the store.
		Assert.Equal((50, 0), (Save.bots[0].bucketContents, Save.botGemStore));
		Save.autoBots = true;
		EngineLoop.Run(1.1f);
		Assert.Equal((0, 50), (Save.bots[0].bucketContents, Save.botGemStore));
		BotsAge(3600f);
		// Over the second hour the full bucket is emptied once more, 50 gems, and 9 gems are dug
		// after that; the mission counts all 100 gems emptied.
		Assert.Equal((9, 100), (Save.bots[0].bucketContents, Save.botGemStore));
		Assert.Equal(100, MM.inst.GetMission(MissionType.DigBotGems).Data.progress);
	}

	[Fact]
	public void MissionsPayEachLevelsRewardOnceAndFinishAfterThree()
	{
		Boot();
		Save.level = 2;
		MissionDetails m = MM.inst.GetMission(MissionType.CollectGems);
		// Completing with no progress pays nothing.
		m.CompleteMission();
		Assert.Equal(0, Save.coins);
		m.ReportProgress(2000);
		// After 2000 gems of progress, four completions pay 300 coins in all, leave the mission at
		// data level 4 and leave IsComplete false.
		for (int i = 0; i < 4; i++) m.CompleteMission();
		Assert.Equal(300, Save.coins);
		Assert.Equal(4, m.Data.level);
		Assert.False(m.IsComplete());
		// Rising from level 2 to 6 passes a mission unlock and reports it at level 3; from 5 to 7
		// passes none.
		Assert.True(MM.inst.HasPlayerUnlockedMissionsThisRun(2, 6, out int level));
		Assert.Equal(3, level);
		Assert.False(MM.inst.HasPlayerUnlockedMissionsThisRun(5, 7, out level));
	}
}
