/*
 * Lists missions grouped by required level. On first focus it groups MM's missions into
 * levelMissions and builds one container per level, with a widget for each mission. Later focuses
 * only refresh those objects. Each Populate then scrolls toward the first complete mission.
 * Closing fades the panel out and rebuilds the arrow menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Panel_Missions : UIContainer
{
	private void Awake()
	{
		Panel_Missions.inst = this;
		this.Show(false, false);
	}

	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);
		this.coinFlashCanvas.alpha = 0f;
		this.BuildMissionLevelDictionary();
		this.Populate();
		this._root.SetActive(true);
		this.Show(true, false);
		// The pre-game panel is hidden and the card slots moved only when the panel first opens.
		if (reason == ContainerFocusReason.Spawn)
		{
			Panel_PreGame.inst.Show(false, false, 0.3f);
			UICardSlotManager.inst.Move(true, true);
		}
	}

	protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);
		base.StartCoroutine(this.FadeAndClose(reason));
		this.coinFlashCanvas.alpha = 0f;
		UIArrowMenuController.inst.Populate(UIArrowMenuController.inst.isOpen);
	}

	/// <summary>
	/// The pre-game panel and card slots come back only when focus moves down the stack.
	/// </summary>
	private IEnumerator FadeAndClose(ContainerFocusReason reason)
	{
		this.Show(false, false);
		if (reason == ContainerFocusReason.FocusMovedDownStack)
		{
			Panel_PreGame.inst.Show(true, true, 0.3f);
			UICardSlotManager.inst.Show(true);
		}
		yield return new WaitForSeconds(0.5f);
		this._root.SetActive(false);
		yield break;
	}

	public void Show(bool state, bool instant = false)
	{
		this._mainCanvasGroup.alphaTo(0.3f, (!state) ? 0f : 1f);
		this._mainCanvasGroup.blocksRaycasts = state;
		this._mainCanvasGroup.interactable = state;
	}

	/// <summary>
	/// Builds once; later calls keep the first grouping. Missions that share a requiredLevel go
	/// into one list, in MM's order.
	/// </summary>
	private void BuildMissionLevelDictionary()
	{
		if (this.levelMissions != null)
		{
			return;
		}
		this.levelMissions = new Dictionary<int, List<MissionDetails>>();
		for (int i = 0; i < MM.inst.missions.Count; i++)
		{
			if (!this.levelMissions.ContainsKey(MM.inst.missions[i].requiredLevel))
			{
				this.levelMissions.Add(MM.inst.missions[i].requiredLevel, new List<MissionDetails>());
			}
			this.levelMissions[MM.inst.missions[i].requiredLevel].Add(MM.inst.missions[i]);
		}
	}

	/// <summary>
	/// The first call builds the layout and later calls only refresh it, so levelMissions must
	/// already be built.
	/// </summary>
	public void Populate()
	{
		if (!this.initialPopulate)
		{
			this.initialPopulate = true;
			bool stackedWidgets = false;
			UIMissionWidget widget = null;
			float totalHeight = 0f;
			using (Dictionary<int, List<MissionDetails>>.Enumerator enumerator = this.levelMissions.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					KeyValuePair<int, List<MissionDetails>> kvp = enumerator.Current;
					Vector2 position = Vector2.zero;
					if (this.containers.Count > 0)
					{
						// Each new container goes below the previous one, offset by that
						// container's rect.y and the padding.
						position = this.containers[this.containers.Count - 1]._transform.anchoredPosition + new Vector2(0f, this.containers[this.containers.Count - 1]._transform.rect.y - this.padding);
					}
					Vector2 size = Vector2.zero;
					UIMissionContainer container = UnityEngine.Object.Instantiate<UIMissionContainer>(this.containerPrefab, this.containerPrefab._transform.position, this.containerPrefab._transform.rotation, this.missionWidgetParent);
					if (container != null)
					{
						container._transform.anchoredPosition = position;
						container.gameObject.SetActive(true);
						container._transform.SetAsFirstSibling();
						this.containers.Add(container);
					}
					// Widgets start 60 units below the container's top, and each later one sits
					// below the previous widget's bottom edge plus padding.
					position = new Vector2(0f, -60f);
					for (int i = 0; i < kvp.Value.Count; i++)
					{
						widget = UnityEngine.Object.Instantiate<UIMissionWidget>(this.missionPrefab, this.missionPrefab._rootTransform.position, this.missionPrefab._rootTransform.rotation, container._transform);
						widget.Populate(MM.inst.missions[i], this);
						if (container.widgets.Count > 0)
						{
							position.y -= Mathf.Abs(container.widgets[container.widgets.Count - 1]._rootTransform.rect.min.y) + this.padding;
							stackedWidgets = true;
						}
						widget._rootTransform.anchoredPosition = position;
						widget.gameObject.SetActive(true);
						widget.Populate(kvp.Value[i], this);
						this.missionWidgets.Add(widget);
						container.widgets.Add(widget);
						size.y += widget._rootTransform.rect.height + this.padding;
					}
					// The container's height is the sum of its widget heights plus padding for
					// each, plus 60 for the header.
					container._transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y + 60f);
					totalHeight += Mathf.Abs(container._transform.rect.y);
					container.Populate(kvp.Key);
				}
			}
			// The content is resized only when some container held more than one widget.
			if (stackedWidgets)
			{
				this.missionWidgetParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, totalHeight + 80f);
			}
		}
		else
		{
			for (int j = 0; j < this.missionWidgets.Count; j++)
			{
				this.missionWidgets[j].Refresh();
			}
			for (int k = 0; k < this.containers.Count; k++)
			{
				this.containers[k].Refresh();
			}
		}
		int count = this.missionWidgets.Count;
		int firstComplete = -1;
		for (int l = 0; l < count; l++)
		{
			if (this.missionWidgets[l].CachedMissionDetails.IsComplete())
			{
				firstComplete = l;
				break;
			}
		}
		if (firstComplete != -1)
		{
			// Uses the y of the container holding the first complete widget, as a fraction of the
			// content height. ScrollRect's 1 is the top. Example: y -500 in 2000 gives 0.75, and a
			// first complete index of 2 out of 10 subtracts 0.05, giving 0.70.
			float y = ((RectTransform)this.missionWidgets[firstComplete]._rootTransform.parent).anchoredPosition.y;
			float normalizedY = y / this.missionWidgetParent.sizeDelta.y;
			this.scroller.verticalNormalizedPosition = 1f - Mathf.Abs(normalizedY);
			float offset = 0.25f * ((float)firstComplete / count);
			this.scroller.verticalNormalizedPosition -= offset;
		}
	}

	public void FlashCoinIcon()
	{
		Go.killAllTweensWithTarget(this.coinFlashIcon);
		Go.killAllTweensWithTarget(this.coinFlashCanvas);
		this.coinFlashIcon.localScale = Vector3.one;
		this.coinFlashCanvas.alpha = 1f;
		SM.inst.PlaySFX(SFXType.UI_FLASH_COIN_EARNED, default(Vector3));
		Go.to(this.coinFlashIcon, 0.25f, new GoTweenConfig().scale(new Vector3(1.6f, 1.6f, 1.6f), false));
		this.coinFlashCanvas.alphaTo(0.25f, 0f);
	}

	public static Panel_Missions inst = null;

	public GameObject _root;

	public CanvasGroup _mainCanvasGroup;

	public UIMissionWidget missionPrefab;

	public UIMissionContainer containerPrefab;

	public RectTransform missionWidgetParent;

	public RectTransform scrollRect;

	public RectTransform coinFlashIcon;

	public CanvasGroup coinFlashCanvas;

	public ScrollRect scroller;

	private List<UIMissionWidget> missionWidgets = new List<UIMissionWidget>();

	private List<UIMissionContainer> containers = new List<UIMissionContainer>();

	private Dictionary<int, List<MissionDetails>> levelMissions;

	private float padding = 20f;

	private bool initialPopulate;
}
