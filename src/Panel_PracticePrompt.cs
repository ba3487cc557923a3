/*
 * Shows a modal practice exit prompt that pauses play, records why it was raised, and hands the
 * player's yes/no choice to a caller-supplied callback. DisplayPrompt stores the callback and
 * reason, bumps the prompt counters, fills the message and takes focus. OK and Cancel both go
 * through Close. On confirm, Close first sends a "Practice_End" analytics event carrying the
 * counters, then invokes the callback, unpauses and hides the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

[DisallowMultipleComponent]
public class Panel_PracticePrompt : UIContainer
{
    public static Panel_PracticePrompt inst = null;

    public Action<bool> confirmAction;
    public GameObject _root;
    public LocalizationLabel_Format messageText;

    public PracticeExitState currentExitState;
    /// <summary>
    /// Running tallies since Awake of prompts shown, in total and by reason. They are never reset
    /// between prompts, so each analytics event reports cumulative counts.
    /// </summary>
    int countPromptTotal;
    int countPromptDeath;
    int countPromptManual;
    int countPromptEnd;

    void Awake()
    {
        inst = this;

        countPromptTotal = 0;
        countPromptDeath = 0;
        countPromptManual = 0;
        countPromptEnd = 0;
    }

    public void DisplayPrompt(string message, PracticeExitState state, Action<bool> callback)
    {
        // Time is frozen only when a living primary player exists, and Close restores timeScale 1
        // under the same condition.
        if (Digger_Player.PrimaryPlayer != null && !Digger_Player.PrimaryPlayer.IsDead)
        {
            Time.timeScale = 0f;
        }
        countPromptTotal ++;
        currentExitState = state;
        switch (currentExitState)
        {
            case PracticeExitState.Manual:
                countPromptManual ++;
                break;
            case PracticeExitState.Death:
                countPromptDeath++;
                break;
            case PracticeExitState.End:
                countPromptEnd++;
                break;
            // Other PracticeExitState values count toward the total but toward no per-reason
            // counter.
            default:
                break;
        }

        // This replaces any earlier callback, so only the latest prompt's callback runs.
        confirmAction = callback;

        messageText.PopulateText(message);

        _root.SetActive(true);
        FocusOnThis();
    }

    public void OnClicked_Ok()
    {
        Close(true);
    }

    public void OnClicked_Cancel()
    {
        Close(false);
    }

    void Close(bool state)
    {
        // With no callback, Close skips both analytics and the callback but still unpauses and
        // hides.
        if (confirmAction != null)
        {
            // Only a confirm is reported; a cancel just passes false to the callback.
            if (state)
            {
                string eventName = "Practice_End";
                var AnalyPerf = new Dictionary<string, object>
                {
                    { "Total", countPromptTotal},
                    { "Reason", currentExitState.ToString()},
                    { "Manual", countPromptManual},
                    { "Death", countPromptDeath},
                    { "End", countPromptEnd},
                    { "Time", Digger_Player.PrimaryPlayer.timePlayed},
                };
                Analytics.CustomEvent(eventName, AnalyPerf);
            }
            confirmAction (state);    
        }
        if (Digger_Player.PrimaryPlayer != null && !Digger_Player.PrimaryPlayer.IsDead)
        {
            Time.timeScale = 1f;
        }
        _root.SetActive(false);
        ForceGoBack();
    }

}
