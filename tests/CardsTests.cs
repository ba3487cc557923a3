using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Game;

// The cards, gift packs, card sets and the shop, through CardM and the panels as the start joins them.
public class CardsTests {
	/// <summary>
	/// Each result string is dropped, so a refused click does not fail here. Tests that expect a
	/// refusal call Commands.Execute themselves and check its text.
	/// </summary>
	static void Do(params string[] lines){ foreach(string line in lines) Commands.Execute(line); }

	// The game started on a save folder (a fresh one if none), past the boot; setup changes the save before that start.
	static void NewGame(Action<SaveData> setup = null, string folder = null){
		Start(folder);
		if(setup != null){
			setup(Save);
			// The changed save is written to the folder before the scene is built again. A later
			// NewGame on the same folder loads this change.
			GM.inst.SaveGame();
			Scene.Build();
		}
		EngineLoop.Run(3f);
	}

	// Taps through an open gift until it closes or asks to equip its set.
	static void OpenGift(){
		// Capped at 20 taps, so a gift that never closes cannot hang the test; the asserts after
		// it fail instead.
		for(int i = 0; i < 20 && Panel_GiftPackAward.inst.IsInContainerStack() && !Panel_ConfirmPrompt.inst.selected; i++) Do("tap", "wait 1");
	}

	// A returning player with these cards in the deck (and the loadout, if given), and coins.
	static void Player(int coins, int[] deck, int[] loadout = null){
		Save.NumRuns = 5;
		Save.level = 3;
		Save.coins = coins;
		Save.gamesPlayed = 10;
		Save.depthStat.LogStat(50);
		// Marking these tutorials seen keeps them from opening over the panels the tests drive.
		Save.seenForceShowGiftTutorial = Save.seenFirstDrillBotTutorial = Save.seenForcedCardsTutorial = Save.seenDepletedCardsTutorial = Save.seenSwipeMovementTutorial = true;
		foreach(int id in deck) Save.AddCardToDeck(Card(id).CreateData());
		// Copies from slot 0 up; slots past the array's length keep their value, and -1 is an
		// empty slot, as the loadout asserts show.
		for(int i = 0; loadout != null && i < loadout.Length; i++) Save.currentLoadout[i] = loadout[i];
	}

	static Card Card(int id) => CardM.inst.GetCard(id);

	// The menu's gift reveals the scripted first pack a card a tap, and the cards are in the save.
	[Fact]
	public void FreeGift_RevealsCardsOneAtATime_AndSavesThem(){
		string folder = NewFolder();
		// Three runs gives the scripted first pack rather than a returning player's gift.
		NewGame(s => s.NumRuns = 3, folder);
		Do("click Panel_PreGame.OnClickedGift", "wait 1");
		Assert.Equal("Panel_GiftPackAward", UIContainer.currentContainer.name);
		Assert.Single(Panel_GiftPackAward.inst.giftCards, c => c.gameObject.activeSelf);
		Do("tap", "wait 1");
		Assert.Equal(2, Panel_GiftPackAward.inst.giftCards.Count(c => c.gameObject.activeSelf));
		// Four taps in all reveal the three cards and close the panel.
		Do("tap", "wait 1", "tap", "wait 1", "tap", "wait 2");
		Assert.Equal("Panel_PreGame", UIContainer.currentContainer.name);
		// Loading the same folder again shows the pack was written to disk, not only held in
		// memory.
		NewGame(null, folder);
		Assert.Equal(new[]{ 1, 8, 14 }, Save.currentDeck.Select(d => d.uniqueId));
		Assert.Equal(new[]{ 1, 8, 14 }, Save.currentLoadout);
	}

	// The second run's gift tutorial: its Continue is refused during the tutorial's timer, then its arrow opens the gift.
	[Fact]
	public void GiftTutorial_GoesOnByItsArrowOnlyAfterItsTimer(){
		NewGame(s => { s.NumRuns = 2; s.seenSwipeMovementTutorial = true; s.AddCardToDeck(Card(1).CreateData()); });
		Do("wait 1");
		// Refused at 1 s and taken at 6 s, so the tutorial's timer ends between the two.
		Assert.Equal("the key is disabled", Commands.Execute("click Panel_Tutorial.OnClicked_Continue"));
		Do("wait 5");
		Assert.Equal("", Commands.Execute("click Panel_Tutorial.OnClicked_Continue"));
		Do("wait 2");
		Assert.Equal("Panel_GiftPackAward", UIContainer.currentContainer.name);
	}

