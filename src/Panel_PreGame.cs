/*
 * Drives the main pre-game menu: the logo intro, the half-screen menu with its buttons and
 * tap-to-start prompt, the background colours, and tutorials gated by run count and saved tutorial
 * flags. Show_Logo starts the Show_Now coroutine, which branches on LogoState. Show resets the
 * logo, animates it in, then waits for loading and any update message. Half reveals buttons or one
 * tutorial and then enables starting, and any other state fades everything out. While selected,
 * Update starts the game on a down-input release, pulses the tap text and polls the double gem
 * bonus. Tutorial dismissal callbacks set save flags and then return to the normal flow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Analytics;
using UnityEngine.Advertisements;

[DisallowMultipleComponent]
public class Panel_PreGame : UIContainer
{
    public static Panel_PreGame inst = null;

    public GameObject _root;
    public CanvasGroup mainCanvasGroup;

    [Header("Colors")]
    public Color[] defaultColors;
    public Color[] updateColors;
    public Image backgroundImage;
    public RawImage backgroundRadialImage;
    public Image backgroundStartImage;
    public Image backgroundCardImage;

    [Header("Buttons")]
    public CanvasGroup buttonsCanvasGroup;
    public UIKey buttonGift;
    public UIKey buttonShop;
    public UISpriteRandomAnimator spriteAnimator;
    public Transform loadingIcon;

    [Header("Logo Stuff")]
    public GameObject logoRoot;
    public CanvasGroup logoCanvasGroup;
    public UIStartBurst starBurst;
    /// <summary>
    /// Set by Show_Now; Update only pulses the tap text while it is Half.
    /// </summary>
    public LogoState currentLogoState;
    public Image back;
    public RectTransform logoRect;
    public CanvasGroup logoCanvas;

    [Header("Digby Stuff")]
    public CanvasGroup digbyCanvas;
    public CanvasGroup digbyMessage;
    public CanvasGroup digbyLanguageButton;

    public Text tapToBegin;
    public CanvasGroup tapToBeginCanvas;
    public CanvasGroup tapCanvasGroup;

    /// <summary>
    /// Derived from back's colour in SetBackgroundColor and used by Show_Now as tween targets for
    /// back: fade has alpha 0, half has alpha 1, and full keeps back's own alpha.
    /// </summary>
    Color colorFade;
    Color colorHalf;
    Color colorFull;

    public UINotification missionNotification;

    /// <summary>
    /// Cleared at the start of every Show_Now and set again late in its Half branch or by
    /// OnGainedFocus. In forced practice mode, OnClickedStartGame does nothing while it is false.
    /// </summary>
    public bool readyToStart = false;

    [Header("Tutorial Stuff")]
    public GameObject canvasTutorialCards;
    public GameObject cardsButtonTutorialBlocker;

    public GameObject canvasTutorialGift;
    public GameObject giftButtonTutorialBlocker;
    public GameObject canvasTutorialDigBot;
    public RectTransform freeGiftRect;

    [Header("DigBots Stuff")]
    public UINotification digBotsNotification;

    [Header("Customise Stuff")]
    public UIKey buttonCustomise;
    public Image imageCustomiseDigby;
    public Image imageCustomiseTheme;

    [Header("DBL GEM Timer")]
    public CanvasGroup dblGemCanvas;
    public Image dblGemCountdown;
    /// <summary>
    /// Tracks whether the gem timer canvas is shown, so Update calls SetCanvas only when the bonus
    /// state changes.
    /// </summary>
    public bool dblGemsIconActive = false;

    /// <summary>
    /// Written true by Show_Now while cards are being discarded and false once Half has waited them
    /// out.
    /// </summary>
    public bool blockSettings = false;

    /// <summary>
    /// Set by DismissedForceAbilityDeckTutorial so that the next focus gain fades the buttons back
    /// in once; OnGainedFocus then clears it.
    /// </summary>
    public bool forceShowFirstButtons = false;

    void Awake()
    {
        inst = this;

        // Everything starts invisible: the tap prompt, and the logo at zero scale, until Show_Now
        // animates them in. The buttons are hidden with no tween.
        tapToBeginCanvas.alpha = 0f;
        tapCanvasGroup.alpha = 0f;

        logoRect.localScale = Vector3.zero;
        logoCanvas.alpha = 0f;

        SetButtonsCanvas(false, true);
    }

    public void SetBackgroundColor(bool def)
    {
        // Show_Now passes !showUpdateMessage, so the update palette is used when a what's new
        // message is pending.
        backgroundImage.color = def ? defaultColors[0] : updateColors[0];
        backgroundRadialImage.color = def ? defaultColors[1] : updateColors[1];
        backgroundStartImage.color = def ? defaultColors[2] : updateColors[2];
        backgroundCardImage.color = def ? defaultColors[3] : updateColors[3];

        // All three start as back's current colour and differ only in alpha. For example, a back
        // of alpha 0.8 gives fade 0, half 1 and full 0.8.
        colorFull = colorHalf = colorFade = back.color;
        colorFade.a = 0f;
        colorHalf.a = 1f;

        back.color = colorFull;
    }

    /// <summary>
    /// Alpha fades over speed seconds unless instant, but input blocking and interactability switch
    /// at once, so a panel that is fading out stops taking clicks immediately.
    /// </summary>
    public void Show(bool state, bool instant = false, float speed = 0.5f)
    {
        if (!instant)
        {
            mainCanvasGroup.alphaTo(speed, state ? 1 : 0);
        }
        else
        {
            mainCanvasGroup.alpha = state ? 1 : 0;
        }
        mainCanvasGroup.blocksRaycasts = state;
        mainCanvasGroup.interactable = state;
    }

    void SetButtonsCanvas(bool state, bool instant = false)
    {
        if (instant)
        {
            buttonsCanvasGroup.alpha = state ? 1 : 0;
        }
        else
        {
            buttonsCanvasGroup.alphaTo(0.5f, state ? 1 : 0);
        }

        buttonsCanvasGroup.blocksRaycasts = state;
        buttonsCanvasGroup.interactable = state;

        if (UIArrowMenuController.inst != null)
        {
            UIArrowMenuController.inst.Show(state);
        }

        if (state)
        {
            // On show, the shop sprite animation runs only if the shop was last viewed over two
            // hours ago and the player has more than 75 coins. For example, 3 hours and 80 coins
            // enables it, while 1 hour disables it whatever the coins. The game is saved whenever
            // it is enabled.
            spriteAnimator.enabled = GM.inst.currentSaveData.LastShopViewInHours() > 2 && GM.inst.currentSaveData.coins > 75;
            if (spriteAnimator.enabled)
            {
                GM.inst.SaveGame(true, false);
            }
        }
    }

    public void SetCustomisationImages()
    {
        // The theme sprite is always refreshed; the Digby sprite is refreshed only when a primary
        // player exists and otherwise keeps its last sprite.
        imageCustomiseTheme.sprite = TM.inst.GetCurrentThemeSprite();
        if (Digger_Player.PrimaryPlayer != null)
        {
            imageCustomiseDigby.sprite = Digger_Player.PrimaryPlayer.skinIcon;
        }
    }

    void ShowSwipeIntro(bool state)
    {
        tapCanvasGroup.alphaTo(0.5f, state ? 1 : 0);
    }


    void Update()
    {
        if (selected)
        {
            // Input starts the game only in LevelState.None and once the tap prompt is fully
            // opaque, so presses during its fade-in are ignored.
            if (LM.inst.currentState == LevelState.None && tapCanvasGroup.alpha == 1f && SprocketInputModule.inst.interfaceBinding.MoveDown.WasReleased)
            {
                OnClickedStartGame();
            }

            // halfway screen logo breathing
            if (currentLogoState == LogoState.Half)
            {
                // PingPong with length 1 at speed 2.5 climbs for 0.4 s and falls for 0.4 s. Adding
                // 0.3 gives values from 0.3 up to 1.3.
                var alpha = Mathf.PingPong(Time.time * 2.5f, 1f) + 0.3f;
                tapToBeginCanvas.alpha = alpha;

                // The tap area takes input only when fully faded in, matching the start check
                // above.
                var raycast = tapCanvasGroup.alpha == 1f;
                tapCanvasGroup.blocksRaycasts = raycast;
                tapCanvasGroup.interactable = raycast;
            }

            // Gem bonus checks run on one frame in ten.
            if (Time.frameCount % 10 == 0)
            {
                // double gem bonus timer
                if (GM.inst.currentSaveData.IsGemBonusActive())
                {
                    // The first check after the bonus starts fades the icon in; later checks only
                    // update the countdown fill.
                    if (!dblGemsIconActive)
                    {
                        dblGemsIconActive = true;
                        dblGemCanvas.SetCanvas(true, 0.5f);
                    }
                    else
                    {
                        // Fill is one minus the time left returned by the save data, e.g. 0.25
                        // gives 0.75.
                        dblGemCountdown.fillAmount = 1f - GM.inst.currentSaveData.GetGemBonusTimeLeft();
                    }
                }
                else if (dblGemsIconActive)
                {
                    // Clearing the flag makes this fade-out run once per bonus end.
                    dblGemsIconActive = false;
                    dblGemCanvas.SetCanvas(false, 0.3f);
                }
            }
        }
    }

    IEnumerator DeactivateDblGems()
    {
        dblGemCanvas.alpha = 1;
        while (UICardSlotManager.inst.isDiscarding)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.15f);
        dblGemCanvas.alpha = 0;
        yield return new WaitForSeconds(0.15f);
        dblGemCanvas.alpha = 1;
        yield return new WaitForSeconds(0.15f);
        dblGemCanvas.alpha = 0;
        yield return new WaitForSeconds(0.15f);
        dblGemCanvas.alpha = 1;
        yield return new WaitForSeconds(0.15f);
        dblGemCanvas.alpha = 0;
        yield return new WaitForSeconds(0.15f);
        dblGemCanvas.alpha = 1;
        yield return new WaitForSeconds(0.15f);
        dblGemCanvas.alpha = 0;

        dblGemCanvas.SetCanvas(false, 0.3f);
        yield return null;
    }

    protected override void OnGainedFocus(ContainerFocusReason reason)
    {
        base.OnGainedFocus(reason);
        _root.SetActive(true);

        SetCustomisationImages();

        // Tutorial overlays left from an earlier visit are cleared before the code below decides
        // whether to show one again.
        if (canvasTutorialCards.activeSelf)
        {
            canvasTutorialCards.SetActive(false);
        }

        if (canvasTutorialGift.activeSelf)
        {
            canvasTutorialGift.SetActive(false);
        }

        if (giftButtonTutorialBlocker.activeSelf)
        {
            giftButtonTutorialBlocker.SetActive(false);
        }

        if (cardsButtonTutorialBlocker.activeSelf)
        {
            cardsButtonTutorialBlocker.SetActive(false);
        }

        // The gift button appears only after the first run.
        buttonGift.gameObject.SetActive(GM.inst.currentSaveData.NumRuns > 1);
        digBotsNotification.SetNumber(DBM.inst.GetCountOfAllBotsFull());

        // This is the same condition under which Show_Now's Half branch shows TUTORIAL_01.
        // Otherwise a hidden tap prompt is re-enabled and starting is allowed.
        if (GM.inst.currentSaveData.NumRuns == 1 && !GM.inst.currentSaveData.HasReceivedAnyCards())
        {
            tapCanvasGroup.gameObject.SetActive(false);
        }
        else if (!tapCanvasGroup.gameObject.activeInHierarchy)
        {
            tapCanvasGroup.gameObject.SetActive(true);
            readyToStart = true;
        }

        if (GM.inst.currentSaveData.NumRuns == 2 &&
            !GM.inst.currentSaveData.seenForceAbilityDeckTutorial &&
            GM.inst.currentSaveData.seenForceShowGiftTutorial)
        {
            // Second run, after the gift tutorial and before the deck tutorial. The seen flag is
            // set here at once, so the tutorial shows once and its dismissal callback skips its
            // own flag block.
            Panel_Tutorial.inst.Populate("TUTORIAL_05", DismissedForceAbilityDeckTutorial, 4f, 110f, true, -125f);
            GM.inst.currentSaveData.seenForceAbilityDeckTutorial = true;
            Panel_CardInventory.inst.fingerSwipeAnim.SetActive (true);
            cardsButtonTutorialBlocker.SetActive(true);
            Panel_Tutorial.inst.ShowArrow_Cards(true);
            canvasTutorialCards.SetActive(true);
            SetButtonsCanvas(false);
        }
        else if (forceShowFirstButtons)
        {
            // The buttons were hidden for the deck tutorial, so they are faded back in once on
            // return.
            forceShowFirstButtons = false;
            buttonsCanvasGroup.SetCanvas(true, 1f);
            if (UIArrowMenuController.inst != null)
            {
                UIArrowMenuController.inst.Show(true);
            }
        }

        missionNotification.SetNumber(MM.inst.NumMissionsComplete());
    }

    protected override void OnLostFocus(ContainerFocusReason reason)
    {
        base.OnLostFocus(reason);
        _root.SetActive(false);
    }

    public void OnClickedSettings()
    {
        Panel_Settings.inst.FocusOnThis();
    }

    public void SetDigBotsNotifications()
    {
        digBotsNotification.SetNumber(DBM.inst.GetCountOfAllBotsFull());
        UIArrowMenuController.inst.Populate(UIArrowMenuController.inst.isOpen);
    }

    public void OnClickedCards()
    {
        Panel_CardInventory.inst.ShowCards();
    }

    public void OnClickedShop()
    {
        Panel_Shop.inst.FocusOnThis();
    }

    public void OnClickedCustomise()
    {
        Panel_Customisation.inst.FocusOnThis();
    }

    public void OnClickedGift()
    {
        // Opening a gift starts the cooldown: the next gift time becomes now plus
        // FREEGIFT_FREQUENCY_MINUTES. With no gift available, only a warning is logged.
        if (GM.inst.currentSaveData.FreeGiftAvailable)
        {
            GiftPack gift = CardM.inst.GetSmallPack();
            GM.inst.currentSaveData.LogShopEvent(ShopEvent.FreeGift);
            Panel_GiftPackAward.inst.OpenGift(gift);
            GM.inst.currentSaveData.nextGiftTime = GM.inst.GetNowTime() + TimeSpan.FromMinutes(GM.inst.FREEGIFT_FREQUENCY_MINUTES);
        }
        else
        {
            Debug.LogWarning("There is currently no gift available");
        }
    }

    public void OnClickedStartGame()
    {
        // In forced practice mode, taps are ignored until Show_Now has finished the Half branch.
        if (GM.inst.forcePracticeMode && !readyToStart) {
            return;
        }

        CM.inst.SetDumbCam(false);
        // Check if the player has an empty loadout slot and a card in the inventory to fill it
        if (!GM.inst.currentSaveData.seenForcedCardsTutorial)
        {
            // When an empty loadout slot and a usable card both exist, TUTORIAL_04 is shown
            // instead of starting. Its dismissal sets the seen flag and calls this method again,
            // so the second call gets past this check.
            int loadoutSlotsEmpty = GM.inst.currentSaveData.GetNumberOfEmptyLoadoutSlots();
            int cardsInCollection = GM.inst.currentSaveData.GetNumberOfValidCardsInCollection();
            if (loadoutSlotsEmpty > 0 && cardsInCollection > 0)
            {
                Panel_Tutorial.inst.Populate("TUTORIAL_04", DismissedForcedCardsTutorial, 3f, -150f);
                return;
            }
        }


        // run the menu transition and show gameplay canvas
        SM.inst.PlaySFX(SFXType.UI_TAP_START);
        // Card slot interaction is switched off before handing over to LM.PreGameProcess, which
        // runs as a coroutine on this component.
        UICardSlotManager.inst.SetCanvasInteration(false);
        StartCoroutine(LM.inst.PreGameProcess());
    }

    void DismissedForcedCardsTutorial()
    {
        GM.inst.currentSaveData.seenForcedCardsTutorial = true;
        OnClickedStartGame();
    }

    public void OnClickedMissions()
    {
        Panel_Missions.inst.FocusOnThis();
    }

    #region Anims

    public void Show_Logo(LogoState state, bool forceBackOn = false)
    {
        if ( CM.inst.theCamera.enabled)
        {
            CM.inst.SetDumbCam(true);
        }
        // A fresh Show_Now is started on every call, with no stop of earlier runs.
        StartCoroutine(Show_Now(state, forceBackOn));
    }

    IEnumerator Show_Now(LogoState state, bool forceBackOn)
    {
        // Every call first records the state and blocks starting. Only Show makes the logo catch
        // raycasts.
        currentLogoState = state;
        readyToStart = false;

        logoCanvasGroup.blocksRaycasts = state == LogoState.Show;
        blockSettings = false;

        if (state == LogoState.Show)
        {
            // Reset Logo
            SetBackgroundColor(!GM.inst.showUpdateMessage);
            logoRect.localScale = Vector3.zero;
            logoCanvas.alpha = 0f;
            ShowSwipeIntro(false);

            // Show start burst ( asap)
            starBurst.Show(true);

            // Show background dim
            if (forceBackOn)
            {
                back.color = colorFull;
            }
            logoRoot.SetActive(true);
            back.colorTo(0.5f, colorFull);

            // allow dim to fade in a little
            float t = 0.3f;
            // These waits count Time.deltaTime, so they slow or stall with timeScale.
            while (t > 0f)
            {
                t -= Time.deltaTime;
                yield return null;
            }


            // Pending discards are dissolved and waited out, with blockSettings held true the
            // whole time.
            if (CardM.inst.HasCardsToDiscard())
            {
                blockSettings = true;
                UICardSlotManager.inst.Disolve();
                while (UICardSlotManager.inst.isDiscarding)
                {
                    yield return null;
                    blockSettings = true;
                }
            }

            // Flash the star burst, animate logo in
            starBurst.Flash();
            Go.to(logoRect, 1f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackOut));
            logoCanvas.alphaTo(0.6f, 1f);
            SM.inst.PlaySFX(SFXType.UI_MAIN_LOGO);

            // Pause to signify
            t = GM.inst.showUpdateMessage ? 2f : 1f;
            while (t > 0f)
            {
                t -= Time.deltaTime;
                yield return null;
            }

            // Wait until everything is loaded first.
            while (!GM.inst.finishedProcessingAndroid)
            {
                // The icon is activated on the first waiting frame and rotated from the second. It
                // turns at 125 degrees per second of unscaled time, so it keeps spinning while
                // timeScale is 0.
                if (!loadingIcon.gameObject.activeSelf)
                {
                    loadingIcon.gameObject.SetActive(true);
                }
                else
                {
                    loadingIcon.Rotate(Vector3.forward, Time.unscaledDeltaTime * 125f);
                }
                yield return null;
            }
            if (loadingIcon.gameObject.activeSelf)
            {
                loadingIcon.gameObject.SetActive(false);
            }

            if (GM.inst.showUpdateMessage)
            {
                // Show what's new message before continuing to the next animation
                Debug.Log("Showing whats new");
                MusicM.inst.SwitchState(MusicState.Menu);
                Panel_WhatsNew.inst.Populate();
                // The coroutine waits until something else clears showUpdateMessage.
                while (GM.inst.showUpdateMessage)
                {
                    yield return null;
                }
            }
        }
        else if (state == LogoState.Half)
        {
            MusicM.inst.SwitchState(MusicState.Menu);
            // Your discarding a lot from the pack, so this might intercept
            while (UICardSlotManager.inst.isDiscarding)
            {
                yield return null;
                blockSettings = true;
            }
            // The release happens only after the discard wait above, which holds blockSettings
            // true while it runs.
            blockSettings = false;
           
            back.colorTo(0.5f, colorHalf);
            // This needs both cards and more than one run, so run 1 with cards still counts as
            // false and hides shop and customise.
            bool receivedCards = GM.inst.currentSaveData.HasReceivedAnyCards() && GM.inst.currentSaveData.NumRuns > 1;

            if (receivedCards && GM.inst.currentSaveData.seenForceShowGiftTutorial)
            {
                // Card slots are shown unless NumRuns is exactly 4 with the drill bot tutorial
                // unseen.
                if (GM.inst.currentSaveData.seenFirstDrillBotTutorial ||
                    GM.inst.currentSaveData.NumRuns != 4)
                {
                    UICardSlotManager.inst.Show(true);
                }
            }
            buttonShop.gameObject.SetActive(receivedCards);
            buttonCustomise.gameObject.SetActive(receivedCards);


            // The tutorial branches are exclusive and checked in order. Each one waits here until
            // this panel is selected again before the pause below.
            if (GM.inst.currentSaveData.NumRuns == 1 && !GM.inst.currentSaveData.HasReceivedAnyCards())
            {
                Panel_Tutorial.inst.Populate("TUTORIAL_01", DismissedFirstGiftTutorial, 4f, -175f);
                while (!selected) {
                    yield return null;
                }
            }
            else if (GM.inst.currentSaveData.NumRuns == 2 && !GM.inst.currentSaveData.seenForceShowGiftTutorial)
            {
                // Force available gift
                GM.inst.currentSaveData.nextGiftTime = GM.inst.GetNowTime().Subtract(TimeSpan.FromMinutes(10));
                // The gift tutorial hides shop and customise and blocks around the gift button;
                // DismissedFirstGiftTutorial brings shop and customise back.
                buttonShop.gameObject.SetActive(false);
                buttonCustomise.gameObject.SetActive(false);
                giftButtonTutorialBlocker.SetActive(true);
                Panel_Tutorial.inst.Populate("TUTORIAL_02", DismissedFirstGiftTutorial, 5f, 72f, true, -185f);
                Panel_Tutorial.inst.ShowArrow_Gift(true);
                canvasTutorialGift.SetActive(true);
                _root.SetActive(true);
                SetButtonsCanvas(true);

                while (!selected) {
                    yield return null;
                }
            }
            else if (GM.inst.currentSaveData.NumRuns > 3 &&
                GM.inst.currentSaveData.seenFirstDrillBotTutorial == false)
            {
                // From the fourth run on, while the drill bot tutorial is unseen, the gift time is
                // set to now. Shop, gift, customise, the loadout and the arrow menu are all
                // hidden, and DismissedFirstDrillBotTutorial restores the loadout and the arrow
                // menu.
                GM.inst.currentSaveData.nextGiftTime = GM.inst.GetNowTime();
                buttonShop.gameObject.SetActive(false);
                buttonGift.gameObject.SetActive(false);
                buttonCustomise.gameObject.SetActive(false);
                UICardSlotManager.inst.canvasTopLoadout.alpha = 0f;
                UIArrowMenuController.inst.Show(false);
                Panel_Tutorial.inst.Populate("TUTORIAL_06", DismissedFirstDrillBotTutorial, 5f, -150f, true, -90f);
                Panel_Tutorial.inst.ShowArrow_Gift(true);
                Panel_Tutorial.inst.SetDigbot(0.5f);
                canvasTutorialDigBot.SetActive(true);
                _root.SetActive(true);
                SetButtonsCanvas(true);
                while (!selected)
                {
                    yield return null;
                }
            }
            else if (GM.inst.currentSaveData.NumRuns > 1)
            {
                // With no tutorial due, runs after the first just show the buttons.
                SetButtonsCanvas(true);
            }

            // pause
            float t = 1f;
            while (t > 0f)
            {
                t -= Time.deltaTime;
                yield return null;
            }

            // Outside forced practice, starting opens after the one-second pause. In forced
            // practice it opens only after the swipe intro below.
            if (!GM.inst.forcePracticeMode) {
                readyToStart = true;
            }
            
            if (GM.inst.currentSaveData.NumRuns > 0 && UIArrowMenuController.inst != null)
            {
                UIArrowMenuController.inst.Show(true);
                UIArrowMenuController.inst.Populate(UIArrowMenuController.inst.isOpen);
            }

            // Zeroth run only: Digby, then its message, then the language button fade in, each
            // waiting out its tween duration before the next.
            if (GM.inst.currentSaveData.NumRuns == 0 && !GM.inst.forcePracticeMode)
            {
                digbyCanvas.gameObject.SetActive(true);
                digbyCanvas.alphaTo(0.5f, 1f);
                t = 0.5f;
                while (t > 0f)
                {
                    t -= Time.deltaTime;
                    yield return null;
                }

                digbyMessage.alphaTo(0.5f, 1f);
                t = 0.5f;
                while (t > 0f)
                {
                    t -= Time.deltaTime;
                    yield return null;
                }

                digbyLanguageButton.SetCanvas(true, 0.35f);
                t = 0.35f;
                while (t > 0f)
                {
                    t -= Time.deltaTime;
                    yield return null;
                }
            }
            
            ShowSwipeIntro(true);
            if (GM.inst.forcePracticeMode) {
                readyToStart = true;
            }
        }
        else
        {
            // Any other state hides everything. Digby canvases fade only if visible, and the roots
            // are deactivated after a one-second scaled pause.
            back.colorTo(0.5f, colorFade);
            Go.to(logoRect, 0.3f, new GoTweenConfig().scale(Vector3.zero));
            logoCanvas.alphaTo(0.3f, 0f);
            if (digbyCanvas.alpha > 0)
            {
                digbyCanvas.alphaTo(0.3f, 0f);
                digbyMessage.alphaTo(0.2f, 0f);
            }

            if (digbyLanguageButton.alpha > 0)
            {
                digbyLanguageButton.SetCanvas(false, 0.2f);
            }

            ShowSwipeIntro(false);
            SetButtonsCanvas(false);
            starBurst.Show(false);

            // pause
            float t = 1f;
            while (t > 0f)
            {
                t -= Time.deltaTime;
                yield return null;
            }

            digbyCanvas.gameObject.SetActive(false);
            logoRoot.SetActive(false);
        }
        yield return null;
    }

    void DismissedFirstGiftTutorial()
    {
        // This handler is shared by TUTORIAL_01 and TUTORIAL_02, but only on run two with the flag
        // unset does it mark the gift tutorial seen. It then opens the gift and restores the
        // buttons hidden by TUTORIAL_02.
        if (GM.inst.currentSaveData.NumRuns == 2 && !GM.inst.currentSaveData.seenForceShowGiftTutorial)
        {
            GM.inst.currentSaveData.seenForceShowGiftTutorial = true;
        }
        OnClickedGift();
        buttonShop.gameObject.SetActive(true);
        buttonCustomise.gameObject.SetActive(true);
    }

    public void DismissedForceAbilityDeckTutorial()
    {
        // When reached through OnGainedFocus the flag is already set, so only
        // forceShowFirstButtons and opening the cards take effect.
        if (!GM.inst.currentSaveData.seenForceAbilityDeckTutorial)
        {
            GM.inst.currentSaveData.seenForceAbilityDeckTutorial = true;
            Panel_CardInventory.inst.fingerSwipeAnim.SetActive(true);
        }
        forceShowFirstButtons = true;
        OnClickedCards();
    }

    void DismissedFirstDrillBotTutorial()
    {
        // Runs once per save. It grants one bot slot, resets bot-level distance, adds a bot and
        // opens the Digbots panel. It also restores the loadout alpha that Show_Now zeroed.
        if (!GM.inst.currentSaveData.seenFirstDrillBotTutorial)
        {
            GM.inst.currentSaveData.seenFirstDrillBotTutorial = true;
            GM.inst.currentSaveData.maxBotCount = 1;
            GM.inst.currentSaveData.metresTravelledOnCurrentBotLevel = 0;
            Panel_Tutorial.inst.digBotTutorialIcon.SetActive(false);
            UIArrowMenuController.inst.Show(true);
            DBM.inst.AddNewDigBot();
            Panel_Digbots.inst.FocusOnThis();
            UICardSlotManager.inst.canvasTopLoadout.alpha = 1f;
        }
    }

    #endregion
}
