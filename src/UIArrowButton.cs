/*
 * A button in the arrow menu row that slides to a slot index and fades in or out; an index below
 * zero means hidden. The tweened show enables input only in TurnOn, after the slide finishes,
 * while every hide disables the key at once.
 */
using UnityEngine;

public class  UIArrowButton : MonoBehaviour
{
    public ArrowButtonType type;
    public CanvasGroup canvas;
    public UIKey key;
    public RectTransform rectT;
    public bool showState = false;

    /// <summary>
    /// Horizontal distance between slots, so index 2 places the button at x = 130.
    /// </summary>
    float spacer = 65f;

    public void Show(int index = 0)
    {
        if (index > -1)
        {
            Go.to(rectT, 0.25f, new GoTweenConfig().anchoredPosition(new Vector2(index * spacer, 0f)).onComplete(TurnOn));
            canvas.alphaTo(0.25f, 1f);
        }
        else
        {
            Go.to(rectT, 0.25f, new GoTweenConfig().anchoredPosition(Vector2.zero));
            canvas.SetCanvas(false, 0.25f);
            key.SetDisabled(true);
        }
    }

    /// <summary>
    /// Places the button without tweening. The shown branch only sets alpha and leaves interactable
    /// and raycast blocking as they were.
    /// </summary>
    public void ShowInstant(int index = 0)
    {
        if (index > -1)
        {
            rectT.anchoredPosition = new Vector2(index * spacer, 0f);
            canvas.alpha = 1f;
        }
        else
        {
            rectT.anchoredPosition = Vector2.zero;
            canvas.alpha = 0f;
            canvas.interactable = false;
            canvas.blocksRaycasts = false;
            key.SetDisabled(true);
        }
    }

    /// <summary>
    /// Works like Show, but the button sits 55 units higher, on a second row above its slot.
    /// </summary>
    public void ShowSpecial(int index = 0)
    {
        if (index > -1)
        {
            Go.to(rectT, 0.25f, new GoTweenConfig().anchoredPosition(new Vector2(index * spacer, 55f)).onComplete(TurnOn));
            canvas.alphaTo(0.25f, 1f);
        }
        else
        {
            Go.to(rectT, 0.25f, new GoTweenConfig().anchoredPosition(new Vector2(0f, 55f)));
            canvas.SetCanvas(false, 0.25f);
            key.SetDisabled(true);
        }
    }

    void TurnOn(AbstractGoTween tween)
    {
        key.SetDisabled(false);
        canvas.interactable = true;
        canvas.blocksRaycasts = true;
    }
}
