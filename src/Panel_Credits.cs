/*
 * Fades the credits panel in when it gains focus. On losing focus it fades out, then deactivates
 * the root half a second later. The buttons open external web pages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the players credits
/// </summary>
public class Panel_Credits : UIContainer
{
    public static Panel_Credits inst = null;

    public GameObject _root;
    public CanvasGroup _mainCanvasGroup;

    void Awake()
    {
        inst = this;
        Show(false);
    }

    protected override void OnGainedFocus(ContainerFocusReason reason)
    {
        base.OnGainedFocus(reason);

        // Cancels a pending FadeAndClose, so refocusing quickly doesn't get the root switched off.
        StopAllCoroutines();
        _root.SetActive(true);
        Show(true);
    }

    protected override void OnLostFocus(ContainerFocusReason reason)
    {
        base.OnLostFocus(reason);

        StartCoroutine(FadeAndClose());
    }

    public void OnClicked_WWW()
    {
        Application.OpenURL("http://sollerio.com");
    }

    public void OnClicked_Twitter()
    {
        Application.OpenURL("http://twitter.com/sollerio");
    }

    IEnumerator FadeAndClose()
    {
        Show(false);

        // Waits in scaled time, so it stalls while Time.timeScale is zero.
        yield return new WaitForSeconds(0.5f);

        _root.SetActive(false);
    }

    public void Show(bool state, bool instant = false)
    {
        _mainCanvasGroup.SetCanvasAll(state, 0.5f);
    }
}
