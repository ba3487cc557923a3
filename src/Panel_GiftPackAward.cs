/*
 * Runs the gift-pack reveal screen. OpenGift stores the pack and finish callback and starts
 * ProcessGift. ProcessGift shows each card at the centre, waits for a tap, then raises
 * currentCardCount; Update sees the change and calls RepositionCardRects to slide the revealed
 * cards into a grid. After the cards it plays the time-doubler and coin sequences, applies the
 * pack to the save data, saves, waits for a final tap, may offer to equip the set, then pops the
 * panel. OnLostFocus fades the panel out and either brings back the card slots or starts the first
 * game.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public sealed class Panel_GiftPackAward : UIContainer
{
	/// <summary>
	/// Registers the static instance and starts the panel faded out and non-interactive.
	/// </summary>
	private void Awake()
	{
		Panel_GiftPackAward.inst = this;
		this.Show(false, false);
	}

	[ContextMenu("Free Gift")]
	private void GiveFreeGift()
	{
		GiftPack giftPack = CardM.inst.GetSmallPack();
		this.OpenGift(giftPack, null);
	}

	/// <summary>
	/// A pack with coins and no cards skips the card loop and the time-doubler step, so only the
	/// coin sequence plays.
	/// </summary>
	[ContextMenu("Free Coins")]
	private void GiveFreeCoins()
	{
		GiftPack giftPack = new GiftPack();
		giftPack.bonusCoins = 25;
		this.OpenGift(giftPack, null);
	}

	/// <summary>
	/// Moves the highlight under the given slot as its first child, so it draws behind that slot's
	/// other children. A negative alpha hides it at once; any other value fades to that alpha over
	/// 0.3 s. ProcessGift passes -1 to reset, 1 to mark the card being shown and 0 to fade out
	/// after a tap.
	/// </summary>
	public void SetBackHighlight(RectTransform parent, float alpha)
	{
		if (alpha < 0f)
		{
			this.backHighlightCanvas.alpha = 0f;
			this.backHighlightRect.SetParent(parent);
			this.backHighlightRect.anchoredPosition = Vector2.zero;
			this.backHighlightRect.SetAsFirstSibling();
		}
		else
		{
			this.backHighlightRect.SetParent(parent);
			this.backHighlightRect.anchoredPosition = Vector2.zero;
			this.backHighlightRect.SetAsFirstSibling();
			this.backHighlightCanvas.alphaTo(0.3f, alpha);
		}
	}

	/// <summary>
	/// Resets the panel before a reveal. Both card counters are set to zero so Update starts with
	/// them equal and does not lay out again. The first-gift banner shows only when the save holds
	/// no cards yet.
	/// </summary>
	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);
		this.firstGiftRoot.SetActive(!GM.inst.currentSaveData.HasReceivedAnyCards());
		this.isVertical = (Screen.height > Screen.width);
		this.coinFlashCanvas.alpha = 0f;
		UICardSlotManager.inst.canvas.SetCanvas(false, 0.5f);
		this.currentCardCount = 0;
		this.cachedCardCount = 0;
		// Pushes the card area down by half the canvas height; the reveal point in ProcessGift
		// uses the same offset.
		this.cardsOffset.anchoredPosition = new Vector2(0f, -UICanvasController.GetHeight() * 0.5f);
		this.starBurstGradient.color = new Color(1f, 1f, 1f, 0.5f);
		for (int i = 0; i < this.giftCards.Length; i++)
		{
			this.giftCards[i].gameObject.SetActive(false);
		}
		for (int j = 0; j < this.cardPosRects.Length; j++)
		{
			this.cardPosRects[j].anchoredPosition = new Vector2(0f, -100f);
		}
		this.RepositionCardRects();
		this._root.SetActive(true);
		this.Show(true, false);
		Panel_PreGame.inst.Show(false, false, 0.3f);
	}

	/// <summary>
	/// Acts only when focus moved down the stack. Card slots return only if the player has cards,
	/// has more than one run and the pre-game panel is still stacked. Otherwise a first run goes
	/// straight into the game.
	/// </summary>
	protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);
		if (reason != ContainerFocusReason.FocusMovedDownStack)
		{
			return;
		}
		this.coinFlashCanvas.alpha = 0f;
		base.StartCoroutine(this.FadeAndClose());
		if (GM.inst.currentSaveData.HasReceivedAnyCards() && GM.inst.currentSaveData.NumRuns > 1 && Panel_PreGame.inst.IsInContainerStack())
		{
			UICardSlotManager.inst.canvas.SetCanvas(true, 0.5f);
			UICardSlotManager.inst.Show(true);
			return;
		}
		if (GM.inst.currentSaveData.NumRuns == 1)
		{
			Panel_PreGame.inst.OnClickedStartGame();
		}
	}

	/// <summary>
	/// ProcessGift indexes giftCards and cardPosRects by card position, so a pack may hold no more
	/// cards than either array. The pack type's integer value picks the heading key from
	/// giftPackIDs.
	/// </summary>
	public void OpenGift(GiftPack pack, Action finishedCallback = null)
	{
		this.openingPack = pack;
		this.finishedGiftCallback = finishedCallback;
		this.headingText.PopulateText(CardM.inst.giftPackIDs[(int)pack.type], new string[0]);
		base.FocusOnThis();
		base.StartCoroutine(this.ProcessGift());
	}

	/// <summary>
	/// Runs only while the root is active. It spins the star burst at spinSpeed degrees per second.
	/// It lays the cards out again when the screen turns or when ProcessGift raises
	/// currentCardCount.
	/// </summary>
	private void Update()
	{
		if (!this._root.activeSelf)
		{
			return;
		}
		this.starBurst.Rotate(Vector3.forward * Time.deltaTime * this.spinSpeed);
		bool vertical = Screen.height > Screen.width;
		if (this.isVertical != vertical || this.cachedCardCount != this.currentCardCount)
		{
			this.isVertical = vertical;
			this.cachedCardCount = this.currentCardCount;
			this.RepositionCardRects();
		}
	}

	/// <summary>
	/// Lays out the first currentCardCount slots as a grid 120 units apart, with 3 per row in
	/// portrait and 6 in landscape. The start x is -60 per extra card, clamped to -120 or -300,
	/// which centres a full row. For 3 cards in landscape: start -120, x = -120, 0, 120, and y =
	/// -150 because the count is under 4. For 8 in portrait: start -120 and rows at y -100, -290
	/// and -480. Rows sit 170 apart once the count is above 9.
	/// </summary>
	private void RepositionCardRects()
	{
		int cardsPerRow = (!this.isVertical) ? 6 : 3;
		float rowStartX = Mathf.Clamp(this.currentCardCount - 1, 0, 100) * -60f;
		if (this.isVertical)
		{
			rowStartX = Mathf.Clamp(rowStartX, -120f, 0f);
		}
		else
		{
			rowStartX = Mathf.Clamp(rowStartX, -300f, 0f);
		}
		float y = -100f;
		float rowSpacing = 190f;
		if (this.currentCardCount < 4)
		{
			y = -150f;
		}
		else if (this.currentCardCount > 9)
		{
			rowSpacing = 170f;
		}
		int column = 0;
		float x = rowStartX;
		for (int i = 0; i < this.currentCardCount; i++)
		{
			Go.to(this.cardPosRects[i], 0.3f, new GoTweenConfig().anchoredPosition(new Vector2(x, y), false).setEaseType(GoEaseType.QuadOut));
			// Each revealed card shrinks from its 1.3 reveal scale down to 0.75 in the grid.
			Go.to(this.giftCards[i].rootRect, 0.3f, new GoTweenConfig().scale(new Vector3(0.75f, 0.75f, 0.75f), false).setEaseType(GoEaseType.QuadOut));
			x += 120f;
			column++;
			if (column == cardsPerRow)
			{
				column = 0;
				x = rowStartX;
				y -= rowSpacing;
			}
		}
	}

	private IEnumerator ProcessGift()
	{
		// The reveal point sits half the canvas height down, raised by 100.
		Vector2 center = new Vector2(0f, -UICanvasController.GetHeight() * 0.5f + 100f);
		this.tapMessage.PopulateText("TAP_CONTINUE", new string[0]);
		this.doubleTimeRoot.SetActive(false);
		this.SetBackHighlight(this.cardPosRects[0], -1f);
		for (int i = 0; i < this.openingPack.cards.Count; i++)
		{
			this.tapCanvas.alpha = 0f;
			// A card counts as new when the save has no data for its unique id; the sound depends
			// on that.
			if (GM.inst.currentSaveData.GetCardData(this.openingPack.cards[i].uniqueCardId) == null)
			{
				Debug.LogWarning(string.Format("{0} is a new card!", this.openingPack.cards[i].name));
				SM.inst.PlaySFX(SFXType.UI_RECEIVEDNEWCARD, default(Vector3));
			}
			else
			{
				SM.inst.PlaySFX(SFXType.UI_RECEIVEDDUPECARD, default(Vector3));
			}
			this.giftCards[i]._transform.anchoredPosition = this.preShowPoint.anchoredPosition;
			CardData cd = this.openingPack.cards[i].CreateData();
			// Duplicate cards are shown with uses set to 1 and marked updated.
			if (GM.inst.currentSaveData.GetCardData(this.openingPack.cards[i].uniqueCardId) != null)
			{
				cd.uses = 1;
				cd.updated = true;
			}
			// An overrideDuration of -1 keeps the card's own time.
			if (this.openingPack.overrideDuration != -1f)
			{
				cd.timeRemaining = this.openingPack.overrideDuration;
			}
			this.giftCards[i].Populate(this.openingPack.cards[i], cd, false, false);
			this.giftCards[i].gameObject.SetActive(true);
			this.SetBackHighlight(this.cardPosRects[i], 1f);
			// The card slides from preShowPoint to the centre in 0.25 s, and the coroutine waits
			// that long before the scale pop.
			Go.to(this.giftCards[i].transform, 0.25f, new GoTweenConfig().anchoredPosition(center, false).setEaseType(GoEaseType.QuadOut));
			yield return new WaitForSeconds(0.25f);
			// The card snaps to 1.7 scale, then bounces to 1.3 after a 0.15 s delay.
			this.giftCards[i]._transform.localScale = new Vector3(1.7f, 1.7f, 1.7f);
			Go.to(this.giftCards[i]._transform, 0.6f, new GoTweenConfig().scale(new Vector3(1.3f, 1.3f, 1.3f), false).setEaseType(GoEaseType.BounceOut).setDelay(0.15f));
			// Old star-burst tweens are killed first so a fade still running cannot override the
			// full-alpha flash. The flash then settles back to 0.5 alpha over 1.2 s.
			Go.killAllTweensWithTarget(this.starBurstGradient);
			this.starBurstGradient.color = new Color(1f, 1f, 1f, 1f);
			yield return null;
			this.starBurstGradient.colorTo(1.2f, new Color(1f, 1f, 1f, 0.5f));
			this.tapCanvas.alphaTo(0.3f, 1f);
			// Polls each frame, because WaitForInput is true only on the frame of release.
			while (!this.WaitForInput())
			{
				yield return null;
			}
			SM.inst.PlaySFX(SFXType.UI_BUTTON_DOWN, default(Vector3));
			yield return new WaitForSeconds(0.1f);
			SM.inst.PlaySFX(SFXType.UI_BUTTON_UP, default(Vector3));
			this.SetBackHighlight(this.cardPosRects[i], 0f);
			this.tapCanvas.alpha = 0f;
			// Raising the count makes Update move this card's slot into the grid on the next
			// frame. The reveal tweens are killed so the bounce does not fight the return to local
			// origin and unit scale.
			this.currentCardCount++;
			Go.killAllTweensWithTarget(this.giftCards[i].transform);
			AnchoredPositionTweenProperty positionProperty = new AnchoredPositionTweenProperty(Vector2.zero, false);
			ScaleTweenProperty scaleProperty = new ScaleTweenProperty(Vector3.one, false);
			GoTweenConfig config = new GoTweenConfig();
			config.addTweenProperty(positionProperty);
			config.addTweenProperty(scaleProperty);
			GoTween tween = new GoTween(this.giftCards[i].transform, 0.25f, config, null);
			Go.addTween(tween);
			yield return new WaitForSeconds(0.3f);
		}
		this.SetBackHighlight(this.cardPosRects[0], -1f);
		// Runs only if the pack had cards. The doubler effect plays on every slot in giftCards,
		// 0.1 s apart.
		if (this.openingPack.cards.Count > 0 && GM.inst.currentSaveData.hasTimeDoubler)
		{
			this.tapCanvas.alpha = 0f;
			this.doubleTimeRoot.SetActive(true);
			for (int j = 0; j < this.giftCards.Length; j++)
			{
				this.giftCards[j].PlayTimeDoublerEffect();
				yield return new WaitForSeconds(0.1f);
			}
			SM.inst.PlaySFX(SFXType.UI_BUTTON_DOWN, default(Vector3));
			yield return new WaitForSeconds(0.1f);
			SM.inst.PlaySFX(SFXType.UI_BUTTON_UP, default(Vector3));
			yield return new WaitForSeconds(0.5f);
		}
		// The coin branch plays its animation before ApplyGiftPack, so the save changes only once
		// the popups are done. Both branches apply the pack with the save's time-doubler flag.
		if (this.openingPack.bonusCoins != 0)
		{
			this.coinsCanvas.alpha = 0f;
			this.tapCanvas.alpha = 0f;
			this.coinsRoot.SetActive(true);
			this.coinsText.PopulateText("PLUS_COINS", new string[]
			{
				this.openingPack.bonusCoins.ToString()
			});
			this.coinsCanvas.alphaTo(0.5f, 1f);
			SM.inst.PlaySFX(SFXType.UI_GIFT_COIN_TADA, default(Vector3));
			yield return new WaitForSeconds(0.5f);
			// This sets a static value, so it affects coin icons spawned anywhere after this
			// point.
			CoinIcon.moveDuration = 1f;
			for (int k = 0; k < 5; k++)
			{
				// Sends five coin bursts 0.15 s apart from coinSpawnRect.
				Panel_TextPopup.inst.SpamCoinsBig(this.openingPack.bonusCoins, this.coinSpawnRect.position, true);
				yield return new WaitForSeconds(0.15f);
			}
			yield return new WaitForSeconds(1f);
			this.openingPack.ApplyGiftPack(GM.inst.currentSaveData, GM.inst.currentSaveData.hasTimeDoubler);
			this.tapMessage.PopulateText("TAP_CLOSE", new string[0]);
			this.tapCanvas.alphaTo(0.5f, 1f);
			yield return new WaitForSeconds(1f);
		}
		else
		{
			this.openingPack.ApplyGiftPack(GM.inst.currentSaveData, GM.inst.currentSaveData.hasTimeDoubler);
			this.tapMessage.PopulateText("TAP_CLOSE", new string[0]);
			this.tapCanvas.alphaTo(0.3f, 1f);
		}
		// Only packs with more than one card count toward the packs-opened event.
		if (this.openingPack.cards.Count > 1)
		{
			GM.inst.currentSaveData.miscellaneousEvents.Add((int)MiscellaneousEvent.GiftPacksOpened, 1);
		}
		// Saves after ApplyGiftPack and the event count, so both are stored.
		GM.inst.SaveGame(true, true);
		if (this.firstGiftRoot.activeSelf)
		{
			this.firstGiftRoot.SetActive(false);
		}
		while (!this.WaitForInput())
		{
			yield return null;
		}
		SM.inst.PlaySFX(SFXType.UI_BUTTON_DOWN, default(Vector3));
		yield return new WaitForSeconds(0.1f);
		SM.inst.PlaySFX(SFXType.UI_BUTTON_UP, default(Vector3));
		// coinsCanvas is visible only if the coin branch ran, so only then is there a fade to wait
		// for.
		if (this.coinsCanvas.alpha > 0f)
		{
			this.coinsCanvas.alphaTo(0.3f, 0f);
			yield return new WaitForSeconds(0.5f);
			this.coinsRoot.SetActive(false);
		}
		// When the pack's card set can be equipped, the coroutine holds here until selected turns
		// true.
		if (this.openingPack.cardSet != null && this.openingPack.cardSet.CanEquip())
		{
			Panel_ConfirmPrompt.inst.DisplayPrompt("PROMPT_EQUIPSET", "OK", "LATER", this.EquipConfirmationPrompt);
			while (!this.selected)
			{
				yield return null;
			}
		}
		// The panel is popped before the callback runs, so the callback runs after OnLostFocus has
		// started the fade.
		UIContainer.ForceGoBack();
		if (this.finishedGiftCallback != null)
		{
			this.finishedGiftCallback();
		}
		yield break;
	}

	private void EquipCallback(bool state)
	{
	}

	/// <summary>
	/// True only on the frame the left mouse button, Confirm or Cancel is released.
	/// </summary>
	private bool WaitForInput()
	{
		return Input.GetMouseButtonUp(0) || SprocketInputModule.inst.interfaceBinding.Confirm.WasReleased || SprocketInputModule.inst.interfaceBinding.Cancel.WasReleased;
	}

	/// <summary>
	/// On OK, copies the pack's card ids into the loadout slot by slot, once for each loadout
	/// entry. The pack must therefore hold at least that many cards. The card slot display is then
	/// rebuilt.
	/// </summary>
	private void EquipConfirmationPrompt(bool state)
	{
		if (state)
		{
			for (int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
			{
				GM.inst.currentSaveData.currentLoadout[i] = this.openingPack.cards[i].uniqueCardId;
			}
			UICardSlotManager.inst.PopulateLoadout(true);
		}
	}

	/// <summary>
	/// The root is switched off after 0.5 s, which is longer than the 0.3 s fade, so the fade
	/// finishes first.
	/// </summary>
	private IEnumerator FadeAndClose()
	{
		this.Show(false, false);
		Panel_PreGame.inst.Show(true, true, 0.3f);
		yield return new WaitForSeconds(0.5f);
		this._root.SetActive(false);
		yield break;
	}

	/// <summary>
	/// Fades over 0.3 s, but raycasts and interaction switch at once, so a panel that is fading out
	/// stops taking input straight away.
	/// </summary>
	public void Show(bool state, bool instant = false)
	{
		this._canvas.alphaTo(0.3f, (!state) ? 0f : 1f);
		this._canvas.blocksRaycasts = state;
		this._canvas.interactable = state;
	}

	/// <summary>
	/// Restarts the flash on every call: it kills any running tweens, resets scale and alpha, then
	/// grows to 1.6 and fades out in 0.25 s.
	/// </summary>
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

	public static Panel_GiftPackAward inst = null;

	private GiftPack openingPack;

	public LocalizationLabel_Format headingText;

	/// <summary>
	/// Slot anchors, indexed the same way as giftCards.
	/// </summary>
	public RectTransform[] cardPosRects;

	public UICardSlot[] giftCards;

	public RectTransform cardsOffset;

	public RectTransform starBurst;

	public Image starBurstGradient;

	public RectTransform preShowPoint;

	public RectTransform showPoint;

	public RectTransform postShowPoint;

	public RectTransform backHighlightRect;

	public CanvasGroup backHighlightCanvas;

	public GameObject _root;

	public CanvasGroup _canvas;

	public GameObject firstGiftRoot;

	public GameObject doubleTimeRoot;

	public CanvasGroup tapCanvas;

	public LocalizationLabel_Format tapMessage;

	public GameObject coinsRoot;

	public RectTransform coinSpawnRect;

	public CanvasGroup coinsCanvas;

	public LocalizationLabel_Format coinsText;

	public RectTransform coinFlashIcon;

	public CanvasGroup coinFlashCanvas;

	/// <summary>
	/// The number of cards revealed so far; this drives the grid layout.
	/// </summary>
	private int currentCardCount;

	/// <summary>
	/// The count used at the last layout; Update compares it with currentCardCount.
	/// </summary>
	private int cachedCardCount;

	private Action finishedGiftCallback;

	private float spinSpeed = 5f;

	/// <summary>
	/// True when the screen is taller than it is wide; set on focus and kept current by Update.
	/// </summary>
	private bool isVertical = true;
}
