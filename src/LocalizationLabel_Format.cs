using UnityEngine;
using UnityEngine.UI;

// A text showing a string filled with arguments, or a raw text; kept so a language switch can redo it.
public class LocalizationLabel_Format : MonoBehaviour
{
	public Text targetLabel;

	string key = "";
	string[] args = new string[0];
	bool raw = false;

	public void PopulateText(string newKey, params string[] newArgs)
	{
		key = newKey;
		args = newArgs;
		raw = false;
		UpdateText();
	}

	public void PopulateText_Precision(string newKey, string value)
	{
		PopulateText(newKey, value);
	}

	public void PopulateRawText(string text)
	{
		key = text;
		raw = true;
		UpdateText();
	}

	public void UpdateText()
	{
		if (raw || string.IsNullOrEmpty(key))
			targetLabel.text = key ?? "";
		else
			targetLabel.text = args.Length > 0 ? string.Format(LocM.inst.GetLocalizedString(key), args) : LocM.inst.GetLocalizedString(key);
	}
}
