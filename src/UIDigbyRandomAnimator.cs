/*
 * Drives a random idle face on an Image using unscaled time. After each 1–3 second look, every due
 * Update either starts a double blink, shows a single blink, or swaps to a random look sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDigbyRandomAnimator : MonoBehaviour
{
	public Image _image;

	public Sprite[] lookSprites;

	public Sprite blinkSprite;

	public float switchTimer;

	public float waitTimer;

	private bool blinking;

	private bool dblBlinking;

	private int blinkCount;

	private Sprite cachedSprite;

	private void OnEnable()
	{
		_image.sprite = lookSprites[0];
		switchTimer = Time.unscaledTime + Random.Range(1f, 3f);
	}

	private void Update()
	{
		// Acts only when both the look timer and the short blink-step timer have passed.
		if (!(switchTimer < Time.unscaledTime) || !(waitTimer < Time.unscaledTime))
		{
			return;
		}
		int roll = Random.Range(0, 100);
		// A roll of 81–99 (19 in 100) starts a double blink. It shows the blink sprite, restores
		// the cached sprite, then blinks again over the next two due updates.
		if (!dblBlinking && roll > 80)
		{
			dblBlinking = true;
			blinkCount = 0;
			cachedSprite = _image.sprite;
			_image.sprite = blinkSprite;
			waitTimer = Time.unscaledTime + 0.05f;
			return;
		}
		if (dblBlinking)
		{
			if (blinkCount == 0)
			{
				_image.sprite = cachedSprite;
				waitTimer = Time.unscaledTime + 0.05f;
				blinkCount = 1;
			}
			else if (blinkCount == 1)
			{
				_image.sprite = blinkSprite;
				waitTimer = Time.unscaledTime + 0.1f;
				blinkCount = 0;
				dblBlinking = false;
			}
			return;
		}
		// Otherwise a roll above 50 shows one 0.1 s blink. While blinking is set, the next update
		// that does not start a double blink picks a new look and resets the 1–3 s timer.
		if (!blinking && roll > 50)
		{
			blinking = true;
			_image.sprite = blinkSprite;
			waitTimer = Time.unscaledTime + 0.1f;
			return;
		}
		blinking = false;
		// The integer Random.Range excludes its maximum, so the index always stays within
		// lookSprites.
		_image.sprite = lookSprites[Random.Range(0, lookSprites.Length)];
		switchTimer = Time.unscaledTime + Random.Range(1f, 3f);
	}
}
