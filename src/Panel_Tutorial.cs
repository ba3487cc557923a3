/*
 * Runs a modal tutorial popup: it shows a localized message, fades in, and locks its continue
 * button behind an optional countdown. Populate resets every arrow, finger and key from the
 * previous showing, stores the dismissal callback and starts WaitAndContinue when continueTime is
 * positive. When the countdown ends, the coroutine either unlocks the continue button or, if
 * hideContinue was requested, removes that button and hands the player to the arrow keys and
 * finger hints. The arrow keys are enabled from the arrow objects' active state, so ShowArrow_*
 * calls must come before the countdown finishes. OnClicked_Continue closes the popup and then runs
 * the stored callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Panel_Tutorial : UIContainer
{
    static public Panel_Tutorial inst = null;

    void Awake()
    {
        inst = this;
    }

    public void Populate(string id, System.Action dismissedCallback, float continueTime = 3f, float offsetY = 0f, bool hideContinue = false, float fingerY = -125f)
    {
        // Stored because WaitAndContinue reads it only after the countdown, to pick which branch
        // runs.
        hidingContinue = hideContinue;

        // The hidden-continue branch of an earlier showing deactivates this object, so it is
        // switched back on here.
        continueKey.gameObject.SetActive(true);
        // Arrow keys start disabled and the arrows, fingers and back blocker from any earlier
        // showing are cleared; only the gift finger takes the new fingerY, keeping its x.
        arrowCardsKey.SetDisabled(true);
        arrowGiftKey.SetDisabled(true);
        arrowCards.SetActive(false);
        arrowGift.SetActive(false);
        fingerRect_Gift.anchoredPosition = new Vector2(fingerRect_Gift.anchoredPosition.x, fingerY);
        fingerRect_Gift.gameObject.SetActive(false);
        fingerRect_Cards.gameObject.SetActive(false);

        _transform.anchoredPosition = new Vector2(0f, offsetY);

        // Alpha is zeroed before the root is activated so the panel never shows a frame at its old
        // opacity before the fade.
        _canvas.alpha = 0f;
        FocusOnThis();
        _root.SetActive(true);

        _canvas.alphaTo(0.5f, 1f);

        onDismissed = dismissedCallback;

        tutorialText.PopulateText(id, new string[0]);

        // With continueTime 0 or below the key is clickable at once and the text/flasher branch
        // below is used with no countdown.
        continueKey.SetDisabled(continueTime > 0);

        if (continueTime > 0)
        {
            buttonTextGO.SetActive(false);
            buttonTimerGO.SetActive(true);
            buttonFlasher.SetActive(false);

            buttonTimerClock.fillAmount = 1f;
            StartCoroutine(WaitAndContinue(continueTime));
        }
        else
        {
            buttonTextGO.SetActive(true);
            buttonTimerGO.SetActive(false);
            buttonFlasher.SetActive(true);
        }
    }

    /// <summary>
    /// Counts down with unscaled time, so it still runs while the game's time scale is 0, and
    /// drains the clock by t / time; for example, with time 3 the fill is 0.5 after 1.5 seconds.
    /// </summary>
    IEnumerator WaitAndContinue(float time)
    {
        bounce = true;
        float t = time;
        int lastPopulate = (int)t;

        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;

            buttonTimerClock.fillAmount = t / time;

            yield return 0;
        }

        if (!hidingContinue)
        {
            buttonTextGO.SetActive(true);
            buttonTimerGO.SetActive(false);
            buttonFlasher.SetActive(true);
            continueKey.SetDisabled(false);
        }
        else
        {
            // Continue is taken away; each arrow key becomes clickable only if its arrow was
            // shown, and each pre-game blocker still active is lifted and replaced by its pointing
            // finger.
            continueKey.gameObject.SetActive(false);
            arrowCardsKey.SetDisabled(!arrowCards.activeSelf);
            arrowGiftKey.SetDisabled(!arrowGift.activeSelf);
            if (Panel_PreGame.inst.giftButtonTutorialBlocker.activeSelf)
            {
                Panel_PreGame.inst.giftButtonTutorialBlocker.SetActive(false);
                fingerRect_Gift.gameObject.SetActive(true);
            }

            if (Panel_PreGame.inst.cardsButtonTutorialBlocker.activeSelf)
            {
                Panel_PreGame.inst.cardsButtonTutorialBlocker.SetActive(false);
                fingerRect_Cards.gameObject.SetActive(true);
            }

            // A visible digbot icon is brought to full opacity and pointed at with the gift
            // finger.
            if (digBotTutorialIcon.activeSelf)
            {
                SetDigbot(1f);
                fingerRect_Gift.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Values below 0.5 hide the icon; otherwise it is shown white with alpha val, so 0.7 gives
    /// alpha 0.7 and visible alphas lie between 0.5 and 1.
    /// </summary>
    public void SetDigbot(float val)
    {
        if (val < 0.5f)
        {
            if (digBotTutorialIcon.activeSelf)
            {
                digBotTutorialIcon.SetActive(false);
            }

            return;
        }

        if (!digBotTutorialIcon.activeSelf)
            digBotTutorialIcon.SetActive(true);

        digBotTutorialIconColor.color = new Color(1, 1, 1, val);
    }

    /// <summary>
    /// The back blocker is active exactly when this arrow is hidden.
    /// </summary>
    public void ShowArrow_Cards(bool show)
    {
        backBlocker.SetActive(!show);
        arrowCards.SetActive(show);
    }

    public void ShowArrow_Gift(bool show)
    {
        backBlocker.SetActive(!show);
        arrowGift.SetActive(show);
    }

    public void ShowArrow_Wheel(bool show)
    {
        backBlocker.SetActive(!show);
        arrowGift.SetActive(show);
    }

    /// <summary>
    /// The callback runs last, after the root is hidden and UIContainer.ForceGoBack has been
    /// called.
    /// </summary>
    public void OnClicked_Continue()
    {
        _root.SetActive(false);

        UIContainer.ForceGoBack();

        if (onDismissed != null)
            onDismissed();
    }

    public CanvasGroup _canvas;

    public GameObject backBlocker;
    public RectTransform _transform;
    /// <summary>
    /// Replaced on every Populate, so only the latest caller's callback is invoked.
    /// </summary>
    public System.Action onDismissed;
    public LocalizationLabel_Format tutorialText;
    public UIKey continueKey;
    public UnityEngine.UI.Text continueText;
    public GameObject _root;
    public GameObject invisibleContinue;
    public GameObject arrowCards;
    public UIKey arrowCardsKey;
    public GameObject arrowGift;
    public UIKey arrowGiftKey;
    public RectTransform _button;
    bool hidingContinue = false;

    //Treasure
    public GameObject digBotTutorialIcon;
    public Image digBotTutorialIconColor;

    //Buttons
    public GameObject buttonTextGO;
    public GameObject buttonFlasher;
    public GameObject buttonTimerGO;
    public Image buttonTimerClock;

    bool bounce = true;

    public RectTransform fingerRect_Gift;
    public RectTransform fingerRect_Cards;
}