	// Browse by swiping, filter to what can be equipped, cycle families.
	[Fact]
	public void Inventory_BrowseFilterAndCycleFamilies(){
		NewGame(s => Player(0, new[]{ 1, 8, 9, 14 }, new[]{ 1 }));
		Do("click Panel_PreGame.OnClickedCards", "wait 1");
		// The count runs over 36 cards while the deck holds four, so it counts more than the owned
		// cards.
		Assert.Equal("1 / 36", Panel_CardInventory.inst.countLabel.targetLabel.text);
		Do("swipe left", "wait 2");
		Assert.NotEqual("1 / 36", Panel_CardInventory.inst.countLabel.targetLabel.text);
		Do("click Panel_CardInventory.OnClicked_Filter", "wait 1");
		Assert.Equal(CardFilter.OnlyAvailable, Save.CurrentFilter);
		// Three of the four deck cards pass the filter.
		Assert.Equal(3, Panel_CardInventory.inst.spawnedCardSlots.Count(s => s.gameObject.activeSelf));
		Assert.Equal(CardFamily.Shields, Panel_CardInventory.inst.currentCard.cachedCard.cardFamily);
		Do("click Panel_CardInventory.OnClicked_CycleFamily 1", "wait 1");
		Assert.Equal(CardFamily.Currency, Panel_CardInventory.inst.currentCard.cachedCard.cardFamily);
		// Called directly, bypassing the command line, for the second step of the cycle.
		Panel_CardInventory.inst.OnClicked_CycleFamily(1);
		Do("wait 1");
		Assert.Equal(CardFamily.Shields, Panel_CardInventory.inst.currentCard.cachedCard.cardFamily);
		// Back at Shields, the scroll has returned to within 300 of its start.
		Assert.InRange(Panel_CardInventory.inst.scrollingRect.anchoredPosition.x, -300f, 0f);
	}

	// A drop on a slot equips the current card, a drop of a slotted card swaps, the loadout's remove button unequips.
	[Fact]
	public void Inventory_EquipSwapAndUnequip(){
		NewGame(s => Player(0, new[]{ 1, 8 }));
		Do("click Panel_PreGame.OnClickedCards", "wait 1");
		Assert.Equal(1, Panel_CardInventory.inst.currentCard.cachedCard.uniqueCardId);
		Do("click Panel_CardInventory.OnClickedSlot 0", "wait 1");
		Assert.Equal(new[]{ 1, -1, -1 }, Save.currentLoadout);
		// Card 1 is already in slot 0; dropping it on slot 2 moves it, so slot 0 empties rather
		// than holding it twice.
		Panel_CardInventory.inst.SetCurrentCard(Panel_CardInventory.inst.FindCardInDeck(1));
		Do("click Panel_CardInventory.OnClickedSlot 2", "wait 1");
		Assert.Equal(new[]{ -1, -1, 1 }, Save.currentLoadout);
		// A click on a filled slot shows its remove button, which RemoveCardFromSlot then acts on.
		UICardSlotManager.inst.slots[2].OnClicked();
		Assert.True(UICardSlotManager.inst.removeButtons[2].activeSelf);
		Do("click UICardSlotManager.RemoveCardFromSlot", "wait 1");
		Assert.Equal(new[]{ -1, -1, -1 }, Save.currentLoadout);
	}

	// Dragging a card up sells it for coins by its time and rarity.
	[Fact]
	public void Inventory_SwipeUpSellsTheCard(){
		NewGame(s => Player(0, new[]{ 1 }));
		Do("click Panel_PreGame.OnClickedCards", "wait 1", "swipe up", "wait 2");
		// Selling zeroes the card's time but leaves its data readable. 15 coins is 5 minutes at 3
		// a minute.
		Assert.Equal(0f, Save.GetCardData(1).timeRemaining);
		Assert.Equal(15, Save.coins);
	}

