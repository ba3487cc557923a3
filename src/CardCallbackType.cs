/// <summary>
/// Events a card can list in flashReasons.
/// </summary>
public enum CardCallbackType
{
	DrillTile,
	DrillLava,
	ReceivedCashFromTile,
	ReceiveCashFromKillingEnemy
}
