/*
 * Sells the medium pack for coins or for watching a rewarded ad, and shows its common and rare
 * counts and the coin price. Each path opens a pack from CardM in the gift panel and logs its own
 * shop event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class UIShopWidget_MediumPack : UIShopWidget
{
    public UIKey_CoinButton mediumPackCoinKey;
    public UIKey_AdButton adKey;
    public Text commonText;
    public Text rareText;

    public LocalizationLabel_Format packContents;

    public override bool ShouldShowWidget()
    {
        return true;
    }

    public override void Populate()
    {
        base.Populate();

        mediumPackCoinKey.SetCost(GM.inst.MEDIUM_PACK_COST);
        // updateNow is set on every Populate.
        adKey.updateNow = true;

        commonText.text = string.Format("{0}x", GM.inst.currentShopInventory.medComCar);
        rareText.text = string.Format("{0}x", GM.inst.currentShopInventory.medRarCar);

        // The label shows the sum of the common and rare counts, such as 4 and 2 giving 6.
        packContents.PopulateText("PACK_CONTENTS", new string[] { (GM.inst.currentShopInventory.medComCar + GM.inst.currentShopInventory.medRarCar).ToString() });
    }

    public void OnClickedGift_MediumCoins()
    {
        GM.inst.currentSaveData.DeductCoins(GM.inst.MEDIUM_PACK_COST);
        Analytics.CustomEvent("Spend_Coins", new Dictionary<string, object>
        {
            { "Type", "Medium Pack" },
            { "Amount", GM.inst.MEDIUM_PACK_COST },
        });

        GiftPack pack = CardM.inst.GetMediumPack();
        GM.inst.currentSaveData.LogShopEvent(ShopEvent.MediumPackCoins);
        Panel_GiftPackAward.inst.OpenGift(pack, null);
    }

    public void OnClickedGift_MediumAd()
    {
        AdManager.inst.PlayVideoAd(AdTimerType.MediumCardPack, OnFinishedAd);
    }

    void OnFinishedAd(bool success)
    {
        // A skipped or failed ad gives nothing.
        if (success)
        {
            GiftPack pack = CardM.inst.GetMediumPack();
            GM.inst.currentSaveData.LogShopEvent(ShopEvent.MediumPackAd);
            Panel_GiftPackAward.inst.OpenGift(pack, null);
        }
    }
}
