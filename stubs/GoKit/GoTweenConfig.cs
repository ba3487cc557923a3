// Stand-in for the GoKit tween library (headless): GoTweenConfig, the tween properties (position, scale, euler angles, anchoredPosition, shake, float/colour by member name) and the Transform extensions.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unlike GoKit's GoTweenConfig, this has no iteration or loop settings and no paused start, and
/// its only callback is the one for completion.
/// </summary>
public class GoTweenConfig
{
	internal readonly List<AbstractTweenProperty> tweenProperties = new List<AbstractTweenProperty>();
	public int id;
	public float delay;
	public float timeScale = 1f;
	public GoEaseType easeType = Go.defaultEaseType;
	public GoUpdateType propertyUpdateType = Go.defaultUpdateType;
	public Action<AbstractGoTween> onCompleteHandler;

	public GoTweenConfig addTweenProperty(AbstractTweenProperty property) { tweenProperties.Add(property); return this; }
	public GoTweenConfig position(Vector3 endValue, bool isRelative = false) => addTweenProperty(new PositionTweenProperty(endValue, isRelative));
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) => addTweenProperty(new PositionTweenProperty(endValue, isRelative, true));
	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) => addTweenProperty(new ScaleTweenProperty(endValue, isRelative));
	public GoTweenConfig scale(float endValue, bool isRelative = false) => scale(new Vector3(endValue, endValue, endValue), isRelative);
	public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false) => addTweenProperty(new EulerAnglesTweenProperty(endValue, isRelative));
	public GoTweenConfig localEulerAngles(Vector3 endValue, bool isRelative = false) => addTweenProperty(new EulerAnglesTweenProperty(endValue, isRelative, true));
	public GoTweenConfig anchoredPosition(Vector2 endValue, bool isLocal = false) => addTweenProperty(new AnchoredPositionTweenProperty(endValue, isLocal));
	public GoTweenConfig shake(Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false) => addTweenProperty(new ShakeTweenProperty(shakeMagnitude, shakeType, frameMod, useLocalProperties));
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) => addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative));
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) => addTweenProperty(new ColorTweenProperty(propertyName, endValue, isRelative));
	public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public GoTweenConfig setTimeScale(float timeScale) { this.timeScale = timeScale; return this; }
	public GoTweenConfig setUpdateType(GoUpdateType updateType) { propertyUpdateType = updateType; return this; }
	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { onCompleteHandler = onComplete; return this; }
}

public abstract class AbstractTweenProperty
{
	public abstract void init(object target);  // reads the start value when the tween starts (after its delay)
	public abstract void tick(float easedTime); // 1 = exactly the end value
}

// Tweens one value from its start to the end (or start + end when relative), overshooting with the ease.
public abstract class ValueTweenProperty<T> : AbstractTweenProperty
{
	readonly T end;
	readonly bool isRelative;
	readonly Func<T, T, T> add;
	readonly Func<T, T, float, T> lerp;
	Func<T> get;
	Action<T> set;
	T from, to;

	protected ValueTweenProperty(T end, bool isRelative, Func<T, T, T> add, Func<T, T, float, T> lerp) { this.end = end; this.isRelative = isRelative; this.add = add; this.lerp = lerp; }
	protected abstract (Func<T>, Action<T>) bind(object target);
	public override void init(object target) { (get, set) = bind(target); from = get(); to = isRelative ? add(from, end) : end; }
	public override void tick(float e) => set(e == 1f ? to : lerp(from, to, e));

	protected static (Func<T>, Action<T>) member(object target, string name)
	{
		var p = target.GetType().GetProperty(name);
		if (p != null) return (() => (T)p.GetValue(target), v => p.SetValue(target, v));
		var f = target.GetType().GetField(name);
		return (() => (T)f.GetValue(target), v => f.SetValue(target, v));
	}
}

public abstract class Vector3TweenProperty : ValueTweenProperty<Vector3>
{
	protected Vector3TweenProperty(Vector3 end, bool isRelative) : base(end, isRelative, (a, b) => a + b, (a, b, e) => a + (b - a) * e) { }
}

public class PositionTweenProperty : Vector3TweenProperty
{
	readonly bool local;
	public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) : base(endValue, isRelative) { local = useLocalPosition; }
	protected override (Func<Vector3>, Action<Vector3>) bind(object target)
	{
		var t = (Transform)target;
		return local ? (() => t.localPosition, v => t.localPosition = v) : (() => t.position, v => t.position = v);
	}
}

