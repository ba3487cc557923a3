/*
 * Counts a coin label up toward the saved coin total, starting from the value given to Setup. It
 * also keeps a linked rect offset to the left by the label's preferred width.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UICurrentCoinDisplayAnimate : MonoBehaviour
{
	public Text coinLabel;

	public RectTransform coinRect;

	public int currentCoins;

	public bool animate;

	private float nextTimeSkip;

	public void Setup(int val)
	{
		currentCoins = val;
		animate = true;
	}

	private void Update()
	{
		if (GM.inst.currentSaveData != null && coinLabel.text != null && animate)
		{
			// Steps are limited to one per quarter second of unscaled time, so the count-up keeps
			// running when the time scale is zero.
			if (!(nextTimeSkip > Time.unscaledTime))
			{
				if (currentCoins < GM.inst.currentSaveData.coins)
				{
					// Jumps by 10 while more than 10 short, then by 1. From 0 toward 25 it goes
					// 10, 20, 21 and so on up to 25.
					if (currentCoins < GM.inst.currentSaveData.coins - 10)
					{
						currentCoins += 10;
					}
					else
					{
						currentCoins++;
					}
					coinLabel.text = currentCoins.ToString();
					nextTimeSkip = Time.unscaledTime + 0.25f;
				}
				if (coinRect != null)
				{
					float width = coinLabel.preferredWidth;
					float pos = -(width * 1f);
					coinRect.anchoredPosition = new Vector2(pos, 0f);
				}
				// Animation ends only on an exact match, because a count above the saved total is
				// never lowered.
				if (currentCoins == GM.inst.currentSaveData.coins)
				{
					animate = false;
				}
			}
		}
	}

	private void Reset()
	{
		if (coinLabel == null)
		{
			coinLabel = GetComponent<Text>();
		}
	}
}
