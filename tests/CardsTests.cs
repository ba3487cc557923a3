using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// The cards, gift packs, card sets and the shop, through CardM and the panels as the start joins them.
[Collection("Scene")]
public class CardsTests {
	static SaveData Save => GM.inst.currentSaveData;
	static void Do(params string[] lines){ foreach(string line in lines) Commands.Execute(line); }

	// The game started on a save folder (a fresh one if none), past the boot; setup changes the save before that start.
	static void NewGame(Action<SaveData> setup = null, string folder = null){
		Environment.SetEnvironmentVariable("DIGBY_DATA_PATH", folder ?? Directory.CreateTempSubdirectory("digby").FullName);
		Scene.Build();
		if(setup != null){
			setup(Save);
			GM.inst.SaveGame();
			Scene.Build();
		}
		EngineLoop.Run(3f);
	}

	// Taps through an open gift until it closes.
	static void OpenGift(){
		for(int i = 0; i < 20 && Panel_GiftPackAward.inst.IsInContainerStack(); i++) Do("tap", "wait 1");
	}

	// A returning player with these cards in the deck (and the loadout, if given), and coins.
	static void Player(int coins, int[] deck, int[] loadout = null){
		Save.NumRuns = 5;
		Save.level = 3;
		Save.coins = coins;
		Save.seenForceShowGiftTutorial = Save.seenFirstDrillBotTutorial = Save.seenForcedCardsTutorial = Save.seenDepletedCardsTutorial = true;
		foreach(int id in deck) Save.AddCardToDeck(CardM.inst.GetCard(id).CreateData());
		for(int i = 0; loadout != null && i < loadout.Length; i++) Save.currentLoadout[i] = loadout[i];
	}

	static Card Card(int id) => CardM.inst.GetCard(id);

	// Job 1: the menu's gift reveals the scripted first pack a card a tap, and the cards are in the save.
	[Fact]
	public void FreeGift_RevealsCardsOneAtATime_AndSavesThem(){
		string folder = Directory.CreateTempSubdirectory("digby").FullName;
		NewGame(s => s.NumRuns = 3, folder);
		Do("click Panel_PreGame.OnClickedGift", "wait 1");
		Assert.Equal("Panel_GiftPackAward", UIContainer.currentContainer.name);
		Assert.Single(Panel_GiftPackAward.inst.giftCards, c => c.gameObject.activeSelf);
		Do("tap", "wait 1");
		Assert.Equal(2, Panel_GiftPackAward.inst.giftCards.Count(c => c.gameObject.activeSelf));
		Do("tap", "wait 1", "tap", "wait 1", "tap", "wait 2");
		Assert.Equal("Panel_PreGame", UIContainer.currentContainer.name);
		NewGame(null, folder);
		Assert.Equal(new[]{ 1, 8, 14 }, Save.currentDeck.Select(d => d.uniqueId));
		Assert.Equal(new[]{ 1, 8, 14 }, Save.currentLoadout);
	}

	// Job 2: browse by swiping, filter to what can be equipped, cycle families.
	[Fact]
	public void Inventory_BrowseFilterAndCycleFamilies(){
		NewGame(s => Player(0, new[]{ 1, 8, 9, 14 }, new[]{ 1 }));
		Do("click Panel_PreGame.OnClickedCards", "wait 1");
		Assert.Equal("1 / 36", Panel_CardInventory.inst.countLabel.targetLabel.text);
		Do("swipe left", "wait 2");
		Assert.NotEqual("1 / 36", Panel_CardInventory.inst.countLabel.targetLabel.text);
		Do("click Panel_CardInventory.OnClicked_Filter", "wait 1");
		Assert.Equal(CardFilter.OnlyAvailable, Save.CurrentFilter);
		Assert.Equal(3, Panel_CardInventory.inst.spawnedCardSlots.Count(s => s.gameObject.activeSelf));
		Assert.Equal(CardFamily.Shields, Panel_CardInventory.inst.currentCard.cachedCard.cardFamily);
		Do("click Panel_CardInventory.OnClicked_CycleFamily 1", "wait 1");
		Assert.Equal(CardFamily.Currency, Panel_CardInventory.inst.currentCard.cachedCard.cardFamily);
	}

	// Job 2: a drop on a slot equips the current card, a drop of a slotted card swaps, the loadout's remove button unequips.
	[Fact]
	public void Inventory_EquipSwapAndUnequip(){
		NewGame(s => Player(0, new[]{ 1, 8 }));
		Do("click Panel_PreGame.OnClickedCards", "wait 1");
		Assert.Equal(1, Panel_CardInventory.inst.currentCard.cachedCard.uniqueCardId);
		Do("click Panel_CardInventory.OnClickedSlot 0", "wait 1");
		Assert.Equal(new[]{ 1, -1, -1 }, Save.currentLoadout);
		Panel_CardInventory.inst.SetCurrentCard(Panel_CardInventory.inst.FindCardInDeck(1));
		Do("click Panel_CardInventory.OnClickedSlot 2", "wait 1");
		Assert.Equal(new[]{ -1, -1, 1 }, Save.currentLoadout);
		UICardSlotManager.inst.slots[2].OnClicked();
		Assert.True(UICardSlotManager.inst.removeButtons[2].activeSelf);
		Do("click UICardSlotManager.RemoveCardFromSlot", "wait 1");
		Assert.Equal(new[]{ -1, -1, -1 }, Save.currentLoadout);
	}

