/*
 * Static read-only passthroughs to Unity's scaled and unscaled Time values.
 */
using UnityEngine;

public static class GameTime
{
	public static float multiplier = 1f;

	public static float time => Time.time;
	public static float deltaTime => Time.deltaTime;
	public static float unscaledTime => Time.unscaledTime;
	public static float unscaledDeltaTime => Time.unscaledDeltaTime;
}
