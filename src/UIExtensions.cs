/*
 * Both tween helpers first kill every tween on the target. A zero or negative duration sets the
 * value at once and returns null; any other duration starts a Go tween and returns it. SetCanvas
 * fades the alpha but switches interaction and raycasts immediately, and SetCanvasAll does the
 * same.
 */
using UnityEngine;
using UnityEngine.UI;

// The project's tween helpers on UI parts; a new fade replaces the one running on the same part.
public static class UIExtensions
{
	public static GoTween alphaTo(this CanvasGroup self, float duration, float alpha)
	{
		Go.killAllTweensWithTarget(self);
		if (duration <= 0f)
		{
			self.alpha = alpha;
			return null;
		}
		return Go.to(self, duration, new GoTweenConfig().floatProp("alpha", alpha));
	}

	public static GoTween colorTo(this Graphic self, float duration, Color color)
	{
		Go.killAllTweensWithTarget(self);
		if (duration <= 0f)
		{
			self.color = color;
			return null;
		}
		return Go.to(self, duration, new GoTweenConfig().colorProp("color", color));
	}

	public static void SetCanvas(this CanvasGroup self, bool active, float time = 0f)
	{
		self.alphaTo(time, active ? 1f : 0f);
		self.interactable = active;
		self.blocksRaycasts = active;
	}

	public static void SetCanvasAll(this CanvasGroup self, bool state, float time = 0f)
	{
		self.SetCanvas(state, time);
	}
}
