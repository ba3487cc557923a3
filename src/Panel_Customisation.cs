/*
 * Runs a customisation screen with two horizontal carousels of previews, one for tile themes and
 * one for player skins, where the player swipes or uses cycle buttons to browse, then selects or
 * buys an entry. On focus it spawns the previews once, centres each carousel root on the saved
 * choice, and from then on Update reads the pointer each frame, drags the matching root, and lets
 * it coast and snap to a slot after release. Paired arrays share one convention: element 0 belongs
 * to themes and element 1 to skins. Every index change goes through SetSelectedTheme or
 * SetSelectedSkin, which refresh labels and buttons via UpdateSelected, while
 * UpdateSelectedVisuals separately tweens preview scale. The click handlers write
 * GM.inst.currentSaveData, swap the live player object where needed and save; the last preview in
 * each list is the random entry that the shuffle flags map to.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class Panel_Customisation : UIContainer
{
    #region INSPECTOR
    /// <summary>
    /// Activated on every focus and deactivated by FadeAndClose half a second after the panel loses
    /// focus downward.
    /// </summary>
    public GameObject _root = null;
    public CanvasGroup _mainCanvasGroup = null;
    /// <summary>
    /// Set by InitialPopulate so previews are spawned only on the first focus; later focuses reuse
    /// the spawned lists as they are.
    /// </summary>
    bool hasDoneInitialPopulate = false;

    public GameObject previewRoot = null;
    public GameObject mainGameLight = null;

    [Header("Themes")]
    // previews
    public ThemePreview themePreviewPrefab = null;
    /// <summary>
    /// Spawned after all regular theme previews, so it ends up as the last entry, which the shuffle
    /// and random logic reach through Count - 1.
    /// </summary>
    public ThemePreview randomThemePreviewPrefab = null;
    /// <summary>
    /// Preview i sits at local x = i * themeSpacing under themePreviewRoot, so putting the root at
    /// x = -i * themeSpacing centres preview i.
    /// </summary>
    public List<ThemePreview> spawnedThemePreviews = new List<ThemePreview>();
    public Transform themePreviewRoot = default(Transform);
    /// <summary>
    /// Gap between neighbouring theme previews, and also the step used to snap the root and to turn
    /// its x back into an index.
    /// </summary>
    public float themeSpacing = 5f;

    // selected theme
    public GameObject newCharacter = null;
    public GameObject newTheme = null;
    public LocalizationLabel_Format themeNameText = null;
    public UIKey selectThemeButton = default(UIKey);
    public GameObject lockedTheme = null;
    public GameObject currentTheme = null;
    public LocalizationLabel_Format lockedThemeLevel = null;

    // player skin previews
    public SkinPreview randomSkinPrefab = null;
    /// <summary>
    /// Filled in TM.inst.players order with the random skin preview appended last, using the same i
    /// * playerSpacing layout as the themes.
    /// </summary>
    public List<SkinPreview> spawnedPlayerPreviews = new List<SkinPreview>();
    public Transform playerPreviewRoot = default(Transform);
    public float playerSpacing = 5f;

    /// <summary>
    /// Element 0 holds the character link and element 1 the theme link, both written by
    /// SetStoreButton; an empty entry means that store button is hidden.
    /// </summary>
    public string[] storeURL = new string[2] { string.Empty, string.Empty };

    // selected playerSkin
    public LocalizationLabel_Format playerNameText = null;
    public UIKey selectSkinButton = default(UIKey);
    public UIKey_CoinButton buySkinButton = default(UIKey_CoinButton);
    public GameObject currentSkinButton = default(GameObject);

    // store buttons
    [Header("Store Icons")]
    public GameObject[] storeButton = new GameObject[2];
    /// <summary>
    /// Indexed like storeURL: 0 for the character store button, 1 for the theme store button.
    /// </summary>
    public Image[] storeButtonIcon = new Image[2];
    public Image[] storeButtonGameIcon = new Image[2];
    public Sprite[] storeButtonSprites = new Sprite[2];
    #endregion

    #region INTERNAL VARIABLES
    [Header("General")]
    public int[] cachedIndex = new int[2] { 0, 0 };
    /// <summary>
    /// Index of the preview currently treated as centred, per carousel; ProcessMove derives it from
    /// the root position.
    /// </summary>
    public int[] selectedIndex = new int[2] { 0, 0 };
    /// <summary>
    /// Horizontal pixels from the swipe start to the pointer; multiplied by swipeSpeed and added to
    /// startX, it gives the dragged root position.
    /// </summary>
    public float[] moveAcceleration = new float[2] { 0f, 0f };
    /// <summary>
    /// Pointer velocity sampled every third frame while dragging; after release it decays in Update
    /// and can fling the carousel past its current slot.
    /// </summary>
    public float[] moveMomentum = new float[2] { 0f, 0f };
    /// <summary>
    /// Leftmost allowed root x, -(Count - 1) * spacing; the rightmost is 0, which centres the first
    /// preview.
    /// </summary>
    float[] clampX = new float[2] { 0f, 0f };
    /// <summary>
    /// Root x at the moment the current swipe began, the base the drag offset is added to.
    /// </summary>
    float[] startX = new float[2] { 0f, 0f };
    /// <summary>
    /// Target root x that the actual position eases toward each frame.
    /// </summary>
    float[] newPosX = new float[2] { 0f, 0f };
    float[] roundedPosX = new float[2] { 0f, 0f };

    Vector2 swipeStartPos = Vector2.zero;
    Vector2 currentSwipeDiff = Vector2.zero;
    Vector2 currentSwipePosition = Vector2.zero;

    /// <summary>
    /// Momentum whose magnitude is below this counts as no fling, so the carousel snaps back;
    /// recomputed as a quarter of the screen width on each fresh focus.
    /// </summary>
    float swipeMargin = 200;
    /// <summary>
    /// World units moved per pixel dragged, themes then skins; a 500 px drag moves the skin root
    /// 500 * 0.009 = 4.5 units.
    /// </summary>
    float[] swipeSpeed = new float[2] { 0.006f, 0.009f };
    /// <summary>
    /// True while the pointer is held; Update lets momentum decay and snapping run only while it is
    /// false.
    /// </summary>
    bool swipeActive = false;
    MoveDirection swipeDirection = MoveDirection.None;
    bool forceTouchRelease = false;

    float normalisedMoveProgress = 0f;
    /// <summary>
    /// Pointer x at the previous velocity sample, so the next sample can measure distance moved
    /// since then.
    /// </summary>
    float momentum = 0f;
    /// <summary>
    /// Theme data for the centred preview, looked up through TM.inst.GetTheme; UpdateSelected
    /// treats null as the random entry.
    /// </summary>
    TileTheme selectedTheme = null;
    ThemePreview selectedThemePreview = default(ThemePreview);
    /// <summary>
    /// Skin data for the centred preview from TM.inst.GetPlayer_Customise; null is handled as the
    /// random entry in UpdateSelected and the click handlers.
    /// </summary>
    Digger_Player selectedPlayer = default(Digger_Player);
    SkinPreview selectedPlayerPreview = default(SkinPreview);
    #endregion

    #region SETUP
    void Awake()
    {
        // Publishes this instance through the static inst field.
        inst = this;
    }

    protected override void OnGainedFocus(ContainerFocusReason reason)
    {
        // Paired with Restore in OnLostFocus.
        Panel_TutorialInGame.inst.Cache();
        mainGameLight.SetActive(false);

        // Populate prices
        buySkinButton.SetCost(GM.inst.costCharacters);

        // Both badges start hidden; UpdateSelected shows the correct one once a theme is selected.
        lockedTheme.SetActive(false);
        currentTheme.SetActive(false);

        base.OnGainedFocus(reason);
        // InitialPopulate must run before the index lookups below, which search the spawned lists.
        if (!hasDoneInitialPopulate)
        {
            InitialPopulate();
        }
        // The carousels are reset only on a fresh navigation; returning to this panel for any
        // other focus reason keeps their position and selection.
        if (reason == ContainerFocusReason.NavigatedToNewStack)
        {
            // Find returns null when no preview matches the saved value, and IndexOf(null) then
            // gives -1, leaving no theme centred.
            selectedIndex[0] = spawnedThemePreviews.IndexOf(spawnedThemePreviews.Find(p => p.themeType == GM.inst.currentSaveData.CurrentTheme));
            selectedIndex[1] = spawnedPlayerPreviews.IndexOf(spawnedPlayerPreviews.Find(p => p.skinType == GM.inst.currentSaveData.CurrentPlayerSkin));
            // With shuffle enabled, the random entry, always added last, is centred instead of the
            // saved concrete choice.
            if (GM.inst.currentSaveData.shuffleTheme)
            {
                selectedIndex[0] = spawnedThemePreviews.Count - 1;
            }
            if (GM.inst.currentSaveData.shuffleSkin)
            {
                selectedIndex[1] = spawnedPlayerPreviews.Count - 1;
            }
            // Forces UpdateSelectedVisuals to grow the newly centred previews without trying to
            // shrink a previous one.
            cachedIndex[0] = -10;
            cachedIndex[1] = -10;

            // Places the root so the selected preview is centred; with selectedIndex 3 and spacing
            // 5 the root goes to x = -15.
            themePreviewRoot.localPosition = new Vector3(selectedIndex[0] * -themeSpacing, themePreviewRoot.localPosition.y, themePreviewRoot.localPosition.z);
            playerPreviewRoot.localPosition = new Vector3(selectedIndex[1] * -playerSpacing, playerPreviewRoot.localPosition.y, playerPreviewRoot.localPosition.z);
            // Seeds the drag base; ProcessTouchCR overwrites it when a swipe starts.
            startX[0] = themePreviewRoot.localPosition.x;
            startX[1] = playerPreviewRoot.localPosition.x;

            UpdateSelectedVisuals();
            // With 6 theme previews and spacing 5 the theme clamp is -25; the Clamp to 0..1000
            // keeps the limit at 0 if a list is empty.
            clampX = new float[2] { Mathf.Clamp(spawnedThemePreviews.Count - 1, 0, 1000) * -themeSpacing, Mathf.Clamp(spawnedPlayerPreviews.Count - 1, 0, 1000) * -playerSpacing };
            swipeMargin = Screen.width * 0.25f;
            if (GM.inst.currentSaveData.shuffleTheme)
            {
                SetSelectedTheme(ThemeTypes.Random);
            }
            else
            {
                SetSelectedTheme(GM.inst.currentSaveData.CurrentTheme);
            }

            if (GM.inst.currentSaveData.shuffleSkin)
            {
                SetSelectedSkin(PlayerSkin.Random);
            }
            else
            {
                SetSelectedSkin(GM.inst.currentSaveData.CurrentPlayerSkin);
            }

            UpdateSelected();
        }
        // Cancels a pending FadeAndClose so _root is not switched off after the panel has been
        // reopened.
        StopAllCoroutines();
        _root.SetActive(true);
        Show(true);
        // CM's object is turned off while the previews are shown and turned back on in
        // OnLostFocus.
        CM.inst.gameObject.SetActive(false);
        previewRoot.SetActive(true);

        // screen fx
        Panel_PreGame.inst.Show(false, false, 0.5f);

        // Highlights only the centred skin preview; while shuffle is on, every skin preview shows
        // as unselected.
        for (int i = 0; i < spawnedPlayerPreviews.Count; i++)
        {
            SkinPreview.PreviewState state = SkinPreview.PreviewState.Unselected;
            if (i == selectedIndex[1])
            {
                state = SkinPreview.PreviewState.Highlighted;
            }

            if (GM.inst.currentSaveData.shuffleSkin)
            {
                state = SkinPreview.PreviewState.Unselected;
            }

            spawnedPlayerPreviews[i].SetState(state);
        }

        UICardSlotManager.inst.Move(true, true);
    }

    /// <summary>
    /// Lighting and the tutorial state are restored on every focus loss, but the teardown below
    /// runs only when focus moves down the stack.
    /// </summary>
    protected override void OnLostFocus(ContainerFocusReason reason)
    {
        base.OnLostFocus(reason);
        Panel_TutorialInGame.inst.Restore();
        mainGameLight.SetActive(true);
        if (reason == ContainerFocusReason.FocusMovedDownStack)
        {
            previewRoot.SetActive(false);
            CM.inst.gameObject.SetActive(true);
            Panel_PreGame.inst.canvasTutorialDigBot.SetActive(false);

            Panel_PreGame.inst.buttonShop.gameObject.SetActive(true);
            Panel_PreGame.inst.buttonGift.gameObject.SetActive(true);
            Panel_PreGame.inst.buttonCustomise.gameObject.SetActive(true);

            Panel_PreGame.inst.Show(true, true, 0.5f);
            UICardSlotManager.inst.Show(true);
            // The canvas is hidden now and _root is deactivated half a second later.
            StartCoroutine(FadeAndClose());
            GM.inst.SaveGame(true);
            // Returns every preview to its small scale so nothing is left enlarged; on the next
            // fresh focus, only the centred previews grow again.
            for (int i = 0; i < spawnedPlayerPreviews.Count; i++)
            {
                spawnedPlayerPreviews[i].transform.localScale = spawnedPlayerPreviews[i].unselectedScale;
            }
            for (int j = 0; j < spawnedThemePreviews.Count; j++)
            {
                spawnedThemePreviews[j].transform.localScale = spawnedThemePreviews[j].unselectedScale;
            }
        }
    }

    /// <summary>
    /// Hides this panel's canvas, shows Panel_PreGame, then deactivates _root after 0.5 s of scaled
    /// time unless OnGainedFocus stops it first.
    /// </summary>
    IEnumerator FadeAndClose()
    {
        Show(false);
        Panel_PreGame.inst.Show(true);

        yield return new WaitForSeconds(0.5f);
        _root.SetActive(false);
    }

    public void Show(bool state, bool instant = false)
    {
        // The state is passed straight to SetCanvas on the main canvas group.
        _mainCanvasGroup.SetCanvas(state);
    }

    /// <summary>
    /// Spawns one theme preview per TM.inst.themeItems entry followed by the random theme, then one
    /// skin preview per TM.inst.players entry followed by the random skin, placing each one at its
    /// index times the spacing.
    /// </summary>
    void InitialPopulate()
    {
        hasDoneInitialPopulate = true;
        Vector3 unselectedScale = new Vector3(0.5f, 0.5f, 0.5f);
        Vector3 selectedScale = new Vector3(1f, 1f, 1f);

        // player's themes
        for (int i = 0; i < TM.inst.themeItems.Count; i++)
        {
            ThemePreview themePicker = Instantiate(themePreviewPrefab, themePreviewRoot.position, themePreviewRoot.rotation, themePreviewRoot);
            if (themePicker != null)
            {
                themePicker.ApplyTheme(TM.inst.themeItems[i].theme);
                spawnedThemePreviews.Add(themePicker);
                // Offsets each preview by its slot index; with themeSpacing 5, the preview at i =
                // 2 moves 10 units right of the root.
                themePicker.root.localPosition += Vector3.right * (i * themeSpacing);
                themePicker.unselectedScale = themePicker.root.localScale = unselectedScale;
                themePicker.selectedScale = selectedScale;
            }
        }

        // random theme
        ThemePreview randomThemePicker = Instantiate(randomThemePreviewPrefab, themePreviewRoot.position, themePreviewRoot.rotation, themePreviewRoot);
        if (randomThemePicker != null)
        {
            spawnedThemePreviews.Add(randomThemePicker);
            // Count - 1 is read after the Add, so the random preview lands one slot after the last
            // regular theme.
            randomThemePicker.root.localPosition += Vector3.right * ((spawnedThemePreviews.Count - 1) * themeSpacing);
            randomThemePicker.unselectedScale = randomThemePicker.root.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            randomThemePicker.selectedScale = selectedScale;
        }

        // player skins
        unselectedScale = new Vector3(1.5f, 1.5f, 1.5f);
        selectedScale = new Vector3(2.5f, 2.5f, 2.5f);
        for (int i = 0; i < TM.inst.players.Count; i++)
        {
            // player skin
            SkinPreview skinPreview = Instantiate(TM.inst.players[i].skinPreview, playerPreviewRoot.position, playerPreviewRoot.rotation, playerPreviewRoot);
            if (skinPreview != null)
            {
                spawnedPlayerPreviews.Add(skinPreview);
                skinPreview._root.localPosition += Vector3.right * (i * playerSpacing);
                skinPreview.unselectedScale = skinPreview._root.localScale = unselectedScale;
                skinPreview.selectedScale = selectedScale;
            }
        }

        // random skin
        unselectedScale = new Vector3(0.5f, 0.5f, 0.5f);
        selectedScale = new Vector3(1f, 1f, 1f);
        SkinPreview randomSkinPreview = Instantiate(randomSkinPrefab, playerPreviewRoot.position, playerPreviewRoot.rotation, playerPreviewRoot);
        if (randomSkinPreview != null)
        {
            spawnedPlayerPreviews.Add(randomSkinPreview);
            randomSkinPreview._root.localPosition += Vector3.right * ((spawnedPlayerPreviews.Count - 1) * playerSpacing);
            randomSkinPreview.unselectedScale = randomSkinPreview._root.localScale = unselectedScale;
            randomSkinPreview.selectedScale = selectedScale;
        }
    }

    /// <summary>
    /// Stores the link for the given slot; an empty or null link hides that store button, otherwise
    /// the icon is set and the button is shown.
    /// </summary>
    void SetStoreButton(int index, string url)
    {
        storeURL[index] = url;
        if (string.IsNullOrEmpty(url))
        {
            storeButton[index].SetActive(false);
        }
        else
        {
            // The icon is always taken from storeButtonSprites[1], whichever slot is being set.
            storeButtonIcon[index].sprite = storeButtonSprites[1];
            storeButton[index].SetActive(true);
        }
    }

    /// <summary>
    /// Opens the link stored for the slot, 0 for character or 1 for theme, and does nothing if that
    /// slot has no link.
    /// </summary>
    public void OpenStore(int index)
    {
        Debug.Log("** Store URL: " + storeURL[index]);
        if (!string.IsNullOrEmpty(storeURL[index]))
        {
            Application.OpenURL(storeURL[index]);
        }
    }
    #endregion

    #region UPDATE
    /// <summary>
    /// Runs only while the base container is selected. It processes the pointer first; when no drag
    /// is active, it decays momentum and lets ProcessMove coast or snap the carousel.
    /// </summary>
    void Update()
    {
        // only observe swipes when panel is visible
        if (!selected)
        {
            return;
        }
        ProcessTouchCR();

        if (!swipeActive)
        {
            // dragging index = 0 = themes
            // dragging index = 1 = player
            moveMomentum[0] = Mathf.Lerp(moveMomentum[0], 0f, Time.deltaTime * 3f);
            moveMomentum[1] = Mathf.Lerp(moveMomentum[1], 0f, Time.deltaTime * 3f);
            ProcessMove(false);
        }

        // Every skin preview is updated each frame, not only the centred one.
        for (int i = 0, length = spawnedPlayerPreviews.Count; i < length; i++)
        {
            spawnedPlayerPreviews[i].UpdatePreview();
        }
    }

    /// <summary>
    /// Turns the pointer state into swipe data: it detects the press and release edges, records the
    /// start values, samples velocity, and drives ProcessMove while the pointer is held.
    /// </summary>
    void ProcessTouchCR()
    {
        // Presses over UI elements are ignored, so tapping a button does not also drag a carousel.
        if (SprocketInputModule.inst.IsMouseOrTouchOverUI())
        {
            return;
        }

        // threshold for swipe validation has to be decided based on device DPI
        var cmDistance = 0f;
        if (Screen.dpi == 0)
        {
            cmDistance = Screen.width * 0.05f;
        }
        else
        {
            cmDistance = Screen.dpi * (0.75f);
        }
        // Makes touches report as mouse button 0 and mousePosition, so the same code handles both
        // touch and mouse input.
        Input.simulateMouseWithTouches = true;
        bool mouseButtonDown = Input.GetMouseButton(0);

        // On the press edge, any fling in progress is cancelled and both carousels record their
        // start x, because the carousel to move is chosen later from swipeStartPos.
        if (!swipeActive && mouseButtonDown)
        {
            swipeActive = true;
            moveMomentum[0] = 0f;
            moveMomentum[1] = 0f;
            swipeStartPos = Input.mousePosition;
            currentSwipePosition = swipeStartPos;
            momentum = currentSwipePosition.x;
            startX[1] = playerPreviewRoot.localPosition.x;
            startX[0] = themePreviewRoot.localPosition.x;
        }
        else if (swipeActive && !mouseButtonDown)
        {
            swipeActive = false;
        }

        if (swipeActive)
        {
            currentSwipePosition = Input.mousePosition;
            // Pins y to the start so the measured difference is purely horizontal.
            currentSwipePosition.y = swipeStartPos.y;
            currentSwipeDiff = currentSwipePosition - swipeStartPos;

            // A swipe that starts in the upper half of the screen drives the skins, otherwise the
            // themes; the choice rests on the start point, so drifting across the middle does not
            // switch carousels.
            if (swipeStartPos.y > Screen.height * 0.5f)
            {
                moveAcceleration[1] = currentSwipeDiff.x;
            }
            else
            {
                moveAcceleration[0] = currentSwipeDiff.x;
            }

            if (Time.frameCount % 3 == 0)
            {
                // Velocity is twice the pixels moved since the last sample three frames earlier;
                // moving 60 px gives 120.
                float vel = (currentSwipePosition.x - momentum) * 2f;
                if (swipeStartPos.y > Screen.height * 0.5f)
                {
                    moveMomentum[1] = vel;
                }
                else
                {
                    moveMomentum[0] = vel;
                }
                momentum = currentSwipePosition.x;
            }
            ProcessMove();
        }
    }

    void ProcessMove(bool touchDown = true)
    {
        // The carousel is chosen by the last swipe's start, so after release only that carousel
        // keeps easing. Before any swipe, the start y is 0, which selects the theme branch.
        if (swipeStartPos.y > Screen.height * 0.5f)
        {
            // PLAYER SKIN SELECTION
            Vector3 pos = playerPreviewRoot.localPosition;
            if (touchDown)
            {
                // touch is currently down
                newPosX[1] = moveAcceleration[1] * swipeSpeed[1] + startX[1];
                roundedPosX[1] = Mathf.Round(newPosX[1] / playerSpacing) * playerSpacing;
            }
            else
            {
                // After release, weak momentum sends the target back to the selected slot, while
                // strong momentum keeps pushing it from the current position each frame until the
                // decay brings it under swipeMargin.
                if (Mathf.Abs(moveMomentum[1]) < swipeMargin)
                {
                    newPosX[1] = selectedIndex[1] * -playerSpacing;
                }
                else
                {
                    newPosX[1] = pos.x + moveMomentum[1] * swipeSpeed[1];
                }
                roundedPosX[1] = selectedIndex[1] * -playerSpacing;
                // A target within 0.85 units of the selected slot is snapped onto it exactly.
                if (Mathf.Abs(newPosX[1] - roundedPosX[1]) < 0.85f && moveMomentum[1] < swipeMargin)
                {
                    newPosX[1] = roundedPosX[1];
                }
            }
            // The target is kept between clampX (last preview centred) and 0 (first preview
            // centred).
            newPosX[1] = Mathf.Clamp(newPosX[1], clampX[1], 0);

            // Turns the position back into an index: x = -12.6 with spacing 5 gives -2.52, which
            // rounds to -3, so the index is 3.
            int idx = Mathf.Abs(Mathf.RoundToInt(newPosX[1] / playerSpacing));
            if (idx != selectedIndex[1])
            {
                selectedIndex[1] = Mathf.Clamp(idx, 0, spawnedPlayerPreviews.Count - 1);
                // Every index change while dragging calls SetSelectedSkin, which also plays the
                // scroll sound once for each slot crossed.
                SetSelectedSkin(spawnedPlayerPreviews[idx].skinType);
            }
            // Eases the root toward the target at a factor of deltaTime * 5 per frame, then clamps
            // again so the eased position stays in range.
            pos = Vector3.Lerp(pos, new Vector3(newPosX[1], playerPreviewRoot.localPosition.y, playerPreviewRoot.localPosition.z), Time.deltaTime * 5f);
            pos.x = Mathf.Clamp(pos.x, clampX[1], 0f);
            playerPreviewRoot.localPosition = pos;
        }
        else
        {
            // THEME SELECTION
            Vector3 pos = themePreviewRoot.localPosition;
            if (touchDown)
            {
                // touch is currently down
                newPosX[0] = moveAcceleration[0] * swipeSpeed[0] + startX[0];
                roundedPosX[0] = Mathf.Round(newPosX[0] / themeSpacing) * themeSpacing;
            }
            else
            {
                if (Mathf.Abs(moveMomentum[0]) < swipeMargin)
                {
                    newPosX[0] = selectedIndex[0] * -themeSpacing;
                }
                else
                {
                    newPosX[0] = pos.x + moveMomentum[0] * swipeSpeed[0];
                }
                roundedPosX[0] = selectedIndex[0] * -themeSpacing;
                if (Mathf.Abs(newPosX[0] - roundedPosX[0]) < 0.85f && moveMomentum[0] < swipeMargin)
                {
                    newPosX[0] = roundedPosX[0];
                }
            }
            newPosX[0] = Mathf.Clamp(newPosX[0], clampX[0], 0);

            int idx = Mathf.Abs(Mathf.RoundToInt(newPosX[0] / themeSpacing));
            if (idx != selectedIndex[0])
            {
                // The theme branch mirrors the skin branch above, using themeSpacing,
                // swipeSpeed[0] and the theme lists.
                selectedIndex[0] = Mathf.Clamp(idx, 0, spawnedThemePreviews.Count - 1);
                SetSelectedTheme(spawnedThemePreviews[selectedIndex[0]].themeType);
            }
            pos = Vector3.Lerp(pos, new Vector3(newPosX[0], themePreviewRoot.localPosition.y, themePreviewRoot.localPosition.z), Time.deltaTime * 5f);
            pos.x = Mathf.Clamp(pos.x, clampX[0], 0f);
            themePreviewRoot.localPosition = pos;
        }

        // visuals
        UpdateSelectedVisuals();
    }

    /// <summary>
    /// Acts only when an index differs from its cached value: the old preview tweens back to its
    /// unselected scale over 0.2 s and the new one to its selected scale. Tweens already targeting
    /// a preview are killed first so rapid scrolling does not leave overlapping tweens.
    /// </summary>
    void UpdateSelectedVisuals()
    {
        if (cachedIndex[0] != selectedIndex[0])
        {
            if (cachedIndex[0] > -1)
            {
                Go.killAllTweensWithTarget(spawnedThemePreviews[cachedIndex[0]].root);
                spawnedThemePreviews[cachedIndex[0]].root.scaleTo(0.2f, spawnedThemePreviews[cachedIndex[0]].unselectedScale);
            }
            if (selectedIndex[0] > -1)
            {
                Go.killAllTweensWithTarget(spawnedThemePreviews[selectedIndex[0]].root);
                spawnedThemePreviews[selectedIndex[0]].root.scaleTo(0.2f, spawnedThemePreviews[selectedIndex[0]].selectedScale);
            }
            cachedIndex[0] = selectedIndex[0];
        }

        SkinPreview preview = null;
        if (cachedIndex[1] != selectedIndex[1])
        {
            // The previous skin also returns its offset to zero and goes back to Selected if it is
            // the saved skin with shuffle off; otherwise it becomes Unselected.
            if (cachedIndex[1] > -1)
            {
                preview = spawnedPlayerPreviews[cachedIndex[1]];

                Go.killAllTweensWithTarget(preview._root);
                Go.killAllTweensWithTarget(preview._offset);
                preview._root.scaleTo(0.2f, preview.unselectedScale);
                preview._offset.localPositionTo(0.2f, Vector3.zero);

                SkinPreview.PreviewState state = SkinPreview.PreviewState.Unselected;
                if (preview.skinType == GM.inst.currentSaveData.CurrentPlayerSkin && !GM.inst.currentSaveData.shuffleSkin)
                {
                    state = SkinPreview.PreviewState.Selected;
                }
                preview.SetState(state);
            }
            if (selectedIndex[1] > -1)
            {
                preview = spawnedPlayerPreviews[selectedIndex[1]];

                Go.killAllTweensWithTarget(preview._root);
                Go.killAllTweensWithTarget(preview._offset);
                preview._root.scaleTo(0.2f, preview.selectedScale);
                // The centred skin is pushed 0.2 units along negative local z and marked
                // Highlighted, whether or not it is owned.
                preview._offset.localPositionTo(0.2f, new Vector3(0, 0, -0.2f));

                SkinPreview.PreviewState state = SkinPreview.PreviewState.Highlighted;
                preview.SetState(state);
            }
            cachedIndex[1] = selectedIndex[1];
        }
    }

    /// <summary>
    /// Rebuilds the name labels, badges and select, buy and store buttons from selectedTheme and
    /// selectedPlayer. A null theme or skin is shown as the random entry only when the centred
    /// preview really is the random one.
    /// </summary>
    public void UpdateSelected()
    {
        // THEME
        if (selectedTheme != null)
        {
            themeNameText.PopulateText(selectedTheme.themeName);

            // A theme is unlocked once the save level reaches its levelUnlock; the select button
            // hides only for the theme already in use with shuffle off, and the current badge
            // shows in exactly that case.
            if (selectedTheme.levelUnlock <= GM.inst.currentSaveData.level)
            {
                // selectable
                selectThemeButton.gameObject.SetActive(GM.inst.currentSaveData.CurrentTheme != selectedTheme.themType || GM.inst.currentSaveData.shuffleTheme);
                lockedTheme.SetActive(false);
                currentTheme.SetActive(GM.inst.currentSaveData.CurrentTheme == selectedTheme.themType && !GM.inst.currentSaveData.shuffleTheme);
            }
            else
            {
                // locked
                selectThemeButton.gameObject.SetActive(false);
                // Locked themes show their unlock level through the THEME_UNLOCKS format string.
                lockedThemeLevel.PopulateText("THEME_UNLOCKS", new string[1] { selectedTheme.levelUnlock.ToString() });
                lockedTheme.SetActive(true);
                currentTheme.SetActive(false);
            }

            storeButtonGameIcon[1].sprite = TM.inst.GetStoreIconByTheme(selectedTheme.themType);
            SetStoreButton(1, TM.inst.GetStoreURLByTheme(selectedTheme.themType));
            newTheme.SetActive(false);
        }
        else
        {
            if (selectedThemePreview.themeType == ThemeTypes.Random)
            {
                // For the random entry, the select button and the current badge swap depending on
                // whether shuffle is already on.
                themeNameText.PopulateText("RANDOM");
                selectThemeButton.gameObject.SetActive(!GM.inst.currentSaveData.shuffleTheme);
                currentTheme.SetActive(GM.inst.currentSaveData.shuffleTheme);
                lockedTheme.SetActive(false);
                SetStoreButton(1, string.Empty);
                newTheme.SetActive(false);
            }
        }

        // PLAYER
        if (selectedPlayer != null)
        {
            playerNameText.PopulateText(selectedPlayer.skinName);
            // Owned skins offer select or show the current badge; unowned skins show only the buy
            // button, whose cost is set in OnGainedFocus and OnClickedBuyPlayer.
            if (GM.inst.currentSaveData.DoesOwnSkin(selectedPlayer.skinType))
            {
                // owned
                selectSkinButton.gameObject.SetActive(GM.inst.currentSaveData.CurrentPlayerSkin != selectedPlayerPreview.skinType ||
                    GM.inst.currentSaveData.shuffleSkin);
                currentSkinButton.SetActive(GM.inst.currentSaveData.CurrentPlayerSkin == selectedPlayerPreview.skinType && !GM.inst.currentSaveData.shuffleSkin);
                buySkinButton.gameObject.SetActive(false);
            }
            else
            {
                // not owned
                selectSkinButton.gameObject.SetActive(false);
                currentSkinButton.SetActive(GM.inst.currentSaveData.shuffleSkin && selectedPlayer == null);
                buySkinButton.gameObject.SetActive(true);
            }

            storeButtonGameIcon[0].sprite = TM.inst.GetStoreIconByCharacter(selectedPlayer.skinType);
            SetStoreButton(0, TM.inst.GetStoreURLByCharacter(selectedPlayer.skinType));
            newCharacter.SetActive(false);
        }
        else
        {
            if (selectedPlayerPreview != null && selectedPlayerPreview.skinType == PlayerSkin.Random)
            {
                playerNameText.PopulateText("RANDOM");
                selectSkinButton.gameObject.SetActive(!GM.inst.currentSaveData.shuffleSkin);
                currentSkinButton.SetActive(GM.inst.currentSaveData.shuffleSkin);
                buySkinButton.gameObject.SetActive(false);
                SetStoreButton(0, string.Empty);
                newCharacter.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Centres on the first preview of the given type; if none matches, the previous preview
    /// reference is kept. The random type always maps to the last preview. Each call plays the
    /// scroll sound and refreshes the UI.
    /// </summary>
    public void SetSelectedTheme(ThemeTypes t)
    {
        int index = 0;
        for (int i = 0; i < spawnedThemePreviews.Count; i++)
        {
            if (spawnedThemePreviews[i].themeType == t)
            {
                index = i;
                selectedThemePreview = spawnedThemePreviews[i];
                break;
            }
        }
        if (t == ThemeTypes.Random)
        {
            index = spawnedThemePreviews.Count - 1;
            selectedThemePreview = spawnedThemePreviews[index];
        }
        selectedTheme = TM.inst.GetTheme(t);
        SM.inst.PlaySFX(SFXType.UI_SCROLL_DECK);
        UpdateSelected();
    }

    /// <summary>
    /// Same lookup as SetSelectedTheme for skins, with random forced to the last preview and the
    /// skin data looked up through TM.inst.GetPlayer_Customise.
    /// </summary>
    public void SetSelectedSkin(PlayerSkin s)
    {
        for (int i = 0; i < spawnedPlayerPreviews.Count; i++)
        {
            if (spawnedPlayerPreviews[i].skinType == s)
            {
                selectedPlayerPreview = spawnedPlayerPreviews[i];
                break;
            }
        }
        if (s == PlayerSkin.Random)
        {
            selectedPlayerPreview = spawnedPlayerPreviews[spawnedPlayerPreviews.Count - 1];
        }
        selectedPlayer = TM.inst.GetPlayer_Customise(s);
        SM.inst.PlaySFX(SFXType.UI_SCROLL_DECK);
        UpdateSelected();
    }

    /// <summary>
    /// A concrete theme becomes the saved current theme with shuffle off and is applied at once;
    /// the random entry turns shuffle on and sets TM.inst.currentIndex to a random theme's enum
    /// value cast to int. Both paths then refresh the camera colour, tile themes and the UI, and
    /// save.
    /// </summary>
    public void OnClickedSelectTheme()
    {
        // theme
        if (selectedTheme != null)
        {
            GM.inst.currentSaveData.CurrentTheme = selectedTheme.themType;
            GM.inst.currentSaveData.shuffleTheme = false;
            TM.inst.SetTheme(selectedTheme.themType);
        }
        else if (selectedThemePreview.themeType == ThemeTypes.Random)
        {
            GM.inst.currentSaveData.shuffleTheme = true;
            TM.inst.currentIndex = (int)TM.inst.GetRandomTheme().themType;
        }
        if (selectedThemePreview != null)
        {
            selectedThemePreview.Bounce();
        }

        // refresh
        CM.inst.theCamera.backgroundColor = TM.inst.GetBackgroundColor();
        SM.inst.PlaySFX(SFXType.UI_SELECT_THEME);
        UpdateSelected();
        LM.inst.ReAssignTileThemes();
        GM.inst.SaveGame(true);
    }

    /// <summary>
    /// Saves the choice, then replaces the primary player object with the new skin at the same
    /// position and rotation. With shuffle on, GetRandomPlayer receives the previous skin type.
    /// </summary>
    public void OnClickedSelectPlayer()
    {
        // player skin
        if (selectedPlayer != null)
        {
            GM.inst.currentSaveData.CurrentPlayerSkin = selectedPlayer.skinType;
            GM.inst.currentSaveData.shuffleSkin = false;
        }
        else if (selectedPlayerPreview.skinType == PlayerSkin.Random)
        {
            GM.inst.currentSaveData.shuffleSkin = true;
        }

        // Store current type, pos and rotation for us to retain when swapping player prefab
        var previousType = Digger_Player.PrimaryPlayer.skinType;
        // Pose and type are read before Destroy, which removes the object only at the end of the
        // frame.
        Vector3 pos = Digger_Player.PrimaryPlayer._transform.position;
        Quaternion rot = Digger_Player.PrimaryPlayer._transform.rotation;
        Destroy(Digger_Player.PrimaryPlayer.gameObject);
        if (!GM.inst.currentSaveData.shuffleSkin)
        {
            Instantiate(TM.inst.GetPlayer(GM.inst.currentSaveData.CurrentPlayerSkin), pos, rot);
        }
        else
        {
            Instantiate(TM.inst.GetRandomPlayer(previousType), pos, rot);
        }

        // reset colours
        for (int i = 0; i < spawnedPlayerPreviews.Count; i++)
        {
            SkinPreview.PreviewState state = SkinPreview.PreviewState.Unselected;
            if (spawnedPlayerPreviews[i].skinType == GM.inst.currentSaveData.CurrentPlayerSkin && !GM.inst.currentSaveData.shuffleSkin)
            {
                state = SkinPreview.PreviewState.Selected;
            }

            spawnedPlayerPreviews[i].SetState(state);
        }

        SM.inst.PlaySFX(SFXType.UI_SELECT_CHARACTER);
        UpdateSelected();
        GM.inst.SaveGame(true);
    }

    /// <summary>
    /// Runs only when a concrete skin is centred and the coins cover costCharacters; otherwise the
    /// tap does nothing. A purchase deducts the coins, records ownership, equips the skin with
    /// shuffle off, logs a Spend_Coins analytics event, swaps the player object and saves.
    /// </summary>
    public void OnClickedBuyPlayer()
    {
        if (GM.inst.currentSaveData.coins >= GM.inst.costCharacters &&
        selectedPlayer != null)
        {
            SM.inst.PlaySFX(SFXType.UI_PURCHASE_CHARACTER);
            GM.inst.currentSaveData.DeductCoins(GM.inst.costCharacters);
            GM.inst.currentSaveData.CurrentPlayerSkin = selectedPlayer.skinType;
            GM.inst.currentSaveData.shuffleSkin = false;
            GM.inst.currentSaveData.BuyPlayerSkin(selectedPlayer.skinType);

            // Analytics
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("Type", string.Format("Character {0}", selectedPlayer.skinType.ToString()));
            data.Add("Amount", GM.inst.costCharacters);
            Analytics.CustomEvent("Spend_Coins", data);

            // Store current type, pos and rotation for us to retain when swapping player prefab
            var previousType = Digger_Player.PrimaryPlayer.skinType;
            Vector3 pos = Digger_Player.PrimaryPlayer._transform.position;
            Quaternion rot = Digger_Player.PrimaryPlayer._transform.rotation;
            Destroy(Digger_Player.PrimaryPlayer.gameObject);
            Instantiate(TM.inst.GetPlayer(GM.inst.currentSaveData.CurrentPlayerSkin), pos, rot);

            // reset colours
            for (int i = 0; i < spawnedPlayerPreviews.Count; i++)
            {
                SkinPreview.PreviewState state = SkinPreview.PreviewState.Unselected;
                if (spawnedPlayerPreviews[i].skinType == GM.inst.currentSaveData.CurrentPlayerSkin && !GM.inst.currentSaveData.shuffleSkin)
                {
                    state = SkinPreview.PreviewState.Selected;
                }
                spawnedPlayerPreviews[i].SetState(state);
            }

            UpdateSelected();
            // Refreshes the cost label on the buy button after the purchase.
            buySkinButton.SetCost(GM.inst.costCharacters);
            GM.inst.SaveGame(true);
        }
    }

    /// <summary>
    /// Moves by direction slots, clamped to the first and last preview, and jumps the root straight
    /// to that slot without easing.
    /// </summary>
    public void CycleDirectionSkin(int direction)
    {
        int idx = spawnedPlayerPreviews.IndexOf(selectedPlayerPreview);
        idx = Mathf.Clamp(idx + direction, 0, spawnedPlayerPreviews.Count - 1);
        SetSelectedSkin(spawnedPlayerPreviews[idx].skinType);
        playerPreviewRoot.localPosition = new Vector3(-(idx * playerSpacing), playerPreviewRoot.localPosition.y, playerPreviewRoot.localPosition.z);
    }

    /// <summary>
    /// Theme counterpart of CycleDirectionSkin, with the same clamping and immediate jump of the
    /// root.
    /// </summary>
    public void CycleDirectionTheme(int direction)
    {
        int idx = spawnedThemePreviews.IndexOf(selectedThemePreview);
        idx = Mathf.Clamp(idx + direction, 0, spawnedThemePreviews.Count - 1);
        SetSelectedTheme(spawnedThemePreviews[idx].themeType);
        themePreviewRoot.localPosition = new Vector3(-(idx * themeSpacing), themePreviewRoot.localPosition.y, themePreviewRoot.localPosition.z);
    }
    #endregion
    /// <summary>
    /// Assigned in Awake; other code reaches the panel through this field.
    /// </summary>
    public static Panel_Customisation inst = null;
}
