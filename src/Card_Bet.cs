/*
 * Bet card: each copy adds its own ActiveBet milestone and lists itself as an active bet, so two
 * bet cards give two bets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCard", menuName = "Cards/Bet")]
public class Card_Bet : Card
{
	public CardBetType BetType;
	public int RequiredAmount = 100;
	public int betReward = 50;

	public override Card_Bet BetAccessor { get { return this; } }

	public override void ApplyStatBonuses(CardBonusInfo bonus)
	{
		bonus.betMilestones.Add(new ActiveBet(this));
		bonus.activeBets.Add(this);
		base.ApplyStatBonuses(bonus);
	}
}
