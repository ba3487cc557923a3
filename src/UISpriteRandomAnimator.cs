/*
 * Plays random bursts of sprite flicker on an Image using scaled time. Every 2–5 s it queues 11 to
 * 21 steps, each shown frameStepTime apart, and ends each burst on the first sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISpriteRandomAnimator : MonoBehaviour
{
	public Image _image;

	public Sprite[] lookSprites;

	public float switchTimer;

	public float waitTimer;

	private int framesToAnimate;

	private Sprite cachedSprite;

	public float frameStepTime = 0.2f;

	private void OnEnable()
	{
		_image.sprite = lookSprites[0];
		switchTimer = Time.time + Random.Range(1f, 3f);
	}

	private void OnDisable()
	{
		// Leaves the image on the first sprite if it is disabled mid-burst.
		_image.sprite = lookSprites[0];
	}

	private void Update()
	{
		if (switchTimer < Time.time)
		{
			framesToAnimate = Random.Range(11, 22);
			switchTimer = Time.time + Random.Range(2f, 5f);
		}
		if (framesToAnimate > 0 && waitTimer < Time.time)
		{
			_image.sprite = lookSprites[Random.Range(0, lookSprites.Length)];
			// At 0.2 s per step, a burst lasts from 2.2 to 4.2 s.
			framesToAnimate = Mathf.Clamp(framesToAnimate - 1, 0, 100);
			waitTimer = Time.time + frameStepTime;
			if (framesToAnimate == 0)
			{
				_image.sprite = lookSprites[0];
			}
		}
	}
}
