/*
 * Turns on the death explosion. With several such cards, the largest explosionSize wins rather
 * than the sizes adding up.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCard", menuName = "Cards/Explosion On Death")]
public class Card_ExplosionOnDeath : Card
{
	public float explosionSize = 5f;

	public override Card_ExplosionOnDeath ExplosionOnDeathAccessor { get { return this; } }

	public override void ApplyStatBonuses(CardBonusInfo bonus)
	{
		bonus.explosionOnDeath = true;
		bonus.explosionSize = Mathf.Max(bonus.explosionSize, explosionSize);
		base.ApplyStatBonuses(bonus);
	}
}
