/*
 * Static helpers that report screen size and scale in canvas units. They lazily cache the
 * RectTransform of the object named "Canvas" and log its scale once.
 */
using UnityEngine;

public class UICanvasController : MonoBehaviour
{
    public static RectTransform canvasRect = null;
    public static bool hasPrintedScale = false;

    public static float GetWidth()
    {
        if (canvasRect == null)
            canvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();

        // Both width and height divide by the x scale only. For example, a 1080 px wide screen at
        // scale 2 gives a width of 540.
        return (float)Screen.width / canvasRect.localScale.x;
    }

    public static float GetHeight()
    {
        if (canvasRect == null)
            canvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();

        return (float)Screen.height / canvasRect.localScale.x;
    }

    public static float GetScale()
    {
        if (canvasRect == null)
            canvasRect = GameObject.Find("Canvas").GetComponent<RectTransform>();

        if (!hasPrintedScale)
        {
            hasPrintedScale = true;
            Debug.LogWarning("*** SCALE: " + canvasRect.localScale.x);
        }

        return canvasRect.localScale.x;
    }
}
