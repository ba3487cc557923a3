/*
 * Builds the managers and the menu screens, and creates the Canvas that the card and customise
 * builds look up. GM is added first so it becomes the root's first child, and the sound managers
 * get one empty clip per enum value. Each menu panel comes from Panel, which nests content under
 * its root and hides it. Keys records which buttons clicks must pass through. WireMenu runs after
 * all builds to add the arrow menu and the openers that reach across panels, and DescribeMenu
 * reports the logo, live buttons and arrow buttons for the current top container.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The menu's part of the scene: GM first (the save loads before any other Awake reads it), sound, strings, input, achievements, the menu panels.
public static partial class Scene {
	static partial void BuildMenu(){
		Add<GM>("GM");
		// One empty AudioClip per SFXType value, so the clip array is as long as the enum.
		Add<SM>("SM").clips = Clips(Enum.GetValues(typeof(SFXType)).Length);
		Add<MusicM>("MusicM").stateClips = Clips(Enum.GetValues(typeof(MusicState)).Length);
		Add<LocM>("LocM");
		// The input module and the EventSystem share one object.
		Add<SprocketInputModule>("EventSystem").gameObject.AddComponent<UnityEngine.EventSystems.EventSystem>();
		Add<AchievementManager>("AchievementManager");
		// The only canvas built here. Later parts of the build find it through its
		// UICanvasController.
		Transform canvas = UI<UICanvasController>("Canvas", root.transform).transform;

		Panel_PreGame pre = UI<Panel_PreGame>("Panel_PreGame", canvas);
		// Four default colours and four update colours for the pre-game panel.
		pre.defaultColors = new[]{ new Color(0.35f, 0.2f, 0.1f), new Color(0.5f, 0.3f, 0.15f), new Color(0.6f, 0.4f, 0.2f), new Color(0.3f, 0.2f, 0.1f) };
		pre.updateColors = new[]{ new Color(0.1f, 0.2f, 0.35f), new Color(0.15f, 0.3f, 0.5f), new Color(0.2f, 0.4f, 0.6f), new Color(0.1f, 0.2f, 0.3f) };
		// The coin display sits with the gift, shop and customise keys in the buttons canvas
		// group. Its label object is renamed coins for the screen listing.
		UICurrentCoinDisplay coins = UI<UICurrentCoinDisplay>("Coins", pre.buttonsCanvasGroup.transform);
		coins.coinLabel.gameObject.name = "coins";
		foreach(UIKey key in new[]{ pre.buttonGift, pre.buttonShop, pre.buttonCustomise }) key.transform.SetParent(pre.buttonsCanvasGroup.transform, false);
		pre.tapToBegin.text = "SWIPE DOWN TO DIG";
		pre.tapToBegin.transform.SetParent(pre.tapToBeginCanvas.transform, false);
		pre.tapToBeginCanvas.transform.SetParent(pre.tapCanvasGroup.transform, false);
		// Three look sprites without textures for the sprite animator.
		pre.spriteAnimator.lookSprites = Enumerable.Range(0, 3).Select(i => Sprite.Create(null, new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f))).ToArray();
		// The whole tap canvas group becomes a button that starts the game, and it is listed among
		// the full-screen buttons. The group starts neither blocking raycasts nor interactable.
		Button tapToStart = pre.tapCanvasGroup.gameObject.AddComponent<Button>();
		tapToStart.onClick.AddListener(pre.OnClickedStartGame);
		screenButtons.Add(tapToStart);
		pre.tapCanvasGroup.blocksRaycasts = pre.tapCanvasGroup.interactable = false;
		// mainCanvasGroup, the logo, back and the digby canvas stay out of _root. _root is then
		// placed inside mainCanvasGroup, so the group fades the panel content together.
		Nest(pre, pre._root, pre.mainCanvasGroup.gameObject, pre.logoRoot, pre.back.gameObject, pre.digbyCanvas.gameObject);
		pre._root.transform.SetParent(pre.mainCanvasGroup.transform, false);
		pre.loadingIcon.gameObject.SetActive(false);
		pre.digbyCanvas.gameObject.SetActive(false);
		pre.logoRoot.SetActive(false);
		// Each notification's number moves under its root, so hiding the root just below also
		// hides the number.
		foreach(UINotification n in new[]{ pre.missionNotification, pre.digBotsNotification }) n.number.transform.SetParent(n.root.transform, false);
		foreach(GameObject g in new[]{ pre.canvasTutorialCards, pre.cardsButtonTutorialBlocker, pre.canvasTutorialGift, pre.giftButtonTutorialBlocker, pre.canvasTutorialDigBot, pre.missionNotification.root, pre.digBotsNotification.root }) g.SetActive(false);

		Panel_Settings settings = Panel<Panel_Settings>(canvas, s => s._root, true);
		// The Music and SFX sliders take whole numbers up to 20 and report changes to their own
		// OnSliderChanged.
		foreach(UIAudioSlider.SoundType type in new[]{ UIAudioSlider.SoundType.Music, UIAudioSlider.SoundType.SFX }){
			UIAudioSlider audio = UI<UIAudioSlider>("Slider" + type, settings._root.transform);
			audio.soundType = type;
			audio.slider.maxValue = 20f;
			audio.slider.wholeNumbers = true;
			audio.slider.onValueChanged.AddListener(audio.OnSliderChanged);
		}
		settings.buttonPrefab.transform.SetParent(settings._root.transform, false);
		Panel_Language language = Panel<Panel_Language>(canvas, l => l._root, true);
		// One language key per LanguageCode name, named Button_ followed by the name.
		language.languageButtons = Enum.GetNames(typeof(LanguageCode)).Select(code => UI<UIKey>("Button_" + code, language._root.transform)).ToArray();
		Panel<Panel_Credits>(canvas, c => c._root, true);
		Panel_WhatsNew whatsNew = Panel<Panel_WhatsNew>(canvas, w => w._root, false);
		whatsNew.buttonAnimateGO.SetActive(false);
		// What's New does not go back on cancel and hides its animated button at the start. Its
		// continue goes through continueKey.
		Keys(whatsNew, ("OnClicked_Continue", whatsNew.continueKey));
		Panel<Panel_RateUs>(canvas, r => r._root, true);
		Panel<Panel_NotificationRequest>(canvas, n => n._root, false);
		Panel_ReplayKit replayKit = Panel<Panel_ReplayKit>(canvas, r => r._root, true);
		UI<Panel_ReplayKit_ButtonController>("ButtonController", replayKit._root.transform);
		Keys(replayKit, ("FocusOnThis", (Component)null));
		Panel_Stats stats = Panel<Panel_Stats>(canvas, s => s._root, true);
		// Each stat widget's object and nameTextKey are its localisation key, and its two value
		// texts are named from that key.
		StatWidget<UIStatWidgetOverallMetrics>(stats, "STATS_DISTANCE").metricType = UIStatWidgetOverallMetrics.MetricType.Distance;
		StatWidget<UIStatWidgetOverallMetrics>(stats, "STATS_GEMS").metricType = UIStatWidgetOverallMetrics.MetricType.Gems;
		StatWidget<UIStatWidgetOverallMetrics>(stats, "STATS_TIME").metricType = UIStatWidgetOverallMetrics.MetricType.Time;
		StatWidget<UIStatWidgetBest>(stats, "STATS_BEST_DEPTH").eventType = MiscellaneousEvent.BestDepth;
		StatWidget<UIStatWidgetBest>(stats, "STATS_BEST_GEMS").eventType = MiscellaneousEvent.BestGems;
		StatWidget<UIStatWidgetBest>(stats, "STATS_LEVEL").eventType = MiscellaneousEvent.CurrentLevel;
		StatWidget<UIStatWidgetKillReason>(stats, "STATS_DEATHS").isTotal = true;
		StatWidget<UIStatWidgetTilesDrilled>(stats, "STATS_TILES_DRILLED").isTotal = true;
		// The countdown root stays outside _root, so the countdown text under it can show while
		// the pause content is hidden. The countdown root also starts hidden.
		Panel_Pause pause = Panel<Panel_Pause>(canvas, p => p._root, false, p => p._countdownRoot);
		pause.countdownText.transform.SetParent(pause._countdownRoot.transform, false);
		pause._countdownRoot.SetActive(false);
		Keys(pause, ("OnClickedQuit", pause.buttonQuit.transform));
		Panel<Panel_ConfirmPrompt>(canvas, c => c._root, false);
		Panel<Panel_PracticePrompt>(canvas, p => p._root, false);
		Panel_Tutorial tutorial = Panel<Panel_Tutorial>(canvas, t => t._root, false);
		tutorial.digBotTutorialIcon.SetActive(false);
		// Continue goes through whichever of the three tutorial keys can be pressed at the time.
		Keys<Panel_Tutorial>(tutorial, ("OnClicked_Continue", t => AnyPressable(t.continueKey, t.arrowGiftKey, t.arrowCardsKey)));
		Panel_TutorialInGame inGame = UI<Panel_TutorialInGame>("Panel_TutorialInGame", canvas);
		// The in-game tutorial and the frame counter only have their content nested. Their cancel
		// setting and root visibility are left as they are.
		Nest(inGame, inGame.root);
		Panel_FrameCounter fps = UI<Panel_FrameCounter>("Panel_FrameCounter", canvas);
		Nest(fps, fps._root);
	}

	// After every area's Build: the arrow menu's Awake asks MM and DBM; the customisation screen starts a new stack (its Gained reason).
	static partial void WireMenu(){
		// Looked up and checked for null, since the customisation panel comes from another build.
		Panel_Customisation customise = Find<Panel_Customisation>();
		if(customise != null) customise.focusReason = ContainerFocusReason.NavigatedToNewStack;
		// The arrow menu is made here, after all builds. Its canvas is a CanvasGroup on its own
		// object.
		UIArrowMenuController arrows = UI<UIArrowMenuController>("UIArrowMenu", Find<UICanvasController>().transform);
		arrows.canvas = Replace(arrows.canvas, arrows.gameObject.AddComponent<CanvasGroup>());
		// One button per ArrowButtonType value, added in enum order.
		foreach(ArrowButtonType type in Enum.GetValues(typeof(ArrowButtonType))) arrows.buttons.Add(ArrowButton(arrows, type));
		// buttonArrowOpen is an extra button of type ArrowClose renamed ArrowOpen, and
		// buttonGoogle_Achievements is an extra LeaderboardsGP button. buttonGoogle_Leaderboards
		// reuses the LeaderboardsGP button already in the list.
		arrows.buttonArrowOpen = Replace(arrows.buttonArrowOpen, ArrowButton(arrows, ArrowButtonType.ArrowClose));
		arrows.buttonArrowOpen.gameObject.name = "ArrowOpen";
		arrows.buttonGoogle_Achievements = Replace(arrows.buttonGoogle_Achievements, ArrowButton(arrows, ArrowButtonType.LeaderboardsGP));
		arrows.buttonGoogle_Achievements.gameObject.name = "GoogleAchievements";
		arrows.buttonGoogle_Leaderboards = Replace(arrows.buttonGoogle_Leaderboards, arrows.buttons.First(b => b.type == ArrowButtonType.LeaderboardsGP));
		arrows.canvas.SetCanvas(false);
		// Indexing buttons by enum value relies on the buttons added above sitting at their
		// value's index. The game-over panel is looked up at click time inside the lambda, and the
		// click goes through the arrow key when that key can be pressed.
		Keys<Panel_Stats>(Find<Panel_Stats>(), ("FocusOnThis", _ => AnyPressable(arrows.buttons[(int)ArrowButtonType.Stats].key, Find<Panel_GameOver>().buttonStats.transform)));
		Keys(Find<Panel_Digbots>(), ("FocusOnThis", arrows.buttons[(int)ArrowButtonType.Digbots].key));
		// The settings button prefab's text is named row.
		Find<Panel_Settings>().buttonPrefab.text.gameObject.name = "row";
		// In these panels, both formatted and plain localisation labels pass their own object name
		// to their target text.
		foreach(Type t in new[]{ typeof(Panel_Settings), typeof(Panel_NotificationRequest), typeof(Panel_ReplayKit), typeof(Panel_Stats), typeof(Panel_ConfirmPrompt), typeof(Panel_PracticePrompt), typeof(Panel_Tutorial) }){
			Component panel = root.GetComponentInChildren(t, true);
			foreach(LocalizationLabel_Format l in panel.GetComponentsInChildren<LocalizationLabel_Format>(true)) l.targetLabel.gameObject.name = l.gameObject.name;
			foreach(LocalizationLabel l in panel.GetComponentsInChildren<LocalizationLabel>(true)) l.targetLabel.gameObject.name = l.gameObject.name;
		}
	}

	// What the menu shows beyond its texts: the logo, the top panel's live buttons, the arrow menu's open buttons.
	static partial void DescribeMenu(StringBuilder sb){
		Panel_PreGame pre = Find<Panel_PreGame>();
		// The logo line appears only while the logo is active in the hierarchy and its canvas is
		// not fully transparent.
		if(pre.logoRoot.activeInHierarchy && pre.logoCanvas.alpha > 0f) sb.AppendLine("logo: " + pre.currentLogoState);
		UIContainer top = UIContainer.currentContainer;
		// GetComponentsInChildren without true skips inactive keys, and the rest are filtered by
		// Commands.Pressable. An empty result prints no line.
		string keys = top == null ? "" : string.Join(" ", top.GetComponentsInChildren<UIKey>().Where(Commands.Pressable).Select(k => k.gameObject.name));
		if(keys.Length > 0) sb.AppendLine("buttons: " + keys);
		UIArrowMenuController arrows = UIArrowMenuController.inst;
		// Arrow buttons are listed only over the pre-game panel while the arrow canvas is visible.
		// Each listed button needs a visible canvas and a pressable key.
		if(top == pre && arrows.canvas.alpha > 0f) sb.AppendLine("arrow menu: " + string.Join(" ", arrows.GetComponentsInChildren<UIArrowButton>().Where(b => b.canvas.alpha > 0f && Commands.Pressable(b.key)).Select(b => b.gameObject.name)));
	}

	// A method that several buttons lead to: the click goes through the first that can be pressed (else is refused by the first).
	static Component AnyPressable(params Component[] keys){
		return keys.FirstOrDefault(Commands.Pressable) ?? keys[0];
	}

	/// <summary>
	/// n new AudioClip objects; the callers pass an enum's value count.
	/// </summary>
	static AudioClip[] Clips(int n){
		AudioClip[] clips = new AudioClip[n];
		for(int i = 0; i < n; i++) clips[i] = new AudioClip();
		return clips;
	}

	// A menu panel under the canvas with its content nested under its root (hidden until focused).
	static T Panel<T>(Transform canvas, Func<T, GameObject> rootOf, bool cancelGoesBack, params Func<T, GameObject>[] keep) where T : UIContainer {
		// The object is named after the panel type. The keep roots are looked up on the new panel
		// before nesting.
		T panel = UI<T>(typeof(T).Name, canvas);
		GameObject panelRoot = rootOf(panel);
		Nest(panel, panelRoot, keep.Select(k => k(panel)).ToArray());
		panel.cancelGoesBack = cancelGoesBack;
		panelRoot.SetActive(false);
		return panel;
	}

	static T StatWidget<T>(Panel_Stats stats, string key) where T : UIStatWidget {
		T widget = UI<T>(key, stats._root.transform);
		// For example, the key STATS_GEMS names the widget STATS_GEMS and its texts
		// STATS_GEMS_value and STATS_GEMS_thisRun.
		widget.nameTextKey = key;
		widget.statValueText.gameObject.name = key + "_value";
		widget.statThisRunText.gameObject.name = key + "_thisRun";
		return widget;
	}

	static UIArrowButton ArrowButton(UIArrowMenuController arrows, ArrowButtonType type){
		// The button is named after its type, and its own RectTransform is stored as rectT.
		UIArrowButton button = UI<UIArrowButton>(type.ToString(), arrows.transform);
		button.type = type;
		button.rectT = (RectTransform)button.transform;
		return button;
	}
}
