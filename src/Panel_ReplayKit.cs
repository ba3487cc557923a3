/*
 * Settings panel for screen recording options kept in save data: a record mode cycled through
 * three values, plus mic and camera toggles. On focus it turns camera recording off, refreshes the
 * labels and slides the content up. When focus moves down the stack it slides down and fades,
 * saves, and deactivates after 0.6 s of unscaled time. UpdateText maps each option to localisation
 * string IDs and then refreshes the status label, which the button controller also refreshes
 * periodically.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

[DisallowMultipleComponent]
public class Panel_ReplayKit : UIContainer
{
    public static Panel_ReplayKit inst = null;

    public GameObject _root;
    public RectTransform content;
    public CanvasGroup contentCanvas;

    public LocalizationLabel modeButtonText;
    public LocalizationLabel modeDescText;
    public LocalizationLabel micButtonText;
    public LocalizationLabel camButtonText;
    public LocalizationLabel statusText;


    void Awake()
    {
        inst = this;
        // Content starts off-screen at y -350; the focus tweens move it between -350 and 50.
        content.anchoredPosition = new Vector2(0f, -350);
    }

    protected override void OnGainedFocus(ContainerFocusReason reason)
    {
        // Camera recording is reset to off every time the panel opens, before the labels are
        // drawn.
        GM.inst.currentSaveData.opt_recordCamera = false;
        UpdateText();
        base.OnGainedFocus(reason);
        _root.SetActive(true);
        contentCanvas.SetCanvasAll(true, 0.5f);

        // Killing the running slide keeps the open and close tweens from fighting over the
        // position.
        Go.killAllTweensWithTarget(content);
        Go.to(content, 0.33f, new GoTweenConfig().anchoredPosition(new Vector2(0f, 50)).setEaseType(GoEaseType.QuadOut));
    }

    protected override void OnLostFocus(ContainerFocusReason reason)
    {
        base.OnLostFocus(reason);
        // The panel only slides away when focus moved down the stack; other reasons leave it
        // shown.
        if (reason == ContainerFocusReason.FocusMovedDownStack)
        {
            contentCanvas.SetCanvasAll(false, 0.5f);
            Go.killAllTweensWithTarget(content);
            Go.to(content, 0.33f, new GoTweenConfig().anchoredPosition(new Vector2(0f, -350)).setEaseType(GoEaseType.QuadOut));
            StartCoroutine(WaitAndClose());
        }
    }

    public void OnClicked_Mode()
    {
        // Cycles 0, 1, 2, 0: from 2, the increment to 3 wraps to 0.
        GM.inst.currentSaveData.opt_recordMode++;
        if (GM.inst.currentSaveData.opt_recordMode > 2)
        {
            GM.inst.currentSaveData.opt_recordMode = 0;
        }
        UpdateText();
    }

    void UpdateText()
    {
        // If RecordMode matches none of these, the mode labels keep their earlier string IDs but
        // are still refreshed.
        if (GM.inst.currentSaveData.RecordMode == RecordMode.Manual)
        {
            modeButtonText.stringID = "RK_MANUAL";
            modeDescText.stringID = "RK_MANUAL_DESC";
        }
        else if (GM.inst.currentSaveData.RecordMode == RecordMode.Auto)
        {
            modeButtonText.stringID = "RK_AUTO";
            modeDescText.stringID = "RK_AUTO_DESC";
        }
        else if (GM.inst.currentSaveData.RecordMode == RecordMode.Broadcast)
        {
            modeButtonText.stringID = "RK_BROADCAST";
            modeDescText.stringID = "RK_BROADCAST_DESC";
        }
        modeButtonText.UpdateText();
        modeDescText.UpdateText();

        micButtonText.stringID = GM.inst.currentSaveData.opt_recordMic ? "RK_MIC_ON" : "RK_MIC_OFF";
        camButtonText.stringID = GM.inst.currentSaveData.opt_recordCamera ? "RK_CAM_ON" : "RK_CAM_OFF";
        micButtonText.UpdateText();
        camButtonText.UpdateText();

        UpdateStatus();
    }

    public void UpdateStatus()
    {
        // Send to display
        statusText.UpdateText();
    }

    public void OnClicked_Record()
    {
    }

    void BroadcastCallback (bool success, string error)
    {
        Debug.LogError(string.Format("Start : {0}, error : `{1}`", success, error));
    }

    public void OnClicked_Mic()
    {
        GM.inst.currentSaveData.opt_recordMic = !GM.inst.currentSaveData.opt_recordMic;
        UpdateText();
    }

    public void OnClicked_Cam()
    {
        GM.inst.currentSaveData.opt_recordCamera = !GM.inst.currentSaveData.opt_recordCamera;
        UpdateText();
    }

    IEnumerator WaitAndClose()
    {
        // Saving first makes the options persist, and the unscaled timer lets the close finish
        // while timeScale is 0.
        GM.inst.SaveGame(true, false);
        float t = 0.6f;
        while (t > 0f)
        {
            t -= Time.unscaledDeltaTime;
            yield return null;
        }
        _root.SetActive(false);
    }

    public void ShowPreview()
    {
    }
}
