/// <summary>
/// Shop actions logged in the save, such as the gem doubler ad.
/// </summary>
public enum ShopEvent
{
	FreeGift,
	MediumPackCoins,
	MediumPackAd,
	HeroPackCoins,
	HeroPackIAP,
	FeaturedCard,
	FeaturedSetCurrent,
	FeaturedSetLegacy,
	GemDoublerAd,
	WeekendDealCoins,
	WeekendDealAd
}
