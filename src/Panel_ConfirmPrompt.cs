/*
 * Shows a message with an ok button and an optional cancel button, then reports the choice as a
 * bool to one callback. DisplayPrompt stores the callback, fills the labels, lays out the buttons
 * and takes focus. Either button, or a cancel input, ends in Close.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

/// <summary>
/// Running Confirm Prompt
/// </summary>
public class Panel_ConfirmPrompt : UIContainer
{
    public static Panel_ConfirmPrompt inst = null;

    /// <summary>
    /// Replaced on each DisplayPrompt and allowed to be null.
    /// </summary>
    public Action<bool> confirmAction;

    public GameObject _root;
    public LocalizationLabel_Format okText;
    public LocalizationLabel_Format cancelText;
    public RectTransform okRect;
    public RectTransform cancelRect;
    public LocalizationLabel_Format messageText;


    void Awake()
    {
        inst = this;
    }

    public void DisplayPrompt(string message, string ok, string cancel, Action<bool> callback)
    {
        confirmAction = callback;
        okText.PopulateText(ok);
        cancelText.PopulateText(cancel);

        // With no cancel text, ok is centred. Otherwise ok mirrors the cancel button's x, so
        // cancel at x 120 puts ok at -120.
        if (string.IsNullOrEmpty(cancel))
        {
            cancelRect.gameObject.SetActive(false);
            okRect.anchoredPosition = new Vector2(0, okRect.anchoredPosition.y);
        }
        else
        {
            cancelRect.gameObject.SetActive(true);
            okRect.anchoredPosition = new Vector2(-cancelRect.anchoredPosition.x, okRect.anchoredPosition.y);
        }

        messageText.PopulateText(message);
        _root.SetActive(true);
        FocusOnThis();
    }

    /// <summary>
    /// Clicked to continue
    /// </summary>
    public void OnClicked_Ok()
    {
        Close(true);
    }

    /// <summary>
    /// Clicked to cancel
    /// </summary>
    public void OnClicked_Cancel()
    {
        Close(false);
    }

    protected override void OnCancel()
    {
        base.OnCancel();

        // A single-button prompt has no cancel, so a cancel input resolves it as ok.
        if (cancelRect.gameObject.activeInHierarchy)
        {
            OnClicked_Cancel();
        }
        else
        {
            OnClicked_Ok();
        }
    }

    /// <summary>
    /// Closes the window
    /// </summary>
    private void Close(bool state)
    {
        if (confirmAction != null)
        {
            // The callback runs before the prompt hides and focus goes back.
            confirmAction(state);
        }

        _root.SetActive(false);
        ForceGoBack();
    }
}
