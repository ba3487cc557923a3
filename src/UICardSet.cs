/*
 * Shows one card set as a UI row. With no set data it shows a short locked row; otherwise it shows
 * a taller row with each card in a slot, plus equip or restock buttons. Populate keeps the set and
 * data so that Refresh, CanRestock and the click handlers can work on them later. SetCanvasState
 * hides the row when it scrolls out of the sets panel's view. Restocking spends coins, records the
 * purchase, opens a gift pack and repopulates the sets panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class UICardSet : MonoBehaviour
{
    CardSet cachedSet;
    CardSetData cachedData;

    public float heightOpen = 315;
    public float heightLocked = 125;

    public CanvasGroup canvas;
    public RectTransform _transform;

    public LocalizationLabel_Format setName;
    public LocalizationLabel_Format setDescription;

    public GameObject hiddenRoot;
    public GameObject displayRoot;

    public UICardSlot[] slots;

    public UIKey equipButton;
    public UIKey_CoinButton restockButton;

    Vector2 extents;

    public void Populate(CardSet set, CardSetData data, bool hideButtons = false)
    {
        cachedSet = set;
        cachedData = data;

        // A locked row (data null) uses heightLocked (125 by default) and an open row uses
        // heightOpen (315), so the panel's layout depends on data being set before this call.
        _transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, data == null ? heightLocked: heightOpen);

        hiddenRoot.SetActive(data == null);
        displayRoot.SetActive(data != null);

        if (data != null)
        {
            setName.PopulateText(set.cardSetName);
            setDescription.PopulateText(set.cardSetDescription);

            // The loop runs over slots.Length and indexes set.contents by the same i, so contents
            // must have at least as many cards as there are slots.
            for (int i = 0; i < slots.Length; i++)
            {
                CardData d = set.contents[i].CreateData();

                // Each slot shows a fresh full duration, doubled when the save owns the time
                // doubler. Only uses and the updated flag are copied from a saved card, not its
                // remaining time.
                d.timeRemaining = CardM.inst.cardSetDuration;
                if (GM.inst.currentSaveData.hasTimeDoubler)
                    d.timeRemaining *= 2f;

                CardData cd = GM.inst.currentSaveData.GetCardData(set.contents[i]);
                if (cd != null)
                {
                    d.uses = cd.uses;
                    d.updated = cd.updated;
                }

                slots[i].Populate(set.contents[i], d);
            }


            if (hideButtons)
            {
                equipButton.gameObject.SetActive(false);
                restockButton.gameObject.SetActive(false);
            }
            else
            {
                bool equip = cachedSet.CanEquip();
                equipButton.gameObject.SetActive(equip);
                // Equip wins over restock: restock only appears when the set can't be equipped and
                // CanRestock passes.
                restockButton.gameObject.SetActive(!equip && CanRestock());

                if (restockButton.gameObject.activeSelf)
                {
                    restockButton.SetCost(CardM.inst.FeaturedSetTotalCost);
                }
            }
        }
    }

    public void Refresh()
    {
        // hideButtons is not cached, so a refresh always reapplies the equip and restock buttons.
        Populate(cachedSet, cachedData);
    }

    /// <summary>
    /// Returns false as soon as any card in the set is missing from the save. Otherwise it returns
    /// true if at least one owned card has timeRemaining at or below zero. For example, three owned
    /// cards where one has 0 seconds left gives true.
    /// </summary>
    bool CanRestock()
    {
        CardData d = null;
        bool expired = false;

        for (int i = 0; i < cachedSet.contents.Count; i++)
        {
            d = GM.inst.currentSaveData.GetCardData(cachedSet.contents[i]);

            // Check to see if we even have this card!
            if (d == null)
                return false;
            else if (d.timeRemaining <= 0)
                expired = true;
        }

        return expired;
    }

    public void OnClicked_EquipSet()
    {
        for (int i = 0; i < cachedSet.contents.Count; i++)
        {
            // Writes the set's cards into loadout positions 0 to Count-1 in order, then redraws
            // the sets panel and the loadout so they show the new equip state.
            GM.inst.currentSaveData.currentLoadout[i] = cachedSet.contents[i].uniqueCardId;
        }

        Panel_CardSets.inst.Populate();
        UICardSlotManager.inst.PopulateLoadout(true);
    }

    public bool SetCanvasState(bool forceOff)
    {
        // Copied from Panel_CardSets
        if (forceOff)
        {
            canvas.alpha = 0;
            return true;
        }

        float contentOffset = Panel_CardSets.inst.content.anchoredPosition.y;

        // extents.x is the row's top and extents.y its bottom, both shifted by the content scroll
        // offset. For example, y -500, height 315 and offset 200 give top -300 and bottom -615.
        extents.x = _transform.anchoredPosition.y + contentOffset;
        extents.y = _transform.anchoredPosition.y - _transform.rect.height + contentOffset;

        // The row is hidden when its top is more than 100 units below the viewport height, or its
        // bottom is more than 100 above zero. Only the below-view result is returned to the
        // caller.
        bool doNotDraw_D = (extents.x < -(Panel_CardSets.inst.canvasRect.rect.height + 100));
        bool doNotDraw_U = (extents.y > 100);

        canvas.alpha = doNotDraw_D || doNotDraw_U ? 0 : 1;

        return doNotDraw_D;
    }

    public void OnClicked_Restock()
    {
        string eventName = "Spend_Coins";
        var properties = new Dictionary<string, object>();
        properties.Add("Type", "Restock Card Set");
        properties.Add("Amount", CardM.inst.FeaturedSetTotalCost);
        Analytics.CustomEvent(eventName, properties);

        // Coins are deducted and the daily purchase counter is raised before the set record is
        // updated.
        GM.inst.currentSaveData.DeductCoins(CardM.inst.FeaturedSetTotalCost);
        GM.inst.currentSaveData.timesCurrentSetPurchasedToday++;

        // Add this set to our bought list
        CardSetData data = GM.inst.currentSaveData.GetSetData(cachedSet);
        if (data != null)
        {
            data.timesPurchased++;
        }
        else
        {
            // If there is no saved record, a new one is built from CardM's todaysSet, not from
            // cachedSet, and added to purchasedSets.
            data = CardM.inst.todaysSet.CreateData();
            GM.inst.currentSaveData.purchasedSets.Add(data);
        }

        // Get the gift pack to display
        GiftPack gift = CardM.inst.GetPackForSet(cachedSet);
        GM.inst.currentSaveData.LogShopEvent(ShopEvent.FeaturedSetLegacy);

        Panel_GiftPackAward.inst.OpenGift(gift, null);

        // Repupolate the CardSets panel to redraw the featured set
        Panel_CardSets.inst.Populate();
    }
}
