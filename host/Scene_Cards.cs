/*
 * Builds the card objects under the scene root and the canvas that BuildMenu made, then fills
 * CardM from the card catalogue. Each panel's filled-in children are regrouped: slots are made as
 * UI children named with an index, Replace swaps placeholder fields for the real objects, and Nest
 * moves content under the panel's root so the panel hides as one. The inventory's slot prefab
 * lives under an inactive object outside the root, so it does not wake with the scene. Keys
 * records, per panel type and method, which button a click must pass through.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;

// The cards' part of the scene: CardM and its catalogue (src/Data/Cards.json), the card bar, the card, gift, set and shop panels, Purchaser, AdManager.
public static partial class Scene {
	/// <summary>
	/// Shape of Cards.json as TinyJSON fills it. Cards stay raw JSON objects because each one names
	/// its own Card subclass in its type field. Sets, packs and the headstart card hold ints that
	/// are resolved through CardM.GetCard.
	/// </summary>
	class CardCatalogue {
		public List<JsonObject> cards;
		public List<CardSetEntry> sets;
		public List<int> firstPack, secondPack;
		public int earlyHeadstartCard;
		public string[] giftPackNames, giftPackIDs;
	}
	class CardSetEntry {
		public string name;
		public int setId, cost;
		public List<int> cards;
	}

	static partial void BuildCards(){
		CardM cm = Add<CardM>("CardM");
		LoadCardCatalogue(cm);
		Add<AdManager>("AdManager");
		Add<Purchaser>("Purchaser");
		// Not parented to the root and inactive from the start, so the slot prefab made under it
		// does not wake when the root is activated.
		GameObject prefabs = new GameObject("CardPrefabs");
		prefabs.SetActive(false);
		// The canvas comes from BuildMenu, which runs before this build. Every panel below is a
		// child of it.
		Transform canvas = Find<UICanvasController>().transform;

		UICardSlotManager bar = UI<UICardSlotManager>("UICardSlotManager", canvas);
		// The bar's canvas field becomes a CanvasGroup on the bar's own object. Replace destroys
		// the placeholder the field held.
		bar.canvas = Replace(bar.canvas, bar.gameObject.AddComponent<CanvasGroup>());
		// Three rects named cardSlotsRect0 to cardSlotsRect2. Each card slot is then made inside
		// the rect of the same index.
		bar.cardSlotsRect = Kids<RectTransform>(bar, "cardSlotsRect", 3);
		bar.emptyRects = Kids<RectTransform>(bar, "emptyRects", 3);
		bar.emptySlots = Objs(bar, "emptySlots", 3);
		bar.removeButtons = Objs(bar, "removeButtons", 3);
		bar.glowSlots = Kids<Image>(bar, "glowSlots", 3);
		for(int i = 0; i < 3; i++) bar.slots.Add(Slot("slot" + i, bar.cardSlotsRect[i]));
		// The recharge price, keys, label and timer move into the upsell canvas, so the
		// SetCanvasAll(false) below hides the whole upsell at once.
		foreach(Component c in new Component[]{ bar.rechargeCostLabel, bar.rechargeCoinsKey, bar.rechargeAdKey, bar.rechardAdKeyLabel, bar.rechardTimerUI, bar.timeRect }) c.transform.SetParent(bar.canvasUpsell.transform, false);
		bar.canvasUpsell.SetCanvasAll(false);
		bar.coinDisplayRoot.SetActive(false);

		Panel_CardRevive revive = UI<Panel_CardRevive>("Panel_CardRevive", canvas);
		revive.inGameCards = new UICardSlot[3];
		for(int i = 0; i < 3; i++) revive.inGameCards[i] = Slot("inGameCard" + i, revive.inGameCardsCanvas.transform);
		revive.inGameEmpty = Objs(revive.inGameCardsCanvas, "inGameEmpty", 3);
		revive.inGameBlocker = Objs(revive.inGameCardsCanvas, "inGameBlocker", 3);
		revive.inGameGlow = Kids<CanvasGroup>(revive.inGameCardsCanvas, "inGameGlow", 3);
		// The in-game card canvas is kept out of root, so it is not hidden when root is switched
		// off below.
		Nest(revive, revive.root, revive.inGameCardsCanvas.gameObject);
		// revive.card already exists as a filled-in child, so it gets only the slot fix-up rather
		// than a new slot.
		FixSlot(revive.card);
		revive.saveLifeTitle.transform.SetParent(revive.backCanvas.transform, false);
		revive.saveLifeReason.transform.SetParent(revive.backCanvas.transform, false);
		revive.root.SetActive(false);

		Panel_GiftPackAward gift = UI<Panel_GiftPackAward>("Panel_GiftPackAward", canvas);
		Nest(gift, gift._root);
		gift._canvas = Replace(gift._canvas, gift._root.AddComponent<CanvasGroup>());
		// Twelve position rects under cardsOffset, each holding one gift slot that starts hidden.
		gift.cardPosRects = Kids<RectTransform>(gift.cardsOffset, "cardPosRect", 12);
		gift.giftCards = new UICardSlot[12];
		for(int i = 0; i < 12; i++){
			gift.giftCards[i] = Slot("giftCard" + i, gift.cardPosRects[i]);
			gift.giftCards[i].gameObject.SetActive(false);
		}
		gift.firstGiftRoot.SetActive(false);
		gift.doubleTimeRoot.SetActive(false);
		gift.coinsRoot.SetActive(false);
		// The tap button lives under _root, so it disappears with the panel. screenButtons
		// collects such full-screen buttons; the pre-game tap is added likewise.
		screenButtons.Add(UI<Button>("TapToContinue", gift._root.transform));
		gift._root.SetActive(false);

		Panel_CardInventory inv = UI<Panel_CardInventory>("Panel_CardInventory", canvas);
		// The slot prefab sits under the inactive CardPrefabs object, outside the panel. That is
		// why it is listed on its own when labels are renamed at the end.
		inv.cardSlotPrefab = Replace(inv.cardSlotPrefab, Slot("UICardSlot", prefabs.transform));
		// With null as the real object, the placeholder is destroyed and the field starts empty.
		inv.currentCard = Replace(inv.currentCard, null);
		inv.forcedCardSelection = new UICardSlot[3];
		GameObject forced = inv._rootForced;
		inv._slotsRectForced = Kids<RectTransform>(forced.transform, "_slotsRectForced", 3);
		for(int i = 0; i < 3; i++) inv.forcedCardSelection[i] = Slot("forcedCard" + i, inv._slotsRectForced[i]);
		// The forced-choice root stays a direct child of the panel rather than of _root. The
		// forced picker can therefore be shown while the main inventory is hidden, and the other
		// way round.
		Nest(inv, inv._root, forced);
		// Both rect fields and both canvas groups point at the roots themselves, so moving or
		// fading a root acts on everything nested under it.
		inv._rootRect = Replace(inv._rootRect, (RectTransform)inv._root.transform);
		inv._rootRectForced = Replace(inv._rootRectForced, (RectTransform)forced.transform);
		inv._canvas = Replace(inv._canvas, inv._root.AddComponent<CanvasGroup>());
		inv._canvasForced = Replace(inv._canvasForced, forced.AddComponent<CanvasGroup>());
		inv.cardSlotRoot.SetParent(inv.scrollingRect, false);
		// Three featured slots for the help entry, which is then moved under cardSetsHelp and
		// hidden along with it.
		inv.cardSetHelpSlot.featuredCardSlots = SlotRow("featuredCard", inv.cardSetHelpSlot.transform, 3);
		inv.cardSetHelpSlot.transform.SetParent(inv.cardSetsHelp.transform, false);
		inv.cardSetsHelp.SetActive(false);
		inv.fingerSwipeAnim.SetActive(false);
		UIRectArea area = UI<UIRectArea>("UIRectArea", inv._root.transform);
		// A fixed 600-unit height for the rect area under the inventory root.
		area.myRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 600f);
		inv._root.SetActive(false);
		forced.SetActive(false);

		Panel_CardSets sets = UI<Panel_CardSets>("Panel_CardSets", canvas);
		Nest(sets, sets._root);
		sets.content.SetParent(sets._root.transform, false);
		// Unlike the inventory's slot prefab, the set prefab is built inside content and
		// deactivated afterwards, so it does not wake with the scene.
		sets.cardSetPrefab = Replace(sets.cardSetPrefab, UI<UICardSet>("UICardSet", sets.content));
		sets.cardSetPrefab._transform = Replace(sets.cardSetPrefab._transform, (RectTransform)sets.cardSetPrefab.transform);
		// The prefab's own content is nested under displayRoot, with hiddenRoot and its canvas
		// left beside it.
		Nest(sets.cardSetPrefab, sets.cardSetPrefab.displayRoot, sets.cardSetPrefab.hiddenRoot, sets.cardSetPrefab.canvas.gameObject);
		sets.cardSetPrefab.slots = SlotRow("setCard", sets.cardSetPrefab.displayRoot.transform, 3);
		sets.cardSetPrefab.gameObject.SetActive(false);
		// The sets panel's opener is registered with no button.
		Keys(sets, ("FocusOnThis", (Component)null));
		// Per-instance keys: a click on any copy of the set prefab is checked against that copy's
		// own restock or equip button.
		Keys(sets.cardSetPrefab, ("OnClicked_Restock", s => s.restockButton), ("OnClicked_EquipSet", s => s.equipButton));
		sets._root.SetActive(false);

		Panel_Shop shop = UI<Panel_Shop>("Panel_Shop", canvas);
		Nest(shop, shop._root);
		UIShopWidget_FreeGift freeGift = UI<UIShopWidget_FreeGift>("FreeGift", shop.content);
		UIShopWidget_FeaturedCard featuredCards = UI<UIShopWidget_FeaturedCard>("FeaturedCards", shop.content);
		featuredCards.dailyCardSlots = SlotRow("dailyCard", featuredCards.transform, 2);
		featuredCards.dailyCardKeys = Kids<UIKey_CoinButton>(featuredCards, "dailyCardKey", 2);
		UIShopWidget_FeaturedSet featuredSet = UI<UIShopWidget_FeaturedSet>("FeaturedSet", shop.content);
		featuredSet.featuredCardSlots = SlotRow("featuredCard", featuredSet.transform, 3);
		UIShopWidget_MediumPack medium = UI<UIShopWidget_MediumPack>("MediumPack", shop.content);
		UIShopWidget_LargePack large = UI<UIShopWidget_LargePack>("LargePack", shop.content);
		UIShopWidget_WeekendSet weekend = UI<UIShopWidget_WeekendSet>("WeekendSet", shop.content);
		weekend.cardSlots = SlotRow("weekendCard", weekend.weekendRoot.transform, 3);
		foreach(Component c in new Component[]{ weekend.button, weekend.adButton }) c.transform.SetParent(weekend.weekendRoot.transform, false);
		UIShopWidget_AdWatchBonus gems = UI<UIShopWidget_AdWatchBonus>("AdWatchBonus", shop.content);
		UIShopWidget_TimeDoubler doubler = UI<UIShopWidget_TimeDoubler>("TimeDoubler", shop.content);
		// Each purchase widget's buy button is told which IAP item it sells.
		doubler.buyButton.item = IAPItem.TimeDoubler;
		UIShopWidget_VIP vip = UI<UIShopWidget_VIP>("VIP", shop.content);
		vip.buyButton.item = IAPItem.VIPPass;
		shop.featuredWidget = Replace(shop.featuredWidget, featuredSet);
		// Nine widgets in this order. The featured set widget is also the panel's featuredWidget.
		shop.widgets = new UIShopWidget[]{ freeGift, featuredCards, featuredSet, medium, large, weekend, gems, doubler, vip };
		foreach(UIShopWidget w in shop.widgets){
			// Each widget's root and rect are its own object, given a fixed height of 200 units.
			w.root = Replace(w.root, w.gameObject);
			w._rectTransform = Replace(w._rectTransform, (RectTransform)w.transform);
			w._rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 200f);
		}
		// Keys are stored under the widget's type name plus the method. The TimeDoubler and VIP
		// widgets can therefore both use OnClicked_Purchase without clashing, and a trailing
		// argument such as " 0" makes a separate entry for each daily card.
		Keys(freeGift, ("OnClickedGift_Small", freeGift.freeGiftKey));
		Keys(featuredCards, ("OnClicked_DailyCard 0", featuredCards.dailyCardKeys[0]), ("OnClicked_DailyCard 1", featuredCards.dailyCardKeys[1]));
		Keys(featuredSet, ("OnClicked_FeaturedSet", featuredSet.featuredSetKey));
		Keys(medium, ("OnClickedGift_MediumCoins", medium.mediumPackCoinKey), ("OnClickedGift_MediumAd", medium.adKey));
		Keys(large, ("OnClickedGift_LargeCoins", large.largePackCoinKey));
		Keys(weekend, ("OnClickedBuy", weekend.button), ("OnClickedWatchAd", weekend.adButton));
		Keys(gems, ("OnClicked_WatchAd", gems.watchAdButton));
		Keys(doubler, ("OnClicked_Purchase", doubler.buyButton));
		Keys(vip, ("OnClicked_Purchase", vip.buyButton));
		Keys(bar, ("OnClicked_Upsell_Coins", bar.rechargeCoinsKey), ("OnClicked_Upsell_Ad", bar.rechargeAdKey));
		Keys(inv, ("OnClicked_Filter", inv.filterKey), ("OnClicked_CycleFamily -1", inv.familyCycleLeftRoot), ("OnClicked_CycleFamily 1", inv.familyCycleRightRoot));
		shop._root.SetActive(false);
		// Only these three panels go back on cancel. The bar, revive and gift panels keep their
		// default.
		inv.cancelGoesBack = sets.cancelGoesBack = shop.cancelGoesBack = true;
		// Each formatted label's target text object takes the label's own object name, so the
		// screen lists it under that name.
		foreach(Component panel in new Component[]{ bar, revive, gift, inv, sets, shop, inv.cardSlotPrefab })
			foreach(LocalizationLabel_Format l in panel.GetComponentsInChildren<LocalizationLabel_Format>(true)) l.targetLabel.gameObject.name = l.gameObject.name;
	}

	/// <summary>
	/// Fills CardM's lists from Cards.json. Cards are built first, because sets, packs and the
	/// headstart card are resolved from ints through CardM.GetCard afterwards.
	/// </summary>
	static void LoadCardCatalogue(CardM cm){
		CardCatalogue cat = Data<CardCatalogue>("Cards.json");
		// Variant.Make<T> is generic, so its MethodInfo is fetched once and then closed over each
		// card's runtime type.
		var make = typeof(TinyJSON.Variant).GetMethod("Make");
		cm.availableCards.Clear();
		foreach(JsonObject o in cat.cards){
			// The type field names a class in the assembly that defines Card. The entry is written
			// back to text, loaded into TinyJSON and made into that class.
			Type type = typeof(Card).Assembly.GetType((string)o["type"]);
			Card card = (Card)make.MakeGenericMethod(type).Invoke(TinyJSON.JSON.Load(o.ToJsonString()), null);
			card.name = (string)o["name"];
			// Localisation keys come from the name. A card named "Drill" gets "CARD_DRILL" and
			// "CARD_DRILL_DESC", and its plain name is used for analytics.
			card.cardName = "CARD_" + card.name.ToUpper();
			card.cardDescription = card.cardName + "_DESC";
			card.analyticName = card.name;
			cm.availableCards.Add(card);
		}
		// indexedCards is a separate list holding the same cards in catalogue order.
		cm.indexedCards = new List<Card>(cm.availableCards);
		cm.availableCardSets.Clear();
		foreach(CardSetEntry e in cat.sets){
			CardSet set = ScriptableObject.CreateInstance<CardSet>();
			set.name = e.name;
			set.setId = e.setId;
			set.cost = e.cost;
			// Set keys follow the card pattern: a set named "Mining" gets "SET_MINING" and
			// "SET_MINING_DESC". Its contents are its ints passed through GetCard.
			set.cardSetName = "SET_" + e.name.ToUpper();
			set.cardSetDescription = set.cardSetName + "_DESC";
			set.contents = e.cards.ConvertAll(cm.GetCard);
			cm.availableCardSets.Add(set);
		}
		cm.firstPackContents = cat.firstPack.ConvertAll(cm.GetCard);
		cm.secondPackContents = cat.secondPack.ConvertAll(cm.GetCard);
		cm.earlyHeadstartCard = cm.GetCard(cat.earlyHeadstartCard);
		cm.todaysSet = null;
		cm.giftPackNames = cat.giftPackNames;
		cm.giftPackIDs = cat.giftPackIDs;
		cm.familyColors = new Color[]{ Color.grey, new Color(1f, 0.6f, 0.1f), new Color(0.2f, 0.6f, 1f), new Color(1f, 0.85f, 0.1f), new Color(0.6f, 0.2f, 0.8f), new Color(0.9f, 0.2f, 0.2f), new Color(0.3f, 0.8f, 0.3f), Color.white };
		// A separate copy, so changing a frame colour leaves the matching family colour alone.
		cm.familyColorsFrame = (Color[])cm.familyColors.Clone();
		cm.rarityColors = new Color[]{ Color.white, new Color(0.2f, 0.6f, 1f), new Color(0.7f, 0.3f, 1f) };
		cm.defaultFamilySprites.Clear();
		// One sprite per CardFamily value, in enum order. Each has no texture and is named Family
		// followed by the value's name.
		foreach(CardFamily f in Enum.GetValues(typeof(CardFamily))){
			Sprite s = Sprite.Create(null, new Rect(0f, 0f, 128f, 128f), new Vector2(0.5f, 0.5f));
			s.name = "Family" + f;
			cm.defaultFamilySprites.Add(s);
		}
	}

	/// <summary>
	/// Makes n UI children named name0 to name(n-1) under owner. For example,
	/// Kids&lt;Image&gt;(bar, "glowSlots", 3) yields glowSlots0, glowSlots1 and glowSlots2.
	/// </summary>
	static T[] Kids<T>(Component owner, string name, int n) where T : Component {
		T[] kids = new T[n];
		for(int i = 0; i < n; i++) kids[i] = UI<T>(name + i, owner.transform);
		return kids;
	}

	/// <summary>
	/// The same children as plain GameObjects, for fields that hold objects rather than components.
	/// </summary>
	static GameObject[] Objs(Component owner, string name, int n) {
		return Array.ConvertAll(Kids<RectTransform>(owner, name, n), t => t.gameObject);
	}

	/// <summary>
	/// A new UI card slot with the prefab fix-up applied.
	/// </summary>
	static UICardSlot Slot(string name, Transform parent){
		return FixSlot(UI<UICardSlot>(name, parent));
	}

	/// <summary>
	/// n slots named name0 onward, all directly under parent.
	/// </summary>
	static UICardSlot[] SlotRow(string name, Transform parent, int n){
		UICardSlot[] row = new UICardSlot[n];
		for(int i = 0; i < n; i++) row[i] = Slot(name + i, parent);
		return row;
	}

	// What the prefab held: the slot's own rect as _transform, its content under its root, no card yet.
	static UICardSlot FixSlot(UICardSlot s){
		s._transform = Replace(s._transform, s.gameObject.AddComponent<RectTransform>());
		Nest(s, s.root);
		s.cachedCard = null;
		return s;
	}

	// Moves the panel's content (its filled-in children) under its root object, so closing the root hides it.
	static void Nest(Component panel, GameObject panelRoot, params GameObject[] keep){
		// Children are copied to a list first, because reparenting while looping over
		// panel.transform would change the collection being enumerated.
		List<Transform> kids = new List<Transform>();
		foreach(Transform t in panel.transform) kids.Add(t);
		// The root itself and any object in keep stay direct children of the panel.
		foreach(Transform t in kids)
			if(t.gameObject != panelRoot && Array.IndexOf(keep, t.gameObject) < 0) t.SetParent(panelRoot.transform, false);
	}
}
