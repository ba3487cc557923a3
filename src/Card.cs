/*
 * Base card asset. Subclasses fold their effect into a shared CardBonusInfo and then call the
 * base, which only logs. A subclass's own typed Accessor returns itself while the others stay
 * null, so callers can ask for a card's kind without casting.
 */
using UnityEngine;
using System.Collections.Generic;

public class Card : ScriptableObject
{
	public int uniqueCardId;
	public string cardName;
	public string cardDescription;
	public string[] cardDescriptionArguments = new string[0];
	public CardRarity cardRarity;
	public CardFamily cardFamily;
	public float cardTime = 300f;
	[Range(0f, 100f)]
	public float cardDropChance = 100f;
	public string analyticName;
	public List<CardCallbackType> flashReasons = new List<CardCallbackType>();
	public string LifeSavedTitle = "CARD_LIFE_SAVED";
	public bool SecondPass;
	public Sprite cardIcon;

	public virtual Card_SuppressTime SuppressTimeAccessor { get { return null; } }
	public virtual Card_Bet BetAccessor { get { return null; } }
	public virtual Card_Shield ShieldAccessor { get { return null; } }
	public virtual Card_GenericShield GenericShieldAccessor { get { return null; } }
	public virtual Card_TargetDeath TargetDeathAccessor { get { return null; } }
	public virtual Card_ExplosionOnDeath ExplosionOnDeathAccessor { get { return null; } }
	public virtual Card_Headstart HeadstartAccessor { get { return null; } }

	public virtual void ApplyStatBonuses(CardBonusInfo bonus)
	{
		Debug.Log(string.Format("Applied card {0}", name));
	}

	public virtual float GetAdditionalGemMultiplier()
	{
		return 0f;
	}

	public CardData CreateData()
	{
		CardData d = new CardData();
		d.uniqueId = uniqueCardId;
		// New card data starts with the full cardTime, 300 seconds by default.
		d.timeRemaining = cardTime;
		return d;
	}

	public int IsInSlot()
	{
		return GM.inst.currentSaveData.currentLoadout.IndexOf(uniqueCardId);
	}

	public Sprite GetSprite()
	{
		if (cardIcon != null)
			return cardIcon;
		// Without its own icon, a card shows its family's sprite, indexed by the family's enum
		// value.
		return CardM.inst.defaultFamilySprites[(int)cardFamily];
	}

	public static string GetFamilyLocalizationKey(CardFamily family)
	{
		// For example, Shields gives "CARD_FAMILY_SHIELDS".
		return "CARD_FAMILY_" + family.ToString().ToUpper();
	}
}