	// A tap with empty loadout slots and cards to fill them opens the forced pick; once they are full the run starts with them in use.
	[Fact]
	public void ForcedPick_FillsTheEmptySlotsBeforeTheRun(){
		// Slots 0 and 2 are empty, hence the two picks below.
		NewGame(s => Player(0, new[]{ 1, 8, 14, 20 }, new[]{ -1, 9 }));
		Do("wait 3", "tap", "wait 1");
		Assert.Equal("Panel_CardInventory", UIContainer.currentContainer.name);
		// The tap must not start the run while slots are empty.
		Assert.NotEqual(LevelState.Playing, LM.inst.currentState);
		Panel_CardInventory.inst.forcedCardSelection[0].OnClicked();
		Do("wait 2");
		Panel_CardInventory.inst.forcedCardSelection[0].OnClicked();
		Do("wait 5");
		Assert.DoesNotContain(-1, Save.currentLoadout);
		Assert.Equal(LevelState.Playing, LM.inst.currentState);
		Assert.Equal(Save.currentLoadout.Select(Card), CardM.inst.currentCardBonusInfo.usedCards);
		// The loadout bar is hidden once the run is under way.
		Assert.Equal(0f, UICardSlotManager.inst.canvas.alpha);
	}

	// A tile swap reaches the chunks that the menu built before the run's bonuses were known.
	[Fact]
	public void Run_TileSwapReachesTheMenusChunks(){
		// Card 29 swaps DestructibleKill tiles; the bonus test shows them ending as JewelRed.
		NewGame(s => Player(0, new[]{ 29 }, new[]{ 29 }));
		int Lava() => LM.inst.spawnedChunks.SelectMany(c => c.spawnedTiles).Count(t => t.gameObject.activeSelf && t.tileType == TileType.DestructibleKill);
		// Before the run starts, the chunks built on the menu still hold lava.
		Assert.True(Lava() > 0);
		Do("wait 3", "tap", "wait 1");
		Assert.Equal(0, Lava());
	}

	// The loadout's bar shows in the run, the headstart card drills down, the lava shield revives the player.
	[Fact]
	public void Run_HeadstartAndShieldCardsPlay(){
		NewGame(s => Player(0, new[]{ 8, 4, 20 }, new[]{ 8, 4, 20 }));
		Do("click Panel_PreGame.OnClickedStartGame", "wait 1");
		// Slot 1 holds card 4, the headstart card that packs put first until it is owned.
		Assert.Equal(Card(4), Panel_CardRevive.inst.inGameCards[1].cachedCard);
		Assert.True(Panel_CardRevive.inst.reviveInProcess);
		Do("wait 11");
		// A slot's blocker shows once its card is used: slot 1 after the headstart, slot 0 after
		// the shield.
		Assert.True(Panel_CardRevive.inst.inGameBlocker[1].activeSelf);
		Assert.True(Digger_Player.PrimaryPlayer.bestDepth >= 25);
		Digger_Player.PrimaryPlayer.Kill(null, null, KillReason.Lava);
		Do("wait 6");
		Assert.False(Digger_Player.PrimaryPlayer.IsDead);
		Assert.True(Panel_CardRevive.inst.inGameBlocker[0].activeSelf);
		Assert.Equal(LevelState.Playing, LM.inst.currentState);
	}

	// The run's time comes off the cards; the one that ran out dissolves on the menu and is recharged for coins.
	[Fact]
	public void Run_CardTimeIsSpent_AndAnExpiredCardIsRecharged(){
		// Card 1 has only 2 s left, so the run outlasts it.
		NewGame(s => { Player(100, new[]{ 8, 1, 20 }, new[]{ 8, 1, 20 }); s.GetCardData(1).timeRemaining = 2f; s.cashStat.LogStat(1000); });
		Do("click Panel_PreGame.OnClickedStartGame", "wait 1");
		// Capped at 15 swipes; 3 s of play is past card 1's 2 s.
		for(int i = 0; i < 15 && Digger_Player.PrimaryPlayer.timePlayed < 3f; i++) Do("swipe down", "wait 1");
		Digger_Player.PrimaryPlayer.Kill(null, null, KillReason.Laser);
		Do("wait 8");
		// Only the card that ran out leaves its slot; card 8 stays, with less time.
		Assert.Equal(new[]{ 8, -1, 20 }, Save.currentLoadout);
		Assert.True(Save.GetCardData(8).timeRemaining < 300f);
		Do("click Panel_GameOver.OnClickedRestart", "wait 4");
		Assert.True(UICardSlotManager.inst.isDiscarding);
		Assert.Equal(1f, UICardSlotManager.inst.canvasUpsell.alpha);
		Do("click UICardSlotManager.OnClicked_Upsell_Coins", "wait 4");
		// 100 coins less 75 left: recharging card 1 cost 25 here.
		Assert.Equal(75, Save.coins);
		Assert.Equal(new[]{ 8, 1, 20 }, Save.currentLoadout);
		Assert.Equal(300f, Save.GetCardData(1).timeRemaining);
		Assert.False(UICardSlotManager.inst.isDiscarding);
	}

