/*
 * Drives the in-game tutorial overlay: two message banners, four finger gesture hints, and a pin
 * that follows the player's height on screen. Each ShowTutorial variant cancels its banner's
 * tweens, then on show squashes the background to 0.2 x scale and bounces it to full size, fading
 * the text in only when that tween completes; hide runs the reverse. Only the first banner
 * controls root: it activates root on show and deactivates it when its hide tween finishes, so the
 * second banner is visible only while root is already active. Cache and Restore temporarily zero
 * the first background's alpha and bring it back.
 */
using UnityEngine;
using UnityEngine.UI;

public class Panel_TutorialInGame : MonoBehaviour
{
    static public Panel_TutorialInGame inst = null;

    void Awake()
    {
        inst = this;

        // The overlay stays hidden until the first ShowTutorial(true, ...) call.
        root.SetActive(false);
    }

    public void ShowTutorial(bool show, string id)
    {
        // Killing the old tweens keeps an unfinished hide tween's HideMessage callback from
        // deactivating root after a new show has started.
        Go.killAllTweensWithTarget(textCanvas);
        Go.killAllTweensWithTarget(backCanvas);
        Go.killAllTweensWithTarget(backRect);

        if (show)
        {
            backRect.transform.localScale = new Vector3(0.2f, 1f, 1f);

            // A null or empty id keeps the banner's previous text.
            if (!string.IsNullOrEmpty(id))
            {
                message.text = LocM.inst.GetLocalizedStringRawUpper(id);
            }

            root.SetActive(true);
            backCanvas.alphaTo(0.5f, 1f);
            // The text fades in only from ShowMessage, once the 0.4 s bounce to full scale has
            // finished.
            Go.to(backRect, 0.4f, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.BounceOut).onComplete(ShowMessage));
        }
        else
        {
            textCanvas.alphaTo(0.3f, 0f);
            backCanvas.alphaTo(0.5f, 0f);
            // Root is deactivated by HideMessage only after the 0.5 s shrink finishes.
            Go.to(backRect, 0.5f, new GoTweenConfig().scale(new Vector3(0.2f, 1f, 1f), false).setEaseType(GoEaseType.BounceOut).onComplete(HideMessage));
        }
    }

    public void ShowTutorial2(bool show, string id)
    {
        Go.killAllTweensWithTarget(textCanvas2);
        Go.killAllTweensWithTarget(backCanvas2);
        Go.killAllTweensWithTarget(backRect2);

        if (show)
        {
            // Unlike the first banner, this never touches root, and its hide tween has no
            // completion step, leaving the banner at 0.2 x scale with zero alpha.
            backRect2.transform.localScale = new Vector3(0.2f, 1f, 1f);

            if (!string.IsNullOrEmpty(id))
            {
                message2.text = LocM.inst.GetLocalizedStringRawUpper(id);
            }

            backCanvas2.alphaTo(0.5f, 1f);
            Go.to(backRect2, 0.4f, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.BounceOut).onComplete(ShowMessage2));
        }
        else
        {
            textCanvas2.alphaTo(0.3f, 0f);
            backCanvas2.alphaTo(0.5f, 0f);
            Go.to(backRect2, 0.5f, new GoTweenConfig().scale(new Vector3(0.2f, 1f, 1f), false).setEaseType(GoEaseType.BounceOut));
        }
    }

    public void Cache()
    {
        // Stores the alpha only while the background is visible, so a second Cache before Restore
        // finds alpha 0 and keeps the first stored value; for example, 0.8 is stored and the alpha
        // becomes 0.
        if (backCanvas.alpha > 0)
        {
            cachedAlpha = backCanvas.alpha;
            backCanvas.alpha = 0f;
        }
    }

    public void Restore()
    {
        // Restore does nothing when nothing was cached, and it clears the cache after use, so a
        // repeat call has no effect.
        if (cachedAlpha > 0)
        {
            backCanvas.alpha = cachedAlpha;
            cachedAlpha = 0f;
        }
    }

    // -1 = hidden
    public void SetFinger(int finger = -1)
    {
        // 0 selects the click finger, 1 the swipe, 2 the up-down swipe and 3 the right-left swipe;
        // the chosen one fades in over 0.5 s and the rest fade out over 0.25 s.
        if (finger == 0)
        {
            fingerClickCanvas.alphaTo(0.5f, 1f);
            fingerSwipeCanvas.alphaTo(0.25f, 0);
            fingerSwipeCanvasUD.alphaTo(0.25f, 0);
            fingerSwipeCanvasRL.alphaTo(0.25f, 0);
        }
        else if (finger == 1)
        {
            fingerClickCanvas.alphaTo(0.25f, 0f);
            fingerSwipeCanvas.alphaTo(0.5f, 1);
            fingerSwipeCanvasUD.alphaTo(0.25f, 0);
            fingerSwipeCanvasRL.alphaTo(0.25f, 0);
        }
        else if (finger == 2)  //UD
        {
            fingerClickCanvas.alphaTo(0.25f, 0f);
            fingerSwipeCanvas.alphaTo(0.25f, 0);
            fingerSwipeCanvasUD.alphaTo(0.5f, 1);
            fingerSwipeCanvasRL.alphaTo(0.25f, 0);
        }
        else if (finger == 3)  //RL
        {
            fingerClickCanvas.alphaTo(0.25f, 0f);
            fingerSwipeCanvas.alphaTo(0.25f, 0);
            fingerSwipeCanvasUD.alphaTo(0.25f, 0);
            fingerSwipeCanvasRL.alphaTo(0.5f, 1);
        }
        else
        {
            fingerClickCanvas.alphaTo(0.25f, 0f);
            fingerSwipeCanvas.alphaTo(0.25f, 0);
            fingerSwipeCanvasUD.alphaTo(0.25f, 0);
            fingerSwipeCanvasRL.alphaTo(0.25f, 0);
        }
    }

    void Update()
    {
        // Skipped whenever the player, the camera manager or its camera is missing, leaving the
        // pin where it was.
        if (Digger_Player.PrimaryPlayer != null && CM.inst != null && CM.inst.theCamera != null)
        {
            pos = CM.inst.theCamera.WorldToScreenPoint(Digger_Player.PrimaryPlayer._transform.position);
            pos.z = 0f;
            // Screen pixels are divided by the canvas scale to give canvas units, and x is kept; a
            // player at 900 px with scale 2 puts the pin at y 450.
            pinRect.anchoredPosition = new Vector3(pinRect.anchoredPosition.x, pos.y / UICanvasController.GetScale());
        }
    }

    void ShowMessage(AbstractGoTween tween)
    {
        textCanvas.alphaTo(0.3f, 1f);
    }

    void HideMessage(AbstractGoTween tween)
    {
        root.SetActive(false);
    }

    void ShowMessage2(AbstractGoTween tween)
    {
        textCanvas2.alphaTo(0.3f, 1f);
    }


    public GameObject root;
    public CanvasGroup blackFrame;
    public RectTransform pinRect;

    [Header("Tutorial 1")]
    public RectTransform backRect;
    public CanvasGroup backCanvas;
    public CanvasGroup textCanvas;
    public Text message;

    [Header("Tutorial 2")]
    public RectTransform backRect2;
    public CanvasGroup backCanvas2;
    public CanvasGroup textCanvas2;
    public Text message2;

    [Header("Fingers")]
    public CanvasGroup fingerClickCanvas;
    public CanvasGroup fingerSwipeCanvas;
    public CanvasGroup fingerSwipeCanvasUD;
    public CanvasGroup fingerSwipeCanvasRL;

    Vector3 pos = Vector3.zero;

    /// <summary>
    /// Zero means nothing is cached.
    /// </summary>
    float cachedAlpha = 0f;
}
