/*
 * Offers the player twice their earned gems in exchange for a rewarded video ad, showing the sum
 * as "n x 2 = 2n". DisplayPrompt stores the amount and focuses the panel, and OnGainedFocus drops
 * the card in from above the screen. OK plays the ad, and only a successful result runs
 * AnimateResult, which shrinks the card, counts the number up to double, slides the panel back out
 * and then calls ForceGoBack. Cancel goes back at once. lastResult records which of the two paths
 * closed the panel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// Adverts
public class Panel_DoubleGems : UIContainer {
    public static Panel_DoubleGems inst = null;
    public GameObject root;
    public Text gemLabel;
    public Text doubleGemLabel;
    public LocalizationLabel_Format adKey;
    public bool lastResult;
    public CanvasGroup mainCanvas;
    public CanvasGroup contentCanvas;
    public CanvasGroup animateCanvas;
    public Text animatedDblGemsLabel;
    public RectTransform backRect;
    public RectTransform animateRect;
    /// <summary>
    /// Float so the count-up can add fractional per-frame steps. AnimateResult overwrites it, so it
    /// holds the original amount only until then.
    /// </summary>
    public float startGems;

    private void Awake() {
        inst = this;
    }

    [ContextMenu("Show")]
    public void ShowNow() {
        DisplayPrompt(1678);
    }

    protected override void OnGainedFocus(ContainerFocusReason reason) {
        base.OnGainedFocus(reason);
        // Starts the card 300 units above the canvas height and 300 tall, so the bounce tween
        // below can drop it to its resting position at zero.
        backRect.anchoredPosition = new Vector2(0,UICanvasController.GetHeight() + 300);
        backRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 300);
        mainCanvas.SetCanvas(false, 0);
        contentCanvas.SetCanvas(true, 0);
        animateCanvas.SetCanvas(false, 0);
        animateRect.anchoredPosition = new Vector2(0, -10);

        if (GM.inst.currentSaveData.vipPass) {
            adKey.PopulateText("IAP_VIP");
        } else {
            adKey.PopulateText("WATCHAD");
        }

        root.SetActive(true);
        Go.to(backRect, 1, new GoTweenConfig().anchoredPosition(Vector2.zero).setEaseType(GoEaseType.BounceOut));
        mainCanvas.SetCanvas(true, 0.5f);

        /// Show!
        SM.inst.PlaySFX_Delay(SFXType.UI_SHOW_DOUBLE_GEMS, 0.5f);
    }

    protected override void OnLostFocus(ContainerFocusReason reason) {
        base.OnLostFocus(reason);
        root.SetActive(false);
    }

    public void DisplayPrompt(int gemsEarned) {
        startGems = gemsEarned;
        gemLabel.text = string.Format("{0} x 2 =", gemsEarned);
        doubleGemLabel.text = (gemsEarned * 2).ToString();

        FocusOnThis();
    }

    public void OnClicked_OK() {
        AdManager.inst.PlayVideoAd(AdTimerType.DoubleGems, AdComplete);
    }

    void AdComplete(bool status) {
        // A failed or skipped ad leaves the panel open and lastResult unchanged.
        if (!status) return;
        lastResult = true;
        StartCoroutine(AnimateResult());
    }

    IEnumerator AnimateResult() {
        contentCanvas.SetCanvas(false, 0.3f);
        animateCanvas.SetCanvas(true, 0.3f);

        float size = backRect.rect.height;
        // Lerp approaches 125 but never reaches it, so the loop stops once the height drops below
        // 126. A target equal to the loop bound would never end.
        while (backRect.rect.height > 126) {
            size = Mathf.Lerp(size, 125, Time.deltaTime * 15f);
            backRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
            yield return null;
        }

        // Taken before the count-up changes startGems; for example, 5 gems gives 10.
        int finalAmount = ((int)startGems)*2;
        float extraAmount = startGems;

        float t = 1f;
        SM.inst.PlaySFX(SFXType.UI_NUMBER_CYCLE);
        while (t > 0) {
            t -= Time.deltaTime;
            // Adds extraAmount times deltaTime each frame, so over the roughly one-second loop the
            // value rises by about extraAmount, for example from 5 toward 10.
            startGems += extraAmount / (1/Time.deltaTime);
            animatedDblGemsLabel.text = string.Format("{0:0}", startGems);
            yield return null;
        }
        // Per-frame sums overshoot or fall short, so the exact total replaces the last counted
        // value.
        animatedDblGemsLabel.text = finalAmount.ToString();

        yield return new WaitForSeconds(0.1f);

        SM.inst.PlaySFX(SFXType.UI_LEVELUP);
        animateRect.anchoredPosition = new Vector2(0, 20);
        Go.to(animateRect, 0.5f, new GoTweenConfig().anchoredPosition(new Vector2(0,-10)).setEaseType(GoEaseType.BounceOut));

        yield return new WaitForSeconds(1f);
        Go.to(backRect, 0.5f, new GoTweenConfig().anchoredPosition(new Vector2(0, UICanvasController.GetHeight() + 300)).setEaseType(GoEaseType.QuadIn));

        mainCanvas.SetCanvas(false, 0.5f);

        yield return new WaitForSeconds(0.5f);

        ForceGoBack();
    }

    public void OnClicked_Cancel() {
        lastResult = false;
        ForceGoBack();
    }
}
