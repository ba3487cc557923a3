/*
 * Sums death bonuses per KillReason. Two cards for the same reason at the default 50 give 100.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCard", menuName = "Cards/Target Death")]
public class Card_TargetDeath : Card
{
	public KillReason killReason;
	public int deathBonus = 50;

	public override Card_TargetDeath TargetDeathAccessor { get { return this; } }

	public override void ApplyStatBonuses(CardBonusInfo bonus)
	{
		if (bonus.deathBonuses.ContainsKey(killReason))
			bonus.deathBonuses[killReason] += deathBonus;
		else
			bonus.deathBonuses.Add(killReason, deathBonus);
		base.ApplyStatBonuses(bonus);
	}
}
