/*
 * Sells the large pack either as an in-app purchase or for coins, and shows its common, rare and
 * epic counts and price. Both paths open a pack from CardM in the gift panel and log a shop event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class UIShopWidget_LargePack : UIShopWidget
{
    public UIKey_CoinButton largePackCoinKey;
    public Text commonCards;
    public Text rareCards;
    public Text epicCards;

    public LocalizationLabel_Format packContents;

    public override bool ShouldShowWidget()
    {
        return true;
    }

    public override void Populate()
    {
        base.Populate();

        largePackCoinKey.SetCost(GM.inst.LARGE_PACK_COST);

        commonCards.text = string.Format("{0}x", GM.inst.currentShopInventory.larComCar);
        rareCards.text = string.Format("{0}x", GM.inst.currentShopInventory.larRarCar);
        epicCards.text = string.Format("{0}x", GM.inst.currentShopInventory.larEpiCar);

        // The label gets the sum of the three counts; for example, 5 common, 3 rare and 1 epic
        // give 9.
        packContents.PopulateText("PACK_CONTENTS", new string[] { (GM.inst.currentShopInventory.larComCar + GM.inst.currentShopInventory.larRarCar + GM.inst.currentShopInventory.larEpiCar).ToString() });
    }

    public void OnClickedGift_LargeIAP()
    {
        Purchaser.inst.BuyProduct(IAPItem.LargePack, OnPurchaseComplete);
    }

    void OnPurchaseComplete(IAPResults result)
    {
        // Only a successful purchase grants the pack; any other result leaves the widget
        // unchanged.
        if (result == IAPResults.Success)
        {
            GiftPack pack = CardM.inst.GetLargePack();
            GM.inst.currentSaveData.LogShopEvent(ShopEvent.HeroPackIAP);
            Panel_GiftPackAward.inst.OpenGift(pack, null);
            Populate();
        }
    }

    public void OnClickedGift_LargeCoins()
    {
        // The coin path deducts and logs without repopulating, unlike the IAP path.
        GM.inst.currentSaveData.DeductCoins(GM.inst.LARGE_PACK_COST);
        Analytics.CustomEvent("Spend_Coins", new Dictionary<string, object>
        {
            { "Type", "Heroes Pack" },
            { "Amount", GM.inst.LARGE_PACK_COST },
        });
        GiftPack pack = CardM.inst.GetLargePack();
        GM.inst.currentSaveData.LogShopEvent(ShopEvent.HeroPackCoins);
        Panel_GiftPackAward.inst.OpenGift(pack, null);
    }
}
