/*
 * Runs a character selection screen: a horizontal carousel of skin previews, one per player from
 * TM plus a trailing Random entry, which the player drags or flicks to pick, equip or buy a skin.
 * On focus it builds the previews once, centers the carousel on the equipped skin, and hides the
 * camera object and the pre-game panel. On moving down the stack it restores them and saves. Each
 * frame, ProcessTouchCR reads the pointer and feeds ProcessMove, which derives selectedIndex from
 * the row position and calls SetSelectedSkin and UpdateSelected to set the buttons. Select and buy
 * handlers write save data and respawn the primary player in the new skin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class Panel_Events : UIContainer
{
  public static Panel_Events inst = null;

  public GameObject _root;
  public CanvasGroup _mainCanvasGroup;

  private bool hasDoneInitialPopulate;

  public GameObject previewRoot;
  public GameObject mainGameLight;

  public SkinPreview randomSkinPrefab;
  public Transform playerPreviewRoot;
  public List<SkinPreview> spawnedPlayerPreviews = new List<SkinPreview>();
  
  public LocalizationLabel_Format playerNameText;
  public UIKey selectSkinButton;
  public UIKey_CoinButton buySkinButton;

  public GameObject currentSkinButton;

  private void Awake()
  {
    inst = this;
  }

  protected override void OnGainedFocus(ContainerFocusReason reason)
  {
    Panel_TutorialInGame.inst.Cache();
    mainGameLight.SetActive(false);

    buySkinButton.SetCost(GM.inst.costCharacters);

    base.OnGainedFocus(reason);
    // Previews are instantiated only on the first focus; later focuses reuse
    // spawnedPlayerPreviews.
    if (!hasDoneInitialPopulate) {
      InitialPopulate();
    }

    if (reason == ContainerFocusReason.Initial) {
      /// select player
      selectedIndex = spawnedPlayerPreviews.IndexOf(spawnedPlayerPreviews.Find(p => p.skinType == GM.inst.currentSaveData.CurrentPlayerSkin));
      if (GM.inst.currentSaveData.shuffleSkin) {
        selectedIndex = spawnedPlayerPreviews.Count - 1;
      }

      // -10 fails the -1 guard in UpdateSelectedVisuals, forcing a refresh without trying to
      // shrink a previous preview.
      cachedIndex = -10;
      // Shifts the whole row so the selected preview sits at the root origin; for example, index 2
      // with spacing 5 puts the row at x = -10.
      playerPreviewRoot.localPosition = new Vector3(selectedIndex * -playerSpacing, playerPreviewRoot.localPosition.y, playerPreviewRoot.localPosition.z);
      startX = playerPreviewRoot.localPosition.x;

      UpdateSelectedVisuals();
      // Left-most allowed row position, with the last preview centered; 8 previews at spacing 5
      // give -35. Row positions run from this up to 0.
      clampX = Mathf.Clamp(spawnedPlayerPreviews.Count-1, 0, 1000) * -playerSpacing;

      // After release, momentum below a quarter of the screen width snaps back to the current slot
      // instead of coasting.
      swipeMargin = Screen.width * 0.25f;

      if (GM.inst.currentSaveData.shuffleSkin) {
        SetSelectedSkin(PlayerSkin.Random);
      } else {
        SetSelectedSkin(GM.inst.currentSaveData.CurrentPlayerSkin);
      }

      UpdateSelected();
    }



    _root.SetActive(true);
    Show(true);
    CM.inst.gameObject.SetActive(false);

    previewRoot.SetActive(true);
    Panel_PreGame.inst.Show(false, false, 0.5f);

    for (int i = 0; i < spawnedPlayerPreviews.Count; i++)
    {
      SkinPreview.PreviewState state = SkinPreview.PreviewState.Unselected;

      if (i == selectedIndex)
      {
        state = SkinPreview.PreviewState.Highlighted;
      }

      // With shuffle on, no preview is highlighted, not even the Random entry at selectedIndex.
      if(GM.inst.currentSaveData.shuffleSkin) {
        state = SkinPreview.PreviewState.Unselected;
      }

      spawnedPlayerPreviews[i].SetState(state);
    }

    UICardSlotManager.inst.Move(true);
  }

  protected override void OnLostFocus(ContainerFocusReason reason)
  {
    base.OnLostFocus(reason);
    Panel_TutorialInGame.inst.Restore();
    mainGameLight.SetActive(true);
    // Only a move down the stack tears down the preview scene; other lost-focus reasons leave it
    // showing.
    if (reason == ContainerFocusReason.FocusMovedDownStack) {
      previewRoot.SetActive(false);
      CM.inst.gameObject.SetActive(true);
      Panel_PreGame.inst.canvasTutorialDigBot.SetActive(false);
      Panel_PreGame.inst.buttonShop.gameObject.SetActive(true);
      Panel_PreGame.inst.buttonGift.gameObject.SetActive(true);
      Panel_PreGame.inst.buttonCustomise.gameObject.SetActive(true);
      Panel_PreGame.inst.Show(true, true, 0.5f);
      UICardSlotManager.inst.Show(true);

      StartCoroutine(FadeAndClose());

      GM.inst.SaveGame();
      
      for (int i = 0; i < spawnedPlayerPreviews.Count; i++) {
        // Sets scales directly, since tweens from UpdateSelectedVisuals may have left one preview
        // at its selected scale.
        spawnedPlayerPreviews[i].transform.localScale = spawnedPlayerPreviews[i].unselectedScale;
      }
    }
  }

  IEnumerator FadeAndClose() {
    Show(false);
    Panel_PreGame.inst.Show(true, false, 0.3f);
    yield return new WaitForSeconds(0.5f);
    _root.SetActive(false);
  }

  public void Show(bool state, bool instant = false) {
    float time = 0.3f;

    _mainCanvasGroup.SetCanvas(state, time);
  }

  private void InitialPopulate() {
    hasDoneInitialPopulate = true;

    Vector3 unselectedScale;
    Vector3 selectedScale;

    unselectedScale = new Vector3(0.5f, 0.5f, 0.5f);
    selectedScale = new Vector3(1f, 1f, 1f);

    unselectedScale = new Vector3(1.5f, 1.5f, 1.5f);
    selectedScale = new Vector3(2.5f, 2.5f, 2.5f);

    /// First, the player skins
    int i;
    for (i = 0; i < TM.inst.players.Count; i++) {
      SkinPreview spawnedSkin = Instantiate(TM.inst.players[i].skinPreview, playerPreviewRoot.position, playerPreviewRoot.rotation, playerPreviewRoot);

      if (spawnedSkin != null) {
        spawnedPlayerPreviews.Add(spawnedSkin);
        // Each skin preview is offset by its list index times playerSpacing, matching the -index *
        // spacing row positions used elsewhere.
        spawnedSkin._root.localPosition += Vector3.right * (i * playerSpacing);

        spawnedSkin._root.localScale = spawnedSkin.unselectedScale = unselectedScale;
        spawnedSkin.selectedScale = selectedScale;
      }
    }

    unselectedScale = new Vector3(0.5f, 0.5f, 0.5f);
    selectedScale = new Vector3(1f, 1f, 1f);

    SkinPreview spawnedRandomLabel = Instantiate(randomSkinPrefab, playerPreviewRoot.position, playerPreviewRoot.rotation, playerPreviewRoot);
    
    if(spawnedRandomLabel != null) {
      spawnedPlayerPreviews.Add(spawnedRandomLabel);
      // Its index is Count - 1 after the Add, so Random always takes the final slot.
      spawnedRandomLabel._root.localPosition += Vector3.right * ((spawnedPlayerPreviews.Count - 1) * playerSpacing);

      spawnedRandomLabel._root.localScale = spawnedRandomLabel.unselectedScale = unselectedScale;
      spawnedRandomLabel.selectedScale = selectedScale;
    }
  }

  public float playerSpacing = 5;

  private Vector2 swipeStartPos = Vector2.zero;
  private Vector2 currentSwipeDiff = Vector2.zero;
  private Vector2 currentSwipePosition = Vector2.zero;
  public int cachedIndex;
  public int selectedIndex = 0;
  public float moveAcceleration = 0;
  public float moveMomentum = 0;
  private float swipeMargin = 200;

  private float clampX;
  private float startX;
  private float newPosX;
  private float roundedPosX;
  private bool swipeActive;
  private MoveDirection swipeDirection;

  private bool forceTouchRelease = false;

  /// <summary>
  /// Only element 1 is read. It scales pixels of drag into row units: 500 px moves the row 4.5
  /// units.
  /// </summary>
  private float[] swipeSpeed = new float[] { 0.006f, 0.009f };
  private float normalisedMoveProgress;
  float momentum = 0;

  TileTheme selectedTheme;
  ThemePreview selectedThemePreview;

  Digger_Player selectedPlayer;
  SkinPreview selectedPlayerPreview;

  private void Update() {
    // Nothing runs, neither input nor preview updates, while selected is false.
    if (!selected) {
      return;
    }

    ProcessTouchCR();

    if (!swipeActive) {
      // After release, momentum decays toward zero at a rate of three per second while ProcessMove
      // keeps coasting and snapping.
      moveMomentum = Mathf.Lerp(moveMomentum, 0, Time.deltaTime * 3);
      ProcessMove(false);
    }

    int count = spawnedPlayerPreviews.Count;
    for (int i = 0; i < count; i++)
    {
      spawnedPlayerPreviews[i].UpdatePreview();
    }
  }

  private void ProcessTouchCR() {
    if (SprocketInputModule.inst.IsMouseOrTouchOverUI()) {
      return;
    }

    float margin;
    if (Screen.dpi == 0) {
      margin = Screen.width * 0.05f;
    }
    else {
      margin = (Screen.dpi * 0.75f);
    }

    // Makes touches report through the mouse API, so GetMouseButton(0) and mousePosition cover
    // both.
    Input.simulateMouseWithTouches = true;
    bool touchDown = Input.GetMouseButton(0);

    // A press begins a swipe. It captures the start point and the row's x, so the drag is measured
    // from where the row was.
    if (!swipeActive && touchDown) {
      
      swipeActive = true;
      moveMomentum = 0;

      swipeStartPos = Input.mousePosition;
      currentSwipePosition = swipeStartPos;

      momentum = currentSwipePosition.x;
      startX = playerPreviewRoot.localPosition.x;
    }
    else if (swipeActive && !touchDown) {
      swipeActive = false;
    }

    if (swipeActive) {
      currentSwipePosition = Input.mousePosition;
      // Vertical motion is discarded; only horizontal drag counts.
      currentSwipePosition.y = swipeStartPos.y;
      currentSwipeDiff = currentSwipePosition - swipeStartPos;

      // Swipes that start in the lower half of the screen move nothing; the same check gates
      // ProcessMove.
      if (swipeStartPos.y > Screen.height * 0.5f) {
        moveAcceleration = currentSwipeDiff.x;

      }
      // Every third frame, momentum becomes twice the pointer's x change since the last sample; a
      // 40 px change gives 80.
      if (Time.frameCount % 3 == 0) {
        float diff = (currentSwipePosition.x - momentum) * 2;

        if (swipeStartPos.y > Screen.height * 0.5f) {
          moveMomentum = diff;
        }
        momentum = currentSwipePosition.x;
      }

      ProcessMove(true);
    }
  }

  private void ProcessMove(bool touchDown = true) {
    if (swipeStartPos.y > Screen.height * 0.5f) {
      Vector3 currentPos = playerPreviewRoot.localPosition;

      if (touchDown) {
        // While held, the row follows the finger directly from its position at the drag start.
        newPosX = moveAcceleration * swipeSpeed[1] + startX;
        roundedPosX = Mathf.Round(newPosX / playerSpacing) * playerSpacing;
      }
      else {
        // A weak flick returns to the selected slot. A strong one coasts by momentum times 0.009
        // per frame.
        if (Mathf.Abs(moveMomentum) < swipeMargin) {
          newPosX = selectedIndex * -playerSpacing;
        }
        else {
          newPosX = currentPos.x + moveMomentum * swipeSpeed[1];
        }

        roundedPosX = selectedIndex * -playerSpacing;

        // Within 0.85 units of the selected slot, and with momentum below the margin, the target
        // snaps exactly onto the slot.
        if (Mathf.Abs(newPosX - roundedPosX) < 0.85f && moveMomentum < swipeMargin) {
          newPosX = roundedPosX;
        }
      }

      newPosX = Mathf.Clamp(newPosX, clampX, 0);

      // Slot from position: x = -12 with spacing 5 gives |round(-2.4)| = 2. The clamp above keeps
      // it within the row.
      int index = Mathf.Abs(Mathf.RoundToInt(newPosX / playerSpacing));
      if (index != selectedIndex) {
        selectedIndex = Mathf.Clamp(index, 0, spawnedPlayerPreviews.Count - 1);
        // Runs only when the slot changes, so the scroll sound plays once per slot crossed.
        SetSelectedSkin(spawnedPlayerPreviews[index].skinType);
      }

      // The row eases toward the target instead of jumping, then is clamped again to the carousel
      // ends.
      currentPos = Vector3.Lerp(currentPos, new Vector3(newPosX, playerPreviewRoot.localPosition.y, playerPreviewRoot.localPosition.z), Time.deltaTime * 5);
      currentPos.x = Mathf.Clamp(currentPos.x, clampX, 0);

      playerPreviewRoot.localPosition = currentPos;
    }

    UpdateSelectedVisuals();
  }

  private void UpdateSelectedVisuals() {
    SkinPreview preview = null;
    // Runs only on a change. The previous preview shrinks back over 0.2 s and is marked Selected
    // if it is the equipped skin with shuffle off. The new one grows and moves 0.2 toward the
    // camera as Highlighted.
    if (cachedIndex != selectedIndex) {
      if (cachedIndex > -1) {
        preview = spawnedPlayerPreviews[cachedIndex];

        // Killing existing tweens first keeps a half-finished scale or move from fighting the new
        // one when scrolling fast.
        Go.killAllTweensWithTarget(preview._root);
        Go.killAllTweensWithTarget(preview._offset);
        preview._root.scaleTo(0.2f, preview.unselectedScale, false);
        preview._offset.localPositionTo(0.2f, Vector3.zero, false);

        SkinPreview.PreviewState state = SkinPreview.PreviewState.Unselected;

        if (preview.skinType == GM.inst.currentSaveData.CurrentPlayerSkin && !GM.inst.currentSaveData.shuffleSkin) {
          state = SkinPreview.PreviewState.Selected;
        }

        preview.SetState(state);

      }
      if (selectedIndex > -1) {
        preview = spawnedPlayerPreviews[selectedIndex];

        Go.killAllTweensWithTarget(preview._root);
        Go.killAllTweensWithTarget(preview._offset);
        preview._root.scaleTo(0.2f, preview.selectedScale, false);
        preview._offset.localPositionTo(0.2f, new Vector3(0,0,-0.2f), false);

        SkinPreview.PreviewState state = SkinPreview.PreviewState.Highlighted;

        preview.SetState(state);

      }
      cachedIndex = selectedIndex;
    }
  }

  public void UpdateSelected() {
    // A resolved player means a concrete skin. An owned skin shows either Select or the
    // current-skin marker; an unowned one shows Buy.
    if (selectedPlayer != null) {
      playerNameText.PopulateText(selectedPlayer.skinName);

      if (GM.inst.currentSaveData.DoesOwnSkin(selectedPlayer.skinType)) {
        selectSkinButton.gameObject.SetActive(GM.inst.currentSaveData.CurrentPlayerSkin != selectedPlayerPreview.skinType || GM.inst.currentSaveData.shuffleSkin);
        currentSkinButton.SetActive(GM.inst.currentSaveData.CurrentPlayerSkin == selectedPlayerPreview.skinType && !GM.inst.currentSaveData.shuffleSkin);
        buySkinButton.gameObject.SetActive(false);
      } else {
        selectSkinButton.gameObject.SetActive(false);
        currentSkinButton.SetActive(GM.inst.currentSaveData.shuffleSkin && selectedPlayer == null);
        buySkinButton.gameObject.SetActive(true);
      }
    }
    else if (selectedPlayerPreview != null) {
      // Without a player, only the Random entry is handled: Select while shuffle is off, the
      // current marker while it is on.
      if (selectedPlayerPreview.skinType == PlayerSkin.Random) {
        playerNameText.PopulateText("RANDOM");
        selectSkinButton.gameObject.SetActive(!GM.inst.currentSaveData.shuffleSkin);
        currentSkinButton.SetActive(GM.inst.currentSaveData.shuffleSkin);
        buySkinButton.gameObject.SetActive(false);

      }
    }
  }

  /// <summary>
  /// Finds the preview for s by linear search; Random is pinned to the last preview.
  /// </summary>
  public void SetSelectedSkin(PlayerSkin s) {
    int index = 0;
    for (int i = 0; i < spawnedPlayerPreviews.Count; i++)
    {
      if(spawnedPlayerPreviews[i].skinType == s) {
        index = i;
        selectedPlayerPreview = spawnedPlayerPreviews[i];
        break;
      }
    }

    if(s == PlayerSkin.Random) {
      selectedPlayerPreview = spawnedPlayerPreviews[spawnedPlayerPreviews.Count - 1];
    }

    selectedPlayer = TM.inst.GetPlayer_Customise(s);

    SM.inst.PlaySFX(SFXType.UI_SCROLL_DECK);
    UpdateSelected();
  }

  public void OnClickedSelectTheme() {

    // A concrete theme is equipped and theme shuffle turned off. The Random preview instead turns
    // shuffle on and sets TM's current index to a randomly chosen theme.
    if (selectedTheme != null) {
      GM.inst.currentSaveData.CurrentTheme = selectedTheme.themType;
      GM.inst.currentSaveData.shuffleTheme = false;
      TM.inst.SetTheme(selectedTheme.themType);
    }
    else if (selectedThemePreview != null && selectedThemePreview.themeType == ThemeTypes.Random) {
      GM.inst.currentSaveData.shuffleTheme = true;
      TM.inst.currentIndex = (int)TM.inst.GetRandomTheme().themType;
    }

    if(selectedThemePreview != null) {
      selectedThemePreview.Bounce();
    }

    CM.inst.theCamera.backgroundColor = TM.inst.GetBackgroundColor();

    SM.inst.PlaySFX(SFXType.UI_SELECT_THEME);

    UpdateSelected();

    // Tiles are reassigned and the game saved after the background color changes, so the level
    // matches the new theme.
    LM.inst.ReAssignTileThemes();
    GM.inst.SaveGame();
  }

  public void OnClickedSelectPlayer() {
    // A concrete player equips that skin and stops shuffling. Otherwise the Random preview turns
    // shuffle on and leaves the stored skin as it was.
    if (selectedPlayer != null) {
      GM.inst.currentSaveData.CurrentPlayerSkin = selectedPlayer.skinType;
      GM.inst.currentSaveData.shuffleSkin = false;
    }else if(selectedPlayerPreview.skinType == PlayerSkin.Random) {
      GM.inst.currentSaveData.shuffleSkin = true;
    }

    PlayerSkin cachedSkin = Digger_Player.PrimaryPlayer.skinType;

    // Perform the death, then respawn in the new form	  
    Vector3 pos = Digger_Player.PrimaryPlayer. _transform.position;
    Quaternion rot = Digger_Player.PrimaryPlayer. _transform.rotation;
    // The primary player is destroyed and a new one created at the same position and rotation, so
    // the change shows immediately.
    Destroy(Digger_Player.PrimaryPlayer.gameObject);

    if (!GM.inst.currentSaveData.shuffleSkin) {
      Instantiate(TM.inst.GetPlayer(GM.inst.currentSaveData.CurrentPlayerSkin), pos, rot);
    }
    else {
      // In shuffle mode the replacement comes from GetRandomPlayer, which is passed the skin that
      // was just destroyed.
      Instantiate(TM.inst.GetRandomPlayer(cachedSkin), pos, rot);
    }

    // Repaints states so only the equipped skin shows Selected, and none does while shuffling.
    for (int i = 0; i < spawnedPlayerPreviews.Count; i++)
    {
      SkinPreview.PreviewState state = SkinPreview.PreviewState.Unselected;

      if (spawnedPlayerPreviews[i].skinType == GM.inst.currentSaveData.CurrentPlayerSkin && !GM.inst.currentSaveData.shuffleSkin) {
        state = SkinPreview.PreviewState.Selected;
      }
      
      spawnedPlayerPreviews[i].SetState(state);
    }

    SM.inst.PlaySFX(SFXType.UI_SELECT_CHARACTER);
    UpdateSelected();
    GM.inst.SaveGame();
  }

  public void OnClickedBuyPlayer() {
		// Needs enough coins and a concrete skin, so the Random entry cannot be bought. If either
		// check fails, nothing happens.
		if (GM.inst.currentSaveData.coins >= GM.inst.costCharacters && selectedPlayer != null) {
			// Handle the application of the skin
			SM.inst.PlaySFX(SFXType.UI_PURCHASE_CHARACTER);
			// Buying also equips the skin and clears shuffle before recording ownership.
			GM.inst.currentSaveData.DeductCoins(GM.inst.costCharacters);

			GM.inst.currentSaveData.CurrentPlayerSkin = selectedPlayer.skinType;
			GM.inst.currentSaveData.shuffleSkin = false;

			GM.inst.currentSaveData.BuyPlayerSkin(selectedPlayer.skinType);

			var eventName = "Spend_Coins";

			var eventAtributes = new Dictionary<string, object>();

			eventAtributes.Add("Type", string.Format("Character {0}", selectedPlayer.skinType.ToString()));
			eventAtributes.Add("Amount", GM.inst.costCharacters);

			// Reports a Spend_Coins event with the character and its cost to Unity Analytics.
			Analytics.CustomEvent(eventName, eventAtributes);

			PlayerSkin cachedSkin = Digger_Player.PrimaryPlayer.skinType;

			// Perform the death, then respawn in the new form	  
			Vector3 pos = Digger_Player.PrimaryPlayer. _transform.position;
			Quaternion rot = Digger_Player.PrimaryPlayer. _transform.rotation;
			Destroy(Digger_Player.PrimaryPlayer.gameObject);

			// The respawn always uses the bought skin, since shuffle was just cleared.
			Instantiate(TM.inst.GetPlayer(GM.inst.currentSaveData.CurrentPlayerSkin), pos, rot);

			for (int i = 0; i < spawnedPlayerPreviews.Count; i++)
			{
				SkinPreview.PreviewState state = SkinPreview.PreviewState.Unselected;

				if (spawnedPlayerPreviews[i].skinType == GM.inst.currentSaveData.CurrentPlayerSkin && !GM.inst.currentSaveData.shuffleSkin) {
					state = SkinPreview.PreviewState.Selected;
				}
				
				spawnedPlayerPreviews[i].SetState(state);
			}

			UpdateSelected();

			buySkinButton.SetCost(GM.inst.costCharacters);
			GM.inst.SaveGame();
		}
  }
}
