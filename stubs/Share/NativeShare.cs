// Stand-in for the native share sheet plug-in (headless): records what the game hands it.
using System.Collections.Generic;
using UnityEngine;

public static class NativeShare
{
	public static readonly List<(string text, Texture[] images)> shared = new List<(string, Texture[])>();

#pragma warning disable CA2255
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void Hook() { EngineLoop.onReset += shared.Clear; }

	public static void Share(string text, params Texture[] images)
	{
		shared.Add((text, images));
		Debug.Log("share: " + text + " (" + images.Length + " image(s))");
	}
}
