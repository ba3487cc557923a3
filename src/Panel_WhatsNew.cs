/*
 * Shows the update notice and closes it after the player continues. The continue button is locked
 * for 3 seconds when the panel is opened normally, or unlocked at once when the Settings panel is
 * on the container stack. Populate sets the colour and layout, fades in and starts
 * WaitAndContinue. That coroutine runs the countdown, waits until OnClicked_Continue clears
 * bounce, fades out and waits 0.66 s before closing. When the panel was not opened from settings,
 * it also clears GM's update flag and focuses the pre-game panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Panel_WhatsNew : UIContainer
{
    static public Panel_WhatsNew inst = null;

    void Awake()
    {
        inst = this;
    }

    public void Populate()
    {
        buttonAnimateGO.SetActive(false);

        float wait = 3f;

        // Opening from settings skips the lockout and uses the settings background colour.
        if (containerStack.Contains(Panel_Settings.inst))
        {
            wait = 0f;
            backgroundImage.color = backColorSettings;
        }
        else
        {
            backgroundImage.color = backColorStart;
        }

        _canvas.SetCanvasAll(false, 0f);

        //Change Position
        themesRoot.anchoredPosition = new Vector2(themesRoot.anchoredPosition.x, Language.CurrentLanguage() == LanguageCode.EN ? 118 : 100);

        FocusOnThis();
        _root.SetActive(true);
        _canvas.SetCanvasAll(true, 0.5f);

        continueKey.SetDisabled(wait > 0);
        buttonTextGO.SetActive(false);
        buttonTimerGO.SetActive(true);

        buttonTimerClock.fillAmount = 1f;
        // With wait 0 the countdown loop never runs, so t / time is never evaluated and the button
        // unlocks on the coroutine's first step.
        StartCoroutine(WaitAndContinue(wait));

        SM.inst.PlaySFX(SFXType.UI_LEVELUP);
    }

    IEnumerator WaitAndContinue(float time)
    {
        // Set true at the start so the wait after the countdown lasts until a continue click.
        bounce = true;
        float t = time;
        int lastPopulate = (int)t;

        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;

            buttonTimerClock.fillAmount = t / time;

            yield return 0;
        }

        buttonTextGO.SetActive(true);
        buttonTimerGO.SetActive(false);
        continueKey.SetDisabled(false);

        buttonAnimateGO.SetActive(true);

        // Holds the panel open until OnClicked_Continue sets bounce to false.
        while (bounce)
        {
            yield return 0;
        }

        _canvas.SetCanvasAll(false, 0.5f);

        // 0.66 s covers the 0.5 s fade-out before the root is hidden.
        t = 0.66f;

        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            yield return 0;
        }

        buttonAnimateGO.SetActive(false);

        // Returning to settings only closes this panel; the normal path also clears the update
        // flag so the notice is not shown again, then focuses the pre-game panel.
        if (containerStack.Contains(Panel_Settings.inst))
        {
            _root.SetActive(false);
            CancelInput();
        }
        else
        {
            GM.inst.showUpdateMessage = false;
            _root.SetActive(false);
            CancelInput();
            Panel_PreGame.inst.FocusOnThis();
        }


    }

    public void OnClicked_Continue()
    {
        bounce = false;
    }


    public CanvasGroup _canvas;

    public GameObject backBlocker;
    public RectTransform _transform;
    public UIKey continueKey;
    public GameObject _root;
    public RectTransform _button;
    public RectTransform themesRoot;
    bool hidingContinue = false;

    //Buttons
    public GameObject buttonTextGO;
    public GameObject buttonTimerGO;
    public GameObject buttonAnimateGO;
    public Image buttonTimerClock;

    public Image backgroundImage;
    public Color backColorStart;
    public Color backColorSettings;

    bool bounce = true;
}
