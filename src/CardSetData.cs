/// <summary>
/// Saved record of a bought set, keyed by set id; CreateData starts timesPurchased at 1.
/// </summary>
public class CardSetData
{
	public int id;
	public int timesPurchased;
}
