/*
 * Pooled UI coin that flies along a curve to the gem icon of Panel_TextPopup. Leaving the pool
 * stores the target and start time. Deploy sets the curve's start, bulge and end points. DoUpdate
 * is not a Unity message, so the coin moves only when a caller invokes it, until it arrives and
 * returns itself to the pool.
 */
using UnityEngine;

public class CoinIcon : PooledObject {
    public RectTransform _transform;
    private RectTransform target;

    private float speed = 2f, explodeSpeed = 3.5f;

    private float startTime;
    private Vector3 explosionPos = Vector3.zero;
    private Vector3 startAngle;

    public static float moveDuration = 1;

    private Vector3 homeAngle;
    private Vector3 processHomeAngle = Vector3.zero;

    private Vector3 processStartAngle;

    private Vector3 destPosition;

    private Vector3 startPos = Vector3.zero, midPos = Vector3.zero, endPos = Vector3.zero;

    private float speedMultiplier;

    public override void OnRemovedFromPool()
    {
        base.OnRemovedFromPool();

        target = Panel_TextPopup.inst.worldPositionGemIcon;

        // Unscaled time keeps the flight running even when Time.timeScale is 0.
        startTime = Time.unscaledTime;

        _transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
    }

    public void Deploy(Vector3 explosionPos, Vector3 worldSpawnPos)
    {
        if (_transform != null && CM.inst != null && CM.inst.theCamera != null)
        {
            destPosition = Panel_TextPopup.inst.worldPositionGemIcon.position;
            destPosition.y += 15 * UICanvasController.GetScale();
            
            startPos = _transform.position;
            // The bulge point is pushed 250 units away from the explosion, so coins burst outward
            // before curving home. For example, a coin at (100,0) with the explosion at (0,0)
            // gives a bulge point of (350,0).
            midPos = _transform.position + (_transform.position - explosionPos).normalized * 250;
            endPos = destPosition;

            Go.killAllTweensWithTarget(_transform);
            Go.to(_transform, 2.5f, new GoTweenConfig().scale(new Vector3(1.5f, 1.5f ,1.5f)));
        }
    }

    public void DoUpdate()
    {
        if (target == null)
        {
            return;
        }

        if (_transform != null && CM.inst != null && CM.inst.theCamera != null)
        {
            // t is the time since leaving the pool divided by moveDuration. Once t passes 0.98,
            // the coin counts as arrived.
            var t = ((Time.unscaledTime - startTime) / moveDuration);
            var pos = Bezier.GetPoint(startPos, midPos, endPos, t);

            _transform.position = pos;

            if (t > 0.98f)
            {
                Panel_TextPopup.inst.RemoveFromActiveCoins(this);
                DestroyObject();
            }
        }
    }
}
