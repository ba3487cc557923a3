/// <summary>
/// Keys the last-watched times that AdManager records per rewarded ad.
/// </summary>
public enum AdTimerType
{
	EndGameBanner,
	MediumCardPack,
	DoubleGems,
	CardRecharge,
	AutoDigbots,
	WeekendDeal,
	TimedDblGems
}
