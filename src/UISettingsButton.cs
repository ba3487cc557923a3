/*
 * Binds a button to a SettingsButtonConfig. The label comes from keyCallback, the icon shows only
 * when a sprite is set, and a click runs clickCallback and then refreshes the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettingsButton : MonoBehaviour
{
	public RectTransform _transform;

	public LocalizationLabel_Format text;

	public Image icon;

	private SettingsButtonConfig config;

	public void Populate(SettingsButtonConfig c)
	{
		config = c;
		text.PopulateText(config.keyCallback());
		icon.enabled = config.sprite != null;
		icon.overrideSprite = config.sprite;
	}

	public void OnClicked()
	{
		if (config.clickCallback != null)
		{
			config.clickCallback();
		}
		text.PopulateText(config.keyCallback());
	}
}
