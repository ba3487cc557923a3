/*
 * Grants a free small card pack and starts the timer until the next one is available. Update keeps
 * the gift key enabled only while the save data reports a gift as available.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class UIShopWidget_FreeGift : UIShopWidget
{
    public UIKey freeGiftKey;
    public Text cardAmountText;

    public LocalizationLabel_Format packContents;

    public override bool ShouldShowWidget()
    {
        return true;
    }

    public override void Populate()
    {
        base.Populate();

        cardAmountText.text = string.Format("{0}x", GM.inst.currentShopInventory.freComCar);
        packContents.PopulateText("PACK_CONTENTS", new string[] { GM.inst.currentShopInventory.freComCar.ToString() });
    }

    void Update()
    {
        // Disabled equal to availability means the key is out of date, so SetDisabled runs only
        // when the state changes.
        if (freeGiftKey.disabled == GM.inst.currentSaveData.FreeGiftAvailable)
        {
            freeGiftKey.SetDisabled(!GM.inst.currentSaveData.FreeGiftAvailable);
        }
    }

    public void OnClickedGift_Small()
    {
        GiftPack pack = CardM.inst.GetSmallPack();
        Panel_GiftPackAward.inst.OpenGift(pack, null);

        GM.inst.currentSaveData.LogShopEvent(ShopEvent.FreeGift);
        // The next gift time is set to now plus FREEGIFT_FREQUENCY_MINUTES after the pack is
        // opened.
        GM.inst.currentSaveData.nextGiftTime = GM.inst.GetNowTime() + System.TimeSpan.FromMinutes(GM.inst.FREEGIFT_FREQUENCY_MINUTES);
    }
}
