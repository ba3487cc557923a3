/*
 * Lists today's featured cards with their coin prices and sells them. Populate builds each slot's
 * display data, and a purchase deducts coins, counts the buy, opens a gift pack holding the card
 * and then repopulates. A notification prompt follows once the gift is dismissed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class UIShopWidget_FeaturedCard : UIShopWidget
{
    public UICardSlot[] dailyCardSlots;
    public UIKey_CoinButton[] dailyCardKeys;

    public override bool ShouldShowWidget()
    {
        return true;
    }

    public override void Populate()
    {
        base.Populate();

        // todaysCards and dailyCardKeys are read at the same index, so each needs at least as many
        // entries as dailyCardSlots; null cards leave their slot unchanged.
        for (int c = 0; c < dailyCardSlots.Length; c++)
        {
            Card card = CardM.inst.todaysCards[c];

            if (card != null)
            {
                CardData data = card.CreateData();

                // The displayed time is doubled when the player owns the time doubler; a duration
                // of 60 is shown as 120.
                data.timeRemaining = CardM.inst.featuredCardDuration;
                
                if (GM.inst.currentSaveData.hasTimeDoubler)
                    data.timeRemaining *= 2f;
                
                // Use counts and update time come from the saved copy so the slot matches what the
                // player already owns.
                CardData prevData = GM.inst.currentSaveData.GetCardData(card);

                if (prevData != null)
                {
                    data.uses = prevData.uses;
                    data.updated = prevData.updated;
                }

                dailyCardSlots[c].Populate(card, data, false, false);
                dailyCardKeys[c].SetCost(CardM.inst.FeaturedCardTotalCost(c));
            }
        }
    }

    public void OnClicked_DailyCard(int index)
    {
        // The same total is used for analytics and the deduction, and it is read before the
        // purchase count changes.
        int total = CardM.inst.FeaturedCardTotalCost(index);

        Analytics.CustomEvent("Spend_Coins", new Dictionary<string, object>
        {
            { "Type", "Buy Daily Card" },
            { "Amount", total },
        });

        // deduct cost
        GM.inst.currentSaveData.DeductCoins(total);

        // record number of times featured card bought today
        GM.inst.currentSaveData.SetTimesFeaturedCardPurchasedToday(index, GM.inst.currentSaveData.GetTimesFeaturedCardPurchasedToday(index) + 1);

        // give the pack + override time duration
        GiftPack gift = new GiftPack();
        gift.cards.Add(CardM.inst.todaysCards[index]);
        // The gift uses the base featured duration, without the doubler factor applied in
        // Populate.
        gift.overrideDuration = CardM.inst.featuredCardDuration;

        // show gift
        GM.inst.currentSaveData.LogShopEvent(ShopEvent.FeaturedCard);
        Panel_GiftPackAward.inst.OpenGift(gift, OnFinishedGift);
        // Repopulating after the count update refreshes the slots and prices.
        Populate();
    }

    void OnFinishedGift()
    {
        Panel_NotificationRequest.inst.DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext.Shop);
    }
}
