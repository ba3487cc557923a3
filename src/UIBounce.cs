/*
 * Pulses a RectTransform while isBouncing is set. Every 2 seconds it jumps to 1.6 times its
 * resting scale, then bounces back over 1 second.
 */
using UnityEngine;

public class UIBounce : MonoBehaviour
{
    public RectTransform bounceRect;
    public bool isBouncing = false;

    int lastSecondUpdate = -1;
    Vector3 defaultScale;
    Vector3 bounceScale;
    float pulseTime = 0;

    void OnEnable()
    {
        // The resting scale is read on each enable, and bouncing is switched off until someone
        // sets it again.
        defaultScale = bounceRect.localScale;
        bounceScale = defaultScale * 1.6f;
        isBouncing = false;
    }

    void Update()
    {
        if (isBouncing && gameObject.activeInHierarchy && pulseTime < Time.time)
        {
            // pulseTime starts at 0, so the first pulse fires on the first frame after isBouncing
            // becomes true.
            pulseTime = Time.time + 2;

            bounceRect.localScale = bounceScale;

            Go.to(bounceRect, 1.0f, new GoTweenConfig().scale(defaultScale).setEaseType(GoEaseType.BounceOut));
        }
    }
}
