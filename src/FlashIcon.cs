/*
 * Pooled flash effect. Each time it leaves the pool it resets to full alpha, small scale and a
 * random tilt, then grows while fading, and returns itself when the scale tween ends.
 */
using UnityEngine;

public class FlashIcon : PooledObject {
	public RectTransform _transform;

	public CanvasGroup visual;

	public override void OnRemovedFromPool()
	{
		base.OnRemovedFromPool();

		visual.alpha = 1;
		_transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		_transform.eulerAngles = new Vector3(0, 0, Random.Range(0, 340));

		Go.to(_transform, 0.65f, new GoTweenConfig().scale(new Vector3(1.7f, 1.7f ,1.7f)).onComplete(Remove));
		visual.alphaTo(0.65f, 0);
	}

	void Remove(AbstractGoTween tween)
	{
		DestroyObject();
	}
}
