/*
 * Card asset whose bonus registers a swap from targetType to replaceType in the run's tile-swap
 * table, then applies the base card bonuses.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewCard", menuName = "Cards/Tile Swap")]
public class Card_TileSwap : Card
{
	public TileType targetType = TileType.DestructibleKill;
	public TileType replaceType = TileType.JewelRed;

	public override void ApplyStatBonuses(CardBonusInfo bonus)
	{
		// Only one swap per target type: a second card with the same target adds nothing.
		if (bonus.tileSwaps.ContainsKey(targetType) == false)
		{
			bonus.tileSwaps.Add(targetType, replaceType);
		}
		else
		{
			Debug.LogError(string.Format("Already active tile swap! {0} for {1}. This card will do nothing...", targetType, replaceType));
		}

		base.ApplyStatBonuses(bonus);
	}
}
