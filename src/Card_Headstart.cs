/*
 * Headstart cards don't stack: the deepest headstartDepth among them is kept, 50 by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCard", menuName = "Cards/Headstart")]
public class Card_Headstart : Card
{
	public int headstartDepth = 50;

	public override Card_Headstart HeadstartAccessor { get { return this; } }

	public override void ApplyStatBonuses(CardBonusInfo bonus)
	{
		bonus.headstartDepth = Mathf.Max(bonus.headstartDepth, headstartDepth);
		base.ApplyStatBonuses(bonus);
	}
}
