/*
 * Only flags time suppression in the bonus. timeMultiplier, held between 0 and 1, isn't copied
 * into it and is reached through SuppressTimeAccessor.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCard", menuName = "Cards/Suppress Time")]
public class Card_SuppressTime : Card
{
	[Range(0f, 1f)]
	public float timeMultiplier = 0.5f;

	public override Card_SuppressTime SuppressTimeAccessor { get { return this; } }

	public override void ApplyStatBonuses(CardBonusInfo bonus)
	{
		bonus.hasTimeSuppression = true;
		base.ApplyStatBonuses(bonus);
	}
}
