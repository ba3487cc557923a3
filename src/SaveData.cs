/*
 * Holds the player's persisted game state with the logic that reads and changes it: coins, run
 * statistics, tutorial flags, shop and ad timers, card deck and loadout, bots, themes and skins.
 * Each DateTime is excluded from TinyJSON and mirrored by a long from DateTime.ToBinary, with -1
 * meaning unset. PrepareForSave fills some of those longs before saving, other setters write
 * theirs at once, and OnDeserialized restores the DateTimes after decoding. RecordRun folds each
 * run into the counter classes at the end of the file, which GenerateStats hands to the stat
 * screen. Many members call GM.inst for the current time and shop settings.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using TinyJSON;

public class SaveData
{
	// Max amount of coins the player can have
	public const int MAX_COINS = int.MaxValue;

	/// <summary>
	/// Kept only in memory; serialisedOriginTime and serialisedSaveTime carry these through JSON,
	/// and OnDeserialized restores them.
	/// </summary>
	[Exclude] public DateTime originTime;
	[Exclude] public DateTime saveTime;

	public int version;
	public float buildVersion;

	public long serialisedOriginTime = -1;
	public long serialisedSaveTime = -1;

	public int coins;
	public int currentDepthTotal;
	public int leftOverGems;
	
	// Various performance counters can go here.
	[TinyJSON.Exclude] public int gamesPlayedSession;
	public int gamesPlayed;
	public MinMaxAvgIntContainer depthStat = new MinMaxAvgIntContainer();
	public MinMaxAvgIntContainer cashStat = new MinMaxAvgIntContainer();
	public MinMaxAvgFloatContainer timeStat = new MinMaxAvgFloatContainer();
	public StatContainer killReasons = new StatContainer();
	public StatContainer killedByDiggers = new StatContainer();
	public StatContainer tilesDrilled = new StatContainer();
	public StatContainer tilesExploded = new StatContainer();
	public StatContainer enemiesKilled = new StatContainer();
	public StatContainer miscellaneousEvents = new StatContainer();
	public StatContainer shopEvents = new StatContainer();
	
	// Various tutorial stuff
	[TinyJSON.Exclude] public int gamesPlayedThisSessionWithNoCards;
	[TinyJSON.Exclude] public int gamesPlayedThisWithNoCardsAndCoinsToSpend;
	public bool seenDepletedCardsTutorial;
	public bool seenForcedCardsTutorial;
	public bool seenCardLoadoutTutorial;
	public bool seenForceShowGiftTutorial;
	public bool seenForceAbilityDeckTutorial;
	public bool seenFirstDrillBotTutorial;
	public bool seenSwipeMovementTutorial;
	public bool seenFirstGameOverLevels;
	public bool seenFirstGameOverResources;
	public bool hasOpenedCardSets;
	
	// Card Shop Stuff
	[TinyJSON.Include] int numRuns;
	/// <summary>
	/// Binary DateTime values with -1 for unset; the shop refresh and view pair are written by
	/// their setters, the gem bonus one by PrepareForSave, and the general ad view one by the
	/// LastGeneralAdView property.
	/// </summary>
	public long serialisedlastShopRefresh = -1;
	public long serialisedlastShopView = -1;
	public long serialisedGemBonusExpires = -1;
	public long serialisedLastGeneralAdView = -1;
	[TinyJSON.Exclude] public DateTime lastShopRefresh;
	[TinyJSON.Exclude] public DateTime lastShopView;
	[TinyJSON.Exclude] public DateTime gemBonusExpires;
	/// <summary>
	/// Holds NumRuns as it was at the last ad, written by SetLastInterstitialData.
	/// </summary>
	public int lastAdRun;  // Not "Include" so that we don't increment serialus version.
	public bool hasTimeDoubler;
	public bool hasEverBoughtHeroPack;
	public int timesCurrentSetPurchasedToday;
	public int lastShopInventoryDownloadDay = -1;
	public List<int> servedSets = new List<int>();
	public int currentSet = -1;
	/// <summary>
	/// Indexed by featured slot; GetFeaturedCard and SetFeaturedCard read it and pad it, with -1
	/// for a slot not yet filled.
	/// </summary>
	public List<int> servedFeaturedCards = new List<int>();
	public List<int> currentFeaturedCards = new List<int>();
	/// <summary>
	/// Parallel to currentFeaturedCards by slot index, padded with 0 instead of -1.
	/// </summary>
	public List<int> timesFeaturedCardsPurchasedToday = new List<int>();
	
	// Weekend Deals
	public long serialisedNextWeekReset = -1;
	public List<int> currentWeekendDealCards = new List<int>();
	[TinyJSON.Exclude] public DateTime nextWeekReset;
	public float timeSpentPlayingWithFullSlots;  // Always record for everyone
	public int timesWatchedAdForWeekendDealThisWeekend;
	public int timesPurchasedWeekendDealThisWeekend;
	
	// Save data fixes
	public int saveDataFixLevel;
	
	// Nobody leaves a gift unopened.
	public DiceRoll commonRoll;
	public DiceRoll rareRoll;
	public DiceRoll epicRoll;
	public long serialisedGiftTime = -1;
	[TinyJSON.Exclude] public DateTime nextGiftTime;
	
	// Optiones and settings
	public bool showFrameRate;
	/// <summary>
	/// Stored as an int so TinyJSON writes a number; GetParticleMultiplier casts it back to
	/// ParticleIntensity.
	/// </summary>
	public int particleIntensity = (int)ParticleIntensity.Medium;
	public bool screenShake = true;
	public int currentFilter = (int)CardFilter.None;
	public bool opt_muteAudio;
	public float opt_sfxVolume = 1f;
	public float opt_musicVolume = 1f;
	public bool opt_notifications;
	public bool opt_conserveBattery;
	public bool hasAskedRateUsFixed;
	public int opt_language = -1;  // -1 = System default
	[TinyJSON.Include] public int opt_shareMode;  // ShareMode enum, use accessor
	[TinyJSON.Include] public int opt_recordMode;  // RecordMode enum
	public bool opt_recordMic;
	public bool opt_recordCamera;
	public bool askedForNotifications;
	
	/// <summary>
	/// Typed view over opt_shareMode; excluded so that only the int is serialised.
	/// </summary>
	[TinyJSON.Exclude] public ShareMode ShareMode
	{
		get { return (ShareMode)opt_shareMode; }
		set { opt_shareMode = (int)value; }
	}
	[TinyJSON.Exclude] public RecordMode RecordMode
	{
		get { return (RecordMode)opt_recordMode; }
		set { opt_recordMode = (int)value; }
	}
	
	// Time the player last received a general Ad View
	[TinyJSON.Exclude] public DateTime LastGeneralAdView
	{
		// Reads the long directly rather than a cached DateTime, so it needs no OnDeserialized
		// step; an unset value yields DateTime.MinValue.
		get
		{
			if (serialisedLastGeneralAdView != -1)
			{
				return DateTime.FromBinary(serialisedLastGeneralAdView);
			}
			else
			{
				return DateTime.MinValue;
			}
		}
		set { serialisedLastGeneralAdView = value.ToBinary(); }
	}

	// Card Cards.
	public List<int> currentLoadout = new List<int>(new int[] { -1, -1, -1 });
	/// <summary>
	/// Owned cards, matched by CardData.uniqueId; AddCardToDeck keeps one entry per id, and the
	/// three currentLoadout slots hold those ids with -1 as empty.
	/// </summary>
	public List<CardData> currentDeck = new List<CardData>();

	// IAP in game stuff
	public List<CardSetData> purchasedSets = new List<CardSetData>();
	
	// Mission Data
	public Dictionary<int, long> adTimers = new Dictionary<int, long>();
	/// <summary>
	/// Filled on demand by GetMissionData, keyed by MissionType cast to int.
	/// </summary>
	public Dictionary<int, MissionData> missionData = new Dictionary<int, MissionData>();
	
	// Bots
	public int botGemStore;
	public int maxBotCount;
	public int metresTravelledOnCurrentBotLevel;
	/// <summary>
	/// PrepareForSave writes each bot's last dig time into its long.
	/// </summary>
	public List<DigBotData> bots = new List<DigBotData>();

	public bool vipPass;
	public bool autoBots;

	public int bucketsEmptied;
	public bool shownBotUpsell;
	[TinyJSON.Exclude] public DateTime digBotAdPeriod;
	/// <summary>
	/// Written together with digBotAdPeriod in SetDigBotAdPeriod.
	/// </summary>
	public long serialisedDigBotAdPeriod = -1;
	
	/// <summary>
	/// Starts at 1; GetLevelMulti adds 2% per level above 1, and RecordRun only passes runs to
	/// missions above level 1.
	/// </summary>
	public int level = 1;

	// Achievements
	public List<AchievementData> achievementData = new List<AchievementData>();
	
	// Player skins for different things.
	public List<int> ownedPSkins = new List<int>();

	// Themes
	public int currentTheme;
	/// <summary>
	/// Distinct ThemeTypes values ever played, kept unique by LogThemePlayed.
	/// </summary>
	public List<int> playedThemes = new List<int>();
	public bool shuffleTheme;
	
	// Yeah, otherwise we bought a skin.
	public int currentPSkin;
	public bool shuffleSkin;
	
	// Constructor, as we need to initialise a variety of stuff that we can't assign up above
	public SaveData()
	{
		// Calls GM.inst, so that singleton must exist before a SaveData is built. Both times start
		// at now, and OnDeserialized overwrites them when a stored value exists.
		nextGiftTime = GM.inst.GetNowTime();
		originTime = GM.inst.GetNowTime();
		ownedPSkins.Add((int)PlayerSkin.Default);
		ownedPSkins.Add((int)PlayerSkin.Explodonaut);  // Starter skin!!
	}

	/// <summary>
	/// Reads as 0 and ignores writes while GM.inst.forcePracticeMode is set, so practice runs never
	/// change the stored numRuns.
	/// </summary>
	[TinyJSON.Exclude] public int NumRuns
	{
		get
		{
			if (GM.inst.forcePracticeMode)
				return 0;
			
			return numRuns;
		}
		set
		{
			if (GM.inst.forcePracticeMode)
				return;
			
			numRuns = value;
		}
	}

	/// <summary>
	/// Comes straight from the stat's max, which stays 0 until a positive value is logged.
	/// </summary>
	public int BestDepth
	{
		get { return depthStat.max; }
	}

	public int BestCash
	{
		get { return cashStat.max; }
	}

	public float BestTime
	{
		get { return timeStat.max; }
	}
	
	/// <summary>
	/// Like LastGeneralAdView, backed only by the long declared below it, with DateTime.MinValue
	/// when unset.
	/// </summary>
	[TinyJSON.Exclude] public DateTime LastBackupTime
	{
		get
		{
			if (serialisedLastBackupTime != -1)
			{
				return DateTime.FromBinary(serialisedLastBackupTime);
			}
			else
			{
				return DateTime.MinValue;
			}
		}
		set
		{
			serialisedLastBackupTime = value.ToBinary();
		}
	}
	public long serialisedLastBackupTime = -1;
	
	[TinyJSON.Exclude] public ThemeTypes CurrentTheme
	{
		get { return (ThemeTypes)currentTheme; }
		set { currentTheme = (int)value; }
	}
	
	[TinyJSON.Exclude] public PlayerSkin CurrentPlayerSkin
	{
		get { return (PlayerSkin)currentPSkin; }
		set { currentPSkin = (int)value; }
	}

	/// <summary>
	/// Plain digits below 999999, otherwise millions to two decimals: 2,500,000 coins becomes
	/// 2.50M.
	/// </summary>
	public string GetCointString()
	{
		if (coins < 999999)
		{
			return coins.ToString();
		}
		else
		{
			return string.Format("{0:0.00}M", (coins / (1000 * 1000f)));
		}
	}

	/// <summary>
	/// Returns -1 for a slot index past the end of the list.
	/// </summary>
	public int GetFeaturedCard(int index)
	{
		int returnVal = -1;
		
		if (currentFeaturedCards.Count > index)
		{
			returnVal = currentFeaturedCards[index];
		}
		
		return returnVal;
	}
	
	/// <summary>
	/// Pads with -1 up to index, so setting slot 2 on an empty list gives [-1, -1, value].
	/// </summary>
	public void SetFeaturedCard(int index, int value)
	{
		while (currentFeaturedCards.Count <= index)
		{
			currentFeaturedCards.Add(-1);
		}
		
		currentFeaturedCards[index] = value;
	}
	
	/// <summary>
	/// Slots missing from the list count as zero purchases.
	/// </summary>
	public int GetTimesFeaturedCardPurchasedToday(int index)
	{
		int returnVal = 0;
		
		if (timesFeaturedCardsPurchasedToday.Count > index)
		{
			returnVal = timesFeaturedCardsPurchasedToday[index];
		}
		
		return returnVal;
	}
	
	/// <summary>
	/// Pads with 0, as SetFeaturedCard pads with -1.
	/// </summary>
	public void SetTimesFeaturedCardPurchasedToday(int index, int value)
	{
		while (timesFeaturedCardsPurchasedToday.Count <= index)
		{
			timesFeaturedCardsPurchasedToday.Add(0);
		}
		
		timesFeaturedCardsPurchasedToday[index] = value;
	}

	/// <summary>
	/// Runs after TinyJSON decoding; a field whose long is still -1 keeps the value the constructor
	/// or field default gave it, such as now for nextGiftTime and originTime.
	/// </summary>
	[TinyJSON.AfterDecode] public void OnDeserialized()
	{
		if (serialisedGiftTime != -1)
		{
			nextGiftTime = DateTime.FromBinary(serialisedGiftTime);
		}
		
		if (serialisedlastShopRefresh != -1)
		{
			lastShopRefresh = DateTime.FromBinary(serialisedlastShopRefresh);
		}
		
		if (serialisedlastShopView != -1)
		{
			lastShopView = DateTime.FromBinary(serialisedlastShopView);
		}
		
		if (serialisedGemBonusExpires != -1)
		{
			gemBonusExpires = DateTime.FromBinary(serialisedGemBonusExpires);
		}
		
		if (serialisedNextWeekReset != -1)
		{
			nextWeekReset = DateTime.FromBinary(serialisedNextWeekReset);
		}
		
		if (serialisedOriginTime != -1)
		{
			originTime = DateTime.FromBinary(serialisedOriginTime);
		}
		
		if (serialisedSaveTime != -1)
		{
			saveTime = DateTime.FromBinary(serialisedSaveTime);
		}

		if (serialisedDigBotAdPeriod != -1)
		{
			digBotAdPeriod = DateTime.FromBinary(serialisedDigBotAdPeriod);
		}
		
		if (serialisedLastGeneralAdView != -1)
		{
			LastGeneralAdView = DateTime.FromBinary(serialisedLastGeneralAdView);
		}
	}
	
	public bool DoesOwnSkin(PlayerSkin s)
	{
		return ownedPSkins.Contains((int)s);
	}
	/// <summary>
	/// Skins already owned are ignored, so ownedPSkins holds no duplicates.
	/// </summary>
	public void BuyPlayerSkin(PlayerSkin s)
	{
		if (!DoesOwnSkin(s))
		{
			ownedPSkins.Add((int)s);
		}
	}

	/// <summary>
	/// Counts distinct themes only; once eight or more are recorded, every later call asks for the
	/// TOURIST achievement again.
	/// </summary>
	public void LogThemePlayed(ThemeTypes type)
	{
		if (!playedThemes.Contains((int)type))
		{
			playedThemes.Add((int)type);
		}
		
		if (playedThemes.Count >= 8)
		{
			AchievementManager.inst.UnlockAchievement("TOURIST");
		}
	}

	// How much bonus debries we get from the current perticle settings
	public float GetParticleMultiplier()
	{
		// Stored values not listed here fall through to the 1.0 default below.
		switch ((ParticleIntensity)particleIntensity)
		{
		case ParticleIntensity.Low:
			return 0.5f;
		case ParticleIntensity.Medium:
			return 1.0f;
		case ParticleIntensity.Yolo:
			return 5f;
		}
		
		return 1.0f;
	}
	
	/// <summary>
	/// Must run before serialising: it refreshes the longs for the gift, gem bonus, week reset,
	/// origin and save times and each bot's dig time. saveTime comes from System.DateTime.Now, not
	/// GM.inst.GetNowTime.
	/// </summary>
	public void PrepareForSave()
	{
		serialisedGiftTime = nextGiftTime.ToBinary();
		serialisedGemBonusExpires = gemBonusExpires.ToBinary();
		serialisedNextWeekReset = nextWeekReset.ToBinary();

		serialisedOriginTime = originTime.ToBinary();
		saveTime = System.DateTime.Now;
		serialisedSaveTime = saveTime.ToBinary();
		
		// Prepare bots for save
		for (int i=0;i<bots.Count;++i)
		{
			bots[i].BeforeSerialize();
		}
	}
	
	// Counting plays, not games
	public void IncreasePlays()
	{
		gamesPlayed++;
		gamesPlayedSession++;
	}
	
	// Check to see whether the player has ever spent any REAL MONEY.
	public bool HasBoughtIAP()
	{
		// Reads the flags from GM.inst.currentSaveData rather than from this instance's own
		// fields.
		return GM.inst.currentSaveData.hasTimeDoubler || GM.inst.currentSaveData.hasEverBoughtHeroPack ||
			GM.inst.currentSaveData.autoBots || GM.inst.currentSaveData.vipPass;
	}

	// Check to see whether the player has ever watched an ad.
	public bool HasEverWatchedAd()
	{
		// Within this class only SetLastAdTime adds entries to adTimers, so any entry means an ad
		// time was recorded.
		return (adTimers.Count > 0);
	}
	
	/// <summary>
	/// True for a player with no cards at all, whatever nextGiftTime says; otherwise true once the
	/// current time passes nextGiftTime.
	/// </summary>
	public bool FreeGiftAvailable
	{
		get
		{
			if (!HasReceivedAnyCards())
			{
				return true;
			}
			else
			{
				return GM.inst.GetNowTime() > nextGiftTime;
			}
		}
	}
	
	public TimeSpan TimeGiftHasSpentUnopened()
	{
		// Negative while the gift is still pending, positive once it is overdue.
		return GM.inst.GetNowTime() - nextGiftTime;
	}
	
	// Multiplies how much loot you get at the end of the round
	public float GetLevelMulti()
	{
		// Adds 2% per level above 1 plus any card bonus exchange rate: level 11 gives 1 + 10 *
		// 0.02 = 1.2 before the bonus.
		if (CardM.inst.currentCardBonusInfo != null)
		{
			return 1f + ((level - 1) * 0.02f) + CardM.inst.currentCardBonusInfo.bonusExchangeRate;
		}
		else
		{
			return 1f + ((level - 1) * 0.02f);
		}
	}
	
	public void AddCardToDeck(CardData d)
	{
		// Try and find an existing card.
		CardData existingCard = currentDeck.Find(p => p.uniqueId == d.uniqueId);
		
		// We already found one.
		if (existingCard != null)
		{
			// A duplicate id merges into the existing entry by adding its remaining time, instead
			// of adding a second CardData.
			existingCard.timeRemaining = existingCard.timeRemaining + d.timeRemaining;
			
			// Cards that are newly acquired shouldn't be marked as updated.
			if (!existingCard.IsNew)
			{
				existingCard.updated = true;
			}
		}
		else
		{
			currentDeck.Add(d);
			
			// COLLECTOR fires only on the add that brings the deck to exactly 63 distinct cards.
			if (currentDeck.Count == 63)
			{
				// Yep, they're all gone.
				AchievementManager.inst.UnlockAchievement("COLLECTOR");
			}
		}
	}
	
	/// <summary>
	/// Counts slots holding -1; with the default three-slot loadout the result is 0 to 3.
	/// </summary>
	public int GetNumberOfEmptyLoadoutSlots()
	{
		int numEmpty = 0;
		
		for (int x=0;x<currentLoadout.Count;++x)
		{
			if (currentLoadout[x] == -1)
			{
				numEmpty ++;
			}
		}
		
		return numEmpty;
	}
	
	// These are for CardM.inst only.
	public Card GetLoadoutCard(int slot)
	{
		// Returns null when CardM.inst is missing; slot must be a valid loadout index.
		if (CardM.inst != null)
		{
			return CardM.inst.GetCard(currentLoadout[slot]);
		}
		
		return null;
	}
	
	public CardData GetLoadoutCardData(int slot)
	{
		// Null when the slot is empty (-1) or its id is not in the deck.
		return currentDeck.Find(p => p.uniqueId == currentLoadout[slot]);
	}
	
	// These are safe to use outside of the card shop room.
	public CardData GetCardData(int id)
	{
		return currentDeck.Find(p => p.uniqueId == id);
	}
	/// <summary>
	/// Null-safe overload that looks the card up by its uniqueCardId.
	/// </summary>
	public CardData GetCardData(Card c)
	{
		if (c == null)
			return null;
		
		return GetCardData(c.uniqueCardId);
	}
	
	public List<Card> GetRecommendedCardsForSlot(int slot, int numCards)
	{
		// Dictionary matching each card with a score
		Dictionary<Card, float> matchingScores = new Dictionary<Card, float>();
		
		// We only want to recommend filled slots that aren't already in use.
		for (int i=0;i<currentDeck.Count;++i)
		{
			// Deck entries whose GetCard returns null are skipped.
			Card currentCard = currentDeck[i].GetCard();
			
			if (currentCard == null)
			{
				continue;
			}
			
			float currentScore = 0;
			
			// Not in a slot.
			if (currentCard.IsInSlot() != -1 || currentDeck[i].timeRemaining <= 0)
			{
				continue;
			}
			
			// We check to see if any of the cards in our loadout match
			// the family of the card we're checking right now.
			if (IsFamilyInLoadout(currentCard.cardFamily))
			{
				// A family not yet in the loadout scores ten times higher, which pushes
				// recommendations toward variety.
				currentScore = 1f;
			}
			else
			{
				currentScore = 10f;
			}
			
			// Slightly prefer higher rarity cards?
			currentScore *= (3 - (int)currentCard.cardRarity);
			
			matchingScores.Add(currentCard, currentScore);
		}
		
		// Cool, now we have a dictionary matching each card to a score.
		List<Card> finalReturn = new List<Card>();
		
		// How many cards should we return?  Either the number of valid cards, or 3.
		
		while (matchingScores.Count > 0 && finalReturn.Count < 3)
		{
			float bestValue = -1;
			Card cBest = null;
			
			foreach (KeyValuePair<Card, float> kvp in matchingScores)
			{
				if (bestValue < kvp.Value)
				{
					cBest = kvp.Key;
					bestValue = kvp.Value;
				}
			}
			
			if (cBest != null)
			{
				finalReturn.Add(cBest);
				matchingScores.Remove(cBest);
			}
		}
		
		return finalReturn;
	}
	
	/// <summary>
	/// Counts cards with time left whose id is not in currentLoadout.
	/// </summary>
	public int GetNumberOfValidCardsInCollection()
	{
		int numValid = 0;
		
		for (int x=0; x<currentDeck.Count;++x)
		{
			if (currentDeck[x].timeRemaining > 0 && !currentLoadout.Contains(currentDeck[x].uniqueId))
			{
				numValid++;
			}
		}
		
		return numValid;
	}
	
	public int GetNumberOfFilledSlots()
	{
		int numFilled = 0;
		
		for (int x=0;x<currentLoadout.Count;++x)
		{
			if (currentLoadout[x] != -1)
			{
				numFilled ++;
			}
		}
		
		return numFilled;
	}

	/// <summary>
	/// Checks the first three slots through GetLoadoutCard, so it returns false for every family
	/// when CardM.inst is missing.
	/// </summary>
	bool IsFamilyInLoadout(CardFamily f)
	{
		for (int i=0;i<3;++i)
		{
			if (GetLoadoutCard(i) != null && GetLoadoutCard(i).cardFamily == f)
				return true;
		}
		
		return false;
	}

	public bool IsCardInLoadout(Card c)
	{
		for (int i=0;i<currentLoadout.Count;++i)
		{
			if (c.uniqueCardId == currentLoadout[i])
				return true;
		}
		
		return false;
	}

	// Records the statistics from a run.
	public void RecordRun(float depth, int cash, float time, KillReason reason, Digger_BadGuy badGuy, 
		Tile tile, StatContainer _tilesDrilled, StatContainer _tilesExploded, StatContainer _enemiesKilled, StatContainer _miscellaneousEvents, ThemeTypes themeUsed)
	{
		// Give new Missions a chance to process this run.
		if (MM.inst != null && GM.inst.currentSaveData.level > 1)
		{
			// Missions see a run only when the mission manager exists and the level is above 1.
			MM.inst.ProcessMissionProgress(depth, cash, time, reason, badGuy, tile, _tilesDrilled, _tilesExploded, _enemiesKilled, _miscellaneousEvents);
		}
		// Cash goes into the lifetime TotalCash counter before the per-run events are merged
		// below.
		miscellaneousEvents.Add((int)MiscellaneousEvent.TotalCash, cash);
		
		// Depth is truncated for the integer container, so 12.9 is logged as 12.
		depthStat.LogStat((int)depth);
		cashStat.LogStat(cash);
		timeStat.LogStat(time);
		killReasons.Add((int)reason, 1);
		
		// Only digger kills with a known bad guy are broken down by type.
		if (reason == KillReason.Digger && badGuy != null)
		{
			killedByDiggers.Add((int)badGuy.badGuyType, 1);
		}

		// Per-run counters are added into the lifetime totals; the per-run containers themselves
		// are left unchanged.
		_tilesDrilled.AddTo(tilesDrilled);
		_tilesExploded.AddTo(tilesExploded);
		_enemiesKilled.AddTo(enemiesKilled);
		_miscellaneousEvents.AddTo(miscellaneousEvents);
		
		// Record card time.
		bool completeLoadout = true;
		
		// Every filled slot gains the run time, while one empty slot is enough to keep the run out
		// of timeSpentPlayingWithFullSlots.
		for (int i=0;i<currentLoadout.Count;++i)
		{
			if (currentLoadout[i] != -1)
			{
				CardData d = GetCardData(currentLoadout[i]);
				
				if (d != null)
				{
					d.timeUsedAllTime += time;
					d.timeUsedThisWeek += time;
					
					// 1800 is the same figure GetRequiredWeeklyCardTime treats as 30 minutes.
					if (d.timeUsedAllTime > 30 * 60)
					{
						AchievementManager.inst.UnlockAchievement("FAVOURITE_CARD");
					}
				}
			}
			else
			{
				completeLoadout = false;
			}
		}
		
		if (completeLoadout)
		{
			timeSpentPlayingWithFullSlots += time;
		}
		
		LogThemePlayed(themeUsed);

	}

	/// <summary>
	/// Min and max come from the int depth container, so they are whole numbers widened to float.
	/// </summary>
	public void CalculateDepthStats(out float min, out float avg, out float max)
	{
		min = depthStat.min;
		avg = depthStat.GetAverage();
		max = depthStat.max;
	}

	public void CalculateCashStats(out int min, out float avg, out int max)
	{
		min = cashStat.min;
		avg = cashStat.GetAverage();
		max = cashStat.max;
	}

	public void CalculateTimeStats(out float min, out float avg, out float max)
	{
		min = timeStat.min;
		avg = timeStat.GetAverage();
		max = timeStat.max;
	}
	
	// WEEKEND DEAL STUFF
	public void ProcessWeekChange()
	{
		// Calculate the next Monday, based on the time now.
		DateTime newTime = GM.inst.GetNowTime();
		// Takes midnight today, then adds days to reach the next Monday strictly after it:
		// Wednesday adds 5, Sunday adds 1, and Monday itself adds a full 7.
		newTime = newTime.Date;  // Midnight
		
		if (newTime.DayOfWeek == DayOfWeek.Monday)
		{
			newTime = newTime.AddDays(7);
		}
		else if (newTime.DayOfWeek == DayOfWeek.Tuesday)
		{
			newTime = newTime.AddDays(6);
		}
		else if (newTime.DayOfWeek == DayOfWeek.Wednesday)
		{
			newTime = newTime.AddDays(5);
		}
		else if (newTime.DayOfWeek == DayOfWeek.Thursday)
		{
			newTime = newTime.AddDays(4);
		}
		else if (newTime.DayOfWeek == DayOfWeek.Friday)
		{
			newTime = newTime.AddDays(3);
		}
		else if (newTime.DayOfWeek == DayOfWeek.Saturday)
		{
			newTime = newTime.AddDays(2);
		}
		else if (newTime.DayOfWeek == DayOfWeek.Sunday)
		{
			newTime = newTime.AddDays(1);
		}
		
		// WEEKEND DEAL TIME
		nextWeekReset = newTime;
		Debug.LogWarning(string.Format("Next week reset is at: {0}", newTime.ToString()));
		
		// Reset weekly time for all cards to 0.
		for (int x=0;x<currentDeck.Count;++x)
		{
			// Weekly usage drives GetWeekendSet, so clearing it together with the stored deal
			// cards makes the next weekend set come from fresh data.
			currentDeck[x].timeUsedThisWeek = 0;
		}
		
		// Clear weekend deal selection.
		currentWeekendDealCards.Clear();
		
		// Clear number of times ad has been watched for deal
		timesWatchedAdForWeekendDealThisWeekend = 0;
		
		// Clear number of times item has been purchased for deal.
		timesPurchasedWeekendDealThisWeekend = 0;
		
		// Base weekend deal.
		timeSpentPlayingWithFullSlots = 0f;
	}

	public float GetTotalCardTimeUsedThisWeek()
	{
		float totalTime = 0f;
		
		for (int i=0; i<currentDeck.Count; ++i)
		{
			totalTime += currentDeck[i].timeUsedThisWeek;
		}
		
		return totalTime;
	}
	
	public int GetNumberOfUniqueCardsUsedThisWeek()
	{
		int count = 0;
		
		for (int x=0; x<currentDeck.Count;++x)
		{
			// A card counts as soon as it has any time at all this week.
			if (currentDeck[x].timeUsedThisWeek > 0)
			{
				count++;
			}
		}
		
		return count;
	}
	
	public float GetRequiredWeeklyCardTime()
	{
		return 30f * 60f; // 30 minutes
	}
	
	public bool IsWeekendSetReady()
	{
		// Needs strictly more than 1800; exactly 1800 is not ready.
		return timeSpentPlayingWithFullSlots > GetRequiredWeeklyCardTime();
	}
	
	public float GetNormalisedWeekendSetProgress()
	{
		// Not clamped, so it passes 1 once the requirement is met: 2700 gives 1.5.
		return timeSpentPlayingWithFullSlots / GetRequiredWeeklyCardTime();
	}
	
	// Returns the three cards used the most this week.
	public List<Card> GetWeekendSet()
	{
		// If we've got a weekend deal, great.
		List<Card> outList = new List<Card>();
		
		// Exactly three stored ids means the set was already chosen and is reused; any other count
		// rebuilds it.
		if (currentWeekendDealCards.Count == 3)
		{
			for (int i=0; i<currentWeekendDealCards.Count; ++i)
			{
				outList.Add(CardM.inst.GetCard(currentWeekendDealCards[i]));
			}
			
			return outList;
		}
		
		currentWeekendDealCards.Clear();
		
		// Greedy pick of the highest timeUsedThisWeek not yet chosen. bestGrindTime starts at
		// float.MinValue, so cards with no use still qualify, and a deck of fewer than three cards
		// ends the loop early with a short list.
		while (outList.Count < 3)
		{
			Card bestCheapestCard = null;
			float bestGrindTime = float.MinValue;
			
			for (int x=0; x<currentDeck.Count; ++x)
			{
				if (currentDeck[x].timeUsedThisWeek > bestGrindTime && !outList.Contains(currentDeck[x].GetCard()))
				{
					bestCheapestCard = currentDeck[x].GetCard();
					bestGrindTime = currentDeck[x].timeUsedThisWeek;
				}
			}
			
			if (bestCheapestCard != null)
			{
				outList.Add(bestCheapestCard);
				currentWeekendDealCards.Add(bestCheapestCard.uniqueCardId);
			}
			else
			{
				break;
			}
		}
		
		return outList;
	}
	
	public bool HasReceivedAnyCards()
	{
		return currentDeck.Count > 0;
	}
	
	public void SetLastShopRefreshTime(DateTime newTime)
	{
		lastShopRefresh = newTime;
		serialisedlastShopRefresh = newTime.ToBinary();
	}
	
	public void SetLastShopViewTime(DateTime newTime)
	{
		lastShopView = newTime;
		serialisedlastShopView = newTime.ToBinary();
	}
	
	public DateTime NextShopRefresh()
	{
		// Midnight after the day of the last refresh: a refresh at 15:30 on one day makes the next
		// refresh 00:00 the following day.
		return new DateTime(lastShopRefresh.Year, lastShopRefresh.Month, lastShopRefresh.Day).AddDays(1);
	}
	
	public TimeSpan TimeToNextShopRefresh()
	{
		// Negative once that midnight has passed.
		return NextShopRefresh() - GM.inst.GetNowTime();
	}
	
	public double LastShopViewInHours()
	{
		return (GM.inst.GetNowTime() - lastShopView).TotalHours;
	}

	public CardFilter CurrentFilter
	{
		get { return (CardFilter)currentFilter; }
		set { currentFilter = (int)value; }
	}

	public CardSetData GetSetData(CardSet set)
	{
		if (set == null)
			return null;

		// Null for a null set or for a set with no purchase record.
		return purchasedSets.Find(p => p.id == set.setId);
	}
	
	public void AddCoins(int amount)
	{
		// Sums in long before clamping, so a large amount cannot wrap: coins of int.MaxValue - 5
		// plus 10 clamp to int.MaxValue, and a negative result clamps to 0.
		coins = (int)System.Math.Clamp((long)coins + amount, 0, MAX_COINS);
		
		// Listeners are told only when LM.inst exists.
		if (LM.inst != null)
		{
			LM.inst.NotifyCoinsModified();
		}
	}
	
	public void DeductCoins(int amount)
	{
		// Clamps at 0, so deducting 80 from 50 leaves 0 rather than -30.
		coins = Mathf.Clamp(coins - amount, 0, MAX_COINS);

		if (LM.inst != null)
		{
			LM.inst.NotifyCoinsModified();
		}
	}
	
	public bool IsGemBonusActive()
	{
		return (GM.inst.GetNowTime() < gemBonusExpires);
	}
	
	public float GetGemBonusTimeLeft()
	{
		// Subtracts the minutes still remaining from a 10-minute window and scales to 0..1: 7.5
		// minutes left gives 0.25, 10 or more gives 0, and an expired bonus gives 1.
		return (Mathf.Clamp((10 - (float)((gemBonusExpires - GM.inst.GetNowTime()).TotalMinutes)), 0, 10) / 10);
	}
	
	public float GetAutoBuckerTimeLeft()
	{
		float full = (float)GM.inst.currentShopInventory.timerDigBotAd;
		float cur = (float)GetTimeREmainingOnDigBotAdPeriod().TotalMinutes;
		// Same shape as GetGemBonusTimeLeft over a window of timerDigBotAd minutes: with a
		// 60-minute window and 15 minutes left, the result is 0.75.
		return Mathf.Clamp(full - cur, 0, full) / full;
	}
	
	public double MinsSinceLastGemBonus()
	{
		// Negative while the bonus is still running.
		return (GM.inst.GetNowTime() - gemBonusExpires).TotalMinutes;
	}
	
	public DateTime GetLastAdTime(AdTimerType t)
	{
		if (adTimers.ContainsKey((int)t))
		{
			return DateTime.FromBinary(adTimers[(int)t]);
		}
		else
		{
			// A type never recorded returns default DateTime, year 1, so IsAdTimeElapsed reports
			// it as elapsed.
			return new DateTime();
		}
	}
	
	/// <summary>
	/// Stores the time as a binary long per ad type, then also updates the general ad view and
	/// lastAdRun through SetLastInterstitialData.
	/// </summary>
	public void SetLastAdTime(AdTimerType t, DateTime time)
	{
		if (adTimers.ContainsKey((int)t))
		{
			adTimers[(int)t] = time.ToBinary();
		}
		else
		{
			adTimers.Add((int)t, time.ToBinary());
		}

		// The above doesn't seem to write if we reset the timer twice in a row.
		SetLastInterstitialData(time);
	}
	
	public void SetLastInterstitialData(DateTime time)
	{
		Debug.Log("*** Loging Interstiaial data " + time + " " + NumRuns);
		
		LastGeneralAdView = time;
		// Records NumRuns at the time of the ad; it reads 0 in practice mode.
		lastAdRun = NumRuns;
	}
	
	public bool IsAdTimeElapsed(AdTimerType t, DateTime now)
	{
		// The interval is in minutes from GetAdInterval; with an interval of 0, the check passes
		// as soon as now is later than the last view.
		if (now > GetLastAdTime(t).AddMinutes(GetAdInterval(t)))
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	public TimeSpan GetTimeToNextAd(AdTimerType t, DateTime now)
	{
		// Negative once the interval has passed.
		return (GetLastAdTime(t).AddMinutes(GetAdInterval(t)) - now);
	}
	
	public bool HasAnyAdBeenWatchedInLastSeconds(int numSeconds, DateTime now)
	{
		foreach (KeyValuePair<int, long> kvp in adTimers)
		{
			// Only ad types with a stored entry are checked; types never recorded are absent from
			// adTimers.
			if ((now - GetLastAdTime((AdTimerType)kvp.Key)).TotalSeconds < numSeconds)
			{
				return true;
			}
		}
		
		return false;
	}
	
	public int GetAdInterval(AdTimerType t)
	{
		switch (t)
		{
		case AdTimerType.EndGameBanner:
			return GM.inst.currentShopInventory.timerEGB;
		case AdTimerType.MediumCardPack:
			return GM.inst.currentShopInventory.timerMCP;
		case AdTimerType.DoubleGems:
			return GM.inst.currentShopInventory.timerDBLG;
		case AdTimerType.CardRecharge:
			return GM.inst.currentShopInventory.timerRecharge;
		case AdTimerType.AutoDigbots:
			return GM.inst.currentShopInventory.timerDigBotAd;
		case AdTimerType.WeekendDeal:
			// 1439 minutes, one short of a full day.
			return 24 * 60 - 1;  // 23 hours 59 minutes
		case AdTimerType.TimedDblGems:
			return 0;
		}
		
		// Unknown types log an error and return 0, which IsAdTimeElapsed treats as no wait at all.
		Debug.LogError("Didn't find an ad timer for type: " + t);
		return 0;
	}

	public MissionData GetMissionData(MissionType t)
	{
		if (!missionData.ContainsKey((int)t))
		{
			// Creates and stores an empty MissionData on first request, so the result is never
			// null and changes made to it stay in the save.
			missionData.Add((int)t, new MissionData());
		}

		return missionData[(int)t];
	}

	public  StatScreen_StatContainer GenerateStats()
	{
		// Assigns the save's own container objects rather than copies, so anything written through
		// the returned object changes this save's lifetime stats.
		StatScreen_StatContainer container = new StatScreen_StatContainer();

		container.killReasons = killReasons;
		container.killedByDiggers = killedByDiggers;
		container.enemiesKilled = enemiesKilled;
		container.miscellaneousEvents = miscellaneousEvents;
		container.tilesDrilled = tilesDrilled;
		container.tilesExploded = tilesExploded;
		container.cashStat = cashStat;
		container.depthStat = depthStat;
		container.timeStat = timeStat;

		return container;
	}
	
	public bool CanAutoEmptyBucket(DateTime forTime)
	{
		// Owning autoBots allows emptying at any time; otherwise only before the ad-granted period
		// ends.
		if (autoBots)
			return true;
		else
			return (forTime < digBotAdPeriod);
	}
	
	public void SetDigBotAdPeriod(int minutes)
	{
		// An expired period restarts from now, while a running one is extended: 10 minutes left
		// plus 30 gives 40.
		if ((digBotAdPeriod < GM.inst.GetNowTime()))
		{
			digBotAdPeriod = GM.inst.GetNowTime();
		}
			
		digBotAdPeriod = digBotAdPeriod.AddMinutes(minutes);
		// The long is written here because PrepareForSave does not copy digBotAdPeriod.
		serialisedDigBotAdPeriod = digBotAdPeriod.ToBinary();
	}
	
	public TimeSpan GetTimeREmainingOnDigBotAdPeriod()
	{
		return (digBotAdPeriod - GM.inst.GetNowTime());
	}
	
	public void LogShopEvent(ShopEvent e)
	{
		// Adds one count per event under its type in shopEvents.
		shopEvents.Add((int)e, 1);
	}
}

// For handling container stats
public class MinMaxAvgIntContainer
{
	/// <summary>
	/// Running totals for one integer stat, held in public fields that TinyJSON saves.
	/// </summary>
	public int total;
	public int min;
	public int max;
	public int count;
	
	public void LogStat(int stat)
	{
		total += stat;
		
		// The count == 0 test lets the first value set min even though min starts at 0. Max has no
		// such test, so it stays 0 if every value is negative. Logging 5, 3, 9 gives min 3, max 9,
		// total 17.
		if (min > stat || count == 0)
		{
			min = stat;
		}
		
		if (max < stat)
		{
			max = stat;
		}
		
		count++;
	}
	
	public float GetAverage()
	{
		// Returns 0 before any value is logged; 17 over 3 values gives about 5.67.
		if (total == 0 || count == 0)
		{
			return 0;
		}
		else
		{
			return total / (float)count;
		}
	}
}

/// <summary>
/// Float version of the same running totals, used here for run time.
/// </summary>
public class MinMaxAvgFloatContainer
{
	public float total;
	public float min;
	public float max;
	public int count;
	
	public void LogStat(float stat)
	{
		total += stat;
		
		// Same first-value rule for min as the int container.
		if (min > stat || count == 0)
		{
			min = stat;
		}
		
		if (max < stat)
		{
			max = stat;
		}
		
		count++;
	}
	
	public float GetAverage()
	{
		if (total == 0 || count == 0)
		{
			return 0;
		}
		else
		{
			// total is already a float, so the division needs no cast.
			return total / count;
		}
	}
}

public class StatContainer
{
	/// <summary>
	/// Maps an enum value cast to int to its count; an absent key means zero.
	/// </summary>
	public Dictionary<int, int> stats = new Dictionary<int, int>();
	
	public void Add(int type, int count)
	{
		// The first use of a type creates the key with the given count, and later calls add to it.
		if (!stats.ContainsKey(type))
		{
			stats.Add(type, count);
		}
		else
		{
			stats[type] += count;
		}
	}
	
	public int GetCount(int type)
	{
		if (stats.ContainsKey(type))
		{
			return stats[type];
		}
		
		return 0;
	}
	
	public int GetTotal()
	{
		int total = 0;
		
		// Sums the counts for every key.
		foreach (KeyValuePair<int, int> kvp in stats)
		{
			total += kvp.Value;
		}
		
		return total;
	}
	
	public void AddTo(StatContainer target)
	{
		// Adds each count into target and leaves this container unchanged.
		foreach (KeyValuePair<int, int> kvp in stats)
		{
			target.Add(kvp.Key, kvp.Value);
		}
	}
}

// Holding summary data for the stats game over screen.
public class StatScreen_StatContainer
{
	/// <summary>
	/// GenerateStats replaces these defaults with the save's own containers.
	/// </summary>
	public StatContainer killReasons = new StatContainer();
	public StatContainer killedByDiggers = new StatContainer();
	public StatContainer tilesDrilled = new StatContainer();
	public StatContainer tilesExploded = new StatContainer();
	public StatContainer enemiesKilled = new StatContainer();
	public StatContainer miscellaneousEvents = new StatContainer();
	public MinMaxAvgIntContainer depthStat = new MinMaxAvgIntContainer();
	public MinMaxAvgIntContainer cashStat = new MinMaxAvgIntContainer();
	public MinMaxAvgFloatContainer timeStat = new MinMaxAvgFloatContainer();
}
