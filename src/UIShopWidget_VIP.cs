/*
 * Sells the VIP pass as an in-app purchase, flashing the heading until it is owned; success sets
 * the save flag and repopulates the shop.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopWidget_VIP : UIShopWidget
{
    public UIKey_IAPButton buyButton;
    public GameObject headingFlasher;

    public override bool ShouldShowWidget()
    {
        return true;
    }

    public override void Populate()
    {
        base.Populate();

        // The flasher runs only while the pass is not owned.
        headingFlasher.SetActive(!GM.inst.currentSaveData.vipPass);
    }

    public void OnClicked_Purchase()
    {
        Purchaser.inst.BuyProduct(IAPItem.VIPPass, OnPurchaseComplete);
    }

    void OnPurchaseComplete(IAPResults result)
    {
        if (result == IAPResults.Success)
        {
            GM.inst.currentSaveData.vipPass = true;
            Panel_Shop.inst.Populate();
        }
        
        // The button is refreshed whatever the purchase result.
        buyButton.UpdateButton();
    }
}
