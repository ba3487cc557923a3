/*
 * Manages the card catalogue and the daily shop: it rolls random cards by rarity, builds gift
 * packs, refreshes a featured set and two featured cards once per day, and spends the remaining
 * time on equipped cards. It reads and writes the save data held by GM.inst, and Start waits until
 * that exists before SetupRolls seeds the three rarity dice and buckets availableCards by rarity
 * into preSortedCards, which GetRandomCard and the pack builders depend on. LateUpdate flashes
 * in-game cards named by the current CardBonusInfo each frame and, every tenth frame, either
 * refreshes the shop on a new day or restores today's picks from the save. CalculateCardBonuses
 * builds that CardBonusInfo from the loadout, and DeductCardTime spends card time after a run,
 * moving expired cards into discardedCards. GiftPack writes its cards into a save, CardBonusInfo
 * collects stat effects, and ActiveBet pairs a bet card with a progress count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CardM : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it stays null until this component has awoken.
	/// </summary>
	public static CardM inst = null;
	public List<Card> availableCards = new List<Card>();
	public List<Card> indexedCards = new List<Card>();
	public List<Card> firstPackContents = new List<Card>();
	public List<Card> secondPackContents = new List<Card>();
	public Card earlyHeadstartCard;
	/// <summary>
	/// Filled once by SetupRolls and empty before that; a rarity with no available cards gets no
	/// key at all.
	/// </summary>
	public Dictionary<CardRarity,List<Card>> preSortedCards = new Dictionary<CardRarity, List<Card>>();
	public List<CardSet> availableCardSets = new List<CardSet>();
	public float cardSetDuration = 120f;
	public CardSet todaysSet;
	public List<Card> todaysCards = new List<Card>();
	[Tooltip(" None = 0, Drilling = 1, Shields = 2, Currency = 3, Death = 4, Enemy = 5, World = 6, Wildcard = 7")]
	public List<Sprite> defaultFamilySprites = new List<Sprite>();
	/// <summary>
	/// Starting chances for the common, rare and epic DiceRolls; SetupRolls also writes them over
	/// the startChance of rolls already in the save, so a changed value here reaches existing
	/// saves.
	/// </summary>
	public int commonCardChance = 15;
	public int rareCardChance = 5;
	public int epicCardChance = 1;
	/// <summary>
	/// Holds five entries, as giftPackIDs does; entries at the same index sit side by side.
	/// </summary>
	public string[] giftPackNames = new string[]{
		"Gift Pack",
		"The Crate",
		"Heroes Chest",
		"Free Gift",
		"Earn Gift Reward"
	};
	public string[] giftPackIDs = new string[]{
		"IAP_GIFT_PACK",
		"IAP_THE_CRATE",
		"IAP_HEROES_CHEST",
		"FREE GIFT",
		"IAP_EARN_GIFT"
	};
	/// <summary>
	/// Indexed by the CardRarity value cast to int, so the list needs one entry per rarity in enum
	/// order.
	/// </summary>
	public List<int> featuredCardBaseCosts = new List<int>() {25,50,75};
	public float featuredCardDuration = 120f;
	public int FeaturedCardBaseCost(int index)
	{
		// A card whose rarity casts to 1 costs 50 with the default list.
		return featuredCardBaseCosts[(int)todaysCards[index].cardRarity];
	}
	public int FeaturedCardTotalCost(int index)
	{
		// Price rises linearly with today's purchases of that slot: base 50 bought twice today
		// gives 50 + 50 * 2 = 150.
		return FeaturedCardBaseCost(index) + (FeaturedCardBaseCost(index) * GM.inst.currentSaveData.GetTimesFeaturedCardPurchasedToday(index));
	}
	public int FeaturedSetTotalCost
	{
		get
		{
			if(todaysSet == null)
				return 0;
			// Same linear rise as the featured cards: cost 100 bought once today gives 200; with
			// no set loaded the price is 0.
			return todaysSet.cost + (todaysSet.cost * GM.inst.currentSaveData.timesCurrentSetPurchasedToday);
		}
	}
	/// <summary>
	/// One slot per loadout index; ClearDiscardedCards writes exactly indices 0 to 2.
	/// </summary>
	public List<Card> discardedCards = new List<Card>() { null, null, null };
	public const int COLLECTOR_ACHIEVEMENT_REQ = 63;
	public Color[] familyColors;
	public Color[] familyColorsFrame;
	public Color[] rarityColors;
	/// <summary>
	/// Makes SetupRolls run its work once, and keeps LateUpdate idle until that has happened.
	/// </summary>
	private bool setupRolls = false;
	public CardBonusInfo currentCardBonusInfo;
	private void Awake()
	{
		inst = this;
	}
	/// <summary>
	/// Polls each frame until GM and its save data exist, because SetupRolls writes the dice into
	/// that save.
	/// </summary>
	private IEnumerator Start()
	{
		while(GM.inst == null || GM.inst.currentSaveData == null)
			yield return null;
		SetupRolls ();
	}
	private void LateUpdate()
	{
		if(!setupRolls)
			return;
		if(LM.inst.currentState == LevelState.Playing)
		{
			if(currentCardBonusInfo != null)
			{
				
				// A slot flashes when its card lists any callback type registered this frame among
				// its flashReasons, or when the card itself was queued in flashCards.
				for(int i = 0; i < Panel_CardRevive.inst.inGameCards.Length; i++)
				{
					bool flash = false;
					if(Panel_CardRevive.inst.inGameCards[i].cachedCard != null)
					{
						for(int k = 0; k < currentCardBonusInfo.thisFrameCallbacks.Count; k++)
						{
							if(!flash)
							{
								if(Panel_CardRevive.inst.inGameCards[i].cachedCard.flashReasons.Contains(currentCardBonusInfo.thisFrameCallbacks[k]) || currentCardBonusInfo.flashCards.Contains(Panel_CardRevive.inst.inGameCards[i].cachedCard))
									flash = true;
							}
						}
					}
					if(flash)
						Panel_CardRevive.inst.FlashCard(i);
				}
				
				// Both lists are emptied after use, so a flash request or callback applies only to
				// the frame it was registered in.
				currentCardBonusInfo.flashCards.Clear();
				currentCardBonusInfo.thisFrameCallbacks.Clear();
			}
		}
		// The shop check below runs only on every tenth frame.
		if(Time.frameCount % 10 != 0)
			return;

		if(GM.inst.currentSaveData != null)
		{
			DateTime nowTime = GM.inst.GetNowTime();
			if(Utilities.IsDateOnDifferentDay(nowTime,GM.inst.currentSaveData.lastShopRefresh))
			{
				Debug.LogWarning("Shop refresh!");
				todaysSet = GetUnusedCardSet();
				todaysCards.Clear();

				// Each pick is added to servedFeaturedCards before the next call, so the second
				// GetUnusedFeaturedCard call skips the first card.
				todaysCards.Add(GetUnusedFeaturedCard());
				GM.inst.currentSaveData.servedFeaturedCards.Add(todaysCards[0].uniqueCardId);

				todaysCards.Add(GetUnusedFeaturedCard());
				GM.inst.currentSaveData.servedFeaturedCards.Add(todaysCards[1].uniqueCardId);

				for(int i = 0; i < todaysCards.Count; i++)
				{
					Debug.Log("Todays featured card is: " + todaysCards[i].name);
					GM.inst.currentSaveData.SetFeaturedCard(i,todaysCards[i].uniqueCardId);
				}

				Debug.Log("Todays card set is: " + todaysSet.name);
				GM.inst.currentSaveData.currentSet = todaysSet.setId;
				GM.inst.currentSaveData.servedSets.Add(todaysSet.setId);
				// Resetting the purchase counters brings the featured prices back to their base
				// cost for the new day.
				GM.inst.currentSaveData.timesCurrentSetPurchasedToday = 0;
				GM.inst.currentSaveData.timesFeaturedCardsPurchasedToday.Clear();
				GM.inst.currentSaveData.SetLastShopRefreshTime(nowTime);
				GM.inst.SaveGame(true,false);
				if(Panel_Shop.inst.selected)
				{
					Panel_Shop.inst.Populate();
					Debug.LogWarning("Refresh shop screen since we're on that screen now");
				}
			}
			else if(todaysSet == null || todaysCards.Count == 0)
			{
				// Same day but nothing loaded in memory: today's picks are rebuilt from the save
				// unless any stored id is -1.
				if(GM.inst.currentSaveData.currentSet == -1 || GM.inst.currentSaveData.GetFeaturedCard(0) == -1 ||GM.inst.currentSaveData.GetFeaturedCard(1) == -1)
				{
					// not actually an error, just something that can happen and we need to recover from
					GM.inst.currentSaveData.lastShopRefresh = DateTime.MinValue;
					Debug.LogWarning("The current featured set or card is invalid, forcing a shop refresh...");
					return;
				}
				// Find returns null when the saved id no longer matches a set or card in the
				// lists.
				todaysSet = availableCardSets.Find(p=>p.setId == GM.inst.currentSaveData.currentSet);
				todaysCards.Clear();
				for(int i = 0; i < 2; i++)
				{
					todaysCards.Add(availableCards.Find(p=>p.uniqueCardId == GM.inst.currentSaveData.GetFeaturedCard(i)));
				}
			}
		}
	}
	/// <summary>
	/// Clears every loadout slot whose saved id no longer resolves to a card, and returns true if
	/// at least one slot was cleared.
	/// </summary>
	public bool VerifyCardIntegrity(SaveData sd)
	{
		bool needsReassigning = false;
		for(int i = 0; i < sd.currentLoadout.Count; i++)
		{
			if(sd.currentLoadout[i] != -1 && sd.GetLoadoutCard(i) == null)
			{
				Debug.Log(string.Format("Card at loadout index {0} with id {1} is no longer available. Removing from loadout...",i,sd.currentLoadout[i]));
				sd.currentLoadout[i] = -1;
				needsReassigning = true;
			}
		}
		return needsReassigning;
	}

	public bool HasCardsToDiscard()
	{
		for(int i = 0; i < discardedCards.Count; i++)
		{
			if(discardedCards[i] != null)
				return true;
		}
		return false;
	}
	/// <summary>
	/// Picks a rarity, then a card of it. With lockedRarity the rarity is minRarity exactly, and an
	/// Epic minimum forces Epic. Otherwise the common, rare and epic dice are rolled in turn until
	/// one succeeds at or above minRarity; a lower die is still rolled even when its rarity is
	/// below the minimum. With minimum Rare, a successful common roll is ignored and the rare die
	/// is tried in the same pass.
	/// </summary>
	public Card GetRandomCard(bool lockedRarity, CardRarity minRarity)
	{
		SetupRolls();
		int rarity = -1;
		if(minRarity == CardRarity.Epic)
			rarity = (int)CardRarity.Epic;

		if(lockedRarity)
			rarity = (int)minRarity;

		while(rarity == -1)
		{
			if(GM.inst.currentSaveData.commonRoll.Roll() && minRarity <= CardRarity.Common)
				rarity = (int)CardRarity.Common;
			else if(GM.inst.currentSaveData.rareRoll.Roll() && minRarity <= CardRarity.Rare)
				rarity = (int)CardRarity.Rare;
			else if(GM.inst.currentSaveData.epicRoll.Roll() && minRarity <= CardRarity.Epic)
				rarity = (int)CardRarity.Epic;
		}

		int goBreak = 0;
		// which card - if any - should drop
		int randCard = UnityEngine.Random.Range(0,preSortedCards[(CardRarity)rarity].Count);
		while (goBreak < 5000) 
		{// don't infinite loop
			goBreak++;
			for (int i = 0; i < preSortedCards[(CardRarity)rarity].Count; i++) 
			{
				if (UnityEngine.Random.Range (0f, 100f) < preSortedCards [(CardRarity)rarity] [randCard].cardDropChance) 
				{ // we rolled for dat card
					return preSortedCards [(CardRarity)rarity] [randCard];
				} 
				else 
				{// we didn't roll it - try the next one!
					randCard++;
					if (randCard >= preSortedCards [(CardRarity)rarity].Count)
						randCard = 0;
				}
			}
		}
		Debug.LogError("Couldn't get a random card!");
		return null;
	}
	/// <summary>
	/// Each die is created if absent; the rarity bucketing runs only on the first call.
	/// </summary>
	private void SetupRolls()
	{
		if(!setupRolls)
		{
			if(GM.inst.currentSaveData.commonRoll == null)
				GM.inst.currentSaveData.commonRoll = new DiceRoll(commonCardChance);
			else
				GM.inst.currentSaveData.commonRoll.startChance = commonCardChance;
			if(GM.inst.currentSaveData.rareRoll == null)
				GM.inst.currentSaveData.rareRoll = new DiceRoll(rareCardChance);
			else
				GM.inst.currentSaveData.rareRoll.startChance = rareCardChance;
			if(GM.inst.currentSaveData.epicRoll == null)
				GM.inst.currentSaveData.epicRoll = new DiceRoll(epicCardChance);
			else
				GM.inst.currentSaveData.epicRoll.startChance = epicCardChance;
			
			setupRolls = true;
			
			for(int i = 0; i < availableCards.Count; i++)
			{
				if(preSortedCards.ContainsKey(availableCards[i].cardRarity))
				{
					preSortedCards[availableCards[i].cardRarity].Add(availableCards[i]);
				}
				else
				{
					preSortedCards.Add(availableCards[i].cardRarity,new List<Card>(){availableCards[i]});
				}
			}
		}
	}
	/// <summary>
	/// A player with no cards gets firstPackContents, and on run 2 with an empty collection
	/// secondPackContents, regardless of rarities. After run 4, if the headstart card was never
	/// received, it fills the first slot and rarities[0] is skipped. A null roll leaves its slot
	/// out, so the result can be shorter than rarities. Example: {Common, Common, Rare} with the
	/// headstart card yields it plus one Common and one Rare.
	/// </summary>
	public List<Card> GetRandomCards(bool lockedRarity, bool forceUnique, params CardRarity[] rarities)
	{
		if(!GM.inst.currentSaveData.HasReceivedAnyCards())
			return firstPackContents;
		if(GM.inst.currentSaveData.NumRuns == 2 && GM.inst.currentSaveData.GetNumberOfValidCardsInCollection() == 0)
			return secondPackContents;

		List<Card> cards = new List<Card>();
		int startingRarityIndex = 0;
		if(GM.inst.currentSaveData.NumRuns > 4 && GM.inst.currentSaveData.GetCardData(earlyHeadstartCard.uniqueCardId) == null)
		{
			cards.Add(earlyHeadstartCard);
			startingRarityIndex++;
		}

		for(int i = startingRarityIndex; i < rarities.Length; i++)
		{
			Card card = GetRandomCard(lockedRarity, rarities[i]);
			if(card == null)
				continue;
			if(!forceUnique)
				cards.Add(card);
			else
			{
				if(cards.Contains(card))
				{
					// Repeats the same rarity index until a card not yet in the list is rolled.
					i--;
					continue;
				}
				else
				{
					cards.Add(card);
				}
			}
		}
		return cards;
	}

	public Card GetCard(int id)
	{
		return availableCards.Find(p=>p.uniqueCardId == id);
	}
	public Card GetCard(CardData data)
	{
		return GetCard(data.uniqueId);
	}
	/// <summary>
	/// Non-SecondPass cards apply their bonuses first, then SecondPass cards run over the same
	/// info, which already holds the first pass's results. usedCards also gets null entries for
	/// empty slots. In practice mode the info keeps its defaults and nothing is saved.
	/// </summary>
	public void CalculateCardBonuses()
	{
		Debug.LogWarning("Calculating card bonuses: ");
		CardBonusInfo info = new CardBonusInfo();
		// active cards
		if(!LM.inst.practiceMode)
		{
			for(int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
			{
				Card c = GM.inst.currentSaveData.GetLoadoutCard(i);
				info.usedCards.Add(c);
				if(c != null && !c.SecondPass)
					c.ApplyStatBonuses(info);
			}
			// Process second pass (exclusions)
			for(int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
			{
				Card c = GM.inst.currentSaveData.GetLoadoutCard(i);
				if(c != null && c.SecondPass)
					c.ApplyStatBonuses(info);
			}
			// gem bonus screen
			if(GM.inst.currentSaveData.IsGemBonusActive())
				info.cashMultiplier++;
			GM.inst.SaveGame(true,false);
		}
		currentCardBonusInfo = info;
		Digger_Player.PrimaryPlayer.SetupCardBonuses(currentCardBonusInfo);
	}
	/// <summary>
	/// Skipped entirely for the first two runs. With time suppression, the lowest timeMultiplier
	/// among suppressing cards scales the time of every other card while the suppressing cards pay
	/// full time: time 60 at 0.5 costs others 30 and the suppressor 60. Results are rounded and
	/// floored at 0.
	/// </summary>
	public void DeductCardTime(float time)
	{
		if(GM.inst.currentSaveData.NumRuns <= 2)
		{
			Debug.LogWarning("Suppressing card time deduction");
			return;
		}

		float timeMultiplier = 1f;
		List<int> suppressingTimeCards = new List<int>();
		if(currentCardBonusInfo.hasTimeSuppression)
		{
			for(int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
			{
				Card c = GM.inst.currentSaveData.GetLoadoutCard(i);
				if(c != null && c.SuppressTimeAccessor != null)
				{
					timeMultiplier = Mathf.Min(timeMultiplier,c.SuppressTimeAccessor.timeMultiplier);
					suppressingTimeCards.Add(i);
				}
			}
		}
		// Earlier discards are cleared first, so discardedCards holds only cards that expire in
		// this call.
		ClearDiscardedCards();
		for(int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
		{
			CardData d = GM.inst.currentSaveData.GetLoadoutCardData(i);
			if(d != null)
			{
				d.uses++;
				d.updated = false;
				float subtraction = time;
				if(!suppressingTimeCards.Contains(i))
					subtraction *= timeMultiplier;
				d.timeRemaining = Mathf.Clamp(Mathf.Round(d.timeRemaining - subtraction),0,float.MaxValue);
				if(d.timeRemaining == 0)
				{
					// The expired card is kept at its slot index before the slot is emptied with
					// -1.
					discardedCards[i] = GM.inst.currentSaveData.GetLoadoutCard(i);
					GM.inst.currentSaveData.currentLoadout[i] = -1;
				}
			}
		}
	}
	public void ClearDiscardedCards()
	{
		discardedCards[0] = discardedCards[1] = discardedCards[2] = null;
	}

	public Color GetFamilyColor(CardFamily family)
	{
		return familyColors[Mathf.Clamp((int)family,0,familyColors.Length)];
	}
	public Color GetFamilyFrameColor(CardFamily family)
	{
		return familyColorsFrame[Mathf.Clamp((int)family,0,familyColorsFrame.Length)];
	}
	public Color GetRarityColor(CardRarity rarity)
	{
		return rarityColors[Mathf.Clamp((int)rarity,0,rarityColors.Length)];
	}
	/// <summary>
	/// Once every set has been served, the history is cleared. It then picks random entries from a
	/// copy of the list, dropping served ones until it finds one that has not been served;
	/// availableCardSets itself is left unchanged.
	/// </summary>
	public CardSet GetUnusedCardSet()
	{
		CardSet s = null;

		if(GM.inst.currentSaveData.servedSets.Count >= availableCardSets.Count)
		{
			Debug.LogWarning(string.Format("Player has seen all {0} sets, resetting...",availableCardSets.Count));
			GM.inst.currentSaveData.servedSets.Clear();

		}

		List<CardSet> allSets = new List<CardSet>(availableCardSets);
		while(s == null)
		{
			int randomSet = UnityEngine.Random.Range(0,allSets.Count);
			if(GM.inst.currentSaveData.servedSets.Contains(allSets[randomSet].setId))
			{
				allSets.RemoveAt(randomSet);
			}
			else
				s = allSets[randomSet];
		}
		return s;
	}
	/// <summary>
	/// Same selection as GetUnusedCardSet, over all available cards and servedFeaturedCards.
	/// </summary>
	public Card GetUnusedFeaturedCard()
	{
		Card s = null;

		if(GM.inst.currentSaveData.servedFeaturedCards.Count >= availableCards.Count)
		{
			Debug.LogWarning(string.Format("Player has seen all {0} featured cards, retting...",availableCards.Count));
			GM.inst.currentSaveData.servedFeaturedCards.Clear();

		}

		List<Card> allCards = new List<Card>(availableCards);
		while(s == null)
		{
			int randomCard = UnityEngine.Random.Range(0,allCards.Count);
			if(GM.inst.currentSaveData.servedFeaturedCards.Contains(allCards[randomCard].uniqueCardId))
			{
				allCards.RemoveAt(randomCard);
			}
			else
				s = allCards[randomCard];
		}
		return s;
	}
	// -- GIFT PACKS
	public GiftPack GetSmallPack()
	{
		SetupRolls();

		GiftPack pack = new GiftPack();

		bool doRareRoll = false;
		if(GM.inst.currentSaveData.rareRoll.Roll())
			doRareRoll = true;
		
		CardRarity[] cardArray = GenerateCardArray(GM.inst.currentShopInventory.freComCar,0,0);


		TimeSpan unopenedTime = GM.inst.currentSaveData.TimeGiftHasSpentUnopened();

		Debug.Log(string.Format("Time spent since last free gift: {0}d {1}h {2}m", 
			unopenedTime.Days, 
			unopenedTime.Hours,
			unopenedTime.Minutes));
		if(unopenedTime.TotalDays >= 3)
		{
			cardArray = GenerateCardArray(GM.inst.currentShopInventory.freComCar-1,0,1);
			doRareRoll = false;
		}

		if(!doRareRoll)
			pack.cards = GetRandomCards(true,!GM.inst.currentSaveData.HasReceivedAnyCards(),cardArray);
		else
		{		
			cardArray[cardArray.Length - 1] = CardRarity.Rare;
			pack.cards = GetRandomCards(true,!GM.inst.currentSaveData.HasReceivedAnyCards(),cardArray);
		}
		pack.type = GiftPackType.Basic;
		return pack;
	}
	/// <summary>
	/// A successful epic roll replaces the last entry, the last rare when medRarCar is above zero,
	/// with Epic.
	/// </summary>
	public GiftPack GetMediumPack()
	{
		SetupRolls();
		
		GiftPack pack = new GiftPack();
		
		bool doEpicRoll = false;
		if(GM.inst.currentSaveData.epicRoll.Roll())
			doEpicRoll = true;
		
		CardRarity[] cardArray = GenerateCardArray(GM.inst.currentShopInventory.medComCar,GM.inst.currentShopInventory.medRarCar,0);
		if(!doEpicRoll)
			pack.cards = GetRandomCards(true,!GM.inst.currentSaveData.HasReceivedAnyCards(),cardArray);
		else
		{		
			cardArray[cardArray.Length - 1] = CardRarity.Epic;
			pack.cards = GetRandomCards(true,!GM.inst.currentSaveData.HasReceivedAnyCards(),cardArray);
		}
		pack.type = GiftPackType.Medium;
		return pack;
	}
	/// <summary>
	/// No extra roll: the counts come straight from the shop inventory.
	/// </summary>
	public GiftPack GetLargePack()
	{
		SetupRolls();
		
		GiftPack pack = new GiftPack();
		
		CardRarity[] cardArray = GenerateCardArray(GM.inst.currentShopInventory.larComCar,GM.inst.currentShopInventory.larRarCar,GM.inst.currentShopInventory.larEpiCar);
		// Locked rarity makes each slot yield exactly the rarity listed for it.
		pack.cards = GetRandomCards(true,!GM.inst.currentSaveData.HasReceivedAnyCards(),cardArray);
		pack.type = GiftPackType.Mega;
		return pack;
	}
	/// <summary>
	/// Fills commons, then rares, then epics in order: (2,1,1) gives {C,C,R,E}.
	/// </summary>
	private CardRarity[] GenerateCardArray(int common,int rare,int epic)
	{
		CardRarity[] cards = new CardRarity[common + rare + epic];
		for(int i = 0; i < common; i++)
		{
			cards[i] = CardRarity.Common;
		}
		for(int i = common; i < common + rare; i++)
		{
			cards[i] = CardRarity.Rare;
		}
		for(int i = common + rare; i < cards.Length; i++)
		{
			cards[i] = CardRarity.Epic;
		}
		return cards;
	}
	[ContextMenu("Award featured set")]
	public GiftPack GetCurrentSetPack()
	{
		return GetPackForSet(todaysSet);
	}
	public GiftPack GetPackForSet(CardSet s)
	{
		// probably already setup but whatever
		SetupRolls();
		
		GiftPack pack = new GiftPack();
		for(int i = 0; i < s.contents.Count; i++)
		{
			pack.cards.Add(s.contents[i]);
		}
		// Every card from a set pack gets cardSetDuration in place of its own duration.
		pack.overrideDuration = cardSetDuration;
		pack.cardSet = s;
		return pack;
	}

	[ContextMenu("Print multi")]
	public float CalculateCurrentCardGemMultiplier()
	{
		float multi = 1f;
		Card c = null;
		for(int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
		{
			c = GetCard(GM.inst.currentSaveData.currentLoadout[i]);
			if(c != null)
				multi += c.GetAdditionalGemMultiplier();
		}
		if(GM.inst.currentSaveData.IsGemBonusActive())
			multi += 1;


		return multi;
	}
	/// <summary>
	/// Three units per remaining minute, times 1.5 for rare or 2 for epic, clamped to 1 to 99 and
	/// truncated: a rare with 600 seconds left gives 10 * 3 * 1.5 = 45.
	/// </summary>
	public int GetCardValue(Card c, CardData data)
	{
		float mod = ((data.timeRemaining / 60f) * 3);
		switch(c.cardRarity)
		{
		case CardRarity.Common:
			break;
		case CardRarity.Rare:
			mod *= 1.5f;
			break;
		case CardRarity.Epic:
			mod *= 2f;
			break;
		}
		return (int)Mathf.Clamp(mod,1,99);
	}

	public void SellCard(Card c, CardData data)
	{
		int val = GetCardValue(c,data);
		GM.inst.currentSaveData.AddCoins(val);
		// Zeroing the time after payment spends the card.
		data.timeRemaining = 0f;
		Debug.Log(string.Format("Sold {0} for {1} coins",c.name,val));
	}
	public List<Card> GetMostUsedCards(int count)
	{
		return GetMostUsedCards(count,false,CardRarity.Common);
	}
	public List<Card> GetMostUsedCards(int count, CardRarity requiredRarity)
	{
		return GetMostUsedCards(count,true,requiredRarity);
	}
	/// <summary>
	/// Keeps up to count deck entries with positive all-time use, sorted by use, highest first. An
	/// entry is admitted while the list is short or when it beats the current last entry; the last
	/// entry is dropped if the list overflows, then the list is re-sorted. With count 2 and uses 5,
	/// 9, 7 the result is 9, 7.
	/// </summary>
	private List<Card> GetMostUsedCards(int count, bool filterRarity, CardRarity requiredRarity)
	{
		List<CardData> used = new List<CardData>();
		for(int i = 0; i < GM.inst.currentSaveData.currentDeck.Count; i++)
		{
			if(filterRarity && GM.inst.currentSaveData.currentDeck[i].GetCard().cardRarity != requiredRarity)
				continue;
			if(GM.inst.currentSaveData.currentDeck[i].timeUsedAllTime <= 0)
				continue;
			if(used.Count < count || GM.inst.currentSaveData.currentDeck[i].timeUsedAllTime > used[used.Count-1].timeUsedAllTime)
			{
				used.Insert(0,GM.inst.currentSaveData.currentDeck[i]);
				if(used.Count > count)
					used.RemoveAt(used.Count - 1);
				used.Sort((a,b)=>
				          {
					if(a.timeUsedAllTime > b.timeUsedAllTime)
						return -1;
					return a.timeUsedAllTime < b.timeUsedAllTime ? 1 : 0;
				});
			}
		}
		
		Debug.Log(string.Format("Result: Found {0} cards",used.Count));
		List<Card> usedResult = new List<Card>();
		for(int i = 0; i < used.Count; i++)
		{
			usedResult.Add(used[i].GetCard());
			Debug.Log(string.Format("{0} - {1}s",usedResult[i].name,used[i].timeUsedAllTime));
		}
		return usedResult;
	}
}
public class GiftPack
{
	public GiftPackType type;
	public CardSet cardSet;
	public int bonusCoins = 0;
	public List<Card> cards = new List<Card>();
	public float overrideDuration = -1f;
	/// <summary>
	/// Bonus coins are added first. For a player with no cards yet, card i also goes into loadout
	/// slot i while such a slot exists. An overrideDuration of -1 keeps each card's own duration;
	/// doubleTime doubles after any override, so a 120 second set card becomes 240.
	/// </summary>
	public void ApplyGiftPack(SaveData data, bool doubleTime)
	{
		if(bonusCoins != 0)
			data.AddCoins(bonusCoins);
		bool forceAssign = !data.HasReceivedAnyCards();
		if(forceAssign)
			Debug.LogWarning("Assigning cards to slots automatically since this is the first gift pack");
		for(int i = 0; i < cards.Count; i++)
		{
			CardData newData = cards[i].CreateData();
			if(overrideDuration != -1f)
				newData.timeRemaining = overrideDuration;
			if(doubleTime)
				newData.timeRemaining *= 2;
			data.AddCardToDeck(newData);
			if(forceAssign && data.currentLoadout.Count > i)
				data.currentLoadout[i] = cards[i].uniqueCardId;
		}
	}
}
public class CardBonusInfo
{
	public float drillSpeedMultiplier;
	public float cashMultiplier = 1f;
	public int tileBonus = 0;
	public bool explosionOnDeath = false;
	public float explosionSize = 0;
	public int genericShields = 0;
	public Dictionary<KillReason,int> shields = new Dictionary<KillReason, int>();
	public float enemyCountMultiplier = 1f;
	public bool canDigThroughLava = false;
	public int headstartDepth = -1;
	public int cashForEnemyKill = 0;
	public bool suppressLasers = false;
	public bool endlessCaveIn = false;
	public List<BadGuyType> suppressedEnemies = new List<BadGuyType>();
	public float enemySpeedMultiplier;
	public bool doubleLasers = false;
	public float bombExplodeDurationMultiplier = 1f;
	public float bonusExchangeRate = 0f;
	public bool sloMoOnCaveIn = false;
	public int gemsPerMetre = 0;
	public bool playerGetsCaveInCredit = false;
	public Dictionary<KillReason,int> deathBonuses = new Dictionary<KillReason, int>();
	public bool playerCanDrillThroughEnemies = false;
	public List<Card> usedCards = new List<Card>();
	public bool hasTimeSuppression = false;
	public List<CardCallbackType> thisFrameCallbacks = new List<CardCallbackType>();
	public List<Card> flashCards = new List<Card>();
	public Dictionary<TileType,TileType> tileSwaps = new Dictionary<TileType, TileType>();
	public List<Card_Bet> activeBets = new List<Card_Bet>();
	public bool doubleGiants = false;
	public List<ActiveBet> betMilestones = new List<ActiveBet>();
	public Dictionary<TileType,int> perTileBonuses = new Dictionary<TileType, int>();
	/// <summary>
	/// Each callback type is stored once per frame; LateUpdate empties the list after flashing.
	/// </summary>
	public void RegisterCardCallback(CardCallbackType t)
	{
		if(!thisFrameCallbacks.Contains(t))
			thisFrameCallbacks.Add(t);
	}
	/// <summary>
	/// Follows chained swaps to the end: with A to B and B to C, A becomes C.
	/// </summary>
	public TileType ProcessTileSwap(TileType t)
	{
		while(tileSwaps.ContainsKey(t))
		{
			t = tileSwaps[t];
		}
		return t;
	}
}
/// <summary>
/// Pairs a bet card with an integer progress that starts at 0.
/// </summary>
public class ActiveBet
{
	public Card_Bet card;
	public int progress;
	public ActiveBet(Card_Bet c)
	{
		card = c;
	}
}
