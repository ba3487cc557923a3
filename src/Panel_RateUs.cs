/*
 * Fades a rate-us prompt in over a quarter second on focus and out over the same time on focus
 * loss, then deactivates its root. OK asks the game manager to handle the rating. Both buttons
 * hide the root at once and go back.
 */
using System.Collections;
using UnityEngine;

[DisallowMultipleComponent]
public class Panel_RateUs : UIContainer
{
    public static Panel_RateUs inst = null;

    public GameObject _root;
    public CanvasGroup _canvasGroup;

    void Awake()
    {
        inst = this;
    }

    protected override void OnGainedFocus(ContainerFocusReason reason)
    {
        base.OnGainedFocus(reason);
        _canvasGroup.alpha = 0f;
        // This stops a pending WaitAndClose, so a quick refocus is not deactivated by an earlier
        // fade-out.
        StopAllCoroutines();
        _root.SetActive(true);
        _canvasGroup.alphaTo(0.25f, 1f);
    }

    protected override void OnLostFocus(ContainerFocusReason reason)
    {
        base.OnLostFocus(reason);
        StartCoroutine(WaitAndClose(0.25f));
    }

    IEnumerator WaitAndClose(float time)
    {
        _canvasGroup.alphaTo(time, 0f);
        yield return new WaitForSeconds(time);
        _root.SetActive(false);
    }

    public void OnClicked_Ok()
    {
        GM.inst.OnClickedRateUs();
        Close(true);
    }

    public void OnClicked_Cancel()
    {
        Close(false);
    }

    void Close(bool state)
    {
        _root.SetActive(false);
        ForceGoBack();
    }
}
