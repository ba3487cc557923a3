/*
 * Runs the card loadout panel: sliding it between positions, laying out slots small or large,
 * raising a selected slot, unequipping a card, and playing the sequences for using the loadout and
 * for depleted cards. Disolve starts DiscardCardsNow, which walks CardM.inst.discardedCards and
 * may pause on a recharge offer until an OnClicked_Upsell handler clears waitingForUpsell; a
 * successful RechargeCard sets didRechardCard, which the coroutine reads for that card. Use starts
 * UseNow, which flies active slots out and re-parents them later. Selection is shared by
 * OnClickedCard, HighlightSlot, RemoveCardFromSlot and ResetCard through activeSlot, cachedSlot
 * and slotCard.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICardSlotManager : MonoBehaviour
{
	#region Variables
	/// <summary>
	/// Assigned in Awake, so a second instance would replace the first as the one other code
	/// reaches.
	/// </summary>
	public static UICardSlotManager inst;

	public RectTransform	rect;
	public CanvasGroup		canvas, canvasTopLoadout, canvasAbilityHeading;
	/// <summary>
	/// These arrays run parallel to slots and cardSlotsRect: entry i in each belongs to loadout
	/// slot i, so each needs at least slots.Count entries for the loops below.
	/// </summary>
	public RectTransform[] 	emptyRects;
	public GameObject[]		emptySlots;
	public GameObject[]		removeButtons;
	public RectTransform[] 	cardSlotsRect;
	/// <summary>
	/// HighlightSlot fades a glow's alpha to 1 when its slot is raised and back to 0 when it is
	/// lowered.
	/// </summary>
	public UnityEngine.UI.Image[] glowSlots;

	[Header("Discard Cards")]
	public GameObject       cardsButton;
	public GameObject       expiredCardsHeading;
	public RectTransform    discardRoot;
	public CanvasGroup      canvasUpsell;
	public Text 			rechargeCostLabel;
	public UIKey 			rechargeCoinsKey;
	public UIKey       		rechargeAdKey;
	public LocalizationLabel_Format rechardAdKeyLabel;
    public Text             rechardTimerUI;
	public RectTransform 	timeRect;
	public GameObject 		coinDisplayRoot;
	public RectTransform    flyoutRect;

	/// <summary>
	/// Set true when the ad button is pressed and false after a coin purchase; it is only read for
	/// the "How" analytics field.
	/// </summary>
	private bool rechargeAd = false;
    /// <summary>
    /// True from Disolve until DiscardCardsNow has finished and slid the panel back.
    /// </summary>
    public bool isDiscarding = false;
	/// <summary>
	/// DiscardCardsNow yields every frame while this is true; only the three upsell handlers clear
	/// it.
	/// </summary>
	private bool waitingForUpsell = false;
	/// <summary>
	/// Set by RechargeCard and consumed per discarded card, deciding whether the card dissolves or
	/// returns to its slot.
	/// </summary>
	private bool didRechardCard = false;
	/// <summary>
	/// The card currently on offer; null outside an offer, which makes the coin handler and
	/// RechargeCard do nothing.
	/// </summary>
	private Card currentDiscardCard;
	/// <summary>
	/// Guards Use so a second press cannot start UseNow while one is running.
	/// </summary>
	public bool cardUseInProcess = false;

	/// <summary>
	/// The UICardSlot last clicked; RemoveCardFromSlot requires it to be non-null.
	/// </summary>
	private UICardSlot slotCard;
	public List<UICardSlot> slots = new List<UICardSlot>();
	
	/// <summary>
	/// Makes Show(true) call Panel_CardInventory.inst.Start() only on its first call.
	/// </summary>
	private bool 			firstPosition = true;
	/// <summary>
	/// Loadout index of the offered card, -1 otherwise; RechargeCard writes the card's id back into
	/// currentLoadout at this index.
	/// </summary>
	private int currentDiscardSlot = -1;
	#endregion

	#region Init
	/// <summary>
	/// Starts hidden at the origin; slots stay hidden on the first run (NumRuns not above 1), and
	/// UseNow turns them on for that run.
	/// </summary>
	void Awake()
	{
		inst = this; 

		canvas.alpha = 0;
        rect.anchoredPosition = Vector2.zero;
        expiredCardsHeading.SetActive(false);

		for (int i = 0; i < slots.Count; i++)
			slots[i]._transform.gameObject.SetActive(GM.inst.currentSaveData.NumRuns > 1);
	}

	// Start is called before the first frame update
	void Start()
	{
        rect.anchoredPosition = Vector2.zero;
    }
	#endregion

	#region Init
	/// <summary>
	/// Showing repopulates the loadout at small size, slides rect to y -175 and fades both canvases
	/// in; hiding slides rect back to y 0 and fades out only the main canvas. Input follows the
	/// shown state.
	/// </summary>
	public void Show(bool state)
	{
		if (state)
		{
			if (firstPosition)
			{
				firstPosition = false;
				Panel_CardInventory.inst.Start();
			}
			
            PopulateLoadout(true);
			SetSlotSize(true);
			cardsButton.SetActive(true);

			// Clearing rect's running tweens first keeps an unfinished slide from continuing
			// against this one.
			Go.killAllTweensWithTarget(rect);
			Go.to(rect, 0.6f, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, -175f), false).setEaseType(GoEaseType.QuadOut));
			canvas.alphaTo(0.6f, 1f);
			canvasTopLoadout.alphaTo(0.6f, 1f);
		}
		else
		{
			Go.killAllTweensWithTarget(rect);
			Go.to(rect, 0.4f, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, 0), false).setEaseType(GoEaseType.QuadOut));
			canvas.alphaTo(0.4f, 0f);
		}

		SetCanvasInteration(state);
	}

	/// <summary>
	/// Lays out the depleted-card view: slots spread 110 apart at scale 0.6, placeholders shown
	/// where the loadout is empty, headings swapped, and input disabled until DiscardCardsNow
	/// re-enables it at its end.
	/// </summary>
	public void Disolve()
	{
		SetCanvasInteration(false);

		for (int i = 0; i < emptyRects.Length; i++)
        {
			emptyRects[i].localScale = new Vector3(0.6f, 0.6f, 0.6f);

			if (GM.inst.currentSaveData.GetLoadoutCard(i) == null)
				emptySlots[i].SetActive(true);
            else
                emptySlots[i].SetActive(false);

            // Restores alpha so a slot faded earlier by UseNow or a removal is visible again for
            // the sequence.
            slots[i].mainCanvas.alpha = 1f;
		}

		expiredCardsHeading.SetActive(true);
		canvasAbilityHeading.alpha = 0f;

        float t = 0.6f;
		isDiscarding = true;
		
		canvasTopLoadout.alpha = 0f;
		// Moves rect down by half the canvas height, so a height of 1600 targets y -800.
		Go.to(rect, 			t, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, -(UICanvasController.GetHeight() * 0.5f)), false).setEaseType(GoEaseType.QuadOut));
		canvas.alphaTo(t, 1f);
		Go.to(cardSlotsRect[0], t, 		new GoTweenConfig().anchoredPosition(new Vector2(-110f, 0f), false).setEaseType(GoEaseType.QuadOut));
		Go.to(cardSlotsRect[1], t, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, 0f), false).setEaseType(GoEaseType.QuadOut));
		Go.to(cardSlotsRect[2], t, 		new GoTweenConfig().anchoredPosition(new Vector2(110f, 0f), false).setEaseType(GoEaseType.QuadOut));

		Go.to(emptyRects[0], t, 	new GoTweenConfig().anchoredPosition(new Vector2(-110f, 0f), false).setEaseType(GoEaseType.QuadOut));
		Go.to(emptyRects[1], t, 	new GoTweenConfig().anchoredPosition(new Vector2(0f, 0f), false).setEaseType(GoEaseType.QuadOut));
		Go.to(emptyRects[2], t, 	new GoTweenConfig().anchoredPosition(new Vector2(110f, 0f), false).setEaseType(GoEaseType.QuadOut));

        StartCoroutine(DiscardCardsNow());
	}
	
	public void SetCanvasInteration(bool state)
	{
		canvas.interactable = state;
		canvas.blocksRaycasts = state;
	}
	
	/// <summary>
	/// For each discarded card, in slot order: detach its slot, flash it, maybe offer a recharge,
	/// then either dissolve it and reattach later or recharge it and reattach at once. Afterwards
	/// the discarded list is cleared and the panel returns to y -175 with input on.
	/// </summary>
	IEnumerator DiscardCardsNow()
	{
        Card mostUsed = null;
        // An offer is only considered after more than 7 games, once the CardRecharge ad timer has
        // elapsed and the depleted-cards tutorial has been seen. A pass that shows the tutorial
        // therefore never offers a recharge.
        if (GM.inst.currentSaveData.gamesPlayed > 7 && GM.inst.currentSaveData.IsAdTimeElapsed(AdTimerType.CardRecharge, GM.inst.GetNowTime()) && GM.inst.currentSaveData.seenDepletedCardsTutorial)
        {
            List<Card> mostUsed_Temp = CardM.inst.GetMostUsedCards(5);
            for (int i = 0; i < mostUsed_Temp.Count; i++)
            {
                // Keeps the highest-rarity card that is also in discardedCards; the strict
                // comparison keeps the earlier card on ties.
                if (mostUsed_Temp[i] != null && CardM.inst.discardedCards.Find(p => p != null && p.uniqueCardId == mostUsed_Temp[i].uniqueCardId) != null)
                {
                    if (mostUsed == null || mostUsed.cardRarity < mostUsed_Temp[i].cardRarity)
                    {
                        mostUsed = mostUsed_Temp[i];
                    }
                }
            }
            mostUsed_Temp.Clear();
            mostUsed_Temp = null;
        }

        if (!GM.inst.currentSaveData.seenDepletedCardsTutorial)
        {
            Panel_Tutorial.inst.Populate("TUTORIAL_03", DismissedDepletedCardsTutorial, 5f, -120f, false, -125f);
            // DismissedDepletedCardsTutorial sets this flag, which releases the wait.
            while (!GM.inst.currentSaveData.seenDepletedCardsTutorial)
                yield return null;
        }


        yield return new WaitForSeconds(0.8f);
		
		Card theCard = null;
		UICardSlot theSlot = null;
		// Discarded card i is shown in slot i, so the discarded list is expected to line up with
		// the loadout slots.
		for (int i = 0; i < CardM.inst.discardedCards.Count; i++)
		{
			theCard = CardM.inst.discardedCards[i];
			theSlot = slots[i];
			
			if (theCard != null && theSlot != null)
			{
				emptySlots[i].SetActive(true);

                // Detatch
                Transform chachedParent = theSlot._transform.parent;
                // Parent and position are cached so the slot can be returned exactly; SetParent
                // with true keeps its world position while it sits under discardRoot.
                Vector2 cachedPos = theSlot._transform.anchoredPosition;
                theSlot._transform.SetParent(discardRoot, true);

    			theSlot.PopulateDisolve(theCard, true, false);
    			bool flash = false;
    			// Seven steps of 0.2 s give 1.4 s of flashing, with the flash state alternating
    			// from false.
    			int counter = 7;
                float timer = 0.2f;

                if (mostUsed != null && mostUsed.uniqueCardId == theCard.uniqueCardId)
                {
                    int cost = GetRechargeCost(theCard);

                    // The offer only opens if the player can pay in coins or an ad is available.
                    if (cost <= GM.inst.currentSaveData.coins || AdManager.inst.IsAdAvailable)
                    {
                        waitingForUpsell    = true;
                        didRechardCard      = false;
                        currentDiscardCard  = mostUsed;
                        currentDiscardSlot  = i;

                        rechargeCostLabel.text          = cost.ToString();
                        // The coin button is disabled when coins fall short; with vipPass the ad
                        // button is always enabled, otherwise only when an ad is available.
                        rechargeCoinsKey.SetDisabled(cost > GM.inst.currentSaveData.coins);

                        if (GM.inst.currentSaveData.vipPass)
                        {
                            rechardAdKeyLabel.PopulateText("IAP_VIP");
                            rechargeAdKey.SetDisabled(false);
                        }
                        else
                        {
                            rechardAdKeyLabel.PopulateText("WATCHAD");
							rechargeAdKey.SetDisabled(!AdManager.inst.IsAdAvailable);
						}

                        // cardTime is divided by 60, so 300 shows "5m" and 90 shows "1.5m".
                        rechardTimerUI.text = string.Format("{0}m", mostUsed.cardTime / 60f);
                        timeRect.anchoredPosition = new Vector2(cardSlotsRect[i].anchoredPosition.x, timeRect.anchoredPosition.y);

                        ShowUpsell(true);
                    }
                }

                // fullPlay marks that the plain depleted sound played; the follow-up dissolve or
                // recharge sound plays only after an offer.
                bool fullPlay = false;
                if (waitingForUpsell)
                    SM.inst.PlaySFX(SFXType.UI_CARD_DEPLETED_REVIVE);
                else
                {
                    SM.inst.PlaySFX(SFXType.UI_CARD_DEPLETED);
                    fullPlay = true;
                }

                while (counter > 0)
				{
					slots[i].FlashTime(flash);
					yield return new WaitForSeconds(timer);
					flash = !flash;
					counter--;
				}

                while (waitingForUpsell)
                    yield return null;

                // Without a recharge the counter resets, so the next coin price returns to the
                // base cost.
                if (!didRechardCard)
                {
                    GM.inst.currentSaveData.GetCardData(theCard).timesRechargedSinceDepleted = 0;
                    Debug.LogWarning("Zero out times recharged on " + theCard.cardName);
                }

                currentDiscardCard = null;
                currentDiscardSlot = -1;

                if (!didRechardCard)
                {
                    // Fades the slot to 0 over 1 s; the reattach waits 1.2 s, after the fade has
                    // finished.
                    slots[i].mainCanvas.alphaTo(1f, 0);

                    // Reattatch after some time
                    StartCoroutine(ReAttatch_Discarded_Card(slots[i]._transform, chachedParent, cachedPos));

                    if (!fullPlay)
                        SM.inst.PlaySFX(SFXType.UI_CARD_DEPLETED_DISSOLVE);
                }
                else
                {
                    // Reattatch now
                    theSlot._transform.SetParent(chachedParent, true);
                    // A recharged card goes back at once; didRechardCard is cleared so the next
                    // card starts unrecharged.
                    theSlot._transform.anchoredPosition = cachedPos;
                    
                    didRechardCard = false;
                    theSlot.RechargeCard();

                    if (theSlot.cachedCard != null)
                    {
                        // Records which card was recharged and whether by ad or coins.
                        string key = "Card_Recharge";
                        Dictionary<string, object> dictionary = new Dictionary<string, object>();
                        dictionary.Add("Card", theSlot.cachedCard.analyticName);
                        dictionary.Add("Card Family", theSlot.cachedCard.cardFamily.ToString());
                        dictionary.Add("Card Rarity", theSlot.cachedCard.cardRarity.ToString());
                        dictionary.Add("How", rechargeAd ? "AD" : "COINS");
                        UnityEngine.Analytics.Analytics.CustomEvent(key, dictionary);
                    }


                    if (!fullPlay)
                        SM.inst.PlaySFX(SFXType.UI_CARD_DEPLETED_RECHARGE);
                }
			}
		}

		// Runs only after every discarded card was handled, since the loop reads this list by
		// index.
		CardM.inst.ClearDiscardedCards();

		yield return new WaitForSeconds(1f);

		// hide discarded card table
		isDiscarding = false;
		expiredCardsHeading.SetActive(false);

		Go.to(rect, 			0.6f, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, -175f), false).setEaseType(GoEaseType.QuadOut));
		canvas.alphaTo(0.6f, 1f);
		canvasTopLoadout.alphaTo(0.6f, 1f);
		SetCanvasInteration(true);
	}

	/// <summary>
	/// Base price by rarity from the current shop inventory, 75 for other rarities, multiplied by
	/// one plus timesRechargedSinceDepleted: a base of 100 recharged twice since depletion costs
	/// 100 + 2 × 100 = 300.
	/// </summary>
	int GetRechargeCost(Card c)
	{
		int cost = 75;
		if (c.cardRarity == CardRarity.Common)
			cost = GM.inst.currentShopInventory.rCommonCar;
		else if (c.cardRarity == CardRarity.Rare)
			cost = GM.inst.currentShopInventory.rRareCar;
		else if (c.cardRarity == CardRarity.Epic)
			cost = GM.inst.currentShopInventory.rEpicCar;

		cost += GM.inst.currentSaveData.GetCardData(c).timesRechargedSinceDepleted * cost;
		return cost;
	}

	/// <summary>
	/// Adds the card's cardTime to its remaining time, puts it back in the loadout slot, refreshes
	/// the slot and saves. A coin recharge raises the next coin price; an ad recharge resets it.
	/// </summary>
	void RechargeCard(RechargeReason reason)
	{
		if (currentDiscardCard != null)
		{
            CardData c = GM.inst.currentSaveData.GetCardData(currentDiscardCard);
            c.timeRemaining += currentDiscardCard.cardTime;
            if (reason == RechargeReason.PaidCoins)
                c.timesRechargedSinceDepleted += 1;
            else if (reason == RechargeReason.WatchedAd)
                c.timesRechargedSinceDepleted = 0;
            c.timesRechargedTotal += 1;
            c.updated = true;
            GM.inst.currentSaveData.currentLoadout[currentDiscardSlot] = currentDiscardCard.uniqueCardId;

            slots[currentDiscardSlot].PopulateDisolve(currentDiscardCard, true, false);
            didRechardCard = true;
            GM.inst.SaveGame(true);
		}
	}

	private enum RechargeReason
	{
		PaidCoins 	= 0,
		WatchedAd 	= 1,
	}


	public void ShowUpsell(bool state)
	{
		// Toggles the offer canvas together with the coin display.
		canvasUpsell.SetCanvasAll(state);
		coinDisplayRoot.SetActive(state);
	}

	/// <summary>
	/// The offer stays open until the ad callback runs.
	/// </summary>
	public void OnClicked_Upsell_Ad()
	{
		AdManager.inst.PlayVideoAd(AdTimerType.CardRecharge, OnClicked_Upsell_Ad_Complete);
		rechargeAd = true;
	}

    /// <summary>
    /// An unfinished ad still closes the offer, so the coroutine resumes with the card not
    /// recharged.
    /// </summary>
    public void OnClicked_Upsell_Ad_Complete(bool complete)
    {
        if (complete)
        {
            RechargeCard(RechargeReason.WatchedAd);
        }

        waitingForUpsell = false;
        ShowUpsell(false);
    }

    /// <summary>
    /// Without a card on offer the button only closes the offer; otherwise coins are deducted
    /// before the recharge.
    /// </summary>
    public void OnClicked_Upsell_Coins()
	{
		if (currentDiscardCard != null)
		{
			int cost = GetRechargeCost(currentDiscardCard);
			GM.inst.currentSaveData.DeductCoins(cost);
			RechargeCard(RechargeReason.PaidCoins);
		}

		waitingForUpsell = false;
        ShowUpsell(false);
        rechargeAd = false;
	}

	/// <summary>
	/// Closing without recharging lets DiscardCardsNow dissolve the card.
	/// </summary>
	public void OnClicked_Upsell_Cancel()
	{
		waitingForUpsell = false;
		ShowUpsell(false);
	}

    /// <summary>
    /// Besides setting the flag that DiscardCardsNow waits on, clears the container stack and
    /// focuses the pre-game panel.
    /// </summary>
    void DismissedDepletedCardsTutorial()
    {
        GM.inst.currentSaveData.seenDepletedCardsTutorial = true;
        UIContainer.ClearContainerStack();
        Panel_PreGame.inst.FocusOnThis();
    }

    /// <summary>
    /// Returns a dissolved slot to its cached parent and position after 1.2 s.
    /// </summary>
    IEnumerator ReAttatch_Discarded_Card(RectTransform card, Transform p, Vector2 pos)
    {
        yield return new WaitForSeconds(1.2f);
        card.SetParent(p, true);
        card.anchoredPosition = pos;
    }


	public void Use()
	{
        if (!cardUseInProcess)
            StartCoroutine(UseNow());
    }
	
	/// <summary>
	/// Slides the loadout to y -190 and shrinks slots, then flies each active slot out one after
	/// another, hides the panel and, after 1 s, returns the slots to their own cardSlotsRect at
	/// scale 0.6 and alpha 1.
	/// </summary>
	IEnumerator UseNow()
	{
		SetCanvasInteration(false);
        cardUseInProcess = true;
        // hide stuff
        canvasTopLoadout.alphaTo(0.6f, 0f);
		Go.to(rect, 			0.6f, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, -190f), false).setEaseType(GoEaseType.QuadOut));
        SetSlotSize(false);
		yield return new WaitForSeconds(0.6f);

        // On the first run the slots were hidden in Awake, so they are filled and turned on here.
        if (GM.inst.currentSaveData.NumRuns == 1)
            PopulateLoadout(false);

        float c = 0;
		float t = 0.2f;
        
		for (int i = 0; i < slots.Count; i++)
		{
            if (GM.inst.currentSaveData.NumRuns == 1)
                slots[i]._transform.gameObject.SetActive(true);

            if (slots[i]._transform.gameObject.activeSelf)
			{
                SM.inst.PlaySFX(SFXType.UI_APPLY_CARD);
                // Detatch
                slots[i]._transform.SetParent(flyoutRect, true);
                Go.to(slots[i]._transform, 0.6f, new GoTweenConfig().anchoredPosition(new Vector2(0, 70f), false).setEaseType(GoEaseType.ExpoOut));
				yield return new WaitForSeconds(0.2f);
                slots[i].mainCanvas.alphaTo(0.4f, 0f);
                slots[i].SetSize(true);
                
				// c counts flown slots; the extra 0.4 s pause follows only the first two, so a
				// third slot adds none.
				c++;

				if (c < 3)
				{
					t = 0.4f;
					while (t > 0)
					{
						yield return null;
						t -= Time.deltaTime;
					}
				}
			}
		}

		// Snapping to -175 first makes the hide slide start from a known position.
		rect.anchoredPosition = new Vector2(0f, -175f);
		Show(false);
        cardUseInProcess = false;

        if (c > 0)
		{
            t = 1f;
            while (t > 0)
            {
                yield return null;
                t -= Time.deltaTime;
            }

            for (int i = 0; i < slots.Count; i++)
            {
                if (slots[i]._transform.parent == flyoutRect)
                {
                    slots[i]._transform.SetParent(cardSlotsRect[i], true);
                }

                slots[i]._transform.anchoredPosition = new Vector2(0, 0f);
                slots[i].rootRect.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                slots[i].mainCanvas.alpha = 1f;
            }
        }
        yield return null;
	}
	
	

	/// <summary>
	/// Sets the same end states as Move without animation: y 45 with the ability heading, or y -175
	/// with the top loadout and cards button.
	/// </summary>
	public void Move_Instant(bool state)
	{
		if (state)
		{
			rect.anchoredPosition = new Vector2(0f, 45f);
            cardsButton.SetActive(false);
            canvasTopLoadout.alpha = 0f;
			canvasAbilityHeading.alpha = 1f;
        }
		else
		{
			rect.anchoredPosition = new Vector2(0f, -175f);
            cardsButton.SetActive(true);
            canvasTopLoadout.alpha = 1;
            canvasAbilityHeading.alpha = 0f;
        }
	}

    /// <summary>
    /// Slides up to y 45 or down to y -175 over 0.33 s; ignoreSecondHeading leaves the ability
    /// heading's alpha alone when raising.
    /// </summary>
    public void Move(bool state, bool ignoreSecondHeading = false)
    {
		SM.inst.PlaySFX(SFXType.UI_SLIDE_DECK_IN);
		if (state) 
		{
			Go.to(rect, 			0.33f, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, 45f), false).setEaseType(GoEaseType.QuadOut));
            cardsButton.SetActive(false);
            canvasTopLoadout.alphaTo(0.33f, 0f);
            if(!ignoreSecondHeading)
                 canvasAbilityHeading.alphaTo(0.33f, 1f);
        }
        else 
		{
			Go.to(rect, 			0.33f, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, -175f), false).setEaseType(GoEaseType.QuadOut));
            cardsButton.SetActive(true);
            canvasTopLoadout.alphaTo(0.33f, 1f);
			canvasAbilityHeading.alphaTo(0.33f, 0f);
        }
    }

	/// <summary>
	/// Same as Move with the ability heading always faded.
	/// </summary>
	public void MoveForced(bool state)
	{
		SM.inst.PlaySFX(SFXType.UI_SLIDE_DECK_IN);
		if (state) 
		{
			Go.to(rect, 			0.33f, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, 45f), false).setEaseType(GoEaseType.QuadOut));
            cardsButton.SetActive(false);
            canvasTopLoadout.alphaTo(0.33f, 0f);
            canvasAbilityHeading.alphaTo(0.33f, 1f);
        }
        else 
		{
			Go.to(rect, 			0.33f, 		new GoTweenConfig().anchoredPosition(new Vector2(0f, -175f), false).setEaseType(GoEaseType.QuadOut));
            cardsButton.SetActive(true);
            canvasTopLoadout.alphaTo(0.33f, 1f);
			canvasAbilityHeading.alphaTo(0.33f, 0f);
        }
	}
	

	/// <summary>
	/// Fills each slot from the save's loadout; an empty entry shows its placeholder and hides the
	/// slot root. Remove buttons are hidden.
	/// </summary>
	public void PopulateLoadout(bool isSmall = false)
	{
        bool unLocked = IsSetEquipped();
		for (int i = 0; i < slots.Count; i++)
		{
            removeButtons[i].SetActive(false);
			CardData c = GM.inst.currentSaveData.GetLoadoutCardData(i);
			
			if (c == null)
			{
				emptySlots[i].SetActive(true);
				slots[i].root.SetActive(false);
			}
			else
			{
				emptySlots[i].SetActive(false);
				slots[i].root.SetActive(true);
				slots[i].Populate(c.GetCard(), c, isSmall);
                
			}
		}
	}
    /// <summary>
    /// True if any available card set reports itself equipped.
    /// </summary>
    bool IsSetEquipped()
    {
        for (int i = 0; i < CardM.inst.availableCardSets.Count; i++)
        {
            var set = CardM.inst.availableCardSets[i];
            if (set.IsEquipped())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Pops the slot to 1.4 and settles back to 1 after 0.1 s; its running tweens are cleared first
    /// so repeated calls restart.
    /// </summary>
    public void BounceSlot(int slotID)
    {
        RectTransform t = slots[slotID]._transform;
        Go.killAllTweensWithTarget(t);
        t.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        Go.to(t, 0.6f, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.BounceOut).setDelay(0.1f));
    }

    /// <summary>
    /// Small layout uses spacing 75 with placeholder scale 0.6, large uses 155 at scale 1; the
    /// positions cover indices 0 to 2 only.
    /// </summary>
    public void SetSlotSize(bool isSmall)
	{
        float t = 0.5f;
		for (int i = 0; i < slots.Count; i++)
        {
            slots[i].SetSize(isSmall);
			Go.to(emptyRects[i], t, new GoTweenConfig().scale(isSmall ? new Vector3(0.6f, 0.6f, 0.6f) : Vector3.one, false).setEaseType(GoEaseType.QuadOut));
		}

        if (isSmall)
        {
            Go.to(cardSlotsRect[0], t, new GoTweenConfig().anchoredPosition(new Vector2(-75f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(cardSlotsRect[1], t, new GoTweenConfig().anchoredPosition(new Vector2(0f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(cardSlotsRect[2], t, new GoTweenConfig().anchoredPosition(new Vector2(75f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(emptyRects[0], t, new GoTweenConfig().anchoredPosition(new Vector2(-75f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(emptyRects[1], t, new GoTweenConfig().anchoredPosition(new Vector2(0f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(emptyRects[2], t, new GoTweenConfig().anchoredPosition(new Vector2(75f, 0f), false).setEaseType(GoEaseType.QuadOut));
        }
        else
        {
            Go.to(cardSlotsRect[0], t, new GoTweenConfig().anchoredPosition(new Vector2(-155f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(cardSlotsRect[1], t, new GoTweenConfig().anchoredPosition(new Vector2(0f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(cardSlotsRect[2], t, new GoTweenConfig().anchoredPosition(new Vector2(155f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(emptyRects[0], t, new GoTweenConfig().anchoredPosition(new Vector2(-155f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(emptyRects[1], t, new GoTweenConfig().anchoredPosition(new Vector2(0f, 0f), false).setEaseType(GoEaseType.QuadOut));
            Go.to(emptyRects[2], t, new GoTweenConfig().anchoredPosition(new Vector2(155f, 0f), false).setEaseType(GoEaseType.QuadOut));
        }
    }

    /// <summary>
    /// Index of the currently raised slot, -1 when none.
    /// </summary>
    int cachedSlot = -1;
    /// <summary>
    /// Lowers the previously raised slot to y 0, fading its glow out and hiding its remove button,
    /// then raises the new slot to posY with its glow faded in. Passing the raised slot lowers it
    /// without raising it again; -1 lowers it and clears cachedSlot.
    /// </summary>
    public void HighlightSlot(int slot, float posY = 25f)
    {
        if (cachedSlot > -1)
        {
            Go.killAllTweensWithTarget(cardSlotsRect[cachedSlot]);
            Go.to(cardSlotsRect[cachedSlot], 0.2f, new GoTweenConfig().anchoredPosition(new Vector2(cardSlotsRect[cachedSlot].anchoredPosition.x, 0), false).setEaseType(GoEaseType.QuadOut));
            Go.killAllTweensWithTarget(emptyRects[cachedSlot]);
            Go.to(emptyRects[cachedSlot], 0.2f, new GoTweenConfig().anchoredPosition(new Vector2(emptyRects[cachedSlot].anchoredPosition.x, 0), false).setEaseType(GoEaseType.QuadOut));
            Go.killAllTweensWithTarget(glowSlots[cachedSlot]);
            glowSlots[cachedSlot].colorTo(0.2f, new Color(glowSlots[cachedSlot].color.r, glowSlots[cachedSlot].color.g, glowSlots[cachedSlot].color.b, 0));


            if (removeButtons[cachedSlot].activeSelf)
                removeButtons[cachedSlot].SetActive(false);
        }

        if (cachedSlot != slot)
        {
            cachedSlot = slot;

            if (slot > -1)
            {
                Go.killAllTweensWithTarget(cardSlotsRect[slot]);
                Go.to(cardSlotsRect[slot], 0.2f, new GoTweenConfig().anchoredPosition(new Vector2(cardSlotsRect[cachedSlot].anchoredPosition.x, posY), false).setEaseType(GoEaseType.QuadOut));
                Go.killAllTweensWithTarget(emptyRects[slot]);
                Go.to(emptyRects[slot], 0.2f, new GoTweenConfig().anchoredPosition(new Vector2(emptyRects[cachedSlot].anchoredPosition.x, posY), false).setEaseType(GoEaseType.QuadOut));
                Go.killAllTweensWithTarget(glowSlots[slot]);
                glowSlots[slot].colorTo(0.2f, new Color(glowSlots[cachedSlot].color.r, glowSlots[cachedSlot].color.g, glowSlots[cachedSlot].color.b, 1));
            }
        }
    }

    /// <summary>
    /// Index of the selected slot, -1 when none.
    /// </summary>
    public int activeSlot = -1;

	/// <summary>
	/// Clicking a new slot lowers the old one and raises the new one to 55 with its remove button
	/// shown; clicking the selected slot again lowers it and clears the selection.
	/// </summary>
	public void OnClickedCard(int slotID, UICardSlot c)
	{
        if (slotID != activeSlot)
        {
            if (activeSlot < 0)
            {
            }
            else
            {
                HighlightSlot(activeSlot, 25f);
                removeButtons[activeSlot].SetActive(false);
            }
            activeSlot = slotID;
            if (activeSlot > -1)
            {
                HighlightSlot(activeSlot, 55f);
                removeButtons[activeSlot].SetActive(true);
                
                if (c != null)
                   slotCard = c;
            }
        }
        else
        {
            // bounce back to zero state
            HighlightSlot(-1, 25f);
            if(activeSlot > -1)
                removeButtons[activeSlot].SetActive(false);
            activeSlot = -1;
            slotCard = null;
        }
    }
	
	/// <summary>
	/// Turns off the outline on the inventory card currently equipped in that slot.
	/// </summary>
	public void ReplaceCardInSlot(int slotID)
	{
        UICardSlot tempSlot = Panel_CardInventory.inst.FindCardInDeck(GM.inst.currentSaveData.currentLoadout[slotID]);
        if (tempSlot != null)
        {
            tempSlot.glowOutline.SetActive(false);
        }
	}

    /// <summary>
    /// Empties the loadout entry, blocks input for 0.5 s of unscaled time, flies the slot upward
    /// while fading it, clears the inventory card's glow and timer, and refreshes the inventory.
    /// </summary>
    public void RemoveCardFromSlot()
    {
        if (activeSlot > -1 && slotCard != null)
        {
            SprocketInputModule.realTimeBlocker = Time.unscaledTime + 0.5f;
            GM.inst.currentSaveData.currentLoadout[activeSlot] = -1;
            emptySlots[activeSlot].SetActive(true);

            HighlightSlot(-1, 25f);


            slots[activeSlot].mainCanvas.alphaTo(0.3f, 0f);
            Go.to(slots[activeSlot]._transform, 0.4f, new GoTweenConfig().anchoredPosition(new Vector2(0f, 250f), true).setEaseType(GoEaseType.QuadIn).onComplete(ResetCard));

            UICardSlot temp = Panel_CardInventory.inst.FindCardInDeck(slots[activeSlot].cachedCard.uniqueCardId);
            if (temp != null)
            {
                temp.SetGlowAndTimer(false);
            }

            Panel_CardInventory.inst.Populate(-1);
            SM.inst.PlaySFX(SFXType.UI_UNEQUIP_CARD);
        }
    }

    /// <summary>
    /// Runs when the removal flight ends and relies on activeSlot being unchanged: it hides and
    /// resets the slot, then clicks the same slot to clear the selection.
    /// </summary>
    public void ResetCard(AbstractGoTween tween)
    {
        slots[activeSlot].root.SetActive(false);
        slots[activeSlot].mainCanvas.alpha = 1f;
        slots[activeSlot]._transform.anchoredPosition = Vector2.zero;
        OnClickedCard(activeSlot, null);
    }
	#endregion
}
