/*
 * Fills the description with the shop's gemD value, then plays and completes at once. After the
 * ad, the panel hides either way. Only a finished ad logs the event, sets the bonus to expire gemD
 * minutes from now, and saves.
 */
using UnityEngine;

// Offers the timed double-gems bonus for watching an ad.
public class UIGameOverState_UpsellGemDoubler : UIGameOverState
{
	public LocalizationLabel_Format description;

	public override void Play(bool fast = false)
	{
		description.PopulateText("IAP_GEM_DOUBLE_DESC", GM.inst.currentShopInventory.gemD.ToString());

		base.Play(fast);

		if (!fast)
		{
			SM.inst.PlaySFX(SFXType.GO_EARN_COINS_SLIDE_IN, Vector3.zero);
		}
		Complete();
	}

	public void OnClickedWatchAd()
	{
		AdManager.inst.PlayVideoAd(AdTimerType.TimedDblGems, AdComplete);
	}

	void AdComplete(bool status)
	{
		_root.SetActive(false);
		if (!status)
			return;
		GM.inst.currentSaveData.LogShopEvent(ShopEvent.GemDoublerAd);
		GM.inst.currentSaveData.gemBonusExpires = GM.inst.GetNowTime().AddMinutes(GM.inst.currentShopInventory.gemD);
		GM.inst.SaveGame();
	}
}
