using System;
using UnityEngine;

// One row of the settings screen: its label key (worked out when shown), what a click does, its icon.
public class SettingsButtonConfig
{
	public Func<string> keyCallback;
	public Action clickCallback;
	public Sprite sprite;
}