	// A set is equipped, restocked when a card ran out, and the sets panel opens the shop at the featured set.
	[Fact]
	public void CardSets_EquipRestockAndOpenShop(){
		NewGame(s => { Player(1000, new[]{ 8, 9, 13 }); s.purchasedSets.Add(new CardSetData{ id = 1, timesPurchased = 1 }); });
		Panel_CardSets.inst.FocusOnThis();
		Do("wait 1");
		Assert.True(Save.hasOpenedCardSets);
		Do("click UICardSet.OnClicked_EquipSet", "wait 1");
		Assert.Equal(new[]{ 8, 9, 13 }, Save.currentLoadout);
		Save.GetCardData(9).timeRemaining = 0f;
		// Populated again so the panel sees card 9's spent time.
		Panel_CardSets.inst.Populate();
		// Read before the restock, because a buy raises the price; the shop test shows it doubling
		// after one buy.
		int cost = CardM.inst.FeaturedSetTotalCost;
		Do("click UICardSet.OnClicked_Restock", "wait 1");
		OpenGift();
		Assert.Equal(1000 - cost, Save.coins);
		Assert.Equal(2, Save.GetSetData(CardM.inst.availableCardSets[0]).timesPurchased);
		Assert.Equal(CardM.inst.cardSetDuration, Save.GetCardData(9).timeRemaining);
		Do("click Panel_CardSets.OpenShopAtFeatured", "wait 1");
		Assert.True(Panel_Shop.inst.selected);
		Assert.Equal(1, Panel_Shop.inst.lastView);
	}

	// The featured card costs more each time it is bought today, and can't be bought without the coins.
	[Fact]
	public void Shop_FeaturedCardPriceRises_AndTooFewCoinsIsRefused(){
		NewGame(s => Player(60, new int[0]));
		Do("click Panel_PreGame.OnClickedShop", "wait 1");
		UIShopWidget_FeaturedCard widget = Scene.Find<UIShopWidget_FeaturedCard>();
		CardM.inst.todaysCards[0] = Card(1);
		widget.Populate();
		// The asserts fit base price times (buys today + 1): 25 for card 1, then 25 × 2 = 50.
		Assert.Equal(25, widget.dailyCardKeys[0].cost);
		// Taps through the gift, then cancels the notification request that follows the buy.
		Do("click UIShopWidget_FeaturedCard.OnClicked_DailyCard 0", "wait 1", "tap", "wait 1", "tap", "wait 2", "click Panel_NotificationRequest.OnClicked_Cancel", "wait 1");
		Assert.Equal(35, Save.coins);
		Assert.Equal(CardM.inst.featuredCardDuration, Save.GetCardData(1).timeRemaining);
		Assert.Equal(50, widget.dailyCardKeys[0].cost);
		// 50 is more than the 35 coins left, so the key is disabled and the coins stay.
		Assert.Equal("the key is disabled", Commands.Execute("click UIShopWidget_FeaturedCard.OnClicked_DailyCard 0"));
		Assert.Equal(35, Save.coins);
	}

	// The medium pack for an ad (six cards), the gem doubler for an ad, the free gift and its timer.
	[Fact]
	public void Shop_AdPacksGemDoublerAndFreeGift(){
		NewGame(s => Player(0, new[]{ 1 }));
		Do("click Panel_PreGame.OnClickedShop", "wait 1", "click UIShopWidget_MediumPack.OnClickedGift_MediumAd", "wait 1");
		Assert.Equal("Panel_GiftPackAward", UIContainer.currentContainer.name);
		// A granted medium pack starts its ad timer.
		Assert.False(Save.IsAdTimeElapsed(AdTimerType.MediumCardPack, GM.inst.GetNowTime()));
		OpenGift();
		Assert.Equal(6, Panel_GiftPackAward.inst.giftCards.Count(c => c.gameObject.activeSelf));
		Do("click UIShopWidget_AdWatchBonus.OnClicked_WatchAd", "wait 1");
		Assert.True(Save.IsGemBonusActive());
		Do("click UIShopWidget_FreeGift.OnClickedGift_Small");
		OpenGift();
		Assert.False(Save.FreeGiftAvailable);
		Assert.True(Scene.Find<UIShopWidget_FreeGift>().freeGiftKey.disabled);
	}

