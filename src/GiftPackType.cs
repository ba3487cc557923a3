/// <summary>
/// Kinds of gift pack, each pinned to an explicit integer value.
/// </summary>
public enum GiftPackType
{
	Basic = 0,
	Medium = 1,
	Mega = 2,
	EndOfGameFreeGift = 3,
	EndOfGameAd = 4,
	WeekendDeal = 5
}
