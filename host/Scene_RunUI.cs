/*
 * Builds the run's UI and tile look in code. TM gets one TileTheme per Themes.json entry, made of
 * blank named meshes and materials tinted with the entry's edge colour. CM is placed with its
 * camera. The HUD, text popups, share panel and game-over panel go under the canvas, with popup
 * and coin templates kept under an inactive holder. Later lines index the game-over states by
 * position, so the list's order must stay as built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

// The run's screen: TM with the tile themes (src/Data/Themes.json; blank meshes and materials; its skin prefabs come from Scene_Run's WireRun), CM and its camera, the HUD, the popups, Panel_Share, Panel_GameOver and its widgets.
public static partial class Scene {
	/// <summary>
	/// One Themes.json entry. type must name a ThemeTypes value; background and edge are hex
	/// colours read by Hex.
	/// </summary>
	class ThemeEntry {
		public string type, background, edge;
		public int levelUnlock;
	}

	/// <summary>
	/// Inactive holder for the popup and coin templates, so they stay dormant.
	/// </summary>
	static GameObject runUIPrefabs;

	static partial void BuildRunUI(){
		runUIPrefabs = new GameObject("RunUIPrefabs");
		runUIPrefabs.SetActive(false);

		TM tm = Add<TM>("TM");
		foreach(ThemeEntry e in Data<List<ThemeEntry>>("Themes.json"))
			tm.themeItems.Add(new TM.ThemeItem{ theme = Theme(e), themeSprite = Sprite.Create(null, new Rect(0f, 0f, 128f, 128f), new Vector2(0.5f, 0.5f)) });
		// The same list object, not a copy, so both fields see any later change.
		tm.themeItemsV1 = tm.themeItems;
		// 256 blank meshes named Invincible_Join0 to Invincible_Join255.
		tm.themeInvincibleJoins = Meshes("Invincible_Join", 256);

		CM cm = Add<CM>("CM");
		cm.transform.position = new Vector3(0f, -2f, 0f);
		cm.theCamera.transform.localPosition = new Vector3(0f, 0f, -10f);
		// Orthographic size is half the view height, so the camera shows 23 units vertically.
		cm.theCamera.orthographicSize = 11.5f;
		// Tagged MainCamera so Camera.main finds it.
		cm.theCamera.gameObject.tag = "MainCamera";

		Transform canvas = Find<UICanvasController>().transform;
		InGameHUD hud = UI<InGameHUD>("InGameHUD", canvas);
		hud.levelTextFormat.targetLabel.gameObject.name = "levelText";
		hud.bestDepthMarker.bestTarget = Replace(hud.bestDepthMarker.bestTarget, null);
		hud.bestDepthMarker.bestLabel.targetLabel.gameObject.name = "bestText";
		hud.bestDepthMarker.gameObject.SetActive(false);
		RectTransform gemIcon = UI<RectTransform>("gemIcon", hud.transform);
		Nest(hud, hud.canvas.gameObject);
		hud.canvas.SetCanvas(false);

		Panel_TextPopup popups = UI<Panel_TextPopup>("Panel_TextPopup", canvas);
		// Popups use the HUD's gem icon created just above.
		popups.worldPositionGemIcon = Replace(popups.worldPositionGemIcon, gemIcon);
		TextPopup popup = UI<TextPopup>("TextPopup", runUIPrefabs.transform);
		popup._gameObject = Replace(popup._gameObject, popup.gameObject);
		popup._transform = Replace(popup._transform, (RectTransform)popup.transform);
		popup.uiText.gameObject.name = "popup";
		popups.popupPrefab = Replace(popups.popupPrefab, popup);
		CoinIcon coin = UI<CoinIcon>("CoinIcon", runUIPrefabs.transform);
		coin._transform = Replace(coin._transform, (RectTransform)coin.transform);
		popups.coinPrefab = Replace(popups.coinPrefab, coin);

		Panel_Share share = Panel<Panel_Share>(canvas, s => s._root, true);
		UI<UIGifPreview>("Preview", share._root.transform);

		Panel_GameOver gameOver = Panel<Panel_GameOver>(canvas, g => g._root, false);
		// Stat texts move under statsRoot without keeping their world position.
		foreach(Text t in new[]{ gameOver.statLevel, gameOver.statDepth, gameOver.statCash }) t.transform.SetParent(gameOver.statsRoot.transform, false);
		// Order matters: indices 0 to 3 are cast or assigned below as BeatScore, BeatCash, Level
		// and Resource.
		gameOver.states = new List<UIGameOverState>{
			Widget<UIGameOverState_BeatScore>(gameOver, Panel_GameOver.GameOverState.BeatScore),
			Widget<UIGameOverState_BeatCash>(gameOver, Panel_GameOver.GameOverState.BeatCash),
			Widget<UIGameOverState_Level>(gameOver, Panel_GameOver.GameOverState.Level),
			Widget<UIGameOverState_Resource>(gameOver, Panel_GameOver.GameOverState.Resource),
			Widget<UIGameOverState_BotUnlock>(gameOver, Panel_GameOver.GameOverState.BotUnlock),
			Widget<UIGameOverState_MissionUnlocked>(gameOver, Panel_GameOver.GameOverState.MissionUnlocked),
			Widget<UIGameOverState_UpsellGemDoubler>(gameOver, Panel_GameOver.GameOverState.UpsellGemDoubler),
			Widget<UIGameOverState_BannerFreeGift>(gameOver, Panel_GameOver.GameOverState.BannerFreeGift),
			Widget<UIGameOverState_BannerAd>(gameOver, Panel_GameOver.GameOverState.BannerAdForCoins),
			Widget<UIGameOverState_PracticeComplete>(gameOver, Panel_GameOver.GameOverState.PracticeComplete)
		};
		Keys(gameOver, ("OnClickedShare", gameOver.buttonShare.transform));
		gameOver.firstHelpLevels = Replace(gameOver.firstHelpLevels, gameOver.states[2]);
		gameOver.firstHelpResources = Replace(gameOver.firstHelpResources, gameOver.states[3]);
		UIGameOverState_BeatScore score = (UIGameOverState_BeatScore)gameOver.states[0];
		score.thisDepthRect = (RectTransform)score.thisDepth.transform;
		score.thisDepth.gameObject.name = "bestDepth";
		UIGameOverState_BeatCash cash = (UIGameOverState_BeatCash)gameOver.states[1];
		cash.thisDepthRect = (RectTransform)cash.thisDepth.transform;
		cash.thisDepth.gameObject.name = "bestGems";
		UIGameOverState_Level level = (UIGameOverState_Level)gameOver.states[2];
		level.levelText.targetLabel.gameObject.name = "nextLevelText";
		level.currentLevelText.targetLabel.gameObject.name = "levelReached";
	}

	/// <summary>
	/// Each widget is named after its state, 150 high, and starts hidden with its help hidden. If
	/// no Text exists anywhere under its root, even an inactive one, it gets a placeholder Text
	/// showing the state name.
	/// </summary>
	static T Widget<T>(Panel_GameOver panel, Panel_GameOver.GameOverState state) where T : UIGameOverState {
		T w = UI<T>(state.ToString(), panel._root.transform);
		w.state = state;
		w.heightRect = 150;
		w._rootRect = (RectTransform)w._root.transform;
		Nest(w, w._root);
		if(w._root.GetComponentInChildren<Text>(true) == null) UI<Text>("widget", w._root.transform).text = state.ToString();
		w.help.SetActive(false);
		w._root.SetActive(false);
		return w;
	}

	/// <summary>
	/// Enum.Parse throws if type isn't a ThemeTypes name. The counts fix array sizes, for example 5
	/// medium and 9 tough damage meshes.
	/// </summary>
	static TileTheme Theme(ThemeEntry e){
		TileTheme t = ScriptableObject.CreateInstance<TileTheme>();
		t.name = t.themeName = e.type;
		t.themType = t.meshType = Enum.Parse<ThemeTypes>(e.type);
		t.levelUnlock = e.levelUnlock;
		t.cameraBackgroundColor = Hex(e.background);
		t.themeMeshJoins = Meshes(e.type + "_Join", 256);
		t.themeLavaJoins = Meshes(e.type + "_LavaJoin", 256);
		t.tilesBackgroundMaterial = Materials(e.type + "_Background", 2, e.edge);
		t.baseTileMaterial = Materials(e.type + "_Medium", 2, e.edge);
		t.previewMaterial_Medium = Materials(e.type + "_Preview", 1, e.edge)[0];
		t.previewMesh_Medium = Meshes(e.type + "_Preview", 1)[0];
		t.tileMeshesMedium = Meshes(e.type + "_MediumDamage", 5);
		t.baseTileMaterial_Tough = Materials(e.type + "_ToughBase", 1, e.edge)[0];
		t.baseTileMaterials_Tough = Materials(e.type + "_Tough", 2, e.edge);
		t.tileMeshesTough = Meshes(e.type + "_ToughDamage", 9);
		return t;
	}

	/// <summary>
	/// Empty meshes named with a running index, so Meshes("X", 3) gives X0, X1 and X2.
	/// </summary>
	static Mesh[] Meshes(string name, int n){
		Mesh[] m = new Mesh[n];
		for(int i = 0; i < n; i++) m[i] = new Mesh{ name = name + i };
		return m;
	}

	static Material[] Materials(string name, int n, string edge){
		Material[] m = new Material[n];
		for(int i = 0; i < n; i++){
			m[i] = new Material{ name = name + i };
			// Every material in a set gets the same edge colour under _EdgeColour.
			m[i].SetColor("_EdgeColour", Hex(edge));
		}
		return m;
	}

	static Color Hex(string h){
		// Skips the first character, such as '#', and reads the rest as hex. "#FF8000" gives 1,
		// 0.502 and 0, with alpha always 1; bits above the low 24 are ignored.
		int v = int.Parse(h.Substring(1), NumberStyles.HexNumber);
		return new Color((v >> 16 & 255) / 255f, (v >> 8 & 255) / 255f, (v & 255) / 255f, 1f);
	}
}
