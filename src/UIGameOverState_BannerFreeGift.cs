/*
 * End-of-game banner that completes as soon as it slides in. Clicking it hides the banner and
 * opens a 25-coin gift.
 */
using UnityEngine;

public class UIGameOverState_BannerFreeGift : UIGameOverState {
    public override void Play(bool fast = false)
    {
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

    public void OnClickedFreeGift()
    {
        //Don't wanna clickey any more
        _root.SetActive(false);

        GiftPack gp = new GiftPack();
        gp.type = GiftPackType.EndOfGameFreeGift;
        gp.bonusCoins = 25;
        Panel_GiftPackAward.inst.OpenGift(gp, null);
    }
}