	// The featured set and the large pack for coins; the weekend set for coins at the weekend, its progress on weekdays.
	[Fact]
	public void Shop_FeaturedSetLargePackAndWeekendSet(){
		NewGame(s => { Player(2000, new[]{ 1, 8, 14 }, new[]{ 1, 8, 14 }); s.timeSpentPlayingWithFullSlots = 2000f; s.GetCardData(14).timeUsedThisWeek = 60f; });
		Do("click Panel_PreGame.OnClickedShop", "wait 1");
		int setCost = CardM.inst.FeaturedSetTotalCost;
		Do("click UIShopWidget_FeaturedSet.OnClicked_FeaturedSet", "wait 1");
		OpenGift();
		// OK on the equip prompt puts the set into the loadout.
		Do("click Panel_ConfirmPrompt.OnClicked_Ok", "wait 2", "click Panel_NotificationRequest.OnClicked_Cancel", "wait 1");
		Assert.Equal(CardM.inst.todaysSet.contents.Select(c => c.uniqueCardId), Save.currentLoadout);
		Assert.Equal(2000 - setCost, Save.coins);
		Assert.NotNull(Save.GetSetData(CardM.inst.todaysSet));
		Assert.Equal(setCost * 2, CardM.inst.FeaturedSetTotalCost);
		Do("click UIShopWidget_LargePack.OnClickedGift_LargeIAP", "wait 1");
		// The real-money pack ends unpaid, so the coins are unchanged.
		Assert.Equal(2000 - setCost, Save.coins);
		Do("click UIShopWidget_LargePack.OnClickedGift_LargeCoins", "wait 1");
		OpenGift();
		// The large pack for coins costs 300 and holds 12 cards.
		Assert.Equal(2000 - setCost - 300, Save.coins);
		Assert.Equal(12, Panel_GiftPackAward.inst.giftCards.Count(c => c.gameObject.activeSelf));
		UIShopWidget_WeekendSet weekend = Scene.Find<UIShopWidget_WeekendSet>();
		Assert.Equal(GM.inst.IsWeekend(), weekend.weekendRoot.activeSelf);
		Assert.Equal(!GM.inst.IsWeekend(), weekend.weekdayReady.activeInHierarchy);
		// The weekend purchase only exists at the weekend, so on weekdays the test ends here.
		if(!GM.inst.IsWeekend()) return;
		Do("click UIShopWidget_WeekendSet.OnClickedBuy", "wait 1");
		OpenGift();
		Assert.Equal(2000 - setCost - 300 - 250, Save.coins);
		Assert.Equal(new[]{ 14, 1, 8 }, Save.currentWeekendDealCards);
	}

	// The purchase gate: the real-money buys end unpaid and grant nothing, a failed ad grants nothing; a paid one opens the Heroes Chest.
	[Fact]
	public void Shop_RealMoneyPurchasesEndUnpaid(){
		NewGame(s => Player(0, new[]{ 1 }));
		// failNext covers only the next ad, so it is set again before each ad below.
		UnityEngine.Advertisements.Advertisement.failNext = true;
		Do("click Panel_PreGame.OnClickedShop", "wait 1", "click UIShopWidget_MediumPack.OnClickedGift_MediumAd", "click UIShopWidget_LargePack.OnClickedGift_LargeIAP", "click UIShopWidget_TimeDoubler.OnClicked_Purchase", "click UIShopWidget_VIP.OnClicked_Purchase", "wait 1");
		Assert.True(Panel_Shop.inst.selected);
		// The failed ad leaves the medium pack's timer unstarted.
		Assert.True(Save.IsAdTimeElapsed(AdTimerType.MediumCardPack, GM.inst.GetNowTime()));
		Assert.False(Save.hasTimeDoubler || Save.vipPass || Save.hasEverBoughtHeroPack);
		Assert.Single(Save.currentDeck);
		UnityEngine.Advertisements.Advertisement.failNext = true;
		Do("click UIShopWidget_AdWatchBonus.OnClicked_WatchAd", "wait 1");
		Assert.False(Save.IsGemBonusActive());
		UnityEngine.Advertisements.Advertisement.failNext = true;
		Scene.Find<UIShopWidget_WeekendSet>().OnClickedWatchAd();
		Do("wait 1");
		Assert.Equal(0, Save.timesWatchedAdForWeekendDealThisWeekend);
		Assert.True(Panel_Shop.inst.selected);
		// Only this purchase is let through, so only it grants the pack.
		PurchasingTest.succeedNext = true;
		Do("click UIShopWidget_LargePack.OnClickedGift_LargeIAP", "wait 1");
		Assert.Equal("Panel_GiftPackAward", UIContainer.currentContainer.name);
		Assert.True(Save.hasEverBoughtHeroPack);
	}

