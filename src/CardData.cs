/// <summary>
/// Saved state of one card. uniqueId leads back to the Card through CardM, and IsNew stays true
/// until the first use and is kept out of the JSON.
/// </summary>
public class CardData
{
	public int uniqueId;
	public float timeRemaining;
	public float timeUsedAllTime;
	public float timeUsedThisWeek;
	public int uses;
	public int timesRechargedSinceDepleted;
	public int timesRechargedTotal;
	public bool updated;

	public CardData()
	{
	}

	[TinyJSON.Exclude] public bool IsNew
	{
		get { return uses == 0; }
	}

	public Card GetCard()
	{
		return CardM.inst.GetCard(uniqueId);
	}
}
