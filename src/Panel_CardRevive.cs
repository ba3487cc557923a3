using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows cards that are currently in-game (in save data)
/// Handles the sequence to revive a player
/// </summary>
public class Panel_CardRevive : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the panel that awoke last is the one used.
    /// </summary>
    public static Panel_CardRevive inst = null;

    public CanvasGroup inGameCardsCanvas;
    public UICardSlot[] inGameCards;
    public GameObject[] inGameEmpty;
    public GameObject[] inGameBlocker;
    public CanvasGroup[] inGameGlow;

    public UICardSlot card;
    public GameObject root;
    public RectTransform position;
    public LocalizationLabel_Format saveLifeTitle;
    public LocalizationLabel_Format saveLifeReason;
    public CanvasGroup backCanvas;

    [HideInInspector]
    public bool reviveInProcess = false;


    void Awake()
    {
        inst = this;

        backCanvas.alpha = 0;   // so its fully transparent during animation
        // Both groups start hidden. SetupInGameCards fades the card list in.
        inGameCardsCanvas.alpha = 0;
    }

    /// <summary>
    /// Setup the status of player inGame cards
    /// </summary>
    public void SetupInGameCards()
    {
        // The loop runs over inGameCards, so inGameEmpty, inGameBlocker and inGameGlow need at
        // least as many entries.
        for (int i = 0; i < inGameCards.Length; i++)
        {
            inGameGlow[i].alpha = 0;
            CardData d = GM.inst.currentSaveData.GetLoadoutCardData(i);

            if (d == null)
            {
                inGameEmpty[i].SetActive(true);
                inGameCards[i].root.SetActive(false);
            }
            else
            {
                inGameEmpty[i].SetActive(false);
                inGameCards[i].root.SetActive(true);
                inGameCards[i].PopulateDisolve(d.GetCard(), false, true);
            }

            // Blockers are cleared on every setup. UseCard sets them again as cards are spent.
            inGameBlocker[i].SetActive(false);
        }

        inGameCardsCanvas.alphaTo(1f, 1f);
    }

    /// <summary>
    /// Hides list of inGame cards
    /// </summary>
    public void HideInGameCards()
    {
        inGameCardsCanvas.alphaTo(0.33f, 0);
    }

    /// <summary>
    /// Plays a glow animation on a card slot
    /// </summary>
    public void FlashCard(int slotID)
    {
        if (inGameCards[slotID] != null)
        {
            Go.killAllTweensWithTarget(inGameGlow[slotID]);
            inGameGlow[slotID].alpha = 1;
            inGameGlow[slotID].alphaTo(0.3f, 0f);
        }
    }

    /// <summary>
    /// Marks the slot as in use and adds a blocker
    /// </summary>
    public void UseCard(int cardID)
    {
        for (int i = 0; i < inGameCards.Length; i++)
        {
            // Matching is by uniqueCardId, and only the first matching slot is blocked.
            if (inGameCards[i].cachedCard != null && inGameCards[i].cachedCard.uniqueCardId == cardID)
            {
                inGameBlocker[i].SetActive(true);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the world position of the card in the lists
    /// </summary>
    public Vector3 GetCardWorldPos(int cardID)
    {
        for (int i = 0; i < inGameCards.Length; i++)
        {
            if (inGameCards[i].cachedCard != null && inGameCards[i].cachedCard.uniqueCardId == cardID)
            {
                return CM.inst.theCamera.ScreenToWorldPoint(inGameCards[i]._transform.position);
            }
        }

        // Returned when no slot holds the card.
        return Vector3.zero;
    }

    /// <summary>
    /// Gets the cache list slot a card is in
    /// </summary>
    public int GetCardSlot(int cardID)
    {
        for (int i = 0; i < inGameCards.Length; i++)
        {
            if (inGameCards[i].cachedCard != null && inGameCards[i].cachedCard.uniqueCardId == cardID)
            {
                return i;
            }
        }

        // Falls back to slot 0 when no slot holds the card, so the revive animation then starts at
        // the first slot.
        return 0;
    }

    /// <summary>
    /// Plays the death card sequence for a given card
    /// Displayed on-top of the death sequence
    /// </summary>
    public IEnumerator PlayReviveSequence(Card c, Digger_Player player)
    {
        // Cleared only at the end of this coroutine. If the coroutine is stopped early, the flag
        // stays true.
        reviveInProcess = true;

        position.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Screen.width);  // corrects scaling for ipad, etc
        position.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Screen.height);

        // The start point is the top-left of the screen, moved right 80 units per slot. For
        // example, slot 2 at scale 1 on a 1920-wide screen starts at x = -960 + 160 = -800.
        Vector2 screenPos = new Vector2(Screen.width * -0.5f, Screen.height * 0.5f) * UICanvasController.GetScale();
        screenPos.x += GetCardSlot(c.uniqueCardId) * (80f * UICanvasController.GetScale());

        backCanvas.alpha = 0;
        saveLifeTitle.PopulateText(c.LifeSavedTitle);
        saveLifeReason.PopulateText(c.cardDescription, c.cardDescriptionArguments);
        card._transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        root.SetActive(true);
        card.gameObject.SetActive(true);
        card.Populate(c, c.CreateData(), true);  // show bigger
        position.anchoredPosition = screenPos;
        // Stops any fade still running on the card canvases, so the alphas set below are not
        // overwritten.
        Go.killAllTweensWithTarget(card.canvasBig);
        Go.killAllTweensWithTarget(card.canvasSmall);
        card.canvasBig.alpha = 1;
        card.canvasSmall.alpha = 0;
        backCanvas.alpha = 1;

        // move card to middle
        Vector2 screenTargetPos = new Vector2(0, 50f);
        
        UseCard(c.uniqueCardId);

        SM.inst.PlaySFX(SFXType.UI_USE_CARD_IN_GAME);

        Go.to(card._transform, 0.4f, new GoTweenConfig().setTimeScale(9).scale(Vector3.one).setEaseType(GoEaseType.BackOut));
        Go.to(position, 0.8f, new GoTweenConfig().setTimeScale(9).anchoredPosition(screenTargetPos).setEaseType(GoEaseType.SinusoidalInOut));

        // Waits use unscaled time, so the sequence keeps running while game time is slowed or
        // paused.
        float t = 1f;
        while (t > 0) {
            t -= Time.unscaledDeltaTime;
            yield return null;
        }

        // shrink the card
        Go.to(card._transform, 0.4f, new GoTweenConfig().setTimeScale(9).scale(new Vector3(0.2f, 0.2f, 0.2f)).setEaseType(GoEaseType.BackOut));

        t = 0.7f;
        while (t > 0) {
            t -= Time.unscaledDeltaTime;
            yield return null;
        }

        // The back canvas is left half faded rather than hidden.
        card.gameObject.SetActive(false);
        backCanvas.alphaTo(0.5f, 0f);
        reviveInProcess = false;
    }
}
