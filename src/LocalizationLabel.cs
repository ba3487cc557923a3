using UnityEngine;
using UnityEngine.UI;

// A text showing the string of stringID in the current language.
public class LocalizationLabel : MonoBehaviour
{
	public string stringID;
	public Text targetLabel;

	void OnEnable()
	{
		UpdateText();
	}

	public void UpdateText()
	{
		targetLabel.text = string.IsNullOrEmpty(stringID) ? "" : LocM.inst.GetLocalizedString(stringID);
	}
}