	// Job 2: dragging a card up sells it for coins by its time and rarity.
	[Fact]
	public void Inventory_SwipeUpSellsTheCard(){
		NewGame(s => Player(0, new[]{ 1 }));
		Do("click Panel_PreGame.OnClickedCards", "wait 1", "swipe up", "wait 2");
		Assert.Equal(0f, Save.GetCardData(1).timeRemaining);
		Assert.Equal(15, Save.coins);
	}

	// Job 2: the forced pick offers the best cards for the empty slots until they are full, then starts the run's card use.
	[Fact]
	public void ForcedPick_FillsTheEmptySlots(){
		NewGame(s => Player(0, new[]{ 1, 8, 14, 20 }, new[]{ -1, 9 }));
		Panel_CardInventory.inst.ShowForced();
		Do("wait 1");
		Panel_CardInventory.inst.forcedCardSelection[0].OnClicked();
		Do("wait 2");
		Panel_CardInventory.inst.forcedCardSelection[0].OnClicked();
		Do("wait 3");
		Assert.DoesNotContain(-1, Save.currentLoadout);
		Assert.Equal("Panel_PreGame", UIContainer.currentContainer.name);
	}

	// Job 4: a set is equipped, restocked when a card ran out, and the sets panel opens the shop at the featured set.
	[Fact]
	public void CardSets_EquipRestockAndOpenShop(){
		NewGame(s => { Player(1000, new[]{ 8, 9, 13 }); s.purchasedSets.Add(new CardSetData{ id = 1, timesPurchased = 1 }); });
		Panel_CardSets.inst.FocusOnThis();
		Do("wait 1");
		Assert.True(Save.hasOpenedCardSets);
		Do("click UICardSet.OnClicked_EquipSet", "wait 1");
		Assert.Equal(new[]{ 8, 9, 13 }, Save.currentLoadout);
		Save.GetCardData(9).timeRemaining = 0f;
		Panel_CardSets.inst.Populate();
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

	// Job 5: the featured card costs more each time it is bought today, and can't be bought without the coins.
	[Fact]
	public void Shop_FeaturedCardPriceRises_AndTooFewCoinsIsRefused(){
		NewGame(s => Player(60, new int[0]));
		Do("click Panel_PreGame.OnClickedShop", "wait 1");
		UIShopWidget_FeaturedCard widget = Scene.Find<UIShopWidget_FeaturedCard>();
		CardM.inst.todaysCards[0] = Card(1);
		widget.Populate();
		Assert.Equal(25, widget.dailyCardKeys[0].cost);
		Do("click UIShopWidget_FeaturedCard.OnClicked_DailyCard 0", "wait 1", "tap", "wait 1", "tap", "wait 2");
		Assert.Equal(35, Save.coins);
		Assert.Equal(CardM.inst.featuredCardDuration, Save.GetCardData(1).timeRemaining);
		Assert.Equal(50, widget.dailyCardKeys[0].cost);
		Assert.True(widget.dailyCardKeys[0].disabled);
	}

	// Job 5: the medium pack for an ad (six cards), the gem doubler for an ad, the free gift and its timer.
	[Fact]
	public void Shop_AdPacksGemDoublerAndFreeGift(){
		NewGame(s => Player(0, new[]{ 1 }));
		Do("click Panel_PreGame.OnClickedShop", "wait 1", "click UIShopWidget_MediumPack.OnClickedGift_MediumAd", "wait 1");
		Assert.Equal("Panel_GiftPackAward", UIContainer.currentContainer.name);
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

	// Job 5 and the purchase gate: the real-money buys end unpaid and grant nothing; a paid one opens the Heroes Chest.
	[Fact]
	public void Shop_RealMoneyPurchasesEndUnpaid(){
		NewGame(s => Player(0, new[]{ 1 }));
		Do("click Panel_PreGame.OnClickedShop", "wait 1", "click UIShopWidget_LargePack.OnClickedGift_LargeIAP", "click UIShopWidget_TimeDoubler.OnClicked_Purchase", "click UIShopWidget_VIP.OnClicked_Purchase", "wait 1");
		Assert.True(Panel_Shop.inst.selected);
		Assert.False(Save.hasTimeDoubler || Save.vipPass || Save.hasEverBoughtHeroPack);
		Assert.Single(Save.currentDeck);
		PurchasingTest.succeedNext = true;
		Do("click UIShopWidget_LargePack.OnClickedGift_LargeIAP", "wait 1");
		Assert.Equal("Panel_GiftPackAward", UIContainer.currentContainer.name);
		Assert.True(Save.hasEverBoughtHeroPack);
	}
}
