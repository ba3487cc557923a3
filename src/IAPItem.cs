/// <summary>
/// Items that can be bought through in-app purchase.
/// </summary>
public enum IAPItem
{
	LargePack,
	TimeDoubler,
	VIPPass,
	AutoDigBots
}
