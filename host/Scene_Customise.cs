/*
 * Builds the customisation side of the scene: MM and DBM with their data files, then the
 * customisation, events, digbots, upsell, missions and double-gems panels under the menu's canvas,
 * then their button keys. MM and DBM are moved to child indexes 1 and 2, straight after GM, which
 * BuildMenu made as the root's first child. Prefabs go under a separate inactive object so they
 * stay asleep. The customisation and events panels share one random-skin prefab, and the wiring
 * step renames labels and coin-button prices across these panels and prefabs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The customise part of the scene (MM and DBM wake right after GM, before the panels that ask them): DBM (src/Data/DigBots.json), MM (src/Data/Missions.json), the customisation, event skins, digbot, upsell, mission and double-gems panels and their prefabs.
public static partial class Scene {
	/// <summary>
	/// Inactive and outside the root, so the skin, theme, digbot, mission widget and container
	/// prefabs made under it do not wake with the scene.
	/// </summary>
	static GameObject customisePrefabs;
	/// <summary>
	/// Shape of DigBots.json. Both arrays are handed to DBM as they are.
	/// </summary>
	class DigBotNames { public string[] botNames; public int[] metreUnlockRequirements; }

	static partial void BuildCustomise(){
		customisePrefabs = new GameObject("CustomisePrefabs");
		customisePrefabs.SetActive(false);
		MM mm = Add<MM>("MM");
		mm.missions = Data<List<MissionDetails>>("Missions.json");
		DBM dbm = Add<DBM>("DBM");
		// The root's first child is GM from BuildMenu, so these indexes put MM and DBM second and
		// third among the root's children, ahead of everything added in between.
		mm.transform.SetSiblingIndex(1);
		dbm.transform.SetSiblingIndex(2);
		DigBotNames bots = Data<DigBotNames>("DigBots.json");
		dbm.botNames = bots.botNames;
		dbm.metreUnlockRequirements = bots.metreUnlockRequirements;
		Transform canvas = Find<UICanvasController>().transform;

		// One random-skin prefab, handed to both the customisation panel and the events panel.
		SkinPreview randomSkin = CustomisePrefab<SkinPreview>("SkinPreview_Random");
		randomSkin.skinType = PlayerSkin.Random;
		// The preview root and the main light stay outside _root, so hiding _root does not hide
		// them.
		Panel_Customisation custom = Panel<Panel_Customisation>(canvas, p => p._root, true, p => p.previewRoot, p => p.mainGameLight);
		custom.themePreviewPrefab = Replace(custom.themePreviewPrefab, CustomisePrefab<ThemePreview>("ThemePreview"));
		custom.randomThemePreviewPrefab = Replace(custom.randomThemePreviewPrefab, CustomisePrefab<ThemePreview>("ThemePreview_Random"));
		custom.randomThemePreviewPrefab.themeType = ThemeTypes.Random;
		custom.randomSkinPrefab = Replace(custom.randomSkinPrefab, randomSkin);
		// Two store buttons under _root, each given an icon image and a gameIcon image as
		// children.
		custom.storeButton = Objs(custom._root.transform, "storeButton", 2);
		custom.storeButtonIcon = Array.ConvertAll(custom.storeButton, b => UI<Image>("icon", b.transform));
		custom.storeButtonGameIcon = Array.ConvertAll(custom.storeButton, b => UI<Image>("gameIcon", b.transform));
		// The theme and player carousels move under the preview root, which starts hidden.
		PreviewRoot(custom.previewRoot, custom.themePreviewRoot, custom.playerPreviewRoot);
		Under(custom.lockedTheme, custom.lockedThemeLevel);
		Badge(custom.currentTheme, "CURRENT THEME");
		Badge(custom.currentSkinButton, "CURRENT SKIN");

		// Events starts with the Initial focus reason. The customisation panel is set to
		// NavigatedToNewStack in WireMenu instead.
		Panel_Events events = Panel<Panel_Events>(canvas, p => p._root, true, p => p.previewRoot, p => p.mainGameLight);
		events.focusReason = ContainerFocusReason.Initial;
		events.randomSkinPrefab = Replace(events.randomSkinPrefab, randomSkin);
		PreviewRoot(events.previewRoot, events.playerPreviewRoot);
		Badge(events.currentSkinButton, "CURRENT SKIN");

		Panel_Digbots dig = Panel<Panel_Digbots>(canvas, p => p._root, true, p => p.digBotDisplayRoot, p => p.gameLight);
		// The panel's displayRoot is the display transform itself, which is moved under
		// digBotDisplayRoot just below.
		dig.displayRoot = dig.digBotDisplayTransform;
		PreviewRoot(dig.digBotDisplayRoot, dig.digBotDisplayTransform);
		// Everything about the selected bot sits under selectedRoot, so it shows and hides as a
		// group. The next-bot parts are grouped the same way under emptyRoot and nextBotRoot.
		Under(dig.selectedRoot, dig.indexText, dig.bucketContentsText, dig.nextGemTimeText, dig.currentGemRateText, dig.nameText, dig.nameField, dig.gemProgress,
			dig.emptyBucketButton, dig.upgradeSpeedButton, dig.upgradeBucketButton, dig.speedBackgroundDescription, dig.bucketBackgroundDescription);
		Under(dig.emptyRoot, dig.nextBotRoot.transform, dig.nextBotDrillDepth);
		Under(dig.nextBotRoot, dig.nextBotHeading);
		// The conversion canvas's object holds the converted coin text and the cash-out button.
		Under(dig.conversionCanvas.gameObject, dig.convertedCoinsText, dig.cashOutButton);
		Badge(dig.autoBucketsActive, "AUTO BUCKETS");
		// Typing updates the shown name at once. Finishing the edit hands the text to
		// OnEndEdit_BotName, which is also registered as a key on the name field.
		dig.nameField.onValueChanged.AddListener(t => dig.nameText.text = t);
		dig.nameField.onEndEdit.AddListener(dig.OnEndEdit_BotName);
		dig.buyNewButton.gameObject.SetActive(false);
		DigBotDisplay display = CustomisePrefab<DigBotDisplay>("DigBotDisplay");
		display._transform = Replace(display._transform, display.transform);
		// Two cube renderers under the tile root of the display prefab.
		display.cubeRenderers = new Renderer[]{ Add<MeshRenderer>("cube0", display.tileRoot), Add<MeshRenderer>("cube1", display.tileRoot) };
		dig.displayPrefab = Replace(dig.displayPrefab, display);
		Panel_Digbots_Upsell upsell = Panel<Panel_Digbots_Upsell>(canvas, p => p._root, true);

		Panel_Missions missions = Panel<Panel_Missions>(canvas, p => p._root, true);
		UIMissionWidget widget = UI<UIMissionWidget>("UIMissionWidget", customisePrefabs.transform);
		widget._rootTransform = Replace(widget._rootTransform, (RectTransform)widget.transform);
		// The mission widget prefab is 100 units high, with three star-on objects and three
		// star-off objects.
		widget._rootTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100f);
		widget.starsOn = Objs(widget, "starOn", 3);
		widget.starsOff = Objs(widget, "starOff", 3);
		missions.missionPrefab = Replace(missions.missionPrefab, widget);
		// Per instance: each mission widget's own complete button.
		Keys(widget, ("OnClickedCompleteMission", w => w.completeButton));
		UIMissionContainer container = UI<UIMissionContainer>("UIMissionContainer", customisePrefabs.transform);
		container._transform = Replace(container._transform, (RectTransform)container.transform);
		missions.containerPrefab = Replace(missions.containerPrefab, container);

		// The double-gems panel's root field is named root, and the panel does not go back on
		// cancel.
		Panel<Panel_DoubleGems>(canvas, p => p.root, false);

		Keys(custom, ("OnClickedSelectTheme", custom.selectThemeButton), ("OnClickedSelectPlayer", custom.selectSkinButton), ("OnClickedBuyPlayer", custom.buySkinButton));
		Keys(events, ("FocusOnThis", (Component)null), ("OnClickedSelectPlayer", events.selectSkinButton), ("OnClickedBuyPlayer", events.buySkinButton));
		Keys(dig, ("OnClicked_UpgradeSpeed", dig.upgradeSpeedButton), ("OnClicked_UpgradeBucket", dig.upgradeBucketButton), ("OnClicked_EmptyBucket", dig.emptyBucketButton), ("OnClicked_ConvertGems", dig.cashOutButton), ("OnEndEdit_BotName", dig.nameField));
		// The upsell panel opens through the digbots panel's buy-auto-buckets button, so that
		// button's transform is its FocusOnThis key.
		Keys(upsell, ("FocusOnThis", dig.buttonOpenBuyAutoBuckets.transform), ("OnClicked_WatchAd", upsell.adButton));
	}

	// Labels and prices show under their own names on the screen.
	static partial void WireCustomise(){
		// Runs in the wiring step, after every Build. The prefab holder is listed because its
		// prefabs sit outside the panels.
		foreach(Component panel in new Component[]{ Find<Panel_Customisation>(), Find<Panel_Events>(), Find<Panel_Digbots>(), Find<Panel_Digbots_Upsell>(), Find<Panel_Missions>(), Find<Panel_DoubleGems>(), customisePrefabs.transform }){
			foreach(LocalizationLabel_Format l in panel.GetComponentsInChildren<LocalizationLabel_Format>(true)) l.targetLabel.gameObject.name = l.gameObject.name;
			// A coin button's price text is named after the button plus Cost; a button object X
			// gives XCost.
			foreach(UIKey_CoinButton b in panel.GetComponentsInChildren<UIKey_CoinButton>(true)) b.costText.gameObject.name = b.gameObject.name + "Cost";
		}
	}

	/// <summary>
	/// A component on a new object under the inactive prefab holder.
	/// </summary>
	static T CustomisePrefab<T>(string name) where T : Component {
		return Add<T>(name, customisePrefabs.transform);
	}

	/// <summary>
	/// Reparents each kid under parent, keeping its local position and scale.
	/// </summary>
	static void Under(GameObject parent, params Component[] kids){
		foreach(Component c in kids) c.transform.SetParent(parent.transform, false);
	}

	// A badge's label, so the screen shows it while it is up.
	static void Badge(GameObject badge, string text){
		badge.AddComponent<Text>().text = text;
	}

	// The 3D previews live under a root the panel shows while it has focus.
	static void PreviewRoot(GameObject previewRoot, params Transform[] carousels){
		foreach(Transform t in carousels) t.SetParent(previewRoot.transform, false);
		previewRoot.SetActive(false);
	}
}
