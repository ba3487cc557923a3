/*
 * Each test boots the scene on a save folder, drives it with typed commands or direct calls, and
 * checks the screen text, the focused panel or the save. Booting again on the same folder reloads
 * what the earlier boot wrote, so saving is proven by rebooting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using static Game;

// Boot, menu, panels, input and the save, through the scene the start builds and the typed commands.
public class MenuTests
{

	/// <summary>
	/// Runs the engine six seconds so start-up panels settle before any assertion, and returns the
	/// folder so a later call can reopen the same save.
	/// </summary>
	static string Boot(string data = null)
	{
		data = Start(data);
		EngineLoop.Run(6f);
		return data;
	}

	[Fact]
	public void StartShowsTheMenuAndWhatsNewAfterAnUpdate()
	{
		// An older build version saved with some runs makes the next boot open the what's-new
		// panel first. After Continue, the menu shows the saved coins and the update flag is
		// cleared.
		string data = Boot();
		Save.NumRuns = 3;
		Save.AddCoins(120);
		Save.buildVersion = 0.5f;
		GM.inst.SaveGame();
		Boot(data);
		Assert.Same(Panel_WhatsNew.inst, UIContainer.currentContainer);
		string screen = Do("click Panel_WhatsNew.OnClicked_Continue", "wait 3");
		Assert.Contains("panel: Panel_PreGame", screen);
		Assert.Contains("logo: Half", screen);
		Assert.Contains("coins: 120", screen);
		Assert.Contains("buttonGift", screen);
		Assert.False(GM.inst.showUpdateMessage);
	}

	[Fact]
	public void ProgressIsKeptAndABadSaveGivesAFreshGame()
	{
		string data = NewFolder();
		// An unreadable save file must not stop the boot. The game starts fresh at zero coins.
		File.WriteAllText(Path.Combine(data, GM.SAVE_FILE), "not a save");
		Boot(data);
		Assert.Equal(0, Save.coins);
		Save.AddCoins(75);
		// Settings row 1 toggles mute. No SaveGame call follows, so finding 75 coins and mute on
		// after the reboot shows that quit writes the save.
		Do("click Panel_PreGame.OnClickedSettings", "click Panel_Settings.OnClickedRow 1", "quit");
		Boot(data);
		Assert.Equal(75, Save.coins);
		Assert.True(Save.opt_muteAudio);
	}

	[Fact]
	public void SettingsPanelsOpenAndCloseBackToTheOneBelow()
	{
		Boot();
		Assert.Contains("LANGUAGE", Do("click Panel_PreGame.OnClickedSettings"));
		// Language 1 makes the screen show the key text itself. Choosing 0 again before cancelling
		// brings the readable labels back.
		Assert.Contains("SETTINGS_LANGUAGE", Do("click Panel_Settings.OnClickedRow 0", "click Panel_Language.SetLanguageInt 1"));
		Assert.Contains("panel: Panel_Settings", Do("click Panel_Language.SetLanguageInt 0", "key cancel"));
		// Rows 10, 9, 2 and 8 open credits, rate-us, the notification request and what's-new. Each
		// check ends back on settings before the next row is clicked.
		Do("click Panel_Settings.OnClickedRow 10", "click Panel_Credits.OnClicked_Twitter", "key cancel");
		Assert.Contains("http://twitter.com/sollerio", Application.openedURLs);
		Do("click Panel_Settings.OnClickedRow 9", "click Panel_RateUs.OnClicked_Ok");
		Assert.True(Save.hasAskedRateUsFixed);
		Assert.Contains("Allow Digby", Do("click Panel_Settings.OnClickedRow 2"));
		Assert.Contains("NOTIFICATIONS ON", Do("click Panel_NotificationRequest.OnClicked_Ok"));
		Assert.Contains("panel: Panel_WhatsNew", Do("click Panel_Settings.OnClickedRow 8"));
		Assert.Contains("panel: Panel_Settings", Do("wait 0.5", "click Panel_WhatsNew.OnClicked_Continue", "wait 1"));
		Assert.Contains("panel: Panel_PreGame", Do("key cancel"));
	}

	[Fact]
	public void ReplayKitStatsAndTheArrowMenuOpenAndClose()
	{
		string data = Boot();
		// Three runs and a depth of 42 are saved before rebooting, so the stats panel reads 42 for
		// both distance and best depth.
		Save.NumRuns = 3;
		Save.depthStat.LogStat(42);
		GM.inst.SaveGame();
		Boot(data);
		Assert.Contains("Stats", Do("click UIArrowMenuController._show", "wait 0.5"));
		string stats = Do("click Panel_Stats.FocusOnThis");
		Assert.Contains("STATS_DISTANCE_value: 42m", stats);
		Assert.Contains("STATS_BEST_DEPTH_value: 42", stats);
		Do("key cancel", "click Panel_ReplayKit.FocusOnThis");
		// Mode then Mic switches recording to Manual with the microphone on. The final reboot
		// shows both were kept without a SaveGame call.
		Assert.Contains("MIC ON", Do("click Panel_ReplayKit.OnClicked_Mode", "click Panel_ReplayKit.OnClicked_Mic"));
		Assert.Contains("panel: Panel_PreGame", Do("key cancel", "wait 1", "click UIArrowMenuController._hide"));
		Assert.False(UIArrowMenuController.inst.isOpen);
		Boot(data);
		Assert.Equal(RecordMode.Manual, Save.RecordMode);
		Assert.True(Save.opt_recordMic);
	}

	[Fact]
	public void VolumeSlidersChangeAndKeepTheVolumes()
	{
		string data = Boot();
		Do("click Panel_PreGame.OnClickedSettings");
		// Slider 0 is music and slider 1 is effects. A value of 5 reads as MUSIC 25% and a source
		// volume of 0.25, while 0 reads as EFFECTS OFF and a played sound adds no one-shot.
		UIAudioSlider[] sliders = Scene.root.GetComponentsInChildren<UIAudioSlider>();
		sliders[0].slider.value = 5f;
		sliders[1].slider.value = 0f;
		string screen = Do("wait 0.1");
		Assert.Contains("MUSIC 25%", screen);
		Assert.Contains("EFFECTS OFF", screen);
		// Execute is called directly because Do would require an empty reply. A bad argument comes
		// back as an error string and leaves the volume at 0.25.
		Assert.Equal("cannot read five as Single", Commands.Execute("click UIAudioSlider#2.OnSliderChanged five"));
		Assert.Equal(0.25f, MusicM.inst.musicSource.volume, 3);
		int played = SM.inst.sfxSource.oneShots;
		SM.inst.PlaySFX(SFXType.UI_TAP_START);
		Assert.Equal(played, SM.inst.sfxSource.oneShots);
		Do("key cancel");
		Boot(data);
		Assert.Equal(0.25f, Save.opt_musicVolume, 3);
		Assert.Equal(0f, Save.opt_sfxVolume);
	}

	[Fact]
	public void AchievementsAndScoresReachSocialAndSignInFailsCleanly()
	{
		Boot();
		// Logging all eight theme values completes TOURIST. Progress and score reports are
		// recorded even though sign-in fails, the user stays unauthenticated and no leaderboard UI
		// opens.
		for (int i = 0; i < 8; i++) Save.LogThemePlayed((ThemeTypes)i);
		GM.inst.ReportLeaderboardScore(GM.LeaderboardType.Depth, 42);
		Do("click UIArrowMenuController.TestGoogleSignInOut", "click UIArrowMenuController.OpenGoogleLeaderboards");
		Assert.Contains(("TOURIST", 100.0), Social.progressReports);
		Assert.Contains((42L, "Depth"), Social.scoreReports);
		Assert.False(Social.localUser.authenticated);
		Assert.Equal(0, Social.leaderboardUIShown);
	}

	/// <summary>
	/// Records each focus change as + or - followed by its reason.
	/// </summary>
	class Probe : UIContainer
	{
		public List<string> log = new List<string>();
		protected override void OnGainedFocus(ContainerFocusReason reason) { log.Add("+" + reason); }
		protected override void OnLostFocus(ContainerFocusReason reason) { log.Add("-" + reason); }
	}

	[Fact]
	public void TheStackGivesEachContainerItsFocusReasons()
	{
		Boot();
		// Clearing first leaves only the probes on the stack. Trace: a spawns; b spawns over a,
		// and a loses focus as CameFromSomewhere; going back moves focus down to a; b is refocused
		// with CameFromSomewhere; focusing a, which is lower, moves down again; the last clear
		// removes a's focus.
		UIContainer.ClearContainerStack();
		Probe a = Scene.Add<Probe>("A"), b = Scene.Add<Probe>("B");
		a.FocusOnThis();
		b.FocusOnThis();
		UIContainer.ForceGoBack();
		b.FocusOnThis(ContainerFocusReason.CameFromSomewhere);
		a.FocusOnThis();
		UIContainer.ClearContainerStack();
		Assert.Equal(new[] { "+Spawn", "-CameFromSomewhere", "+FocusMovedDownStack", "-CameFromSomewhere", "+FocusMovedDownStack", "-FocusMovedDownStack" }, a.log);
		Assert.Equal(new[] { "+Spawn", "-FocusMovedDownStack", "+CameFromSomewhere", "-FocusMovedDownStack" }, b.log);

		bool? answer = null;
		Panel_PreGame.inst.FocusOnThis();
		// Cancel dismisses the prompt, calls back with false and returns focus to the menu.
		Panel_ConfirmPrompt.inst.DisplayPrompt("BAD_NAME", "OK", "LATER", ok => answer = ok);
		Assert.Contains("panel: Panel_PreGame", Do("key cancel"));
		Assert.False(answer);
	}

	[Fact]
	public void TheSaveRoundTripsIncludedFieldsAndDropsExcludedOnes()
	{
		string data = Boot();
		// The gift time must come back equal. The per-session game count is not kept and reads 0
		// after reloading.
		DateTime gift = new DateTime(2031, 2, 3, 4, 5, 6, DateTimeKind.Local);
		Save.NumRuns = 3;
		Save.gamesPlayedSession = 4;
		Save.nextGiftTime = gift;
		GM.inst.SaveGame();
		Boot(data);
		Assert.Equal(3, Save.NumRuns);
		Assert.Equal(0, Save.gamesPlayedSession);
		Assert.Equal(gift, Save.nextGiftTime);
	}

	[Fact]
	public void CoinsStayBetweenZeroAndTheMaximum()
	{
		Boot();
		// 30 minus 50 clamps to 0. A negative add stays at 0, and adding the maximum lands exactly
		// on it.
		Save.AddCoins(30);
		Save.DeductCoins(50);
		Assert.Equal(0, Save.coins);
		Save.AddCoins(-5);
		Assert.Equal(0, Save.coins);
		Save.AddCoins(SaveData.MAX_COINS);
		Assert.Equal(SaveData.MAX_COINS, Save.coins);
	}

	[Fact]
	public void ANewWeekResetsTheWeeklyCountersAtStart()
	{
		string data = Boot();
		// A reset time one minute in the past makes the next boot zero the weekly counters and
		// move the reset to a future Monday.
		Save.nextWeekReset = GM.inst.GetNowTime().AddMinutes(-1);
		Save.timesPurchasedWeekendDealThisWeekend = 2;
		Save.timeSpentPlayingWithFullSlots = 100f;
		GM.inst.SaveGame();
		Boot(data);
		Assert.Equal(0, Save.timesPurchasedWeekendDealThisWeekend);
		Assert.Equal(0f, Save.timeSpentPlayingWithFullSlots);
		Assert.Equal(DayOfWeek.Monday, Save.nextWeekReset.DayOfWeek);
		Assert.True(Save.nextWeekReset > GM.inst.GetNowTime());
	}
}
