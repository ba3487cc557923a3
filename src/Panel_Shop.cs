/*
 * Drives the shop panel on the UIContainer stack. Gaining focus stamps the view time and picks a
 * view: the featured set if forced, the top on the first visit, else the last view. It then lays
 * out the widgets, scrolls there and fades in over the pre-game panel. Losing focus fades out,
 * restores the pre-game panel only when popped, and deactivates the root after half a second
 * unless the shop is on top again.
 */
using System.Collections;
using UnityEngine;

public class Panel_Shop : UIContainer
{
	public static Panel_Shop inst = null;

	public GameObject _root;
	public CanvasGroup _mainCanvasGroup;
	public RectTransform content;
	public UIShopWidget[] widgets;
	public UIShopWidget featuredWidget;
	public float spacing = 10f;

	// 0 = top of the shop, 1 = the featured cards and set
	public int lastView = 0;
	public bool firstView = true;
	public bool forceCardsetView = false;

	void Awake()
	{
		inst = this;
		Show(false);
	}

	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);
		GM.inst.currentSaveData.SetLastShopViewTime(GM.inst.GetNowTime());
		if (forceCardsetView)
			lastView = 1;
		else if (firstView)
			lastView = 0;
		forceCardsetView = false;
		firstView = false;
		_root.SetActive(true);
		Populate();
		// View 1 shifts the content by the featured widget's offset so that widget sits at the
		// top; Populate must run first so that offset is current.
		content.anchoredPosition = new Vector2(0f, lastView == 1 ? -featuredWidget._rectTransform.anchoredPosition.y : 0f);
		Show(true);
		Panel_PreGame.inst.Show(false, false, 0.3f);
		UICardSlotManager.inst.Move(true, true);
	}

	protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);
		StartCoroutine(FadeAndClose(reason));
	}

	IEnumerator FadeAndClose(ContainerFocusReason reason)
	{
		Show(false);
		if (reason == ContainerFocusReason.FocusMovedDownStack)
		{
			Panel_PreGame.inst.Show(true, true, 0.3f);
			UICardSlotManager.inst.Show(true);
		}
		yield return new WaitForSeconds(0.5f);
		if (!selected)
			_root.SetActive(false);
	}

	public void Show(bool state)
	{
		// alphaTo takes the duration first, so this is a 0.3 s fade, while raycasts and
		// interaction switch at once.
		_mainCanvasGroup.alphaTo(0.3f, state ? 1f : 0f);
		_mainCanvasGroup.blocksRaycasts = state;
		_mainCanvasGroup.interactable = state;
	}

	// Lays the widgets that want showing out from the top down.
	public void Populate()
	{
		float y = 0f;
		for (int i = 0; i < widgets.Length; i++)
		{
			bool show = widgets[i].ShouldShowWidget();
			widgets[i].root.SetActive(show);
			if (!show)
				continue;
			widgets[i].Populate();
			widgets[i]._rectTransform.anchoredPosition = new Vector2(0f, -y);
			// Example: heights 200 and 300 with spacing 10 place the widgets at 0 and -210 and end
			// with y = 520, which becomes the content height including one trailing gap.
			y += widgets[i]._rectTransform.rect.height + spacing;
		}
		content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, y);
	}
}
