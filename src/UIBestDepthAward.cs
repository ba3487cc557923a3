/*
 * Plays a three-line award reveal on a UI canvas. Setup puts every line in its start pose: hidden,
 * pushed apart vertically, scaled to three times size and with transparent labels. ShowNow then
 * brings the lines in one after another, 0.4 s each, with a camera shake after each one.
 * Show(true) always runs Setup before the coroutine so that every reveal starts from the same
 * pose.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIBestDepthAward : MonoBehaviour
{
    public CanvasGroup canvas;
    /// <summary>
    /// Each of textRects, scaleRects and labels is indexed 0 to 2 without checks, so each array
    /// needs at least three entries.
    /// </summary>
    public RectTransform[] textRects;
    public RectTransform[] scaleRects;
    public Text[] labels;

    public void Setup()
    {
        // Reset
        canvas.alpha = 0;

        // Top and bottom lines start 200 units from the centre and ShowNow slides them in to ±45.
        // The middle line stays at 0 and only scales.
        textRects[0].anchoredPosition = new Vector2(0, 200);
        textRects[1].anchoredPosition = new Vector2(0, 0);
        textRects[2].anchoredPosition = new Vector2(0, -200);

        scaleRects[0].localScale = new Vector3(3, 3, 3);
        scaleRects[1].localScale = new Vector3(3, 3, 3);
        scaleRects[2].localScale = new Vector3(3, 3, 3);

        // Only alpha is zeroed. RGB is kept so the fade-in in ShowNow returns each label to its
        // own colour.
        labels[0].color = new Color(labels[0].color.r, labels[0].color.g, labels[0].color.b, 0);
        labels[1].color = new Color(labels[1].color.r, labels[1].color.g, labels[1].color.b, 0);
        labels[2].color = new Color(labels[2].color.r, labels[2].color.g, labels[2].color.b, 0);
    }

    public void Show(bool state)
    {
        if (state)
        {
            Setup();
            StartCoroutine(ShowNow());
        }
        else
        {
            // Hides by fading alpha to 0 over 0.5 s. Positions and scales are left as they are
            // until the next Setup.
            canvas.alphaTo(0.5f, 0);
        }
    }

    IEnumerator ShowNow()
    {
        // The group becomes visible at once, but its children are still transparent or oversized
        // from Setup, so the lines appear through the tweens below.
        canvas.alpha = 1;

        float speed = 0.4f;

        // Beat one: the top line moves from y 200 to 45 and shrinks from 3 to 1 while its label
        // fades in. The wait of the same length lets the shake land as the motion ends.
        Go.to(textRects[0], speed, new GoTweenConfig().anchoredPosition(new Vector2(0, 45)).setEaseType(GoEaseType.QuadIn));
        Go.to(scaleRects[0], speed, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.QuadIn));
        labels[0].colorTo(speed, new Color(labels[0].color.r, labels[0].color.g, labels[0].color.b, 1));
        yield return new WaitForSeconds(speed);
        CM.inst.ShakeCamera(Vector3.zero, 0.5f, 0.3f);

        // The middle line is never moved; it just shrinks into place at y 0.
        Go.to(scaleRects[1], speed, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.QuadIn));
        labels[1].colorTo(speed, new Color(labels[1].color.r, labels[1].color.g, labels[1].color.b, 1));
        yield return new WaitForSeconds(speed);
        CM.inst.ShakeCamera(Vector3.zero, 0.5f, 0.3f);

        Go.to(textRects[2], speed, new GoTweenConfig().anchoredPosition(new Vector2(0, -45)).setEaseType(GoEaseType.QuadIn));
        Go.to(scaleRects[2], speed, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.QuadIn));
        labels[2].colorTo(speed, new Color(labels[2].color.r, labels[2].color.g, labels[2].color.b, 1));
        yield return new WaitForSeconds(speed);
        CM.inst.ShakeCamera(Vector3.zero, 0.5f, 0.3f);
    }
}
