/*
 * Sells the time doubler as an in-app purchase; on success the save flag is set and the whole shop
 * repopulates so card times double.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopWidget_TimeDoubler : UIShopWidget
{
    public UIKey_IAPButton buyButton;

    public override bool ShouldShowWidget()
    {
        return true;
    }

    public override void Populate()
    {
        base.Populate();
    }

    public void OnClicked_Purchase()
    {
        Purchaser.inst.BuyProduct(IAPItem.TimeDoubler, OnPurchaseComplete);
    }

    void OnPurchaseComplete(IAPResults result)
    {
        if (result == IAPResults.Success)
        {
            GM.inst.currentSaveData.hasTimeDoubler = true;
            Panel_Shop.inst.Populate();
        }
        
        // The button is refreshed whatever the purchase result.
        buyButton.UpdateButton();
    }
}
