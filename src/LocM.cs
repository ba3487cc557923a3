/*
 * A singleton that loads the string table for the saved language and answers lookups. Switching
 * language saves the choice, reloads the table from disk and makes every loaded label redraw, so
 * visible texts update at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using TinyJSON;

// Strings per language from Data/Strings_<code>.json; a key with no string shows the key.
public class LocM : MonoBehaviour
{
	public static LocM inst = null;

	Dictionary<string, string> strings = new Dictionary<string, string>();

	void Awake()
	{
		inst = this;
		int language = GM.inst.currentSaveData.opt_language;
		// A negative saved value means no choice yet and selects EN. Otherwise the int is cast
		// straight to a LanguageCode.
		Language.SwitchLanguage(language < 0 ? LanguageCode.EN : (LanguageCode)language);
		LoadStrings();
	}

	void LoadStrings()
	{
		string path = Path.Combine(AppContext.BaseDirectory, "Data", "Strings_" + Language.CurrentLanguage() + ".json");
		strings = File.Exists(path) ? JSON.Load(File.ReadAllText(path)).Make<Dictionary<string, string>>() : new Dictionary<string, string>();
	}

	public void SwitchLanguage(LanguageCode code)
	{
		Language.SwitchLanguage(code);
		GM.inst.currentSaveData.opt_language = (int)code;
		LoadStrings();
		foreach (LocalizationLabel label in FindObjectsOfType<LocalizationLabel>())
			label.UpdateText();
		foreach (LocalizationLabel_Format label in FindObjectsOfType<LocalizationLabel_Format>())
			label.UpdateText();
	}

	public string GetLocalizedString(string key)
	{
		string value;
		return strings.TryGetValue(key, out value) ? value : key;
	}

	public string GetLocalizedStringRawUpper(string key)
	{
		return GetLocalizedString(key).ToUpper();
	}
}
