/*
 * Runs a card-collection screen with two modes, chosen by cardState before FocusOnThis: a
 * horizontally scrolling deck of collected cards, and a forced picker of up to three recommended
 * cards that fill empty loadout slots. Both roots slide down from one canvas height above when
 * focus is gained and back up when it is lost. Input is blocked while they move and unblocked by
 * the tween callbacks. Populate lays out pooled slot instances 150 units apart, and the scroll
 * offset divided by 150 gives the focused index used by the count label, selling and family
 * cycling. Loadout edits write card ids into the save data's currentLoadout, where -1 marks an
 * empty entry, and then refresh the loadout strip through UICardSlotManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The single live instance is published through the static inst field in Awake, and other code
/// reaches the panel through it.
/// </summary>
public class Panel_CardInventory : UIContainer {
    /// <summary>
    /// Decides which root, tween and canvas OnGainedFocus and SetCanvas act on: the scrolling deck
    /// or the forced recommendation picker.
    /// </summary>
    public enum ShowCardsStat
    {
        Cards,
        Forced
    }

    public GameObject fingerSwipeAnim;

    /// <summary>
    /// Must be set before focus is gained; ShowCards and ShowForced set it and then call
    /// FocusOnThis.
    /// </summary>
    public ShowCardsStat cardState;

    [Header("All Cards Deck")]
    public GameObject _root;

    public RectTransform _rootRect;

    public CanvasGroup _canvas;

    public LocalizationLabel_Format filterText;

    public UIKey filterKey;

    public CanvasGroup cardsCanvas;

    public CanvasGroup extraButtons;

    public RectTransform cardsRoot;

    public GameObject cardSetsHelp;

    public UIShopWidget_FeaturedSet cardSetHelpSlot;

    public UICardSlot cardSlotPrefab;

    public RectTransform cardSlotRoot;

    /// <summary>
    /// Stops OnGainedFocus from repeating its setup while the panel is already open; OnLostFocus
    /// clears it.
    /// </summary>
    private bool isOpen;

    [Header("Card Family Cycling")]
    public CanvasGroup familyCycleRoot;

    public LocalizationLabel_Format currentFamilyText;

    public Image currentFamilyImage;

    public UIKey familyCycleLeftRoot;

    public UIKey familyCycleRightRoot;

    [Header("General")]
    public UICardSlot currentCard;

    public RectTransform dragRoot;

    public CanvasGroup canvasAvailCardMessage;

    public GameObject shopButton;

    public LocalizationLabel_Format countLabel;

    /// <summary>
    /// Number of slots filled by the last Populate. Pool slots at this index or beyond are hidden,
    /// and it is the denominator of the filtered count label.
    /// </summary>
    private int count;

    private UICardSlot workerSlot;

    public static Panel_CardInventory inst;

    [Header("Forced Card Selection")]
    public GameObject _rootForced;

    public RectTransform _rootRectForced;

    public CanvasGroup _canvasForced;

    public UICardSlot[] forcedCardSelection;

    public RectTransform[] _slotsRectForced;

    /// <summary>
    /// Pool of every instantiated deck slot. It only grows, and active entries sit in display
    /// order, so pool index i is laid out at x = 150 * i.
    /// </summary>
    public List<UICardSlot> spawnedCardSlots = new List<UICardSlot>();

    /// <summary>
    /// Distinct card families among the populated cards, in order of first appearance.
    /// </summary>
    private List<CardFamily> availableFamilies = new List<CardFamily>();

    [Header("Scrolling System")]
    public RectTransform scrollingRect;

    /// <summary>
    /// Furthest leftward scroll, 150 * (count - 1). With 5 cards it is 600, so the scroll x stays
    /// within [-600, 0].
    /// </summary>
    public float scrollWidth;

    public float horizontalPadding = 10f;

    public float verticalPadding = 10f;

    /// <summary>
    /// Slots filled by the last Populate, in display order; family cycling walks this list.
    /// </summary>
    private List<UICardSlot> populatedCards = new List<UICardSlot>();

    /// <summary>
    /// Focused index from the last SetCurrentCard; -1 makes the next call refresh the label and
    /// focus.
    /// </summary>
    private int cachedIndexer = -1;

    [Header("Sell Cards Now")]
    public CanvasGroup topUICanvas;

    public CanvasGroup sellCardCanvas;

    public CanvasGroup sellCardGlow;

    public CanvasGroup cardsSoldCanvas;

    public Text sellCardValue;

    private void Awake()
    {
        // Hides both canvases instantly (duration 0) so neither panel shows before it is opened.
        inst = this;
        _canvas.SetCanvas(active: false, 0f);
        _canvasForced.SetCanvas(active: false, 0f);
    }

    [PrepareForScreenshot]
    private void PrepareForScreenshot()
    {
        Debug.Log("Prepare for screenshot");
    }

    public void Start()
    {
        // Parks both roots one canvas height up, the start point of the slide-in tweens.
        _rootRect.anchoredPosition = new Vector2(0f, UICanvasController.GetHeight());
        _rootRectForced.anchoredPosition = new Vector2(0f, UICanvasController.GetHeight());
    }

    public void SwitchToSelCards(bool state)
    {
        // Opening the sell view swaps the top UI for the sell panel and shows the current card's
        // value as computed by CardM, and hides the swipe hint.
        if (state)
        {
            topUICanvas.SetCanvas(active: false, 0.3f);
            sellCardCanvas.SetCanvas(active: true, 0.3f);
            if (currentCard != null && currentCard.cachedCard != null && currentCard.cachedData != null)
            {
                sellCardValue.text = CardM.inst.GetCardValue(currentCard.cachedCard, currentCard.cachedData).ToString();
            }
            if (fingerSwipeAnim.activeSelf)
            {
                fingerSwipeAnim.SetActive(value: false);
            }
        }
        else
        {
            topUICanvas.SetCanvas(active: true, 0.3f);
            sellCardCanvas.SetCanvas(active: false, 0.3f);
        }
    }

    public void ShowSellGlow(bool state)
    {
        // Snaps the glow fully on or off with no tween.
        sellCardGlow.alpha = (state ? 1 : 0);
    }

    public void ShowCards()
    {
        cardState = ShowCardsStat.Cards;
        FocusOnThis();
    }

    public void ShowForced()
    {
        cardState = ShowCardsStat.Forced;
        FocusOnThis();
    }

    private void CloseForced()
    {
        StartCoroutine(CloseForced_Now());
    }

    /// <summary>
    /// Waits a second so the pick and bounce animations can play, then tears the panel down. It
    /// calls the base OnLostFocus directly, so this class's override (pre-game reshow, slot
    /// deselect, save) does not run. Instead it focuses Panel_PreGame itself and, a second later,
    /// calls UICardSlotManager.Use.
    /// </summary>
    private IEnumerator CloseForced_Now()
    {
        yield return new WaitForSeconds(1f);
        base.OnLostFocus(ContainerFocusReason.FocusMovedDownStack);
        UICardSlotManager.inst.SetSlotSize(true);
        UICardSlotManager.inst.Move(state: false, false);
        SetCanvas(state: false);
        _rootRect.anchoredPosition = Vector2.zero;
        Go.to(_rootRect, 0.33f, new GoTweenConfig().anchoredPosition(new Vector2(0f, UICanvasController.GetHeight())).setEaseType(GoEaseType.SinusIn).onComplete(OnTweenedOut));
        SprocketInputModule.inst.blockInput = true;
        Panel_PreGame.inst.FocusOnThis();
        yield return new WaitForSeconds(1f);
        UICardSlotManager.inst.Use();
    }

    protected override void OnGainedFocus(ContainerFocusReason reason)
    {
        // Repeated focus while already open does nothing.
        if (isOpen)
        {
            return;
        }
        isOpen = true;
        Panel_PreGame.inst.Show(false, false, 0.5f);
        base.OnGainedFocus(reason);
        // Extra buttons only appear once the save has more than two runs.
        extraButtons.SetCanvas(GM.inst.currentSaveData.NumRuns > 2, 0f);
        if (cardState == ShowCardsStat.Cards)
        {
            // Uses equality rather than at-least, so the achievement call happens only when the
            // deck size is exactly the requirement.
            if (GM.inst.currentSaveData.currentDeck.Count == CardM.COLLECTOR_ACHIEVEMENT_REQ)
            {
                AchievementManager.inst.UnlockAchievement("COLLECTOR");
            }
            // Cleared here; Populate refills it through SetCurrentCard because it is called with
            // the default cardID of -1.
            countLabel.PopulateRawText(string.Empty);
            _rootRect.anchoredPosition = new Vector2(0f, UICanvasController.GetHeight());
            _root.SetActive(value: true);
            Go.to(_rootRect, 0.33f, new GoTweenConfig().anchoredPosition(Vector2.zero).setEaseType(GoEaseType.SinusOut).onComplete(OnTweenedIn));
            SetCanvas(state: true);
            // Stays blocked until OnTweenedIn runs at the end of the 0.33s slide.
            SprocketInputModule.inst.blockInput = true;
            Populate();
            UICardSlotManager.inst.SetSlotSize(false);
            UICardSlotManager.inst.Move(state: true, false);
            // Card-set help appears only after more than two runs, above level 2, with at least
            // 100 coins, while card sets have never been opened. It also makes the shop open on
            // its card-set view.
            if (GM.inst.currentSaveData.NumRuns > 2 && GM.inst.currentSaveData.level > 2 && GM.inst.currentSaveData.coins > 99 && !GM.inst.currentSaveData.hasOpenedCardSets)
            {
                Panel_Shop.inst.forceCardsetView = true;
                cardSetHelpSlot.Populate();
                cardSetsHelp.SetActive(value: true);
            }
        }
        else if (cardState == ShowCardsStat.Forced)
        {
            _rootRectForced.anchoredPosition = new Vector2(0f, UICanvasController.GetHeight());
            _rootForced.SetActive(value: true);
            Go.to(_rootRectForced, 0.33f, new GoTweenConfig().anchoredPosition(Vector2.zero).setEaseType(GoEaseType.SinusOut).onComplete(OnTweenedIn));
            SetCanvas(state: true);
            SprocketInputModule.inst.blockInput = true;
            // This coroutine also blocks input itself and releases it half a second after the
            // cards appear.
            PopulateRecommendedCards();
            UICardSlotManager.inst.SetSlotSize(false);
            UICardSlotManager.inst.MoveForced(state: true);
        }
    }

    private void DismissedCardLoadoutTutorial()
    {
        GM.inst.currentSaveData.seenCardLoadoutTutorial = true;
        // Clears the UIRectArea input block.
        UIRectArea.inst.blockInput = false;
    }

    protected override void OnLostFocus(ContainerFocusReason reason)
    {
        isOpen = false;
        // Only a move down the focus stack brings the pre-game panel back.
        if (reason == ContainerFocusReason.FocusMovedDownStack)
        {
            Panel_PreGame.inst.Show(true, true, 0.5f);
        }
        // Deselects any active loadout slot by passing its own index back to OnClickedCard with no
        // card.
        if (UICardSlotManager.inst.activeSlot > -1)
        {
            UICardSlotManager.inst.OnClickedCard(UICardSlotManager.inst.activeSlot, null);
        }
        base.OnLostFocus(reason);
        UICardSlotManager.inst.SetSlotSize(true);
        UICardSlotManager.inst.Move(state: false, false);
        SetCanvas(state: false);
        _rootRect.anchoredPosition = Vector2.zero;
        // Its onComplete, OnTweenedOut, re-enables input and deactivates the deck root.
        Go.to(_rootRect, 0.33f, new GoTweenConfig().anchoredPosition(new Vector2(0f, UICanvasController.GetHeight())).setEaseType(GoEaseType.SinusIn).onComplete(OnTweenedOut));
        SprocketInputModule.inst.blockInput = true;
        // Persists loadout, filter and any sales made while the panel was open.
        GM.inst.SaveGame();
    }

    private void SetCanvas(bool state)
    {
        // Fades whichever canvas matches the current mode over 0.33s.
        switch (cardState)
        {
            case ShowCardsStat.Cards:
                _canvas.SetCanvas(state, 0.33f);
                break;
            case ShowCardsStat.Forced:
                _canvasForced.SetCanvas(state, 0.33f);
                break;
        }
    }

    public bool IsNotInCollection(UICardSlot c)
    {
        // True for any slot outside the deck pool, such as the forcedCardSelection cards.
        return !spawnedCardSlots.Contains(c);
    }

    private void ClearRecommendedCards()
    {
        // Lifts each recommended card to y = 55 and fades it out over half a second before the
        // loadout refreshes.
        for (int i = 0; i < forcedCardSelection.Length; i++)
        {
            Go.to(forcedCardSelection[i]._transform, 0.5f, new GoTweenConfig().anchoredPosition(new Vector2(0f, 55f), isLocal: true).setEaseType(GoEaseType.SinusIn));
            forcedCardSelection[i].mainCanvas.alphaTo(0.5f, 0f);
        }
    }

    public void PopulateRecommendedCards(bool wait = false)
    {
        StartCoroutine(PopulateRecommendedCards_Now(wait));
    }

    private void DismissedForcedCardsTutorial()
    {
        GM.inst.currentSaveData.seenForcedCardsTutorial = true;
    }

    private IEnumerator PopulateRecommendedCards_Now(bool wait = false)
    {
        SprocketInputModule.inst.blockInput = true;
        if (wait)
        {
            yield return new WaitForSeconds(1f);
        }
        int emptySlot = -1;
        // Finds the first empty entry among the first three loadout entries. If none is empty,
        // emptySlot stays -1 and is passed on as is.
        for (int k = 0; k < 3; k++)
        {
            if (GM.inst.currentSaveData.currentLoadout[k] == -1)
            {
                emptySlot = k;
                break;
            }
        }
        // Resets every picker card to invisible, 75 units up and half scale before re-layout.
        for (int l = 0; l < forcedCardSelection.Length; l++)
        {
            forcedCardSelection[l].mainCanvas.alpha = 0f;
            forcedCardSelection[l]._transform.anchoredPosition = new Vector2(0f, 75f);
            forcedCardSelection[l]._transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        int numValid = GM.inst.currentSaveData.GetNumberOfValidCardsInCollection();
        List<Card> recommended = GM.inst.currentSaveData.GetRecommendedCardsForSlot(emptySlot, 3);
        // Spreads the slot anchors by how many cards came back. With two recommendations they sit
        // at -75 and +75 and the third, unused slot is centred. Zero or three recommendations fall
        // to the three-card spread.
        if (recommended.Count == 1)
        {
            _slotsRectForced[0].anchoredPosition = Vector2.zero;
            _slotsRectForced[1].anchoredPosition = Vector2.zero;
            _slotsRectForced[2].anchoredPosition = Vector2.zero;
        }
        else if (recommended.Count == 2)
        {
            _slotsRectForced[0].anchoredPosition = new Vector2(-75f, 0f);
            _slotsRectForced[1].anchoredPosition = new Vector2(75f, 0f);
            _slotsRectForced[2].anchoredPosition = Vector2.zero;
        }
        else
        {
            _slotsRectForced[0].anchoredPosition = new Vector2(-135f, 0f);
            _slotsRectForced[1].anchoredPosition = Vector2.zero;
            _slotsRectForced[2].anchoredPosition = new Vector2(135f, 0f);
        }
        for (int k = 0; k < forcedCardSelection.Length; k++)
        {
            // Each card snaps to its slot anchor and grows to 1.1 scale over 0.35s. Slots without
            // a recommendation are emptied and their main canvas is turned off.
            forcedCardSelection[k]._transform.anchoredPosition = Vector2.zero;
            if (recommended.Count > k)
            {
                forcedCardSelection[k].Populate(recommended[k], GM.inst.currentSaveData.GetCardData(recommended[k].uniqueCardId));
                forcedCardSelection[k].SetMainCanvas(true);
                // Played once per shown card, so up to three times in one frame.
                SM.inst.PlaySFX(SFXType.UI_FORCE_SHOW_CARD);
            }
            else
            {
                forcedCardSelection[k].Populate(null, null);
                forcedCardSelection[k].SetMainCanvas(false);
            }
            Go.to(forcedCardSelection[k]._transform, 0.35f, new GoTweenConfig().scale(new Vector3(1.1f, 1.1f, 1.1f)).setEaseType(GoEaseType.SinusOut));
        }
        yield return new WaitForSeconds(0.5f);
        SprocketInputModule.inst.blockInput = false;
    }

    private void OnTweenedOut(AbstractGoTween t)
    {
        // Also deactivates _root, the deck root.
        SprocketInputModule.inst.blockInput = false;
        _root.SetActive(value: false);
    }

    private void OnTweenedIn(AbstractGoTween t)
    {
        SprocketInputModule.inst.blockInput = false;
    }

    /// <summary>
    /// Rebuilds the deck and returns the x offset of the slot holding cardID, or 0 if that card is
    /// not shown. Cards are taken in CardM.indexedCards order. The OnlyAvailable filter skips cards
    /// with no save data, no time remaining, or already in the loadout. Example: if cardID is the
    /// third card shown, its slot sits at x = 300 and 300 is returned.
    /// </summary>
    public float Populate(int cardID = -1)
    {
        Vector2 workingVector = Vector2.zero;
        availableFamilies.Clear();
        populatedCards.Clear();
        float focusDistance = 0f;
        filterText.PopulateText(GM.inst.currentSaveData.CurrentFilter == CardFilter.None ? "CARDS_ALL" : "CARDS_AVAILABLE");
        filterKey.SetDisabled(state: false);
        workingVector.x = 0f;
        float rootX = workingVector.x;
        workingVector.y = (0f - cardSlotPrefab._transform.rect.size.y) * 0.5f;
        workingVector.y = 0f;
        count = 0;
        for (int i = 0; i < CardM.inst.indexedCards.Count; i++)
        {
            CardData data = GM.inst.currentSaveData.GetCardData(CardM.inst.indexedCards[i].uniqueCardId);
            if (GM.inst.currentSaveData.CurrentFilter == CardFilter.OnlyAvailable && (data == null || data.timeRemaining <= 0f || GM.inst.currentSaveData.IsCardInLoadout(CardM.inst.indexedCards[i])))
            {
                continue;
            }
            // Reuses the next pooled slot when one exists; otherwise it instantiates one under
            // cardSlotRoot at 0.9 scale, keyed to this panel.
            if (count >= spawnedCardSlots.Count)
            {
                workerSlot = Object.Instantiate(cardSlotPrefab, cardSlotRoot.position, cardSlotRoot.rotation, cardSlotRoot);
                workerSlot._transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                workerSlot.key.container = this;
                spawnedCardSlots.Add(workerSlot);
            }
            else
            {
                workerSlot = spawnedCardSlots[count];
                workerSlot.SetVisualFocus(false);
                workerSlot._transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                workerSlot.gameObject.SetActive(value: true);
                if (count == 0)
                {
                    workerSlot._transform.anchoredPosition = Vector2.zero;
                }
            }
            workerSlot.Populate(CardM.inst.indexedCards[i], data);
            populatedCards.Add(workerSlot);
            if (!availableFamilies.Contains(CardM.inst.indexedCards[i].cardFamily))
            {
                availableFamilies.Add(CardM.inst.indexedCards[i].cardFamily);
            }
            count++;
            // AnimatePopulate passes a real id, so slots tween into place; a plain refresh snaps
            // them.
            if (cardID > -1)
            {
                Go.to(workerSlot._transform, 0.3f, new GoTweenConfig().anchoredPosition(workingVector).setEaseType(GoEaseType.SinusOut));
            }
            else
            {
                workerSlot._transform.anchoredPosition = workingVector;
            }
            if (cardID == CardM.inst.indexedCards[i].uniqueCardId)
            {
                focusDistance = workingVector.x;
            }
            workingVector.x += 150f;
            workerSlot = null;
        }
        // Hides pooled slots beyond the cards just placed; they stay in the pool for reuse.
        for (int i = 0; i < spawnedCardSlots.Count; i++)
        {
            if (count <= i)
            {
                spawnedCardSlots[i].gameObject.SetActive(value: false);
            }
        }
        // The empty message and shop button appear only when no card passed the filter.
        canvasAvailCardMessage.SetCanvas(count == 0, 0.3f);
        shopButton.SetActive(count == 0);
        // Clamped so one card and no cards both give a width of 0.
        scrollWidth = 150 * Mathf.Clamp(count - 1, 0, int.MaxValue);
        currentCard = null;
        // Pulls the scroll back inside the new range. For example, -900 with a new width of 600
        // becomes -600.
        if (Mathf.Abs(scrollingRect.anchoredPosition.x) > scrollWidth)
        {
            scrollingRect.anchoredPosition = new Vector2(0f - scrollWidth, scrollingRect.anchoredPosition.y);
        }
        cachedIndexer = -1;
        // Only the non-animated path picks the focused card here; AnimatePopulate restores focus
        // itself.
        if (cardID == -1)
        {
            SetCurrentCard();
        }
        return focusDistance;
    }

    public void SetCurrentCard(UICardSlot slot)
    {
        // Inactive, hidden pool slots cannot become current.
        if (!slot.gameObject.activeSelf)
        {
            return;
        }
        currentCard = slot;
        int index = spawnedCardSlots.IndexOf(currentCard);
        if (index != -1)
        {
            for (int i = 0; i < spawnedCardSlots.Count; i++)
            {
                // Only populated slots within two positions of the current one stay visible. Index
                // 5 shows slots 3 to 7, and all others drop to alpha 0.
                spawnedCardSlots[i].mainCanvas.alpha = ((i > index - 3 && i < index + 3 && populatedCards.Contains(spawnedCardSlots[i])) ? 1 : 0);
            }
        }
        UpdateFamilyCycle();
    }

    public void ForceAddToLoadout(UICardSlot _card)
    {
        if (_card != null && _card.cachedCard != null)
        {
            // A card already in the loadout logs a warning and returns before input is blocked or
            // the picker advances.
            if (GM.inst.currentSaveData.IsCardInLoadout(_card.cachedCard))
            {
                Debug.LogWarning("That card is already in the loadout");
                return;
            }
            SprocketInputModule.inst.blockInput = true;
            int slot = -1;
            // Takes the first negative loadout entry. If none is found the loadout is left alone
            // and the picker closes below.
            for (int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
            {
                if (GM.inst.currentSaveData.currentLoadout[i] < 0)
                {
                    slot = i;
                    break;
                }
            }
            if (slot > -1)
            {
                ClearRecommendedCards();
                GM.inst.currentSaveData.currentLoadout[slot] = _card.cachedCard.uniqueCardId;
                UICardSlotManager.inst.PopulateLoadout();
                UICardSlotManager.inst.BounceSlot(slot);
            }
        }
        // Counts entries that are exactly -1. If any remain and the collection still has valid
        // cards, new recommendations are rolled after a second; otherwise the picker closes.
        int emptyCount = 0;
        for (int j = 0; j < GM.inst.currentSaveData.currentLoadout.Count; j++)
        {
            if (GM.inst.currentSaveData.currentLoadout[j] == -1)
            {
                emptyCount++;
            }
        }
        if (emptyCount > 0 && GM.inst.currentSaveData.GetNumberOfValidCardsInCollection() > 0)
        {
            PopulateRecommendedCards(wait: true);
        }
        else
        {
            CloseForced();
            SprocketInputModule.inst.blockInput = false;
        }
    }

    public void OnClickedSlot(int slot)
    {
        // Needs a current card with cachedCard set.
        if (currentCard != null)
        {
            // If the card already sits in another slot, the two slots swap. Example: loadout [7,
            // 3, -1], current card 7, clicking slot 1 gives [3, 7, -1].
            if (GM.inst.currentSaveData.currentLoadout.Contains(currentCard.cachedCard.uniqueCardId))
            {
                int oldSlot = GM.inst.currentSaveData.currentLoadout.IndexOf(currentCard.cachedCard.uniqueCardId);
                GM.inst.currentSaveData.currentLoadout[oldSlot] = GM.inst.currentSaveData.currentLoadout[slot];
            }
            GM.inst.currentSaveData.currentLoadout[slot] = currentCard.cachedCard.uniqueCardId;
            UICardSlotManager.inst.PopulateLoadout();
            UICardSlotManager.inst.BounceSlot(slot);
            // Rebuilds the deck, so the OnlyAvailable filter now drops the newly equipped card.
            Populate();
        }
    }

    public UICardSlot FindCardInDeck(int id)
    {
        // Searches the whole pool, hidden slots included, and returns the first match.
        for (int i = 0; i < spawnedCardSlots.Count; i++)
        {
            if (spawnedCardSlots[i] != null && spawnedCardSlots[i].cachedCard != null && spawnedCardSlots[i].cachedCard.uniqueCardId == id)
            {
                return spawnedCardSlots[i];
            }
        }
        return null;
    }

    public bool SetScrollingDelta(float x)
    {
        // Applies a drag delta, clamps it to [-scrollWidth, 0] and returns true when clamping
        // happened. With a width of 600, at -580 a delta of -50 gives -630, which is clamped to
        // -600 and returns true.
        bool blocked = false;
        Vector2 anchoredPosition = scrollingRect.anchoredPosition;
        float tempX = anchoredPosition.x + x;
        if (tempX > 0f || tempX < 0f - scrollWidth)
        {
            blocked = true;
            anchoredPosition.x = Mathf.Clamp(tempX, 0f - scrollWidth, 0f);
        }
        else
        {
            anchoredPosition.x = tempX;
        }
        scrollingRect.anchoredPosition = anchoredPosition;
        return blocked;
    }

    public void SetCurrentCard()
    {
        // The focused index is the scroll distance in 150-unit steps, rounded. At x = -320 it is
        // round(2.13) = 2.
        int currentIndexer = Mathf.RoundToInt(Mathf.Abs(inst.scrollingRect.anchoredPosition.x) / 150f);
        // Nothing changes when the index is the same and a card is already current.
        if (cachedIndexer == currentIndexer && !(currentCard == null))
        {
            return;
        }
        if (GM.inst.currentSaveData.CurrentFilter == CardFilter.None)
        {
            // Unfiltered, the total is every indexed card; filtered, it is the shown count, or
            // NONE when nothing is shown.
            countLabel.PopulateRawText($"{currentIndexer + 1} / {CardM.inst.indexedCards.Count}");
        }
        else if (count > 0)
        {
            countLabel.PopulateRawText($"{currentIndexer + 1} / {count}");
        }
        else
        {
            countLabel.PopulateText("NONE");
        }
        if (cachedIndexer != currentIndexer)
        {
            // The scroll sound plays only on an actual index change, not on a forced refresh.
            SM.inst.PlaySFX(SFXType.UI_SCROLL_DECK);
        }
        cachedIndexer = currentIndexer;
        for (int i = 0; i < spawnedCardSlots.Count; i++)
        {
            // Highlights only the slot whose pool index equals the focused index.
            spawnedCardSlots[i].SetVisualFocus(i == currentIndexer);
        }
    }

    public void OnClicked_Filter()
    {
        // Toggles between None and OnlyAvailable.
        if (GM.inst.currentSaveData.CurrentFilter == CardFilter.None)
        {
            GM.inst.currentSaveData.CurrentFilter = CardFilter.OnlyAvailable;
        }
        else
        {
            GM.inst.currentSaveData.CurrentFilter = CardFilter.None;
        }
        filterText.PopulateText(GM.inst.currentSaveData.CurrentFilter == CardFilter.None ? "CARDS_ALL" : "CARDS_AVAILABLE");
        // The key stays disabled until AnimatePopulate finishes and re-enables it.
        filterKey.SetDisabled(state: true);
        StartCoroutine(AnimatePopulate());
    }

    public bool SellCard()
    {
        // Returns true only if a current card with card and save data was sold.
        if (currentCard != null && currentCard.cachedCard != null && currentCard.cachedData != null)
        {
            SprocketInputModule.inst.blockInput = true;
            cardsSoldCanvas.alpha = 1f;
            // Records the focused index before the deck shrinks.
            cachedIndexer = Mathf.RoundToInt(Mathf.Abs(inst.scrollingRect.anchoredPosition.x) / 150f);
            CardM.inst.SellCard(currentCard.cachedCard, currentCard.cachedData);
            SwitchToSelCards(state: false);
            currentCard._transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
            // Reparented with its world position kept, so the enlarged sold card stays where it
            // was while the deck rebuilds around it.
            currentCard._transform.SetParent(cardSlotRoot, worldPositionStays: true);
            SM.inst.PlaySFX(SFXType.UI_SELL_CARD);
            GM.inst.SaveGame();
            Populate();
            StartCoroutine(ShowSoldCard());
            return true;
        }
        return false;
    }

    private IEnumerator ShowSoldCard()
    {
        // Keeps the sold overlay and the input block for a second, then fades the overlay out over
        // half a second.
        yield return new WaitForSeconds(1f);
        cardsSoldCanvas.alphaTo(0.5f, 0f);
        SprocketInputModule.inst.blockInput = false;
    }

    private IEnumerator AnimatePopulate()
    {
        UIRectArea.inst.blockInput = true;
        UIRectArea.inst.oldIndexer = -1;
        UICardSlot previousSlot = null;
        // Remembers the focused card's id so it can be found again after the filter changes.
        int cardID = -1;
        if (currentCard != null)
        {
            if (currentCard.cachedCard != null)
            {
                cardID = currentCard.cachedCard.uniqueCardId;
            }
            currentCard.SetVisualFocus(false);
        }
        cardsCanvas.alphaTo(0.33f, 0f);
        // Sends every pooled slot to x = |scroll x|, the visible spot, over 0.3s so the deck
        // collapses before it refills.
        for (int j = 0; j < spawnedCardSlots.Count; j++)
        {
            Go.to(spawnedCardSlots[j]._transform, 0.3f, new GoTweenConfig().anchoredPosition(new Vector2(Mathf.Abs(scrollingRect.anchoredPosition.x), 0f)).setEaseType(GoEaseType.SinusIn));
        }
        yield return new WaitForSeconds(0.33f);
        // Populate tweens the slots to their new places and returns the remembered card's new x.
        float x = Populate(cardID);
        yield return new WaitForSeconds(0.33f);
        previousSlot = spawnedCardSlots.Find((UICardSlot p) => p.cachedCard.uniqueCardId == cardID);
        // If the card is still in the pool, it becomes current and the view scrolls to its new x.
        if (previousSlot != null)
        {
            SetCurrentCard(previousSlot);
            scrollingRect.anchoredPosition = new Vector2(0f - x, scrollingRect.anchoredPosition.y);
        }
        else
        {
            scrollingRect.anchoredPosition = new Vector2(cachedIndexer, scrollingRect.anchoredPosition.y);
        }
        if (currentCard != null)
        {
            currentCard.SetVisualFocus(true);
        }
        cardsCanvas.alphaTo(0.33f, 1f);
        // Waits a frame before releasing input.
        yield return null;
        UIRectArea.inst.blockInput = false;
        if (filterKey.disabled)
        {
            filterKey.SetDisabled(state: false);
        }
    }

    private void UpdateFamilyCycle()
    {
        // Cycling is enabled only when at least two families are present. Otherwise the control
        // dims to half alpha and takes no clicks. When enabled, a current card with cachedCard is
        // required.
        bool cyclingEnabled = availableFamilies.Count > 1;
        familyCycleRoot.alphaTo(0.2f, cyclingEnabled ? 1f : 0.5f);
        familyCycleRoot.interactable = cyclingEnabled;
        familyCycleRoot.blocksRaycasts = cyclingEnabled;
        if (cyclingEnabled)
        {
            currentFamilyText.PopulateText(Card.GetFamilyLocalizationKey(currentCard.cachedCard.cardFamily));
            int index = availableFamilies.IndexOf(currentCard.cachedCard.cardFamily);
            // Left is disabled on the first family and right on the last.
            familyCycleLeftRoot.SetDisabled(index == 0);
            familyCycleRightRoot.SetDisabled(index >= availableFamilies.Count - 1);
            if (index < availableFamilies.Count && index > -1)
            {
                // The family colour is looked up by the enum's numeric value in
                // CardM.familyColors, with black when it is out of range or the family is not
                // listed.
                if (CardM.inst.familyColors.Length > (int)availableFamilies[index])
                {
                    currentFamilyImage.color = CardM.inst.familyColors[(int)availableFamilies[index]];
                }
                else
                {
                    currentFamilyImage.color = Color.black;
                }
            }
            else
            {
                currentFamilyImage.color = Color.black;
            }
        }
    }

    public void OnClicked_CycleFamily(int direction)
    {
        // The target family index wraps. With families [A, B, C], pressing +1 from C targets A.
        int workingIndex = availableFamilies.IndexOf(currentCard.cachedCard.cardFamily);
        workingIndex += direction;
        if (workingIndex < 0)
        {
            workingIndex = availableFamilies.Count - 1;
        }
        else if (workingIndex >= availableFamilies.Count)
        {
            workingIndex = 0;
        }
        UICardSlot workingSlot = null;
        int cardIndex = populatedCards.IndexOf(currentCard);
        // Walks populatedCards from the current card in the same direction, wrapping, for at most
        // one full lap, and stops at the first card of the target family.
        for (int i = 0; i < populatedCards.Count; i++)
        {
            cardIndex += direction;
            if (cardIndex < 0)
            {
                cardIndex = populatedCards.Count - 1;
            }
            else if (cardIndex >= populatedCards.Count)
            {
                cardIndex = 0;
            }
            if (populatedCards[cardIndex].cachedCard.cardFamily == availableFamilies[workingIndex])
            {
                workingSlot = populatedCards[cardIndex];
                break;
            }
        }
        if (workingSlot != null)
        {
            // Scrolls over 0.2s so the found card sits at the focus position, x = -150 * its
            // index.
            float x = (float)populatedCards.IndexOf(workingSlot) * 150f;
            Go.to(inst.scrollingRect, 0.2f, new GoTweenConfig().anchoredPosition(new Vector2(0f - x, scrollingRect.anchoredPosition.y)));
        }
    }

    public void Close()
    {
        // Deselects any active loadout slot before giving up input.
        if (UICardSlotManager.inst.activeSlot > -1)
        {
            UICardSlotManager.inst.OnClickedCard(UICardSlotManager.inst.activeSlot, null);
        }
        CancelInput();
    }
}