	// Rule: the loadout's cards apply in slot order, SecondPass cards after the rest, then the gem bonus; tile swaps chain.
	[Fact]
	public void Bonuses_SecondPassCardsApplyLast(){
		NewGame(s => Player(0, new[]{ 19, 16, 29 }, new[]{ 19, 16, 29 }));
		Save.gemBonusExpires = GM.inst.GetNowTime().AddMinutes(5);
		CardM.inst.CalculateCardBonuses();
		CardBonusInfo info = CardM.inst.currentCardBonusInfo;
		Assert.Equal(4f, info.cashMultiplier);
		Assert.Equal(TileType.JewelRed, info.ProcessTileSwap(TileType.DestructibleKill));
		Assert.Equal(2.5f, CardM.inst.CalculateCurrentCardGemMultiplier());
	}

	// Rule: a bet pays at each milestone and flashes its card; death cards queue their payout and explosion; shields are counted by kill reason.
	[Fact]
	public void Bonuses_BetsDeathCardsAndShields(){
		NewGame(s => Player(0, new[]{ 20, 22, 11 }, new[]{ 20, 22, 11 }));
		CardM.inst.CalculateCardBonuses();
		CardBonusInfo info = CardM.inst.currentCardBonusInfo;
		Assert.Equal(50, info.deathBonuses[KillReason.Lava]);
		Assert.Equal(1, info.shields[KillReason.CaveIn]);
		Digger_Player.PrimaryPlayer.UpdateBet(99, 0);
		Assert.Empty(info.flashCards);
		// 99 alone reaches no milestone; one more does, so the bet pays, card 20 flashes, and the
		// progress starts again at 0.
		Digger_Player.PrimaryPlayer.UpdateBet(1, 0);
		Assert.Equal(Card(20), Assert.Single(info.flashCards));
		Assert.Equal(0, info.betMilestones[0].progress);
	}

	// Rule: a run's time comes off every slotted card (less for the others while a time saver is slotted); a card at 0 leaves its slot.
	[Fact]
	public void CardTime_SuppressionAndExpiry(){
		NewGame(s => { Player(0, new[]{ 35, 1, 8 }, new[]{ 35, 1, 8 }); s.GetCardData(8).timeRemaining = 50f; });
		CardM.inst.CalculateCardBonuses();
		CardM.inst.DeductCardTime(100f);
		// Card 1 loses 50 of the 100 (300 → 250), half while card 35 is slotted. Card 8's 50 runs
		// out and it leaves slot 2 for discardedCards[2].
		Assert.Equal(new[]{ 320f, 250f, 0f }, new[]{ 35, 1, 8 }.Select(id => Save.GetCardData(id).timeRemaining));
		Assert.Equal(new[]{ 35, 1, -1 }, Save.currentLoadout);
		Assert.Equal(Card(8), CardM.inst.discardedCards[2]);
		Assert.Equal(1, Save.GetCardData(1).uses);
		// With NumRuns at 2 nothing comes off, so card 1 stays at 250.
		Save.NumRuns = 2;
		CardM.inst.DeductCardTime(100f);
		Assert.Equal(250f, Save.GetCardData(1).timeRemaining);
	}

