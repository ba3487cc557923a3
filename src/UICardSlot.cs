/*
 * Draws one card in the UI from a Card and its optional CardData: its face or mystery back, its
 * name, rarity, family colours, icon and remaining time. It switches between a small form (0.6
 * scale) and a big form. Populate is the main entry point and ends in SetSize. SetSize and
 * SetGlowAndTimer then decide on the timer, the glow outline and the in-deck marker from the
 * card's slot index (IsInSlot, where -1 means not in a slot) and from which parent the slot sits
 * under. canSlot, worked out in Populate, controls focus scaling and the dark overlay. Clicks are
 * sent on to Panel_CardInventory or UICardSlotManager depending on the inventory's card state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UICardSlot : MonoBehaviour, IPointerDownHandler
{
    // Animation control canvases
    public CanvasGroup mainCanvas;

    // Other top-level stuff
    public UIKey key;
    public GameObject cardFront;
    public GameObject cardMystery;
    public RectTransform _transform;
    public RectTransform rootRect;
    public GameObject root;

    // Card Content
    public LocalizationLabel_Format cardNameText;
    public LocalizationLabel_Format cardDescriptionText;
    public LocalizationLabel_Format[] cardRarityText;
    public LocalizationLabel_Format[] cardFamilyText;
    public GameObject[] raritiesBig;
    public GameObject[] raritiesSmall;
    public GameObject cardOverlay; // black transparency cover, set to inactive when we select a card
    public Image[] cardFamilyImage;
    public Image[] cardFamilyFrameImage;
    public Image[] cardIcon;
    public GameObject glowOutline; // is actived when the card is PICKED.
    public GameObject newRoot;     // is actived when the card is NEW
    public GameObject updatedRoot; // is actived when the card is UPDATED
    public Card cachedCard;
    public CardData cachedData;

    // Shrinkage logic
    [Header("Shrinkage Stuff")]
    public CanvasGroup canvasSmall;
    public CanvasGroup canvasBig;

    // Number of uses
    [Header("Number Of Cards")]
    public Text cardUsesText;
    public CanvasGroup numberOfCanvas;
    public RectTransform numberOfCardRect;
    public Image numberOfCardsBack;
    public Color colorPositive;
    public Color colorEmpty;
    public CanvasGroup canvasInDeck;

    [Header("Shadow")]
    public Image shadowImage;
    public RectTransform shadowRect;

    /// <summary>
    /// Tracks the enlarged state so that SetVisualFocus only tweens on a real change between
    /// focused and unfocused.
    /// </summary>
    bool isFocus = false;

    /// <summary>
    /// Set false for mystery cards, for cards with no time left, for cards already in a slot and by
    /// PopulateDisolve. Read by SetVisualFocus and by the overlay logic in Populate.
    /// </summary>
    public bool canSlot = true;

    void Awake()
    {
        glowOutline.SetActive(false);
    }

    public void SetMainCanvas(bool state, float speed = 0)
    {
        // Interaction and raycast blocking switch at once, even when the alpha fades over time. A
        // speed of 0 sets the alpha instantly.
        mainCanvas.interactable = state;
        mainCanvas.blocksRaycasts = state;

        if (speed == 0)
            mainCanvas.alpha = state ? 1 : 0;
        else
            mainCanvas.alphaTo(speed, state ? 1 : 0);
    }

    // This is the primary population, slam out all the details of this card
    public void Populate(Card c, CardData data, bool isSmall = false, bool hideDetails = false)
    {
        // The cached card and data are used again later by SetGlowAndTimer, RechargeCard,
        // PlayTimeDoublerEffect and OnClicked, so each Populate replaces what those methods act
        // on.
        cachedCard = c;
        cachedData = data;

        if (updatedRoot != null)
            updatedRoot.SetActive(data != null && data.updated);

        if (newRoot != null)
            newRoot.SetActive(data != null && data.IsNew);

        // Family colour is applied before the data check, so mystery cards also get tinted. A null
        // card only logs a warning here, but the data branch below still reads c.
        for (int i = 0; i < cardFamilyImage.Length; i++)
        {
            if (c != null)
                cardFamilyImage[i].color = CardM.inst.GetFamilyColor(c.cardFamily);
            else
                Debug.LogWarning("Missing card on this card", this);
        }


        // With no data the card shows its mystery back and can't be slotted. SetSize is not called
        // on this path, so scale and the small/big canvases keep their previous state.
        if (cachedData == null)
        {
            cardMystery.SetActive(true);
            cardFront.SetActive(false);
            key.SetDisabled(true);
            canSlot = false;
        }
        else
        {
            cardMystery.SetActive(false);
            cardFront.SetActive(true);
            key.SetDisabled(false);

            // Set the data
            if (cardNameText != null)
                cardNameText.PopulateText(c.cardName);

            if (cardDescriptionText != null)
                cardDescriptionText.PopulateText(c.cardDescription, c.cardDescriptionArguments);

            // IF we recevied card data, this is the currently SLOTTED card!!
            if (cardUsesText != null)
            {
                SetTime(data);
                numberOfCardsBack.color = data.timeRemaining > 0 ? colorPositive : colorEmpty;
                cardUsesText.gameObject.SetActive(true);

                // If we are out of time, disable the ability to select this
                canSlot = data.timeRemaining > 0 && cachedCard.IsInSlot() == -1;
                numberOfCanvas.gameObject.SetActive(true);
            }

            for (int i = 0; i < raritiesBig.Length; i++)
            {
                // Only the rarity object whose index equals the rarity enum value is switched on.
                // raritiesSmall is indexed by the same i, so it must be at least as long as
                // raritiesBig.
                raritiesBig[i].SetActive(i == (int)c.cardRarity);
                raritiesSmall[i].SetActive(i == (int)c.cardRarity);
            }
            for (int i = 0; i < cardRarityText.Length; i++)
            {
                cardRarityText[i].targetLabel.enabled = false;
            }
            for (int i = 0; i < cardFamilyText.Length; i++)
            {
                cardFamilyText[i].PopulateText(Card.GetFamilyLocalizationKey(c.cardFamily));
            }

            for (int i = 0; i < cardFamilyFrameImage.Length; i++)
            {
                cardFamilyFrameImage[i].color = CardM.inst.GetFamilyFrameColor(c.cardFamily);
            }

            for (int i = 0; i < cardIcon.Length; i++)
            {
                cardIcon[i].sprite = cachedCard.GetSprite();
            }

            if (cardOverlay != null)
            {
                // The dark cover marks cards that can't be slotted for some reason other than
                // already being in a slot, such as an expired timer. Slotted cards are not
                // darkened.
                cardOverlay.SetActive(!canSlot && cachedCard.IsInSlot() == -1);
            }

            mainCanvas.alpha = 1;

            SetSize(isSmall, hideDetails);
        }
    }

    /// <summary>
    /// Chooses the timer text by size. For example, 3725 s gives "+1h", 600 s gives "10m", 725 s
    /// gives "+12m", 125 s gives "2m5s" and 45 s gives "45s". Whole minutes are tested before the
    /// over-9-minutes case, which is why 600 s shows "10m" and not "+10m".
    /// </summary>
    void SetTime(CardData data)
    {
        TimeSpan t = TimeSpan.FromSeconds(data.timeRemaining);

        if ((int)t.TotalHours > 0)
            cardUsesText.text = string.Format("+{0}h", (int)t.TotalHours);
        else if ((t.Minutes > 0) && (t.Seconds == 0))
            cardUsesText.text = string.Format("{0}m", t.Minutes);
        else if (t.Minutes > 9)
            cardUsesText.text = string.Format("+{0}m", t.Minutes);
        else if (t.Minutes > 0)
            cardUsesText.text = string.Format("{0}m{1}s", t.Minutes, t.Seconds);
        else
            cardUsesText.text = string.Format("{0}s", t.Seconds);
    }

    /// <summary>
    /// Shows a card face without any CardData. The new, updated and glow markers are forced off and
    /// the key is disabled. The timer either reads a fixed "0m0s" on the empty colour or is hidden.
    /// canSlot is set false only when cardUsesText exists. The method ends with SetSizeSpecial, so
    /// the size tweens to 0.6 or 1.2, not 1.
    /// </summary>
    public void PopulateDisolve(Card c, bool showEmptyTime = true, bool ignoreSmall = false)
    {
        // Force OFF the NEW and UPDATED
        cachedCard = c;

        if (updatedRoot != null)
            updatedRoot.SetActive(false);

        if (newRoot != null)
            newRoot.SetActive(false);

        glowOutline.SetActive(false);

        updatedRoot.SetActive(false);
        newRoot.SetActive(false);

        key.SetDisabled(true);



        // Always Populate the individual data
        cardMystery.SetActive(false);
        cardFront.SetActive(true);
        key.SetDisabled(true);


        // Set the data
        if (cardNameText != null)
            cardNameText.PopulateText(c.cardName);

        if (cardDescriptionText != null)
            cardDescriptionText.PopulateText(c.cardDescription, c.cardDescriptionArguments);

        // IF we recevied card data, this is the currently SLOTTED card!!
        if (cardUsesText != null)
        {
            if (showEmptyTime)
            {
                // There is no data to format here, so the empty time is written as literal text.
                cardUsesText.text = "0m0s";
                numberOfCardsBack.color = colorEmpty;
                cardUsesText.gameObject.SetActive(true);
                numberOfCanvas.alpha = 1;
                numberOfCanvas.gameObject.SetActive(true);
            }
            else
            {
                // Disable these numbers
                numberOfCanvas.alpha = 0;
                numberOfCanvas.gameObject.SetActive(false);
            }

            canSlot = false;
        }

        for (int i = 0; i < raritiesBig.Length; i++)
        {
            raritiesBig[i].SetActive(i == (int)c.cardRarity);
            raritiesSmall[i].SetActive(i == (int)c.cardRarity);
        }

        for (int i = 0; i < cardRarityText.Length; i++)
        {
            cardRarityText[i].targetLabel.enabled = false;
        }

        for (int i = 0; i < cardFamilyText.Length; i++)
        {
            cardFamilyText[i].PopulateText(Card.GetFamilyLocalizationKey(c.cardFamily));
        }

        for (int i = 0; i < cardFamilyImage.Length; i++)
        {
            cardFamilyImage[i].color = CardM.inst.GetFamilyColor(c.cardFamily);
        }

        for (int i = 0; i < cardFamilyFrameImage.Length; i++)
        {
            cardFamilyFrameImage[i].color = CardM.inst.GetFamilyFrameColor(c.cardFamily);
        }

        for (int i = 0; i < cardIcon.Length; i++)
        {
            cardIcon[i].sprite = cachedCard.GetSprite();
        }

        if (cardOverlay != null)
        {
            // The overlay is always cleared here, whatever canSlot holds.
            cardOverlay.SetActive(false);
        }

        SetSizeSpecial(ignoreSmall);
    }

    public void ShowOverlay(bool state)
    {
        if (cardOverlay != null)
            cardOverlay.SetActive(state);
    }
    
    public void FlashTime(bool state)
    {
        // Only turns the timer object on or off; its alpha is left as it is.
        numberOfCanvas.gameObject.SetActive(state);
    }

    /// <summary>
    /// Empty here; a subclass can override it because it is virtual.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData eventData)
    {

    }

    /// <summary>
    /// In play mode the scale tweens over 0.5 s and the small/big canvases cross-fade. In edit
    /// mode, for example when called from the context menu, everything snaps. Small means 0.6 scale
    /// with the timer, glow and badges hidden. Big means scale 1, with glow and timer restored
    /// through SetGlowAndTimer unless hideDetails is set.
    /// </summary>
    public void SetSize(bool isSmall, bool hideDetails = false)
    {
        if (Application.isPlaying)
        {
            float time = 0.5f;

            // Build the resize. We want to KEEP the elements the same but scale the background,
            // which is effectively scaling them down.
            if (isSmall)
            {
                Go.to(rootRect, time, new GoTweenConfig().scale(new Vector3(0.6f, 0.6f, 0.6f)).setEaseType(GoEaseType.QuadOut));

                numberOfCanvas.alpha = 0;
                updatedRoot.SetActive(false);
                newRoot.SetActive(false);
                glowOutline.SetActive(false);
            }
            else
            {
                Go.to(rootRect, time, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.QuadOut));

                if (!hideDetails)
                    SetGlowAndTimer();
            }

            canvasSmall.alphaTo(time, isSmall ? 1 : 0);
            canvasBig.alphaTo(time, isSmall ? 0 : 1);
        }
        else // Force it insantly
        {
            if (isSmall)
            {
                rootRect.localScale = new Vector3(0.6f, 0.6f, 0.6f);
                numberOfCanvas.alpha = 0;
                glowOutline.SetActive(false);
                updatedRoot.SetActive(false);
                newRoot.SetActive(false);
            }
            else
            {
                rootRect.localScale = Vector3.one;
                if (!hideDetails)
                    SetGlowAndTimer();
            }

            canvasSmall.alpha = isSmall ? 1 : 0;
            canvasBig.alpha = isSmall ? 0 : 1;
        }


        // Runs after both branches, so hideDetails hides the timer and badges in edit mode and
        // play mode alike, even right after a big resize.
        if (hideDetails)
        {
            numberOfCanvas.alpha = 0;
            glowOutline.SetActive(false);
            updatedRoot.SetActive(false);
            newRoot.SetActive(false);
        }

        if (isSmall)
        {
            canvasInDeck.alpha = 0;
        }
        else
        {
            // Cards that are themselves slots in UICardSlotManager keep their in-deck marker as it
            // was. Any other card shows the marker only when its card is in a slot, that is when
            // IsInSlot is greater than -1.
            if (!UICardSlotManager.inst.slots.Contains(this))
            {
                canvasInDeck.alpha = cachedCard != null && cachedCard.IsInSlot() > -1 ? 1 : 0;
            }
        }

        // A small card's key is disabled, so it can't be pressed until it is made big again.
        key.SetDisabled(isSmall);
    }

    public void SetSizeSpecial(bool isSmall)
    {
        // Does nothing outside play mode. Big here is 1.2 rather than 1, and the canvases swap at
        // once instead of fading, while the scale still tweens.
        if (Application.isPlaying)
        {
            float time = 0.5f;

            if (isSmall)
            {
                Go.to(rootRect, time, new GoTweenConfig().scale(new Vector3(0.6f, 0.6f, 0.6f)).setEaseType(GoEaseType.QuadOut));

                numberOfCanvas.alpha = 0;
                glowOutline.SetActive(false);
            }
            else
            {
                Go.to(rootRect, time, new GoTweenConfig().scale(new Vector3(1.2f, 1.2f, 1.2f)).setEaseType(GoEaseType.QuadOut));
            }

            canvasSmall.alpha = isSmall ? 1 : 0;
            canvasBig.alpha = isSmall ? 0 : 1;
        }
    }

    public void RechargeCard()
    {
        // Called when we get more time back
        cachedData = GM.inst.currentSaveData.GetCardData(cachedCard);
        // Populate with time remaining
        SetTime(cachedData);

        numberOfCardsBack.color = cachedData.timeRemaining > 0 ? colorPositive : colorEmpty;

        numberOfCanvas.alphaTo(0.5f, 1);

        StartCoroutine(RechardCard_Now());
    }

    IEnumerator RechardCard_Now()
    {
        float speed = .5f;

        // The wait matches the 0.5 s timer fade, so the card only starts shrinking to its small
        // form once the new time is fully shown.
        yield return new WaitForSeconds(0.5f);

        // Start shrinking
        Go.to(rootRect, speed, new GoTweenConfig().scale(new Vector3(0.6f, 0.6f, 0.6f)).setEaseType(GoEaseType.QuadOut));
        canvasSmall.alphaTo(speed, 1);
        canvasBig.alphaTo(speed, 0);
    }

    /// <summary>
    /// Picks one of three states from where the card is. Not in a slot: timer shown, no glow,
    /// marker off. In a slot and parented under the inventory's cardSlotRoot: timer, glow and
    /// marker all shown. In a slot somewhere else: timer shown, no glow, and the marker fades out
    /// only when the card sets panel is not selected.
    /// </summary>
    public void SetGlowAndTimer(bool isSmall = false)
    {
        float time = .25f;

        if (cachedCard != null)
        {
            if (Application.isPlaying)
            {
                // Not In Deck
                if (cachedCard.IsInSlot() == -1)
                {
                    numberOfCanvas.alphaTo(time, 1);
                    glowOutline.SetActive(false);
                    canvasInDeck.alphaTo(time, 0);
                }
                // If we are under the panel, force it off
                else if (_transform.parent == Panel_CardInventory.inst.cardSlotRoot)
                {
                    numberOfCanvas.alphaTo(time, 1);
                    glowOutline.SetActive(true);
                    canvasInDeck.alphaTo(time, 1);
                }
                // Under the other canvas
                else
                {
                    numberOfCanvas.alphaTo(time, 1);
                    glowOutline.SetActive(false);

                    // Do not show marker when displaying sets
                    if (!Panel_CardSets.inst.selected)
                        canvasInDeck.alphaTo(time, 0);
                }
            }
            else // Without time, just snap those bad boys.
            {
                // The edit-mode branch matches the play-mode branch except that the third case
                // always hides the marker, without checking the card sets panel.
                if (cachedCard.IsInSlot() == -1)
                {
                    numberOfCanvas.alpha = 1;
                    glowOutline.SetActive(false);
                    canvasInDeck.alpha = 0;
                }
                else if (_transform.parent == Panel_CardInventory.inst.cardSlotRoot)
                {
                    numberOfCanvas.alpha = 1;
                    glowOutline.SetActive(true);
                    canvasInDeck.alpha = 1;
                }
                else
                {
                    numberOfCanvas.alpha = 1;
                    glowOutline.SetActive(false);
                    canvasInDeck.alpha = 0;
                }
            }
        }
        else
        {
            glowOutline.SetActive(false);
        }
    }

    // Debug stuff to test
    [ContextMenu("SetSmall")]
    void SetSmall()
    {
        SetSize(true);
    }

    [ContextMenu("SetBig")]
    void SetBig()
    {
        SetSize(false);
    }

    public void OnClicked()
    {
        // Clicks do nothing unless the inventory panel is selected and a card is cached.
        if (cachedCard != null && Panel_CardInventory.inst.selected)
        {
            if (Panel_CardInventory.inst.cardState == Panel_CardInventory.ShowCardsStat.Forced)
            {
                SM.inst.PlaySFX(SFXType.UI_FORCE_PICK_CARD);
                // In Forced mode the card goes straight into the loadout with its own sound
                // effect. Otherwise the slot manager gets the card's slot index, -1 if it is not
                // in a slot, but only when IsNotInCollection passes.
                Panel_CardInventory.inst.ForceAddToLoadout(this);
            }
            else
            {
                if (Panel_CardInventory.inst.IsNotInCollection(this))
                    UICardSlotManager.inst.OnClickedCard(cachedCard.IsInSlot(), this);
            }
        }
    }

    public void SetVisualFocus(bool big)
    {
        // Cards that can't be slotted never scale, but a focus request still makes them the
        // inventory's current card, so their details can be shown.
        if (!canSlot)
        {
            if (big)
            {
                Panel_CardInventory.inst.SetCurrentCard(this);
            }
            return;
        }

        if (big && !isFocus)
        {
            isFocus = true;
            // Existing tweens on this transform are stopped first so that grow and shrink don't
            // fight each other. SetAsLastSibling then draws the enlarged card above its siblings.
            Go.killAllTweensWithTarget(_transform);
            Go.to(_transform, 0.2f, new GoTweenConfig().scale(new Vector3(1.4f, 1.4f, 1.4f)).setEaseType(GoEaseType.QuadOut));
            Go.to(shadowRect, 0.2f, new GoTweenConfig().anchoredPosition(new Vector2(-15, -20)).setEaseType(GoEaseType.QuadOut));
            _transform.SetAsLastSibling();
            Panel_CardInventory.inst.SetCurrentCard(this);
        }
        else if (!big && isFocus)
        {
            isFocus = false;
            Go.killAllTweensWithTarget(_transform);
            // Unfocusing settles at 0.9 scale, not 1, with the shadow back at (-10,-10) from
            // (-15,-20).
            Go.to(_transform, 0.2f, new GoTweenConfig().scale(new Vector3(0.9f, 0.9f, 0.9f)).setEaseType(GoEaseType.QuadOut));
            Go.to(shadowRect, 0.2f, new GoTweenConfig().anchoredPosition(new Vector2(-10, -10)).setEaseType(GoEaseType.QuadOut));
        }
    }

    public void PlayTimeDoublerEffect()
    {
        if (cachedData == null)
            return;

        // Doubles the cached data in place and redraws the timer; for example, 300 s becomes 600 s
        // and shows "10m". With no cached data nothing happens.
        cachedData.timeRemaining *= 2;

        SetTime(cachedData);

        // Set a juicy bump effect on the cardueue number
        GoTweenChain mGameplaySequence = new GoTweenChain();

        // The chain plays in order: the number grows to 2 over 0.1 s, then returns to 1 over 0.3
        // s.
        mGameplaySequence.append(new GoTween(numberOfCardRect, 0.1f, new GoTweenConfig().scale(2)));
        mGameplaySequence.append(new GoTween(numberOfCardRect, 0.3f, new GoTweenConfig().scale(1)));
        mGameplaySequence.play();
        cardUsesText.transform.scaleTo(0.4f, 1.5f);
    }
}
