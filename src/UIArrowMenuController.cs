/*
 * A singleton that lays out the arrow menu. Populate first calls SetVisibilityState to set each
 * button's showState, using ShouldShow when the menu is open and ShouldShowHide when it is closed.
 * It then walks the list in order, giving consecutive slot indices to visible buttons and hiding
 * the rest. The open arrow hides while the menu is open and appears when it is closed, once the
 * save shows enough progress. The open and close sounds play only when isOpen actually changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIArrowMenuController : MonoBehaviour
{
    public static UIArrowMenuController inst;
    public CanvasGroup canvas;
    public UIArrowButton buttonArrowOpen;
    public List<UIArrowButton> buttons = new List<UIArrowButton>();
    public UIArrowButton buttonGoogle_Leaderboards;
    public UIArrowButton buttonGoogle_Achievements;

    /// <summary>
    /// Number of buttons marked visible by the last SetVisibilityState call, not counting
    /// ArrowClose. It is forced to 0 when the menu is closed with fewer than 3 runs.
    /// </summary>
    public int visibilityCount = 0;
    public bool isOpen = false;
    public bool signedIn = false;

    void Awake()
    {
        // Awake sets the singleton and lays out the closed state, which reads
        // GM.inst.currentSaveData, so GM must already exist. No sound plays here because isOpen
        // starts false.
        inst = this;
        Populate(false);
    }

    [ContextMenu("Show")]
    public void _show()
    {
        Populate(true);
    }

    [ContextMenu("Hide")]
    public void _hide()
    {
        Populate(false);
    }

    public void Show(bool state)
    {
        canvas.SetCanvas(state, 0.3f);
    }

    [ContextMenu("CloseNow")]
    public void InstantClose()
    {
        // Hides every listed button instantly and puts the open arrow in slot 0 regardless of save
        // progress, without playing a sound.
        isOpen = false;
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].showState = false;
            buttons[i].ShowInstant(-1);
        }
        buttonArrowOpen.ShowInstant(0);
    }

    public void Populate(bool state)
    {
        SetVisibilityState(state);
        int index = 0;

        if (state == false)
        {
            // The closed layout starts at slot 1, leaving slot 0 for the open arrow; the open
            // layout starts at slot 0.
            index = 1;

            if (isOpen != state)
            {
                    SM.inst.PlaySFX(SFXType.UI_BOTTOM_ICONS_CLOSE);
            }
        }
        else
        {
            if (state == true && isOpen != state) 
            {
                SM.inst.PlaySFX(SFXType.UI_BOTTOM_ICONS_OPEN);
            }   
        }

        isOpen = state;
        for (int i = 0; i < buttons.Count; i++)
        {
            if (buttons[i].showState)
            {
                // The achievements button is not in the list. It follows the leaderboards button,
                // taking the same index on the raised row before index is incremented, and it
                // hides whenever leaderboards hides.
                if (buttons[i].type == ArrowButtonType.LeaderboardsGP)
                {
                    buttonGoogle_Achievements.ShowSpecial(index);
                }
                buttons[i].Show(index++);
            }
            else
            {
                if (buttons[i].type == ArrowButtonType.LeaderboardsGP)
                {
                    buttonGoogle_Achievements.ShowSpecial(-1);
                }
                // Fail Safe for privacy button
                if (buttons[i].type == ArrowButtonType.Settings && visibilityCount == 0)
                {
                    if (GM.inst.currentSaveData.NumRuns < 3 && GM.inst.currentSaveData.level < 2)
                    {
                        buttons[i].showState = true;
                        buttons[i].Show(0);
                    }
                    else
                    {
                        buttons[i].Show(-1);
                    }
                }
                else
                {
                    buttons[i].Show(-1);
                }                
            }
        }

        if (state)
        {
            buttonArrowOpen.Show(-1);
        }
        else
        {
            // This condition is the exact opposite of the Settings fallback test above, so the
            // open arrow and the fallback Settings button never both claim slot 0.
            buttonArrowOpen.Show( GM.inst.currentSaveData.NumRuns > 2 || GM.inst.currentSaveData.level > 1 ? 0 : -1);
        }
    }

    public void SetVisibilityState(bool state)
    {
        // Counting restarts on every call. ShouldShow for ArrowClose reads visibilityCount partway
        // through the loop, so its result depends on how many visible buttons come before it in
        // the list.
        visibilityCount = 0;
        for (int i = 0; i < buttons.Count; i++)
        {
            if (state)
            {
                buttons[i].showState = ShouldShow(buttons[i].type);
                if(buttons[i].showState == true && buttons[i].type != ArrowButtonType.ArrowClose)
                {
                    visibilityCount++;
                }
            }
            else
            {
                buttons[i].showState = ShouldShowHide(buttons[i].type);
                if (buttons[i].showState == true && buttons[i].type != ArrowButtonType.ArrowClose)
                {
                    visibilityCount++;
                }
            }
        }

        // With fewer than 3 runs the closed menu counts as empty, which lets Populate apply its
        // Settings fallback.
        if (!state && GM.inst.currentSaveData.NumRuns < 3)
        {
            visibilityCount = 0;
        }
    }

    /// <summary>
    /// Rules for the open menu. Missions, Stats and Digbots fall through to false when their
    /// threshold fails. Example: NumRuns 3 shows Stats and Google, but Digbots needs 4.
    /// </summary>
    bool ShouldShow(ArrowButtonType type)
    {
        if (type == ArrowButtonType.Settings)
        {
            return GM.inst.currentSaveData.NumRuns > 0 && Panel_PreGame.inst.blockSettings == false;
        }

        if (type == ArrowButtonType.Missions)
        {
            if (GM.inst.currentSaveData.level > 1)
            {
                return true;
            }
        }
        else if (type == ArrowButtonType.Stats)
        {
            if (GM.inst.currentSaveData.NumRuns > 2)
            {
                return true;
            }
        }
        else if (type == ArrowButtonType.Digbots)
        {
            if (GM.inst.currentSaveData.NumRuns > 3)
            {
                return true;
            }
        }
        else if (type == ArrowButtonType.GameCentre)
        {
            return false;
        }
        else if (type == ArrowButtonType.Video)
        {
            return false;
        }
        else if (type == ArrowButtonType.Google)
        {
            return GM.inst.currentSaveData.NumRuns > 2;
        }
        else if (type == ArrowButtonType.LeaderboardsGP)
        {
            return Social.localUser.authenticated;
        }
        else if (type == ArrowButtonType.ArrowClose)
        {
            return visibilityCount > 1;
        }

        return false;
    }

    /// <summary>
    /// Rules for the closed menu: only Missions, once a mission is complete, and Digbots, once
    /// GetCountOfAllBotsFull is above zero, can show; every other type returns false.
    /// </summary>
    bool ShouldShowHide(ArrowButtonType type)
    {
        if (type == ArrowButtonType.Missions)
        {
            if (MM.inst.NumMissionsComplete() > 0)
            {
                return true;
            }
        }
        else if (type == ArrowButtonType.Digbots)
        {
            if (DBM.inst.GetCountOfAllBotsFull() > 0)
            {
                return true;
            }
        }

        return false;
    }

    public void TestGoogleSignInOut()
    {
        GM.inst.ToggleGooglePlayGames();
        // Lays out the menu again in its current open or closed state, so LeaderboardsGP
        // visibility is re-read from Social.localUser.
        Populate(isOpen);
    }

    public void OpenGoogleLeaderboards()
    {
        GM.inst.TryOpenGoogleLeaderboards();
    }

    public void OpenGoogleAchievements()
    {
        GM.inst.TryOpenGoogleAchievements();
    }

    public void OnClicked_OpenLeaderboards_iOS()
    {
        Social.ShowLeaderboardUI();
    }

    public void OnClicked_Replaykit_iOS()
    {
        // The ReplayKit panel opens only when GM reports that ReplayKit is available.
        if (GM.inst.CheckForReplayKit())
        {
            Panel_ReplayKit.inst.FocusOnThis();
        }
    }

}
