/*
 * End-of-game banner that offers a video ad, or shows a VIP label to pass holders. It marks itself
 * done as soon as it appears, and a finished ad grants a coin gift.
 */
using UnityEngine;

public class UIGameOverState_BannerAd : UIGameOverState
{
    public LocalizationLabel_Format adKey;

    public override void Play(bool fast = false)
    {
        if (GM.inst.currentSaveData.vipPass)
        {
            adKey.PopulateText("IAP_VIP");
        }
        else
        {
            adKey.PopulateText("WATCHAD");
        }

        base.Play(fast);

		if (!fast)
		{
		  SM.inst.PlaySFX(SFXType.GO_EARN_COINS_SLIDE_IN, Vector3.zero);
        }
        Complete();
    }

    public override void Complete()
    {
        base.Complete();
    }

    public void OnClickedWatchAd()
    {
        AdManager.inst.PlayVideoAd(AdTimerType.EndGameBanner, AdCallback);
    }

    void AdCallback(bool status)
    {
        // The banner hides whatever the ad result is; only a successful ad grants the 75-coin
        // gift.
        _root.SetActive(false);
        if (!status)
            return;
        GiftPack gp = new GiftPack();
        gp.type = GiftPackType.EndOfGameAd;
        gp.bonusCoins = 75;
        Panel_GiftPackAward.inst.OpenGift(gp, null);
    }
}