public class ScaleTweenProperty : Vector3TweenProperty
{
	public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) : base(endValue, isRelative) { }
	protected override (Func<Vector3>, Action<Vector3>) bind(object target) { var t = (Transform)target; return (() => t.localScale, v => t.localScale = v); }
}

public class EulerAnglesTweenProperty : Vector3TweenProperty
{
	readonly bool local;
	public EulerAnglesTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalEulers = false) : base(endValue, isRelative) { local = useLocalEulers; }
	protected override (Func<Vector3>, Action<Vector3>) bind(object target)
	{
		var t = (Transform)target;
		return local ? (() => t.localEulerAngles, v => t.localEulerAngles = v) : (() => t.eulerAngles, v => t.eulerAngles = v);
	}
}

public class AnchoredPositionTweenProperty : ValueTweenProperty<Vector2>
{
	public AnchoredPositionTweenProperty(Vector2 endValue, bool isRelative = false) : base(endValue, isRelative, (a, b) => a + b, (a, b, e) => a + (b - a) * e) { }
	protected override (Func<Vector2>, Action<Vector2>) bind(object target) { var t = (RectTransform)target; return (() => t.anchoredPosition, v => t.anchoredPosition = v); }
}

public class FloatTweenProperty : ValueTweenProperty<float>
{
	readonly string name;
	public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(endValue, isRelative, (a, b) => a + b, (a, b, e) => a + (b - a) * e) { name = propertyName; }
	protected override (Func<float>, Action<float>) bind(object target) => member(target, name);
}

public class ColorTweenProperty : ValueTweenProperty<Color>
{
	readonly string name;
	public ColorTweenProperty(string propertyName, Color endValue, bool isRelative = false) : base(endValue, isRelative, (a, b) => a + b, (a, b, e) => a + (b - a) * e) { name = propertyName; }
	protected override (Func<Color>, Action<Color>) bind(object target) => member(target, name);
}

// Random offsets around the start that shrink to nothing, ending exactly at the start.
public class ShakeTweenProperty : AbstractTweenProperty
{
	readonly Vector3 magnitude;
	readonly GoShakeType type;
	readonly int frameMod;
	readonly bool local;
	int frame;
	Transform t;
	Vector3 pos, scale, euler;

	public ShakeTweenProperty(Vector3 shakeMagnitude, GoShakeType shakeType, int frameMod = 1, bool useLocalProperties = false) { magnitude = shakeMagnitude; type = shakeType; this.frameMod = frameMod; local = useLocalProperties; }

	public override void init(object target)
	{
		t = (Transform)target;
		pos = local ? t.localPosition : t.position;
		scale = t.localScale;
		euler = local ? t.localEulerAngles : t.eulerAngles;
	}

	public override void tick(float e)
	{
		if (e < 1f && frameMod > 1 && ++frame % frameMod != 0) return;
		if ((type & GoShakeType.Position) != 0) { var v = pos + offset(1f - e); if (local) t.localPosition = v; else t.position = v; }
		if ((type & GoShakeType.Scale) != 0) t.localScale = scale + offset(1f - e);
		if ((type & GoShakeType.Eulers) != 0) { var v = euler + offset(1f - e); if (local) t.localEulerAngles = v; else t.eulerAngles = v; }
	}

	Vector3 offset(float falloff) => falloff <= 0f ? Vector3.zero : new Vector3(UnityEngine.Random.Range(-magnitude.x, magnitude.x), UnityEngine.Random.Range(-magnitude.y, magnitude.y), UnityEngine.Random.Range(-magnitude.z, magnitude.z)) * falloff;
}

public static class GoKitTweenExtensions
{
	public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) => Go.to(self, duration, new GoTweenConfig().position(endValue, isRelative));
	public static GoTween localPositionTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) => Go.to(self, duration, new GoTweenConfig().localPosition(endValue, isRelative));
	public static GoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative = false) => Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	public static GoTween scaleTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false) => Go.to(self, duration, new GoTweenConfig().scale(endValue, isRelative));
	public static GoTween shake(this Transform self, float duration, Vector3 shakeMagnitude, GoShakeType shakeType = GoShakeType.Position, int frameMod = 1, bool useLocalProperties = false) => Go.to(self, duration, new GoTweenConfig().shake(shakeMagnitude, shakeType, frameMod, useLocalProperties));
}
