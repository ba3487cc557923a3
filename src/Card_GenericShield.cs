/*
 * Each equipped generic shield card adds one to the shared count of generic shields.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCard", menuName = "Cards/Generic Shield")]
public class Card_GenericShield : Card
{
	public override Card_GenericShield GenericShieldAccessor { get { return this; } }

	public override void ApplyStatBonuses(CardBonusInfo bonus)
	{
		bonus.genericShields++;
		base.ApplyStatBonuses(bonus);
	}
}
