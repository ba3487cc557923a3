/*
 * Keeps a label at the on-screen height of a world object. Setup fills the text, stores the target
 * and fades the label in. Update then follows the target's projected y each frame. Toggle(false)
 * clears the target and hides the label.
 */
using UnityEngine;

public class UIBestMarker : MonoBehaviour
{
    public CanvasGroup bestCanvas;
    public RectTransform bestRect;
    public LocalizationLabel_Format bestLabel;
    public Transform bestTarget;

    Vector3 pos;

    public void Setup(Transform target, string text, string key)
    {
        // A null target leaves the marker untouched, with no text change and no activation.
        if (target != null)
        {
            bestLabel.PopulateText(key, new string[] { text });

            bestTarget = target;
            gameObject.SetActive(true);
            bestCanvas.alphaTo(0.5f, 1);
        }
    }

    public void Toggle(bool state)
    {
        // Passing true changes nothing here; Setup is what shows the marker.
        if (state)
        {
        }
        else
        {
            bestTarget = null;
            bestCanvas.alpha = 0;
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (bestTarget != null && CM.inst != null && CM.inst.theCamera != null)
        {
            pos = CM.inst.theCamera.WorldToScreenPoint(bestTarget.position);
            pos.z = 0;

            // The screen-pixel y is divided by the canvas scale to turn it into canvas units, and
            // x is kept. For example, a screen y of 900 at scale 1.5 gives an anchored y of 600.
            bestRect.anchoredPosition = new Vector3(bestRect.anchoredPosition.x, pos.y/UICanvasController.GetScale());
        }
    }
}
