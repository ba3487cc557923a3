/*
 * Card set asset. CanEquip needs every card to have save data with time left and the set not
 * already equipped. IsEquipped needs every card in the loadout, so an empty set counts as equipped
 * and can never be equipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardSet : ScriptableObject
{
	public int setId;
	public int cost = 100;
	public string cardSetName;
	public string cardSetDescription;
	public List<Card> contents = new List<Card>();

	public CardSetData CreateData()
	{
		CardSetData d = new CardSetData();
		d.id = setId;
		d.timesPurchased = 1;
		return d;
	}

	public bool CanEquip()
	{
		for (int i = 0; i < contents.Count; i++)
		{
			CardData d = GM.inst.currentSaveData.GetCardData(contents[i]);
			if (d == null || d.timeRemaining <= 0)
				return false;
		}
		return !IsEquipped();
	}

	public bool IsEquipped()
	{
		for (int i = 0; i < contents.Count; i++)
		{
			if (!GM.inst.currentSaveData.IsCardInLoadout(contents[i]))
				return false;
		}
		return true;
	}
}
