/*
 * Runs the end-of-run results screen. When the panel gains focus from elsewhere, it copies the HUD
 * stats and starts a coroutine. The coroutine may offer a double-gems ad, then updates save data
 * and leaderboards and picks which result widgets apply. It then plays those widgets one at a
 * time, stacked vertically. Widgets come from the `states` list and are matched by their state
 * value, while `sequence` fixes the order they play in. The gameOverInProgress flag blocks restart
 * from focus gain until the coroutine ends, and losing focus for other reasons hides the panel and
 * resets each widget's position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TinyJSON;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class Panel_GameOver : UIContainer
{

    #region Members

    /// <summary>
    /// Tags for the result widgets; play order comes from the sequence list, not from the order of
    /// these values.
    /// </summary>
    public enum GameOverState
    {
        Ready,
        BeatScore,
        Level,
        Resource,
        BannerFreeGift,
        BeatCash,
        BannerAdForCoins,
        BotUnlock,
        MissionUnlocked,
        UpsellGemDoubler,
        PracticeComplete,
    }

    /// <summary>
    /// Set in Awake, so the last instance to awake is the one other code reaches.
    /// </summary>
    public static Panel_GameOver inst = null;

    public GameOverState currentState = GameOverState.Ready;
    public GameObject _root;
    public CanvasGroup _canva;
    public GameObject retryButton;
    public RectTransform buttonsRect;
    public GameObject buttonStats;
    public GameObject buttonShare;

    public UIGameOverState firstHelpLevels;
    public UIGameOverState firstHelpResources;

    public GameObject statsRoot;

    /// <summary>
    /// Unscaled time before which the later-run gem doubler upsell is not offered again; it starts
    /// at 0, so the first check is not held back.
    /// </summary>
    private float nextShowGemDblrUpsell = 0;

    /// <summary>
    /// True from focus gain until the end of ProcessGameOver; OnClickedRestart does nothing while
    /// it is set.
    /// </summary>
    private bool gameOverInProgress;

    /// <summary>
    /// Play order for picked widgets, whatever order they were added in: BeatCash is added before
    /// BeatScore but plays after it. ProcessGameOver never adds Ready.
    /// </summary>
    List<GameOverState> sequence = new List<GameOverState>
    {
        GameOverState.Ready,
        GameOverState.BeatScore,
        GameOverState.BeatCash,
        GameOverState.Level,
        GameOverState.Resource,
        GameOverState.BotUnlock,
        GameOverState.MissionUnlocked,
        GameOverState.UpsellGemDoubler,
        GameOverState.BannerFreeGift,
        GameOverState.BannerAdForCoins,
        GameOverState.PracticeComplete
    };

    public List<UIGameOverState> states = new List<UIGameOverState>();

    [Header("Game Stats")]
    public Text statLevel;
    public Text statDepth;
    public Text statCash;

    [Header("Animation Components")]
    public Image back;

    public RectTransform gameOverRect;
    public RectTransform statsRect;
    public RectTransform historyRect;

    public GameObject buttonShareReplaykit;

    /// <summary>
    /// Remembers the last banner shown so the two banner types alternate between game overs; it
    /// goes back to Ready when neither may be shown.
    /// </summary>
    GameOverState lastBannerType = GameOverState.Ready;

    /// <summary>
    /// -1 means no mission level to show; otherwise it is set through the out parameter of
    /// HasPlayerUnlockedMissionsThisRun.
    /// </summary>
    public int missionUnlockLevelToDisplay = -1;

    /// <summary>
    /// Reset to 0 on each game over and set to cashEarned only when the double-gems prompt returns
    /// a positive result.
    /// </summary>
    public int adBonusGems = 0;
    #endregion
    #region Behaviour Methods

    private void Awake()
    {
        inst = this;
    }


    /// <summary>
    /// Only CameFromSomewhere starts a game over; for any other reason only the base handler runs.
    /// </summary>
    protected override void OnGainedFocus(ContainerFocusReason reason)
    {
        base.OnGainedFocus(reason);

        if (reason == ContainerFocusReason.CameFromSomewhere)
        {
            // Buttons start below view and are tweened up to y = 10 once processing ends.
            buttonsRect.anchoredPosition = new Vector2(0, -100);
            buttonShareReplaykit.SetActive(false);
            retryButton.SetActive(false);
            // NumRuns is only incremented later in ProcessGameOver, so this counts runs before the
            // current one.
            buttonStats.SetActive(GM.inst.currentSaveData.NumRuns > 0);
            buttonShare.SetActive(GM.inst.currentSaveData.NumRuns > 0);

            // store these away because they will get wiped out by the wrap-up processing
            statLevel.text = InGameHUD.inst.levelTextFormat.targetLabel.text;
            statDepth.text = InGameHUD.inst.depthText.text;
            statCash.text = InGameHUD.inst.cashText.text;

            // Set before the coroutine starts so restart is refused from the very first frame.
            gameOverInProgress = true;
            MusicM.inst.SwitchState(MusicState.Menu);
            StartCoroutine(ProcessGameOver());
        }

    }

    /// <summary>
    /// Cancel acts as restart and is subject to the same guards.
    /// </summary>
    protected override void OnCancel()
    {
        base.OnCancel();
        OnClickedRestart();
    }

    #endregion

    #region Process Game Over

    private IEnumerator ProcessGameOver()
    {
        // Once the player skips one widget, every later widget also plays in fast-forward mode.
        bool fastForward = false;

        // The help flag is written to the save data, so the full help shows only on the first game
        // over.
        if (GM.inst.currentSaveData.seenFirstGameOverLevels == false)
        {
            GM.inst.currentSaveData.seenFirstGameOverLevels = true;
            firstHelpLevels.ShowHelp(true);
        }
        else
        {
            firstHelpLevels.ShowHelp(false);
        }

        // how much cash did we earn this run?
        int cashEarned = Digger_Player.PrimaryPlayer.cashEarned;
        adBonusGems = 0;
        // The ad is offered only when the run beat the average cash, an ad is ready, at least
        // three earlier runs exist and the ad timer has elapsed.
        if (cashEarned > GM.inst.currentSaveData.cashStat.GetAverage()
            && AdManager.inst.IsAdAvailable
            && GM.inst.currentSaveData.NumRuns >= 3)
        {
            if (GM.inst.currentSaveData.IsAdTimeElapsed(AdTimerType.DoubleGems, GM.inst.GetNowTime()))
            {
                Panel_DoubleGems.inst.DisplayPrompt(cashEarned);
                // Waits frame by frame until the prompt clears its selected flag.
                while (Panel_DoubleGems.inst.selected == true)
                {
                    yield return null;
                }
                if(Panel_DoubleGems.inst.lastResult)
                    adBonusGems = cashEarned;
                yield return null;
            }

        }

        _root.SetActive(true);
        _canva.SetCanvas(true, 0.7f);

        List<GameOverState> statesToShow = new List<GameOverState>();

        // Counts runs played with exactly three empty loadout slots, plus the subset where the
        // player also held more than 75 coins.
        if (GM.inst.currentSaveData.GetNumberOfEmptyLoadoutSlots() == 3)
        {
            GM.inst.currentSaveData.gamesPlayedThisSessionWithNoCards++;
            if (GM.inst.currentSaveData.coins > 75)
            {
                GM.inst.currentSaveData.gamesPlayedThisWithNoCardsAndCoinsToSpend++;
            }
        }

        // beat cash
        if (GM.inst.currentSaveData.NumRuns > 0 && Digger_Player.PrimaryPlayer.cashEarned > GM.inst.currentSaveData.BestCash)
        {
            statesToShow.Add(GameOverState.BeatCash);
        }

        // Incremented in practice mode too, so practice runs count toward the run-based rules
        // below.
        GM.inst.currentSaveData.NumRuns ++;

        // Practice runs skip recording, the depth leaderboard, the achievement check and card time
        // deduction.
        if (LM.inst.practiceMode == false)
        {
            GM.inst.currentSaveData.RecordRun(Digger_Player.PrimaryPlayer.bestDepth, Digger_Player.PrimaryPlayer.cashEarned, Digger_Player.PrimaryPlayer.timePlayed,
                Digger_Player.PrimaryPlayer.cachedDeathReason,
                Digger_Player.PrimaryPlayer.cachedDeathBy != null ? Digger_Player.PrimaryPlayer.cachedDeathBy.BadGuy : null,
                Digger_Player.PrimaryPlayer.cachedDeathTile,
                Digger_Player.PrimaryPlayer.tilesDrilled,
                Digger_Player.PrimaryPlayer.tilesExploded,
                Digger_Player.PrimaryPlayer.enemiesKilled,
                Digger_Player.PrimaryPlayer.miscellaneousEvents,
                TM.inst.current.themType);

            GM.inst.ReportLeaderboardScore(GM.LeaderboardType.Depth, (int)Digger_Player.PrimaryPlayer.bestDepth);

            if (GM.inst.currentSaveData.NumRuns >= 50)
            {
                AchievementManager.inst.UnlockAchievement("DEATH_COUNT");
            }

            CardM.inst.DeductCardTime(Digger_Player.PrimaryPlayer.timePlayed);
        }
        else
        {
            Debug.Log("Skipping record run because we're in practice mode");
        }

        // The first game over result should also act as beating your best depth achievement
        if (GM.inst.currentSaveData.BestDepth == 0)
        {
            Digger_Player.PrimaryPlayer.beatBestDepth = true;
        }

        // beat depth
        if (LM.inst.practiceMode == false && Digger_Player.PrimaryPlayer.beatBestDepth)
        {
            statesToShow.Add(GameOverState.BeatScore);
        }

        // environment
        if (LM.inst.practiceMode == false && Digger_Player.PrimaryPlayer.currentDepthTotalAll > 0)
        {
            statesToShow.Add(GameOverState.Level);
        }

        // resources
        if (LM.inst.practiceMode == false && Digger_Player.PrimaryPlayer.cashEarned > 0)
        {
            // Example: level 5 not levelled gives a factor of 1 + 4 × 0.02 = 1.08. With 10 left
            // over, 20 earned and no bonus, 30 × 0.0324 = 0.972, which is below 1. The widget is
            // skipped and leftOverGems becomes 30. With 31, the total is 1.0044 and the widget
            // shows.
            float levelFactor = (1 + (GM.inst.currentSaveData.level  - (Digger_Player.PrimaryPlayer.levelled ? 0 : 1)) * 0.02f);
            int curGemValToCheck = GM.inst.currentSaveData.leftOverGems + Digger_Player.PrimaryPlayer.cashEarned + adBonusGems;
            float totalTemp = curGemValToCheck * (0.03f * levelFactor);
            if (totalTemp >= 1)
            {
                statesToShow.Add(GameOverState.Resource);

                if (GM.inst.currentSaveData.seenFirstGameOverResources == false)
                {
                    GM.inst.currentSaveData.seenFirstGameOverResources = true;
                    firstHelpResources.ShowHelp(true);
                }
                else
                {
                    firstHelpResources.ShowHelp(false);
                }
            }
            else
            {
                // Only cashEarned is carried over here; adBonusGems is not added to leftOverGems.
                GM.inst.currentSaveData.leftOverGems += Digger_Player.PrimaryPlayer.cashEarned;
            }
            GM.inst.ReportLeaderboardScore(GM.LeaderboardType.Gems, Digger_Player.PrimaryPlayer.cashEarned);

        }

        bool showingExtra = false;

        // find bot unlock (only show it if it's not the default)
        if (LM.inst.practiceMode == false && GM.inst.currentSaveData.maxBotCount < DBM.inst.metreUnlockRequirements.Length &&
            GM.inst.currentSaveData.maxBotCount > 0)
        {
            statesToShow.Add(GameOverState.BotUnlock);
        }

        {
            missionUnlockLevelToDisplay = -1;
            // The saved level is compared before ProcessMissionProgressLevel runs, so the range
            // from saved level to reached level reflects this run.
            if (LM.inst.practiceMode == false && Digger_Player.PrimaryPlayer.level != GM.inst.currentSaveData.level &&
                MM.inst.HasPlayerUnlockedMissionsThisRun(GM.inst.currentSaveData.level, Digger_Player.PrimaryPlayer.level, out missionUnlockLevelToDisplay))
            {
                statesToShow.Add(GameOverState.MissionUnlocked);
                showingExtra = true;
            }
        }

        if (LM.inst.practiceMode == false)
        {
            MM.inst.ProcessMissionProgressLevel(Digger_Player.PrimaryPlayer.level);
        }

        // upsell gem doubler
        if(LM.inst.practiceMode == false && GM.inst.currentSaveData.NumRuns == 3 && GM.inst.currentSaveData.IsGemBonusActive() == false && AdManager.inst.IsAdAvailable)
        {
            statesToShow.Add(GameOverState.UpsellGemDoubler);
            showingExtra = true;
        }
        else if(LM.inst.practiceMode == false && nextShowGemDblrUpsell < Time.unscaledTime && showingExtra == false && GM.inst.currentSaveData.NumRuns > 8 && GM.inst.currentSaveData.IsGemBonusActive() == false 
            && AdManager.inst.IsAdAvailable && GM.inst.currentSaveData.MinsSinceLastGemBonus() > 30)
        {
            statesToShow.Add(GameOverState.UpsellGemDoubler);
            showingExtra = true;
            nextShowGemDblrUpsell = Time.unscaledTime + 5 * 60;
        }

        // With nothing extra picked, every third run still counts as extra; for example, on run 9
        // no banner is shown.
        if (showingExtra == false)
        {
            showingExtra = GM.inst.currentSaveData.NumRuns % 3 == 0;
        }

        // banner
        if (LM.inst.practiceMode == false && GM.inst.currentSaveData.NumRuns > 4 && !showingExtra && GM.inst.currentSaveData.IsAdTimeElapsed(AdTimerType.EndGameBanner, GM.inst.GetNowTime()))
        {
            if (adBonusGems == 0 && AdManager.inst.IsAdAvailable && lastBannerType != GameOverState.BannerAdForCoins)
            {
                statesToShow.Add(GameOverState.BannerAdForCoins);
                lastBannerType = GameOverState.BannerAdForCoins;
            }
            else if(lastBannerType != GameOverState.BannerFreeGift)
            {
                statesToShow.Add(GameOverState.BannerFreeGift);
                lastBannerType = GameOverState.BannerFreeGift;
            }
            else
            {
                lastBannerType = GameOverState.Ready;
            }
        }

        statsRoot.SetActive(LM.inst.practiceMode == false);

        if(LM.inst.practiceMode == true)
        {
            Debug.Log("show practice mode game over widget here");
            statesToShow.Add(GameOverState.PracticeComplete);
        }

        UIGameOverState state = null;
        int sizeHeight = 0;
        int yPosIndex = 0;

        // Total column height, counting each matched widget plus 30 units of spacing.
        for (int i = 0; i < statesToShow.Count; i++)
        {
            state = states.Find(p => p != null && p.state == statesToShow[i]);
            if (state != null)
            {
                sizeHeight += Mathf.RoundToInt(state.heightRect + 30);
            }
        }

        // Starts half the height up so the column sits around y = 0. With two widgets 100 high,
        // the total is 260 and the start is 130. The first widget ends at y = 80 and the second at
        // y = -50.
        yPosIndex = Mathf.RoundToInt(sizeHeight * 0.5f);

        state = null;

        // Seconds of unscaled time, counted only while widgets play, before the camera switches to
        // dumb mode.
        float camToDisableTimer = 1.0f;

        for (int i = 0; i < sequence.Count; i++)
        {
            if (statesToShow.Contains(sequence[i]))
            {
                state = states.Find(p => p != null && p.state == sequence[i]);
                if (state != null)
                {
                    state.endPosition.y = yPosIndex - state.heightRect * 0.5f;
                    yPosIndex -= state.heightRect + 30;
                    // Gets the fast-forward flag so later widgets start fast once the player has
                    // skipped.
                    state.Play(fastForward);
                    while (state.isDone == false)
                    {
                        // A click or Confirm release fast-forwards the current widget.
                        if (WaitForInput())
                        {
                            state.fastForward = true;
                            fastForward = true;
                        }

                        yield return null;
                        if (camToDisableTimer > 0f)
                            camToDisableTimer -= Time.unscaledDeltaTime;

                    }

                    yield return null;

                    if (camToDisableTimer > 0f)
                        camToDisableTimer -= Time.unscaledDeltaTime;
                }

                // Checked after each picked state, even if no widget matched it.
                if (camToDisableTimer <= 0f)
                {
                    CM.inst.SetDumbCam(true);
                }

            }
        }

        // Covers runs where the timer never ran out, such as when no widget was shown.
        if (CM.inst.theCamera.enabled)
        {
            CM.inst.SetDumbCam(true);
        }

        Analytics.CustomEvent("GameOver", new Dictionary<string, object>
        {
            { "runs", GM.inst.currentSaveData.NumRuns },
            { "length", Digger_Player.PrimaryPlayer.timePlayed },
            { "level", GM.inst.currentSaveData.level },
            { "depth", Digger_Player.PrimaryPlayer.bestDepth },
            { "gems", Digger_Player.PrimaryPlayer.cashEarned }
        });

        Panel_Stats.inst.CacheStats();

        // Saving waits a frame after stats are cached.
        yield return null;
        GM.inst.SaveGame(true, true);

        yield return null;
        // Restart becomes possible only here, once the retry button is active again.
        gameOverInProgress = false;
        retryButton.SetActive(true);

        Go.to(buttonsRect, 0.5f, new GoTweenConfig().anchoredPosition(new Vector2(buttonsRect.anchoredPosition.x, 10), false).setEaseType(GoEaseType.QuadOut));

    }

    /// <summary>
    /// True only on the frame the mouse button or the Confirm binding is released.
    /// </summary>
    private bool WaitForInput()
    {
        return Input.GetMouseButtonUp(0) || SprocketInputModule.inst.interfaceBinding.Confirm.WasReleased;
    }

    /// <summary>
    /// Counts down using scaled deltaTime, so pausing time scale delays activation.
    /// </summary>
    IEnumerator WaitAndEnable(float t, GameObject g)
    {
        float time = t;
        while (time > 0)
        {
            time -= Time.deltaTime;
            yield return null;
        }
        g.SetActive(true);
    }
    #endregion

    #region Container Methods

    protected override void OnLostFocus(ContainerFocusReason reason)
    {
        base.OnLostFocus(reason);
        // On CameFromSomewhere the panel stays visible; otherwise it hides and each widget returns
        // to its start position for the next game over.
        if (reason == ContainerFocusReason.CameFromSomewhere)
            return;
        _root.SetActive(false);
        _canva.SetCanvas(false, 0);

        for (int x = 0; x < states.Count; x++)
        {
            states[x].SetStartPos();
        };
    }
    #endregion
    #region Button Callbacks

    public void OnClickedRestart()
    {
        // Both guards apply: processing must have finished and the retry button must be showing in
        // the hierarchy.
        if (gameOverInProgress || retryButton.activeInHierarchy == false)
            return;

        // turn off the stuff we otherwise wouldn't have hid before
        for (int x = 0; x < states.Count; x++)
        {
            if(states[x] != null)
            states[x]._root.SetActive(false);
        }

        // Clears the forced practice flag, skips the next interstitial and repopulates the arrow
        // menu before the level resets.
        if(GM.inst.forcePracticeMode == true)
        {
            GM.inst.forcePracticeMode = false;
            AdManager.inst.skipInterstitial = true;
            UIArrowMenuController.inst.Populate(false);
        }

        Panel_PreGame.inst.Show_Logo(LogoState.Show, true);
        LM.inst.SwitchState(LevelState.Resetting);
    }

    public void OnClickedShare()
    {
        Panel_Share.inst.FocusOnThis();
        Panel_Share.inst.currentShareContext = Panel_Share.ShareContext.EndOfGame;
    }


    #endregion

    #region ReplayKit

    public void OnClicked_ShareRelayKit()
    {
    }

    private string GetTimeString(float seconds)
    {
        // Only the minutes and seconds parts are used, so 125 gives "2m5s" and 3725 (one hour, two
        // minutes, five seconds) also gives "2m5s".
        TimeSpan s = TimeSpan.FromSeconds(seconds);
        return string.Format("{0}m{1}s", s.Minutes, s.Seconds);
    }
    #endregion

}
