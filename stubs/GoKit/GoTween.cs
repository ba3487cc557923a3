// Stand-in for the GoKit tween library (headless): AbstractGoTween, GoTween (delay, time scale, easing, onComplete once) and GoTweenChain.
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractGoTween
{
	public int id;
	public GoTweenState state { get; protected set; }
	public float timeScale = 1f;
	public GoUpdateType updateType = Go.defaultUpdateType;
	protected System.Action<AbstractGoTween> onCompleteHandler;

	internal abstract bool update(float deltaTime); // true when finished (complete, or its target was destroyed)
	internal abstract bool hasTarget(object target);
	internal void finish() { if (state == GoTweenState.Complete) onCompleteHandler?.Invoke(this); }

	public void play() { state = GoTweenState.Running; Go.addTween(this); }
	public void pause() => state = GoTweenState.Paused;
	public void destroy() { state = GoTweenState.Destroyed; Go.removeTween(this); }
}

public class GoTween : AbstractGoTween
{
	public object target { get; private set; }
	public float duration, delay;
	public GoEaseType easeType;
	readonly List<AbstractTweenProperty> properties;
	float elapsed;
	bool started;

	public GoTween(object target, float duration, GoTweenConfig config, System.Action<AbstractGoTween> onComplete = null)
	{
		this.target = target; this.duration = duration;
		// No iteration count or loop type is read from the config, so every tween here plays once.
		// GoKit's tweens can also repeat and loop.
		id = config.id; delay = config.delay; timeScale = config.timeScale; easeType = config.easeType; updateType = config.propertyUpdateType;
		properties = config.tweenProperties;
		onCompleteHandler = onComplete ?? config.onCompleteHandler;
	}

	internal override bool hasTarget(object t) => ReferenceEquals(target, t);

	internal override bool update(float deltaTime)
	{
		if (target is UnityEngine.Object o && o == null) { state = GoTweenState.Destroyed; return true; }
		elapsed += deltaTime * timeScale;
		if (elapsed < delay) return false;
		if (!started) { started = true; foreach (var p in properties) p.init(target); }
		float t = duration > 0f ? System.Math.Min(1f, (elapsed - delay) / duration) : 1f;
		float e = t >= 1f ? 1f : Go.ease(easeType, t);
		foreach (var p in properties) p.tick(e);
		if (t < 1f) return false;
		state = GoTweenState.Complete;
		return true;
	}
}

public class GoTweenChain : AbstractGoTween
{
	readonly List<AbstractGoTween> items = new List<AbstractGoTween>();
	int index;

	public GoTweenChain() { state = GoTweenState.Paused; }

	public GoTweenChain append(AbstractGoTween tween) { items.Add(tween); return this; }

	internal override bool hasTarget(object t) => items.Exists(i => i.hasTarget(t));

	internal override bool update(float deltaTime)
	{
		for (; index < items.Count; index++, deltaTime = 0f)
		{
			if (!items[index].update(deltaTime * timeScale)) return false;
			items[index].finish();
		}
		state = GoTweenState.Complete;
		return true;
	}
}