	// Rule: pack sizes come from the shop inventory; the dice rolls upgrade the last card (and start over when they hit);
	// a gift left unopened for 3 days ends in an epic; after 4 runs the headstart card comes first until owned.
	[Fact]
	public void Packs_RollsAndUpgrades(){
		NewGame(s => Player(0, new[]{ 1, 4 }));
		Save.epicRoll.currentChance = 0;
		Assert.Equal(new[]{ 0, 0, 0, 0, 1, 1 }, CardM.inst.GetMediumPack().cards.Select(c => (int)c.cardRarity));
		Save.epicRoll.currentChance = 100;
		// At 100 the roll always hits, and a hit puts the chance back to its start.
		Assert.Equal(CardRarity.Epic, CardM.inst.GetMediumPack().cards.Last().cardRarity);
		Assert.Equal(Save.epicRoll.startChance, Save.epicRoll.currentChance);
		Save.rareRoll.currentChance = 0;
		// Three days unopened makes the small pack end in an epic (rarity 2).
		Save.nextGiftTime = GM.inst.GetNowTime().AddDays(-3);
		Assert.Equal(new[]{ 0, 0, 2 }, CardM.inst.GetSmallPack().cards.Select(c => (int)c.cardRarity));
		// Without card 4 in the deck, the large pack opens with the headstart card; the other 11
		// split 5 common, 4 rare, 2 epic.
		Save.currentDeck.RemoveAll(d => d.uniqueId == 4);
		GiftPack large = CardM.inst.GetLargePack();
		Assert.Equal(12, large.cards.Count);
		Assert.Equal(CardM.inst.earlyHeadstartCard, large.cards[0]);
		Assert.Equal(new[]{ 5, 4, 2 }, new[]{ 0, 1, 2 }.Select(r => large.cards.Skip(1).Count(c => (int)c.cardRarity == r)));
	}

	// Rule: on a new day the shop serves a set not yet served and two featured cards, and today's buys start over; the same day keeps them.
	[Fact]
	public void DailyRotation_ServesANewSetAndTwoCards(){
		string folder = NewFolder();
		// Sets 1 to 5 are already served and the last refresh was yesterday, so today is a new day
		// and set 6 is next.
		NewGame(s => { Player(0, new int[0]); s.servedSets.AddRange(new[]{ 1, 2, 3, 4, 5 }); s.timesCurrentSetPurchasedToday = 3; s.SetTimesFeaturedCardPurchasedToday(0, 2); s.SetLastShopRefreshTime(GM.inst.GetNowTime().AddDays(-1)); }, folder);
		Assert.Equal(6, CardM.inst.todaysSet.setId);
		Assert.Equal(6, Save.currentSet);
		int[] cards = CardM.inst.todaysCards.Select(c => c.uniqueCardId).ToArray();
		Assert.Equal(new[]{ Save.GetFeaturedCard(0), Save.GetFeaturedCard(1) }, cards);
		Assert.NotEqual(cards[0], cards[1]);
		Assert.Equal(0, Save.timesCurrentSetPurchasedToday + Save.GetTimesFeaturedCardPurchasedToday(0));
		// The same day on reload keeps set 6 and the same two cards.
		NewGame(null, folder);
		Assert.Equal(6, CardM.inst.todaysSet.setId);
		Assert.Equal(cards, CardM.inst.todaysCards.Select(c => c.uniqueCardId));
	}

	// Rule: featured prices rise with each buy today; a card sells for 3 coins a minute, more for rarer cards, between 1 and 99.
	[Fact]
	public void Prices_FeaturedAndSellValues(){
		NewGame(s => Player(0, new int[0]));
		CardM.inst.todaysCards[1] = Card(3);
		Save.SetTimesFeaturedCardPurchasedToday(1, 2);
		// Two buys today: the base price times 3 gives 225.
		Assert.Equal(225, CardM.inst.FeaturedCardTotalCost(1));
		CardM.inst.todaysSet = CardM.inst.availableCardSets[0];
		Save.timesCurrentSetPurchasedToday = 1;
		Assert.Equal(300, CardM.inst.FeaturedSetTotalCost);
		Assert.Equal(60, CardM.inst.GetCardValue(Card(3), Card(3).CreateData()));
		// 3600 s is 60 minutes, 180 coins at 3 a minute, capped at 99.
		Assert.Equal(99, CardM.inst.GetCardValue(Card(3), new CardData{ timeRemaining = 3600f }));
		// 5 s is worth under one coin and is raised to the floor of 1.
		Assert.Equal(1, CardM.inst.GetCardValue(Card(1), new CardData{ timeRemaining = 5f }));
	}
}
