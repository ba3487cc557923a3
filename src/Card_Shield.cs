/*
 * Counts shields per KillReason. The first card for a reason creates an entry of 1, and each
 * further card increments it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCard", menuName = "Cards/Shield")]
public class Card_Shield : Card
{
	public KillReason shieldType;

	public override Card_Shield ShieldAccessor { get { return this; } }

	public override void ApplyStatBonuses(CardBonusInfo bonus)
	{
		if (bonus.shields.ContainsKey(shieldType))
			bonus.shields[shieldType]++;
		else
			bonus.shields.Add(shieldType, 1);
		base.ApplyStatBonuses(bonus);
	}
}
