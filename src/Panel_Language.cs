/*
 * Shows the language picker. Choosing a language switches localisation through LocM and disables
 * the button for the language now active. Focus changes fade the panel in, or fade it out and then
 * deactivate it.
 */
using System.Collections;
using UnityEngine;

public class Panel_Language : UIContainer
{
	private void Awake()
	{
		Panel_Language.inst = this;
		this.Show(false, false);
	}

	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);
		this.SetButton();
		this._root.SetActive(true);
		this.Show(true, false);
	}

	protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);
		base.StartCoroutine(this.FadeAndClose());
	}

	private IEnumerator FadeAndClose()
	{
		this.Show(false, false);
		yield return new WaitForSeconds(0.5f);
		this._root.SetActive(false);
		yield break;
	}

	public void Show(bool state, bool instant = false)
	{
		this._mainCanvasGroup.SetCanvasAll(state, 0.5f);
	}

	/// <summary>
	/// A button is disabled when its GameObject name contains the current language code in upper
	/// case, so button names must include that code.
	/// </summary>
	private void SetButton()
	{
		string languageCode = Language.CurrentLanguage().ToString().ToUpper();
		for (int i = 0; i < this.languageButtons.Length; i++)
		{
			this.languageButtons[i].SetDisabled(this.languageButtons[i].gameObject.name.Contains(languageCode));
		}
	}

	/// <summary>
	/// Lets UI events that pass an int pick a language; the int is cast to LanguageCode.
	/// </summary>
	public void SetLanguageInt(int code)
	{
		this.SetLanguage((LanguageCode)code);
	}

	public void SetLanguage(LanguageCode code)
	{
		LocM.inst.SwitchLanguage(code);
		this.SetButton();
	}

	public static Panel_Language inst = null;

	public GameObject _root;

	public CanvasGroup _mainCanvasGroup;

	public UIKey[] languageButtons;
}
