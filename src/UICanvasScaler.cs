/*
 * Picks the CanvasScaler width/height match from the screen aspect ratio on Awake.
 */
using UnityEngine;

using UnityEngine.UI;

public class UICanvasScaler : MonoBehaviour
{
    public CanvasScaler _scaler;

    void Awake()
    {
        // For example, 1080×1920 gives 0.5625, so the match is 0.6; 1536×2048 gives 0.75, so the
        // match is 0.45.
        if ((float)Screen.width / (float)Screen.height > .7f)
        {
            _scaler.matchWidthOrHeight = 0.45f;
        }
        else
        {
            _scaler.matchWidthOrHeight = 0.6f;
        }
    }
}
