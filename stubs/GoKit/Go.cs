// Stand-in for the GoKit tween library (headless): Go (to, addTween, removeTween, killAllTweensWithTarget), the per-frame runner, enums and easing formulas.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GoEaseType { Linear, QuadIn, QuadOut, SinusIn, SinusOut, SinusoidalInOut, ExpoOut, ElasticOut, BackOut, BounceOut, BounceInOut }
[System.Flags] public enum GoShakeType { Position = 1, Scale = 2, Eulers = 4 }
/// <summary>
/// GoKit also has LateUpdate and FixedUpdate update types. Here tick runs only from the runner's
/// Update, choosing between the scaled and the unscaled delta.
/// </summary>
public enum GoUpdateType { Update, TimeScaleIndependentUpdate }
public enum GoTweenState { Running, Paused, Complete, Destroyed }

public static class Go
{
	public static GoEaseType defaultEaseType = GoEaseType.Linear;
	public static GoUpdateType defaultUpdateType = GoUpdateType.Update;
	static readonly List<AbstractGoTween> tweens = new List<AbstractGoTween>();
	static GoRunner runner;

	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		var tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		if (runner == null) runner = new GameObject("Go").AddComponent<GoRunner>();
		if (!tweens.Contains(tween)) tweens.Add(tween);
	}

	public static bool removeTween(AbstractGoTween tween) => tweens.Remove(tween);

	public static void killAllTweensWithTarget(object target)
	{
		foreach (var t in tweens.ToArray()) if (t.hasTarget(target)) t.destroy();
	}

	// Advances every running tween; finished ones leave the list before their onComplete fires.
	internal static void tick()
	{
		foreach (var t in tweens.ToArray())
		{
			if (t.state != GoTweenState.Running) continue;
			if (!t.update(t.updateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime)) continue;
			tweens.Remove(t);
			t.finish();
		}
	}

	internal class GoRunner : MonoBehaviour
	{
		void Update() => tick();
		// EngineLoop.Reset destroys every object: forget the runner and its tweens; the next tween makes a new one.
		void OnDestroy() { if (ReferenceEquals(runner, this)) { runner = null; tweens.Clear(); } }
	}

	internal static float ease(GoEaseType type, float t)
	{
		const float pi = MathF.PI;
		switch (type)
		{
			case GoEaseType.QuadIn: return t * t;
			case GoEaseType.QuadOut: return -t * (t - 2f);
			case GoEaseType.SinusIn: return 1f - MathF.Cos(t * pi / 2f);
			case GoEaseType.SinusOut: return MathF.Sin(t * pi / 2f);
			case GoEaseType.SinusoidalInOut: return -0.5f * (MathF.Cos(pi * t) - 1f);
			case GoEaseType.ExpoOut: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
			case GoEaseType.ElasticOut: return t <= 0f || t >= 1f ? t : MathF.Pow(2f, -10f * t) * MathF.Sin((t - 0.075f) * 2f * pi / 0.3f) + 1f;
			case GoEaseType.BackOut: t -= 1f; return t * t * (2.70158f * t + 1.70158f) + 1f;
			case GoEaseType.BounceOut: return bounce(t);
			case GoEaseType.BounceInOut: return t < 0.5f ? (1f - bounce(1f - 2f * t)) * 0.5f : bounce(2f * t - 1f) * 0.5f + 0.5f;
			default: return t;
		}
	}

	static float bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
	}
}
