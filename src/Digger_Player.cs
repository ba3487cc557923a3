/*
 * The player's digger: each frame it turns key bindings and mouse or touch drags into turns and
 * moves through the base Digger, tracks the deepest point reached, and from depth drives
 * levelling, music escalation, bet progress and cash. Cash from on-screen events waits in
 * cashQueue until PopCashQueue credits it, while off-screen cash is credited at once. On death,
 * ProcessDeath tries each card effect in a fixed priority; each effect runs a coroutine that
 * revives the player or calls ProcessDeath again with the cached killer, tile and reason, until
 * nothing applies and the level switches to GameOver. SetupCardBonuses must run before play,
 * because it sets the shields and the level cost that UpdateDepth relies on.
 */
using System.Collections;
using System.Collections.Generic;
using Tacticsoft;
using UnityEngine;
using UnityEngine.Experimental.Director;
using UnityEngine.UI;
public sealed class Digger_Player : Digger
{
    /// <summary>
    /// Input gate read by CanTap and CanSwipe. None allows both taps and swipes, SwipeOnly and
    /// SwipeThenTap allow only swipes, TapOnly allows only taps, and TwoFingerTap blocks both in
    /// this class. SwipeThenTap becomes TapOnly once a released swipe matches
    /// requiredMoveDirection.
    /// </summary>
    public enum InputRestriction
    {
        None,
        SwipeOnly,
        TapOnly,
        SwipeThenTap,
        TwoFingerTap
    }
    /// <summary>
    /// Four slots, but Start only ever writes slot 0, so PrimaryPlayer is null until a player's
    /// Start has run.
    /// </summary>
    public static Digger_Player[] players = new Digger_Player[4];
    public static Digger_Player PrimaryPlayer
    {
        get
        {
            return players[0];
        }
    }

    public ParticleKill_Player playerDeathEffect;
    [Header("Skin Details")]
    public PlayerSkin skinType;
    public SkinPreview skinPreview;
    public Sprite skinIcon;
    public string skinName;
    [Header("Tutorials")]
    public InputRestriction currentInputRestriction = InputRestriction.None;
    /// <summary>
    /// When not None, turns during a held drag toward any other direction are dropped. Under
    /// SwipeOnly or SwipeThenTap, a released swipe must also match it or the move is discarded.
    /// </summary>
    public DiggerMoveDirection requiredMoveDirection;
    [Header("Drill Visual")]
    public Transform drillTransform;
    public ParticleSystem drillParticles;
    public float shipVertsion = 1f;
    public Color[] deathEffectColors = new Color[3];
    public Color drillParticleColour = new Color(0.35f, 0.35f, 0.35f, 1f);
    public float drillRotateSpeed = 360f;
    /// <summary>
    /// -1 means "not yet in play"; Update stamps the first Playing frame, and CanPause waits four
    /// seconds past it.
    /// </summary>
    private float timeGameStarted = -1f;
    public PlayerBindings input;
    public float bestDepth;
    public int cashEarned;
    public float timePlayed;
    /// <summary>
    /// Set only in aiMode; while it is true, Kill returns before doing anything.
    /// </summary>
    private bool godMode;
    /// <summary>
    /// Kill is ignored while Time.time is below this. The headstart path renews it every frame, so
    /// it lasts three seconds past the end of the headstart.
    /// </summary>
    private float invincibleUntil;
    public SkinnedMeshRenderer deathRenderer;
    public Transform deathTransform;
    public bool copyMaterialToDeathRenderer = true;
    public PlayerTrigger lastTriggerHit;
    [Header("Cached Data")]
    //cached data 
    public int level;
    public int levelCost;
    public int currentDepthTotal;
    public int startDepthTotalAll;
    public int currentDepthTotalAll;
    public bool beatBestDepth;
    public bool levelled;
    private bool sloMoActive;
    public bool somethingCoolHappened;
    /// <summary>
    /// Maps normalised pop time 0..1 to the death blend-shape weight; the default is a straight
    /// line.
    /// </summary>
    public AnimationCurve popCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public float totalPopTime = 1f;
    public int baseLevelCost = 100;
    public StatContainer tilesDrilled = new StatContainer();
    public StatContainer tilesExploded = new StatContainer();
    public StatContainer enemiesKilled = new StatContainer();
    public StatContainer miscellaneousEvents = new StatContainer();
    /// <summary>
    /// Returns unscaled time, so anything reading DeltaTime is unaffected by the timeScale changes
    /// made for the headstart, slow motion and revive sequences.
    /// </summary>
    protected override float DeltaTime
    {
        get
        {
            return GameTime.unscaledDeltaTime;
        }
    }

    [Header("Audio")]
    private const SFXType beatBestDepthSfx = SFXType.PLAYER_BEATBESTDEPTH;
    private const SFXType levelUpSfx = SFXType.PLAYER_LEVELUP;
    private const SFXType saveLifeExplosionSfx = SFXType.ENEMY_EXPLODER_EXPLODE;
    public bool headstart;
    private bool runFirstTimeHeadstart = false;
    private bool aiMode;
    /// <summary>
    /// -1 means no headstart; SetupCardBonuses sets it from the card info, and Update ends the
    /// headstart when bestDepth equals it.
    /// </summary>
    private int headstartDepth = -1;
    private float last;
    /// <summary>
    /// Cleared by every Move and by a stop-tap.
    /// </summary>
    private DiggerMoveDirection cachedDirection = DiggerMoveDirection.None;
    private int genericShields;
    /// <summary>
    /// Remaining shields for each kill reason. ProcessDeath spends one shield of the killing reason
    /// before trying the generic shields.
    /// </summary>
    private Dictionary<KillReason, int> shields = new Dictionary<KillReason, int>();
    private float curDepth;
    private int lastEscalation;
    private MoveDirection lastTouchInput;
    private Vector2 tapDownPos = Vector2.zero;
    /// <summary>
    /// While true and a touch is held, ProcessTouch returns before any in-drag turn or release
    /// move. It is cleared on the first frame with no touch held.
    /// </summary>
    private bool forceTouchRelease;
    private bool joystickActive;
    /// <summary>
    /// Both flags are reset when a touch is released. A true hasMovedThisTouch suppresses swipes
    /// for the rest of that touch.
    /// </summary>
    private bool hasTurnedThisTouch;
    private bool hasMovedThisTouch;
    private Vector2 currentStickInput = Vector2.zero;
    private Vector2 currentTouchInput = Vector2.zero;
    private Vector3 joystickStartPos = Vector3.zero;
    private Vector3 currentJoystickPosition = Vector3.zero;
    private Vector3 currentJoystickDiff = Vector3.zero;
    private float unscaledTouchStartTime;
    /// <summary>
    /// ProcessTouch ignores all pointer input until unscaled time passes this.
    /// </summary>
    private float unscaledBlockMoveUntil;
    /// <summary>
    /// Wait before the next auto-move. It starts at 0.2 s and then takes the previous value of
    /// delayBetweenAutoMoves, so auto-moves speed up as they repeat.
    /// </summary>
    private float autoDelay = 0.2f;
    public bool autoMove;
    public bool stoppedThisTap;
    /// <summary>
    /// Shrinks by a factor of 0.6 each auto-move, clamped to [delayMin, delayMax]. With the
    /// defaults the waits go 0.2, 0.15, 0.09, 0.054 and then stay at 0.05 s. A real turn or turning
    /// autoMove off brings it back to delayMax.
    /// </summary>
    public float delayBetweenAutoMoves = 0.15f;
    public float delayMin = 0.05f;
    public float delayMax = 0.15f;
    /// <summary>
    /// Reused as the loop variable in UpdateBet; holds the last milestone that was visited.
    /// </summary>
    private ActiveBet activeBet;
    [HideInInspector]
    public Digger cachedDeathBy;
    [HideInInspector]
    public Tile cachedDeathTile;
    [HideInInspector]
    public KillReason cachedDeathReason;
    /// <summary>
    /// Cash amounts from on-screen events, credited first-in first-out by PopCashQueue. Any left
    /// when the game ends are added in one go in ProcessDeath.
    /// </summary>
    public List<int> cashQueue = new List<int>();
    private bool finishedPracticeMode;
    private bool beatBestGems;
    private float nextParticle;
    /// <summary>
    /// Ready states, chosen in UpdateAnimator while idle with a touch held or the move binding
    /// pressed.
    /// </summary>
    private int anim_ReadyU = Animator.StringToHash("Up.ReadyU");
    private int anim_ReadyD = Animator.StringToHash("Down.ReadyD");
    private int anim_ReadyL = Animator.StringToHash("Left.ReadyL");
    private int anim_ReadyR = Animator.StringToHash("Right.ReadyR");
    private float unscaledLastMoveEnded;

    public Digger_Player()
    {
    }

    public override Digger_Player Player
    {
        get
        {
            return this;
        }
    }

    /// <summary>
    /// base.Start runs first, then the bindings are created and the player registers itself in slot
    /// 0 before the HUD reads it.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        input = PlayerBindings.CreateWithDefaultBindings();
        players[0] = this;
        level = GM.inst.currentSaveData.level;
        InGameHUD.inst.UpdateStart();
        if (this.drillParticles != null)
        {
            this.drillParticles.startColor = this.drillParticleColour;
        }
    }

    /// <summary>
    /// Pausing needs a living player in the Playing state, no headstart in progress, and more than
    /// four seconds since play began.
    /// </summary>
    public bool CanPause()
    {
        return !isDead && LM.inst.currentState == LevelState.Playing && !headstart && Time.time - timeGameStarted > 4f;
    }
    protected override void Update()
    {
        base.Update();

        // Use a slight delay from the last submit to avoid instantly moving
        if (UIKey.lastSubmitTime + 0.3f > Time.time)
        {
            // Dropping joystickActive means a touch still held after the 0.3 s window is read as a
            // fresh press, not as a drag that began on the UI.
            joystickActive = false;
            return;
        }


        // The pause binding acts on release. It focuses the pause panel only if that panel is not
        // already selected, and no gameplay input is handled on that frame.
        if (CanPause() && input.Pause.WasReleased)
        {
            if (!Panel_Pause.inst.selected)
            {
                Panel_Pause.inst.FocusOnThis();
            }
            return;
        }

        if (isDead)
        {
            return;
        }

        // Gameplay runs only while the level is Playing and no UI container is open.
        if (LM.inst.currentState == LevelState.Playing && UIContainer.currentContainer == null)
        {
            // Headstart drops straight down at double speed, destroying solid tiles outright
            // instead of digging them. timeScale is lowered to 0.1 for the calls below and set
            // back to 1 before the frame ends. The headstart is skipped while a card revive is
            // playing.
            if (headstart && !LM.inst.tutorialActive)
            {
                if (Panel_CardRevive.inst.reviveInProcess)
                {
                    return;
                }
                Time.timeScale = 0.1f;
                moveSpeed = 6f;
                Move(DiggerMoveDirection.Down);
                if (IsCollidingWithSomethingSolid)
                {
                    // If the tile in the way has a Tile on its transform parent, that parent is
                    // destroyed; otherwise the tile itself is. No digger is credited here, unlike
                    // the aiMode path.
                    Tile tile = currentTile._transform.parent.GetComponent<Tile>();
                    if (tile != null)
                    {
                        tile.DestroyTile(null, KillReason.Digger);
                    }
                    else
                    {
                        currentTile.DestroyTile(null, KillReason.Digger);
                    }
                }
                invincibleUntil = Time.time + 3f;
                UpdateDepth();
                // bestDepth only takes whole values, so it meets headstartDepth exactly. The
                // closing blast has a radius of 6, and moveSpeed goes back to 3.
                if (bestDepth == headstartDepth)
                {
                    LM.inst.TriggerExplosion(new ExplosionInfo(_transform.position, 6f, null, null, false, true, SFXType.ENEMY_EXPLODER_EXPLODE, true));
                    headstart = false;
                    moveSpeed = 3f;
                }
                Time.timeScale = 1f;
            }
            else
            {
                // aiMode turns god mode on, uses one frame to face down if needed, then moves down
                // whenever idle and destroys the solid tile below.
                if (aiMode)
                {
                    godMode = true;
                    if (currentMoveDirection != DiggerMoveDirection.Down)
                    {
                        ChangeDirection(DiggerMoveDirection.Down);
                    }
                    else if (!moving)
                    {
                        Move(DiggerMoveDirection.Down);
                        if (IsCollidingWithSomethingSolid)
                        {
                            Tile tile = currentTile._transform.parent.GetComponent<Tile>();
                            if (tile != null)
                            {
                                tile.DestroyTile(this, KillReason.Digger);
                            }
                            else
                            {
                                currentTile.DestroyTile(this, KillReason.Digger);
                            }
                        }
                    }
                }
                // Keys are handled before touch, so on the same frame a release from either can
                // start a move.
                ProcessInput();
                ProcessTouch();
                if (autoMove)
                {
                    // Waits autoDelay after the last move ended, then repeats the current
                    // direction with a shorter wait each time.
                    if (!moving && Time.time - lastMoveEnded > autoDelay)
                    {
                        autoDelay = delayBetweenAutoMoves;
                        delayBetweenAutoMoves = Mathf.Clamp(delayBetweenAutoMoves * 0.6f, delayMin, delayMax);
                        Move(currentMoveDirection);
                    }
                }
                else
                {
                    delayBetweenAutoMoves = delayMax;
                }
                UpdateDepth();
                // With the slow-motion card, timeScale moves 1 unit per real second toward 0.25
                // while cave-in rocks are active (1 to 0.25 takes 0.75 s), then back to 1.
                // Meanwhile the animator runs on unscaled time so the player animates at normal
                // speed.
                if (CardM.inst.currentCardBonusInfo.sloMoOnCaveIn)
                {
                    if (CaveInRock.activeRocks.Count > 0)
                    {
                        Time.timeScale = Mathf.MoveTowards(Time.timeScale, 0.25f, Time.unscaledDeltaTime);
                        animator.SetTimeUpdateMode(DirectorUpdateMode.UnscaledGameTime);
                        sloMoActive = true;
                    }
                    else
                    {
                        Time.timeScale = Mathf.MoveTowards(Time.timeScale, 1f, Time.unscaledDeltaTime);
                        animator.SetTimeUpdateMode(DirectorUpdateMode.GameTime);
                        sloMoActive = false;
                    }
                }
            }
            // Play time counts only once the player is past 10 m, and uses scaled delta time.
            if (bestDepth > 10f)
            {
                timePlayed += Time.deltaTime;
            }
            if (timeGameStarted == -1f)
            {
                timeGameStarted = Time.time;
            }
        }
    }

    /// <summary>
    /// Waits one real second, sets timeScale to 1, then lowers it by 2 per real second down to 0.1
    /// (reached after 0.45 s). It plays the card revive sequence and then raises timeScale back the
    /// same way.
    /// </summary>
    private IEnumerator PlayHeadstartSequence(Card c)
    {
        float t = 1f;
        while (t > 0f)
        {
            t -= Time.unscaledDeltaTime;
            yield return null;
        }
        Time.timeScale = 1f;
        t = 0.5f;
        while (t > 0f)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale - Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }
        yield return StartCoroutine(Panel_CardRevive.inst.PlayReviveSequence(c, this));
        t = 0.5f;
        while (t > 0f)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale + Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }
    }

    private void CacheDataForStart()
    {
        // The saved total seeds the level progress, the running total and the starting snapshot.
        startDepthTotalAll = (currentDepthTotal = (currentDepthTotalAll = GM.inst.currentSaveData.currentDepthTotal));
        level = GM.inst.currentSaveData.level;
        // Level cost grows 25% per level: 100 × 1.25^3 = 195.3 rounds to 195 at level 3, and level
        // 0 costs 100. It is written both here and to LM.inst.levelCost.
        levelCost = LM.inst.levelCost = Mathf.RoundToInt(baseLevelCost * Mathf.Pow(1.25f, level));
        beatBestDepth = false;
        levelled = false;
    }

    public override void Move(DiggerMoveDirection direction)
    {
        cachedDirection = DiggerMoveDirection.None;
        last = Time.time;
        base.Move(direction);
    }

    /// <summary>
    /// digSpeed is the wait between digs, so the multiplier shortens it: 0.2 with a multiplier of
    /// 0.25 gives 0.15. The clamp keeps it between 0 and its old value, so a negative multiplier
    /// cannot slow digging. Shields are copied so that spending one does not change the card info's
    /// dictionary.
    /// </summary>
    public void SetupCardBonuses(CardBonusInfo info)
    {
        digSpeed = Mathf.Clamp(digSpeed * (1f - info.drillSpeedMultiplier), 0f, digSpeed);
        genericShields = info.genericShields;
        shields = new Dictionary<KillReason, int>(info.shields);
        if (info.headstartDepth != -1)
        {
            headstart = true;
            headstartDepth = info.headstartDepth;
        }
        // Sets levelCost; until this runs it is 0, and UpdateDepth's level-up check would then
        // pass on every new metre.
        CacheDataForStart();
    }

    protected override void ProcessDigging()
    {
        // Digs at most once per digSpeed of unscaled time, and only while pressed against
        // something solid.
        if (IsCollidingWithSomethingSolid && GameTime.unscaledTime > nextDig)
        {
            nextDig = GameTime.unscaledTime + digSpeed;
            if (currentTile != null)
            {
                // OnDig runs before the tile's Dig so card callbacks are registered before the
                // tile reacts.
                OnDig(currentTile);
                currentTile.Dig(this);
            }
        }
    }

    protected override void OnDig(Tile t)
    {
        base.OnDig(t);
        if (CardM.inst.currentCardBonusInfo != null)
        {
            if (CardM.inst.currentCardBonusInfo.drillSpeedMultiplier != 0f)
            {
                RegisterCardCallback(CardCallbackType.DrillTile);
            }
            // Lava drilling is registered only when the card allows it and the tile is of type
            // DestructibleKill.
            if (CardM.inst.currentCardBonusInfo.canDigThroughLava && t.tileType == TileType.DestructibleKill)
            {
                RegisterCardCallback(CardCallbackType.DrillLava);
            }
        }
    }

    public void RegisterCardCallback(CardCallbackType t)
    {
        if (CardM.inst.currentCardBonusInfo != null)
        {
            CardM.inst.currentCardBonusInfo.RegisterCardCallback(t);
        }
    }

    public void PlaceholderCardCallback()
    {
    }

    private void UpdateDepth()
    {
        // Only whole-metre changes in the best depth count; fractional moves and moving back up do
        // nothing.
        int previousBestDepth = (int)bestDepth;
        // Depth is the rounded distance below the depth calculation point. bestDepth only grows
        // and never goes below 0.
        curDepth = Mathf.Round(LM.inst.DepthCalculationPoint.y - _transform.position.y);
        bestDepth = Mathf.Clamp(Mathf.Max(bestDepth, curDepth), 0f, float.MaxValue);
        if (previousBestDepth != (int)bestDepth)
        {
            // Both totals grow by the size of the jump: a best of 14 rising to 16 adds 2.
            currentDepthTotal += (int)bestDepth - previousBestDepth;
            currentDepthTotalAll += (int)bestDepth - previousBestDepth;
            // One escalation step per 15 m, rounded: 22 m gives round(1.47) = 1, 23 m gives 2.
            // Music is told only when the step changes and is above 0.
            int escalation = Mathf.RoundToInt(bestDepth / 15f);
            if (escalation != lastEscalation && escalation > 0)
            {
                lastEscalation = escalation;
                MusicM.inst.SetEscalation(escalation, false);
            }
            // The per-metre gems and the single unit of depth bet progress below are granted once
            // for each call that raises the best depth, whatever the size of the jump.
            if (CardM.inst.currentCardBonusInfo.gemsPerMetre != 0)
            {
                AwardCash(CardM.inst.currentCardBonusInfo.gemsPerMetre, null, this, KillReason.None);
            }
            UpdateBet(1, 0);
            // The practice prompt fires only when the best depth is exactly 75.
            if (LM.inst.practiceMode && bestDepth == 75f)
            {
                Panel_PracticePrompt.inst.DisplayPrompt("PRACTICE_END", PracticeExitState.End, new System.Action<bool>(this.PracticeModePromptCallback));
            }
            // The remainder carries over: with a cost of 100 and a total of 103, 3 is kept, the
            // level rises and the new cost is 125. At most one level is gained per call.
            if (currentDepthTotal >= levelCost)
            {
                currentDepthTotal = currentDepthTotal - levelCost;
                UpdatePlayerLevel();
                levelled = true;
                Debug.LogWarning($"PLayer is now level {level}");
                LM.inst.nextLevelDisplay.Trigger(); // Animate nextLevel UI and such
                // Puts the next-level marker one new levelCost below the current best depth,
                // measured from the depth calculation point: point 0, best 100 and cost 125 give y
                // = -225.
                int nextLevelY = (int)LM.inst.DepthCalculationPoint.y - (int)bestDepth - levelCost;
                LM.inst.SetNextLevelMarker(nextLevelY, level + 1);
                SM.inst.PlaySFX(SFXType.PLAYER_LEVELUP, default(Vector3));
            }
            InGameHUD.inst.UpdateDepth((int)bestDepth);
            // Fires only while the best-depth marker is still shown; hiding it makes this happen
            // once per run.
            if (bestDepth >= GM.inst.currentSaveData.BestDepth && InGameHUD.inst.bestDepthMarker.gameObject.activeInHierarchy)
            {
                LM.inst.bestDepthDisplay.Trigger(); // Animate bestDepth UI and such
                InGameHUD.inst.bestDepthMarker.Toggle(false);
                beatBestDepth = true;
                somethingCoolHappened = true;
                SM.inst.PlaySFX(SFXType.PLAYER_BEATBESTDEPTH, default(Vector3));
            }
        }
    }

    /// <summary>
    /// The cost is recomputed from the new level with the same formula as CacheDataForStart.
    /// </summary>
    public void UpdatePlayerLevel()
    {
        level++;
        levelCost = LM.inst.levelCost = Mathf.RoundToInt(baseLevelCost * Mathf.Pow(1.25f, level));
        InGameHUD.inst.UpdateLevel();
    }

    /// <summary>
    /// Key and gamepad directions act on release. Only one is taken per frame, with Up checked
    /// first, then Down, Left and Right. autoMove is not changed here.
    /// </summary>
    private void ProcessInput()
    {
        DiggerMoveDirection diggerMoveDirection = DiggerMoveDirection.None;
        currentStickInput = input.Move.Vector;
        if (input.Move.Up.WasReleased)
        {
            diggerMoveDirection = DiggerMoveDirection.Up;
        }
        else
        {
            if (input.Move.Down.WasReleased)
            {
                diggerMoveDirection = DiggerMoveDirection.Down;
            }
            else
            {
                if (input.Move.Left.WasReleased)
                {
                    diggerMoveDirection = DiggerMoveDirection.Left;
                }
                else
                {
                    if (input.Move.Right.WasReleased)
                    {
                        diggerMoveDirection = DiggerMoveDirection.Right;
                    }
                }
            }
        }
        if (diggerMoveDirection != DiggerMoveDirection.None)
        {
            Move(diggerMoveDirection);
        }
    }

    private void ProcessTouch()
    {
        if (Time.unscaledTime < unscaledBlockMoveUntil)
        {
            return;
        }

        // A swipe has to travel 0.2 inch: about 65 px at 326 dpi. When the dpi is unknown (0), 5%
        // of the screen width is used instead, for example 54 px at 1080 wide.
        float swipeThreshold;
        if (Screen.dpi == 0f)
        {
            swipeThreshold = Screen.width * 0.05f;
        }
        else
        {
            swipeThreshold = Screen.dpi * 0.2f;
        }

        // Unity then reports the first touch as mouse button 0, so one path handles both mouse and
        // touch.
        Input.simulateMouseWithTouches = true;
        bool mouseDown = Input.GetMouseButton(0);
        DiggerMoveDirection overrideDirection = DiggerMoveDirection.None;
        if (!joystickActive && mouseDown)
        {
            unscaledTouchStartTime = Time.unscaledTime;
            joystickActive = true;
            joystickStartPos = Input.mousePosition;
            // A new press while auto-moving, with taps allowed, stops the player. If it is
            // drilling, the current tile and movement are dropped. stoppedThisTap stops the
            // release of this same press from restarting auto-move.
            if (autoMove && CanTap())
            {
                cachedDirection = DiggerMoveDirection.None;
                autoMove = false;
                if (IsCollidingWithSomethingSolid)
                {
                    currentTile = null;
                    currentDigTile = null;
                    moving = false;
                }
                stoppedThisTap = true;
            }
        }
        else
        {
            if (joystickActive && !mouseDown)
            {
                joystickActive = false;
                // On release the drag vector is still from the last held frame, because it is only
                // refreshed while joystickActive is true.
                if (currentJoystickDiff.magnitude > swipeThreshold && !hasMovedThisTouch)
                {
                    if (CanSwipe())
                    {
                        // The direction comes from the dominant axis. Checks run in the order +y,
                        // -y, +x, -x, so a tie goes to vertical: (30, -30) gives Down.
                        float largestComponent = Mathf.Max(new float[]
                                {
                                    currentJoystickDiff.x,
                                    -currentJoystickDiff.x,
                                    currentJoystickDiff.y,
                                    -currentJoystickDiff.y
                                });
                        if (largestComponent == currentJoystickDiff.y)
                        {
                            overrideDirection = DiggerMoveDirection.Up;
                        }
                        else
                        {
                            if (largestComponent == -currentJoystickDiff.y)
                            {
                                overrideDirection = DiggerMoveDirection.Down;
                            }
                            else
                            {
                                if (largestComponent == currentJoystickDiff.x)
                                {
                                    overrideDirection = DiggerMoveDirection.Right;
                                }
                                else
                                {
                                    if (largestComponent == -currentJoystickDiff.x)
                                    {
                                        overrideDirection = DiggerMoveDirection.Left;
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A short release is a tap. It resumes auto-movement in the facing direction,
                    // unless this press was the one that stopped the player.
                    if (CanTap())
                    {
                        if (!stoppedThisTap)
                        {
                            autoMove = true;
                            Move(currentMoveDirection);
                        }
                        stoppedThisTap = false;
                    }
                }
                hasTurnedThisTouch = false;
                hasMovedThisTouch = false;
            }
        }
        if (joystickActive)
        {
            currentJoystickPosition = Input.mousePosition;
            currentJoystickDiff = currentJoystickPosition - joystickStartPos;
        }
        // A forced release ignores all further touch handling until the finger lifts.
        if (joystickActive && forceTouchRelease)
        {
            return;
        }
        if (!joystickActive && forceTouchRelease)
        {
            forceTouchRelease = false;
        }
        // Once a held drag passes the threshold, the player only turns to face it, every frame.
        // The actual move waits for the release. Holding the right mouse button stops these turns.
        if (joystickActive && currentJoystickDiff.magnitude > swipeThreshold && !hasMovedThisTouch)
        {
            if (CanSwipe() && !Input.GetMouseButton(1))
            {
                DiggerMoveDirection diggerMoveDirection = DiggerMoveDirection.None;
                float largestComponent = Mathf.Max(new float[]
                {
                    currentJoystickDiff.x,
                    -currentJoystickDiff.x,
                    currentJoystickDiff.y,
                    -currentJoystickDiff.y
                });
                if (largestComponent == currentJoystickDiff.y)
                {
                    diggerMoveDirection = DiggerMoveDirection.Up;
                }
                else
                {
                    if (largestComponent == -currentJoystickDiff.y)
                    {
                        diggerMoveDirection = DiggerMoveDirection.Down;
                    }
                    else
                    {
                        if (largestComponent == currentJoystickDiff.x)
                        {
                            diggerMoveDirection = DiggerMoveDirection.Right;
                        }
                        else
                        {
                            if (largestComponent == -currentJoystickDiff.x)
                            {
                                diggerMoveDirection = DiggerMoveDirection.Left;
                            }
                        }
                    }
                }
                if (requiredMoveDirection != DiggerMoveDirection.None && requiredMoveDirection != diggerMoveDirection)
                {
                    diggerMoveDirection = DiggerMoveDirection.None;
                }
                if (diggerMoveDirection != DiggerMoveDirection.None)
                {
                    ChangeDirection(diggerMoveDirection);
                    hasTurnedThisTouch = true;
                    // Turning during a move cancels the move and refreshes collisions for the new
                    // facing.
                    if (moving)
                    {
                        moving = false;
                        UpdateCollisions();
                    }
                }
            }
        }
        // Keeps the latest drag vector, which stays in place after release until the next press.
        currentTouchInput = currentJoystickDiff;
        if (overrideDirection != DiggerMoveDirection.None)
        {
            // In swipe-only tutorials, a released swipe that does not match requiredMoveDirection
            // is discarded. A matching swipe under SwipeThenTap moves the tutorial on to TapOnly.
            if (currentInputRestriction == InputRestriction.SwipeOnly || currentInputRestriction == InputRestriction.SwipeThenTap)
            {
                if (overrideDirection != requiredMoveDirection)
                {
                    return;
                }

                
                if (currentInputRestriction == InputRestriction.SwipeThenTap)
                {
                    currentInputRestriction = InputRestriction.TapOnly;
                }
            }

            
            autoMove = true;
            Move(overrideDirection);
        }
    }

    /// <summary>
    /// Only a real change of direction resets the auto-move speed-up, so repeating the same
    /// direction keeps its pace.
    /// </summary>
    public override void ChangeDirection(DiggerMoveDirection newDirection)
    {
        if (newDirection != currentMoveDirection)
        {
            delayBetweenAutoMoves = (autoDelay = delayMax);
        }
        base.ChangeDirection(newDirection);
    }

    private bool CanTap()
    {
        if (currentInputRestriction == InputRestriction.SwipeOnly || currentInputRestriction == InputRestriction.SwipeThenTap || currentInputRestriction == InputRestriction.TwoFingerTap)
        {
            return false;
        }
        return true;
    }

    private bool CanSwipe()
    {
        if (currentInputRestriction == InputRestriction.TapOnly || currentInputRestriction == InputRestriction.TwoFingerTap)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Kill is ignored in god mode and during invincibility. During a headstart a known killer is
    /// killed instead, and a kill with no killer has no effect. In the tutorial, enemy contact and
    /// explosions are survived through SaveLifeTutorial, and any other reason is ignored. Otherwise
    /// timeScale is reset before the base death runs.
    /// </summary>
    public override void Kill(Digger by, Tile tile, KillReason reason)
    {
        if (godMode || Time.time < invincibleUntil)
        {
            return;
        }
        if (headstart)
        {
            if (by != null)
            {
                by.Kill(null, null, KillReason.Digger);
                return;
            }
        }
        else
        {
            if (LM.inst.tutorialActive)
            {
                if (reason == KillReason.Digger && by != null)
                {
                    Debug.LogWarning("Player ran into an enemy during the tutorial, they can't die here!");
                    StartCoroutine(SaveLifeTutorial(KillReason.Digger));
                }
                if (reason == KillReason.Explosion)
                {
                    Debug.LogWarning("Player was blown up during the tutorial, they can't die here!");
                    StartCoroutine(SaveLifeTutorial(KillReason.Explosion));
                }
                return;
            }
            Time.timeScale = 1f;
            base.Kill(by, tile, reason);
        }
    }

    /// <summary>
    /// Plays the death pop, then moves the player back and revives it. The spot defaults to 3 units
    /// up; enemy contact sets y to -20; the last trigger hit replaces the whole spot; an explosion
    /// then sets x to -1.
    /// </summary>
    private IEnumerator SaveLifeTutorial(KillReason reason)
    {
        isDead = true;
        animator.gameObject.SetActive(false);
        yield return StartCoroutine(PopDeathRenderer());
        this.SpawnParticleEffect();
        yield return null;
        Panel_TutorialInGame.inst.blackFrame.alphaTo(0.3f, 1f);
        yield return new WaitForSeconds(0.4f);
        Vector3 moveSpot = _transform.position + Vector3.up * 3f;
        if (reason == KillReason.Digger)
        {
            moveSpot.y = -20f;
        }
        if (this.lastTriggerHit != null)
        {
            moveSpot = this.lastTriggerHit.transform.position;
        }
        if (reason == KillReason.Explosion)
        {
            moveSpot.x = -1f;
            // Ticking bombs are stopped once, then again every frame until no explosion is in
            // progress, so none starts late. Destroyed tiles are then restored and the tutorial
            // cash is wiped.
            for (int i = 0; i < Tile_Explode.explodingTiles.Count; i++)
            {
                if (Tile_Explode.explodingTiles[i].IsTickingDown)
                {
                    Tile_Explode.explodingTiles[i].StopExploding();
                }
            }
            while (LM.inst.explosionsInProgress > 0)
            {
                for (int i = 0; i < Tile_Explode.explodingTiles.Count; i++)
                {
                    if (Tile_Explode.explodingTiles[i].IsTickingDown)
                    {
                        Tile_Explode.explodingTiles[i].StopExploding();
                    }
                }
                yield return null;
            }
            LM.inst.RestoreTilesDestroyedDuringTutorial();
            yield return new WaitForSeconds(0.6f);
            cashEarned = 0;
            cashQueue.Clear();
            InGameHUD.inst.UpdateCash(cashEarned);
        }
        if (GM.inst.currentSaveData.ShareMode == ShareMode.Gif)
        {
            LM.inst.recorder.ResumeRecording();
        }
        autoMove = false;
        // moveTarget is set to the new spot so the base movement does not pull the player back to
        // where it died.
        moveTarget = moveSpot;
        _transform.position = moveSpot;
        Panel_TutorialInGame.inst.blackFrame.alphaTo(0.4f, 0f);
        moveTarget = _transform.position;
        animator.gameObject.SetActive(true);
        isDead = false;
    }

    /// <summary>
    /// Adds depth or drilled-block progress to each bet milestone that matches its type. When a
    /// milestone reaches its required amount, that amount is subtracted (required 50, progress 49 +
    /// 1 gives 0), its reward is added, and the card is queued to flash. All rewards are paid in
    /// one AwardCash call with no tile.
    /// </summary>
    public void UpdateBet(int depth, int drilledBlocks)
    {
        if (CardM.inst.currentCardBonusInfo.betMilestones.Count == 0)
        {
            return;
        }
        int num = 0;
        for (int i = 0; i < CardM.inst.currentCardBonusInfo.betMilestones.Count; i++)
        {
            activeBet = CardM.inst.currentCardBonusInfo.betMilestones[i];
            if (activeBet.card.BetType == CardBetType.Depth)
            {
                activeBet.progress += depth;
            }
            if (activeBet.card.BetType == CardBetType.Drilling)
            {
                activeBet.progress += drilledBlocks;
            }
            if (activeBet.progress >= activeBet.card.RequiredAmount)
            {
                activeBet.progress -= activeBet.card.RequiredAmount;
                num += activeBet.card.betReward;
                CardM.inst.currentCardBonusInfo.flashCards.Add(activeBet.card);
            }
        }
        if (num > 0)
        {
            this.AwardCash(num, null, this, KillReason.Digger);
        }
    }

    /// <summary>
    /// Runs after a shield is spent: one real second of pause, timeScale lowered toward 0.1, the
    /// card revive sequence, then a radius-3 blast that does not belong to the player and kills
    /// every giant bad guy, then timeScale brought back up.
    /// </summary>
    private IEnumerator ProcessShieldRevive(Card c)
    {
        this.isDead = true;
        this.animatorTransform.gameObject.SetActive(false);

        // wait a sec
        float t = 1f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            yield return null;
        }

        Time.timeScale = 1f;
        t = 0.5f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale - Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }

        yield return StartCoroutine( Panel_CardRevive.inst.PlayReviveSequence(c, this) );

        LM.inst.TriggerExplosion(new ExplosionInfo(_transform.position, 3f, null, null, false, true, SFXType.ENEMY_EXPLODER_EXPLODE, true));

        for (int i = 0; i < Digger_BadGuy.badGuys.Count; i++)
        {
            if (Digger_BadGuy.badGuys[i] != null && Digger_BadGuy.badGuys[i].IsGiant)
            {
                Digger_BadGuy.badGuys[i].Kill(null, null, KillReason.Volume);
            }
        }

        t = 0.5f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale + Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }

        // A move cut short by death snaps to whichever end, start or target, is nearer, so the
        // player never revives between tiles.
        if (moving)
        {
            if (Vector3.Distance(_transform.position, moveStartPoint) < Vector3.Distance(_transform.position, moveTarget))
            {
                _transform.position = moveStartPoint;
            }
            else
            {
                _transform.position = moveTarget;
            }
            moving = false;
        }

        this.isDead = false;
        // -1 makes the next CrossfadeAnimation replay the state after the animator object is
        // switched back on.
        currentAnim = -1;
        this.animatorTransform.gameObject.SetActive(true);
        if (GM.inst.currentSaveData.ShareMode == ShareMode.Gif)
        {
            LM.inst.recorder.ResumeRecording();
        }

        // A kill volume within 15 units is pushed to 15 above the player, but never above the top
        // of the first spawned chunk. With the player at -100 and the volume at -90, the volume
        // moves to -85.
        if (Mathf.Abs(LM.inst.killVolume._transform.position.y - _transform.position.y) < 15)
        {
            LM.inst.killVolume._transform.position = new Vector3(LM.inst.killVolume._transform.position.x, Mathf.Clamp(_transform.position.y + 15, float.MinValue, LM.inst.spawnedChunks[0].GetTopOfChunk().y), LM.inst.killVolume._transform.position.z);
        }
    }

    /// <summary>
    /// The blast is sized by the card and owned by the player. The flag is cleared, so this applies
    /// once per run. The player stays dead, and ProcessDeath is called again to try the remaining
    /// effects.
    /// </summary>
    private IEnumerator ProcessExplosionOnDeath(Card c)
    {
        this.isDead = true;
        this.animatorTransform.gameObject.SetActive(false);

        // wait a sec
        float t = 1f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            yield return null;
        }

        Time.timeScale = 1f;
        t = 0.5f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale - Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }

        yield return StartCoroutine(Panel_CardRevive.inst.PlayReviveSequence(c, this));

        LM.inst.TriggerExplosion(new ExplosionInfo(_transform.position, CardM.inst.currentCardBonusInfo.explosionSize, this, null, false, false, SFXType.ENEMY_EXPLODER_EXPLODE, true));
        CardM.inst.currentCardBonusInfo.explosionOnDeath = false;

        t = 0.5f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale + Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }

        // the player is still dead, check whether other cards apply
        this.ProcessDeath(cachedDeathBy, cachedDeathTile, cachedDeathReason);
    }

    /// <summary>
    /// Pays the bonus for this death reason, then removes it, so the ProcessDeath call at the end
    /// cannot choose this branch again and loop.
    /// </summary>
    private IEnumerator ProcessAwardOnDeath(Card c, KillReason reason)
    {
        this.isDead = true;
        this.animatorTransform.gameObject.SetActive(false);

        // wait a sec
        float t = 1f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            yield return null;
        }

        Time.timeScale = 1f;
        t = 0.5f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale - Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }

        yield return StartCoroutine(Panel_CardRevive.inst.PlayReviveSequence(c, this));

        AwardCash(CardM.inst.currentCardBonusInfo.deathBonuses[reason], null, this, reason);

        // a once off bonus
        CardM.inst.currentCardBonusInfo.deathBonuses.Remove(reason);

        t = 0.5f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale + Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }

        // the player is still dead, check whether other cards apply
        this.ProcessDeath(cachedDeathBy, cachedDeathTile, cachedDeathReason);
    }

    /// <summary>
    /// Same timing as the other card coroutines; it pays the card's bet reward and then calls
    /// ProcessDeath again.
    /// </summary>
    private IEnumerator ProcessBetReward(Card c)
    {
        this.isDead = true;
        this.animatorTransform.gameObject.SetActive(false);

        // wait a sec
        float t = 1f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            yield return null;
        }

        Time.timeScale = 1f;
        t = 0.5f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale - Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }

        yield return StartCoroutine(Panel_CardRevive.inst.PlayReviveSequence(c, this));

        AwardCash(c.BetAccessor.betReward, null, this, KillReason.Digger);

        t = 0.5f;
        while (t > 0)
        {
            t -= Time.unscaledDeltaTime;
            Time.timeScale = Mathf.Clamp(Time.timeScale + Time.unscaledDeltaTime * 2f, 0.1f, 1f);
            yield return null;
        }

        // the player is still dead, check whether other cards apply
        this.ProcessDeath(cachedDeathBy, cachedDeathTile, cachedDeathReason);
    }

    /// <summary>
    /// Practice revive waits one frame, with no slowdown and no revive sequence. It clears the
    /// blast area, clears drill particles and touch state, and turns off auto-move so the player
    /// comes back standing still.
    /// </summary>
    private IEnumerator ProcessPracticeModeRevive()
    {
        yield return null;
        isDead = true;
        this.animatorTransform.gameObject.SetActive(false);

        LM.inst.TriggerExplosion(new ExplosionInfo(_transform.position, 3f, null, null, false, true, SFXType.ENEMY_EXPLODER_EXPLODE, true));

        for (int i = 0; i < Digger_BadGuy.badGuys.Count; i++)
        {
            if (Digger_BadGuy.badGuys[i] != null && Digger_BadGuy.badGuys[i].IsGiant)
            {
                Digger_BadGuy.badGuys[i].Kill(null, null, KillReason.Volume);
            }
        }

        if (moving)
        {
            if (Vector3.Distance(_transform.position, moveStartPoint) < Vector3.Distance(_transform.position, moveTarget))
            {
                _transform.position = moveStartPoint;
            }
            else
            {
                _transform.position = moveTarget;
            }
            moving = false;
        }
        this.drillParticles.Clear();
        this.autoMove = false;
        this.isDead = false;
        hasMovedThisTouch = false;
        stoppedThisTap = false;
        this.currentAnim = -1;
        this.animatorTransform.gameObject.SetActive(true);
        if (GM.inst.currentSaveData.ShareMode == ShareMode.Gif)
        {
            LM.inst.recorder.ResumeRecording();
        }

        if (Mathf.Abs(LM.inst.killVolume._transform.position.y - _transform.position.y) < 15)
        {
            LM.inst.killVolume._transform.position = new Vector3(LM.inst.killVolume._transform.position.x, Mathf.Clamp(_transform.position.y + 15, float.MinValue, LM.inst.spawnedChunks[0].GetTopOfChunk().y), LM.inst.killVolume._transform.position.z);
        }
    }

    protected override IEnumerator DeathSequence_Digger(Digger by, Tile tile, KillReason reason)
    {
        // WaitForSeconds uses scaled time, so a lowered timeScale makes this pause longer.
        yield return new WaitForSeconds(0.15f);

        this.animatorTransform.gameObject.SetActive(false);
        yield return StartCoroutine(PopDeathRenderer());

        this.SpawnParticleEffect();

        this.ProcessDeath(by, tile, reason);
    }

    protected override IEnumerator DeathSequence_Explosion(Digger by, Tile tile, KillReason reason)
    {
        yield return new WaitForSeconds(0.05f);

        this.animatorTransform.gameObject.SetActive(false);
        yield return StartCoroutine(PopDeathRenderer());

        this.SpawnParticleEffect();
        this.ProcessDeath(by, tile, reason);
    }

    protected override IEnumerator DeathSequence_Laser(Digger by, Tile tile, KillReason reason)
    {
        // Slides the player onto its move target during the 0.15 s pause before the death pop.
        this._transform.positionTo(0.15f, this.moveTarget, false);
        yield return new WaitForSeconds(0.15f);

        this.animatorTransform.gameObject.SetActive(false);

        if (tile != null && tile.killEffect != null)
        {
            LM.inst.InstantiatePooledObject(tile.killEffect, _transform.position, tile.killEffect.transform.rotation);
        }

        yield return StartCoroutine(PopDeathRenderer());

        this.SpawnParticleEffect();
        this.ProcessDeath(by, tile, reason);
    }

    private void SpawnParticleEffect()
    {
        // deathEffectColors needs at least three entries. The pooled object may not be a
        // ParticleKill_Player, in which case no colours are applied.
        ParticleKill_Player p = LM.inst.InstantiatePooledObject(playerDeathEffect, deathTransform.position, deathTransform.transform.rotation) as ParticleKill_Player;
        if (p != null)
        {
            p.ApplyColours(deathEffectColors[0], deathEffectColors[1], deathEffectColors[2]);
        }
    }

    protected override IEnumerator FallbackDeathSequence(Digger by, Tile tile, KillReason reason)
    {
        this.animatorTransform.gameObject.SetActive(false);
        yield return StartCoroutine(PopDeathRenderer());
        this.SpawnParticleEffect();
        this.ProcessDeath(by, tile, reason);
    }

    /// <summary>
    /// Inflates a copy of the player on the death renderer for totalPopTime scaled seconds. It
    /// drifts 5 units/s along world -forward, spins -15°/s on z, and takes the curve value as both
    /// blend-shape weight and scale (1 + amount × 0.01). With the linear default and 1 s, at 0.5 s
    /// the weight is 0.5 and the scale 1.005. It then pops, and the GIF recording stops half a real
    /// second later.
    /// </summary>
    private IEnumerator PopDeathRenderer()
    {
        SM.inst.PlaySFX(SFXType.PLAYER_DEATH_INFLATE, _transform.position);
        if (deathRenderer != null && _renderer != null)
        {
            if (copyMaterialToDeathRenderer)
            {
                deathRenderer.sharedMaterial = _renderer.sharedMaterial;
            }
        }
        deathRenderer.gameObject.SetActive(true);
        float t = 0f;
        deathRenderer.SetBlendShapeWeight(0, t);

        deathTransform.localScale = Vector3.one;
        deathTransform.rotation = animatorTransform.rotation;
        deathTransform.position = animatorTransform.position;

        bool tookScreenshot = false;

        var scale = deathTransform.localScale;
        var angle = deathTransform.eulerAngles;


        while (t < totalPopTime)
        {
            float amount = popCurve.Evaluate(t / totalPopTime);
            deathTransform.Translate(-Vector3.forward * Time.deltaTime * 5f, Space.World);
            scale.x = scale.y = scale.z = 1f + amount * 0.01f;
            deathTransform.localScale = scale;
            angle.z -= Time.deltaTime * 15f;
            deathTransform.eulerAngles = angle;

            t += Time.deltaTime;
            deathRenderer.SetBlendShapeWeight(0, amount);
            yield return null;
        }


        if (!tookScreenshot && GM.inst.currentSaveData.ShareMode == ShareMode.Screenshot)
        {
            tookScreenshot = true;
            LM.inst.recorder.TakeScreenshot();
            yield return null;
        }

        deathRenderer.gameObject.SetActive(false);
        SM.inst.PlaySFX(SFXType.PLAYER_DEATH_POP, _transform.position);
        if (GM.inst.currentSaveData.ShareMode == ShareMode.Gif)
        {
            StartCoroutine(WaitAndStopGif());
        }
    }

    private IEnumerator WaitAndStopGif()
    {
        yield return new WaitForSecondsRealtime(0.5f);
        LM.inst.recorder.StopRecorder();
    }

    /// <summary>
    /// Handles deaths in priority order: a shield for this reason, a generic shield, a death bonus
    /// for the reason, explosion on death, the practice prompt, player bombs still ticking,
    /// explosions in progress, and otherwise game over. Each branch except the last starts a
    /// coroutine that later revives the player or calls this again with the cached arguments.
    /// </summary>
    protected override void ProcessDeath(Digger by, Tile tile, KillReason reason)
    {
        base.ProcessDeath(by, tile, reason);
        SM.inst.PlayDrill(0f);
        if (this.drillParticles != null)
        {
            drillParticles.Clear(true);
        }
        cachedDeathBy = by;
        cachedDeathTile = tile;
        cachedDeathReason = reason;
        isDead = true;

        Debug.LogWarning($"Player {0} was killed by BadGuy:{(by != null ? by.gameObject.name : "NULL")} Tile:{(tile != null ? tile.gameObject.name : "NULL")}, Reason: {reason}");

        if (shields.ContainsKey(reason) && shields[reason] > 0)
        {
            // Unity cannot start a coroutine on an inactive GameObject, so the object is turned
            // back on before each coroutine starts.
            this.gameObject.SetActive(true);
            shields[reason]--;
            Card c = null;
            // Picks the first loadout card whose shield type matches this reason, so the revive
            // sequence shows it.
            for (int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
            {
                c = GM.inst.currentSaveData.GetLoadoutCard(i);

                if (c != null && c.ShieldAccessor != null && c.ShieldAccessor.shieldType == reason)
                {
                    break;
                }
            }
            StartCoroutine(ProcessShieldRevive(c));

            return;
        }
        if (genericShields > 0)
        {
            this.gameObject.SetActive(true);
            genericShields--;

            Card c = null;
            for (int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
            {
                c = GM.inst.currentSaveData.GetLoadoutCard(i);

                if (c != null && c.GenericShieldAccessor != null)
                {
                    break;
                }
            }
            StartCoroutine(ProcessShieldRevive(c));
            return;
        }
        if (CardM.inst.currentCardBonusInfo.deathBonuses.ContainsKey(reason))
        {
            Card c = null;
            for (int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
            {
                c = GM.inst.currentSaveData.GetLoadoutCard(i);

                if (c != null && c.TargetDeathAccessor != null && c.TargetDeathAccessor.killReason == reason)
                {
                    break;
                }
            }

            this.gameObject.SetActive(true);
            StartCoroutine(ProcessAwardOnDeath(c, reason));
            return;
        }
        if (CardM.inst.currentCardBonusInfo.explosionOnDeath)
        {

            Card c = null;
            for (int i = 0; i < GM.inst.currentSaveData.currentLoadout.Count; i++)
            {
                c = GM.inst.currentSaveData.GetLoadoutCard(i);

                if (c != null && c.ExplosionOnDeathAccessor != null)
                {
                    break;
                }
            }


            this.gameObject.SetActive(true);
            StartCoroutine(ProcessExplosionOnDeath(c));
            return;
        }

        // In practice mode, a death is held until the player answers the prompt. The answer comes
        // back through PracticeModePromptCallback.
        if (LM.inst.practiceMode && !finishedPracticeMode)
        {
            StartCoroutine(WaitAndShowPracticePrompt());
            return;
        }

        Tile explodingTile;
        if (Tile_Explode.IsATileExplodingByPlayer(out explodingTile))
        {
            this.gameObject.SetActive(true);
            StartCoroutine(WaitForBombs());
        }
        else
        {
            if (LM.inst.explosionsInProgress > 0)
            {
                this.gameObject.SetActive(true);
                StartCoroutine(WaitForExplosions());
            }
            else
            {
                // Queued cash is added all at once, so the final total includes gems still in
                // flight: a queue of 5, 10 and 20 adds 35.
                if (cashQueue.Count > 0)
                {
                    for (int i = 0; i < cashQueue.Count; i++)
                    {
                        cashEarned += cashQueue[i];
                    }
                    InGameHUD.inst.UpdateCash(cashEarned);
                    cashQueue.Clear();
                }
                InGameHUD.inst.ShowBest(false);
                isDead = true;
                LM.inst.SwitchState(LevelState.GameOver);
            }
        }
    }

    /// <summary>
    /// Confirming ends practice. If the player is dead, the death chain resumes and this time skips
    /// the practice branch; if alive, as after the 75 m prompt, the player is killed with
    /// KillReason.None. Declining revives a dead player and does nothing for a living one.
    /// </summary>
    public void PracticeModePromptCallback(bool confirm)
    {
        if (confirm)
        {
            finishedPracticeMode = true;
            if (IsDead)
            {
                ProcessDeath(cachedDeathBy, cachedDeathTile, cachedDeathReason);
            }
            else
            {
                Kill(null, null, KillReason.None);
            }
        }
        else
        {
            if (IsDead)
            {
                StartCoroutine(ProcessPracticeModeRevive());
            }
        }
    }

    private IEnumerator WaitAndShowPracticePrompt()
    {
        // One second of scaled time before the practice death prompt.
        float t = 1f;
        while (t > 0f)
        {
            t -= Time.deltaTime;
            yield return null;
        }

        Panel_PracticePrompt.inst.DisplayPrompt("PRACTICE_DEATH", PracticeExitState.Death, new System.Action<bool>(this.PracticeModePromptCallback));
    }

    /// <summary>
    /// Shows the waiting text until every queued cash entry is credited, then calls ProcessDeath
    /// again.
    /// </summary>
    private IEnumerator WaitForCash()
    {
        InGameHUD.inst.gemWaitingText.alphaTo(0.5f, 1f);
        while (cashQueue.Count > 0)
        {
            yield return null;
        }

        InGameHUD.inst.gemWaitingText.alphaTo(0.5f, 0f);
        ProcessDeath(cachedDeathBy, cachedDeathTile, cachedDeathReason);
    }

    private IEnumerator WaitForBombs()
    {
        Tile tile = null;
        // Waits for an active GIF recording to end, then keeps the camera on each player bomb
        // until none is left, then calls ProcessDeath again.
        while (LM.inst.recorder.recording && GM.inst.currentSaveData.ShareMode == ShareMode.Gif)
        {
            yield return null;
        }

        while (Tile_Explode.IsATileExplodingByPlayer(out tile))
        {
            CM.inst.target = tile._transform;
            yield return null;
        }

        // the player is still dead, check whether other cards apply
        ProcessDeath(cachedDeathBy, cachedDeathTile, cachedDeathReason);
    }

    private IEnumerator WaitForExplosions()
    {
        while (LM.inst.explosionsInProgress > 0)
        {
            yield return null;
        }
        ProcessDeath(cachedDeathBy, cachedDeathTile, cachedDeathReason);
    }

    /// <summary>
    /// Nothing is awarded during the first-play tutorial or without card info. Amounts are built up
    /// from the per-tile-type bonus, then the flat tile bonus, then the cash multiplier. Stats are
    /// recorded for drilled and exploded tiles.
    /// </summary>
    public void AwardCash(int amount, Tile t, Digger d, KillReason reason)
    {
        if (LM.inst.spawnedChunks[0].FirstPlayTutorialAccessor != null && LM.inst.tutorialActive)
        {
            return;
        }

        if (CardM.inst.currentCardBonusInfo == null)
        {
            return;
        }

        if (t != null)
        {
            if (CardM.inst.currentCardBonusInfo.perTileBonuses.ContainsKey(t.tileType))
            {
                amount += CardM.inst.currentCardBonusInfo.perTileBonuses[t.tileType];
                PlaceholderCardCallback();
            }
            switch (reason)
            {
                case KillReason.Digger:
                    {
                        tilesDrilled.Add((int)t.tileType, 1);
                        // Only drilling gem or tough tiles counts toward drilling bets.
                        if (t.tileType == TileType.Gem || t.tileType == TileType.DestructibleTough)
                        {
                            UpdateBet(0, 1);
                        }
                        break;
                    }

                case KillReason.Explosion:
                    {
                        tilesExploded.Add((int)t.tileType, 1);
                        break;
                    }
            }
        }

        if (t != null)
        {
            amount += CardM.inst.currentCardBonusInfo.tileBonus;
            if (CardM.inst.currentCardBonusInfo.tileBonus != 0)
            {
                RegisterCardCallback(CardCallbackType.ReceivedCashFromTile);
            }
        }

        // The enemy-kill callback counts only non-zero awards given for a digger that is a bad
        // guy.
        if (amount != 0 && d != null && d.BadGuy != null)
        {
            RegisterCardCallback(CardCallbackType.ReceiveCashFromKillingEnemy);
        }

        if (amount == 0)
        {
            return;
        }

        bool onScreen = true;
        if (t != null)
        {
            onScreen = CM.inst.CheckEffectPosition(t._transform.position);
        }
        else if (d != null)
        {
            onScreen = CM.inst.CheckEffectPosition(d._transform.position);
        }

        // The multiplier result is truncated: 7 × 1.5 = 10.5 becomes 10.
        amount = (int)(amount * CardM.inst.currentCardBonusInfo.cashMultiplier);
        // On-screen cash is queued behind the gem animation. Off-screen cash skips the queue and
        // is credited at once.
        if (onScreen)
        {
            cashQueue.Add(amount);
            // One gem per 5 cash, using whole-number division, kept between 1 and 100: 12 gives 2,
            // 3 gives 1 and 1000 gives 100.
            int gemCount = Mathf.Clamp(Mathf.RoundToInt(amount / 5), 1, 100);
            if (t != null)
            {
                Panel_TextPopup.inst.DeployPopup(t._transform.position, string.Format("+{0}", amount), Color.white, 1f, 0.5f, 30);
                for (int i = 0; i < gemCount; i++)
                {
                    float spread = UnityEngine.Random.Range(0.2f, 1f);
                    // Gems from an exploded tile fly from the explosion's source; other tile gems
                    // fly from the tile itself.
                    Panel_TextPopup.inst.DeployGem(t._transform.position + UnityEngine.Random.onUnitSphere * spread, (reason == KillReason.Explosion) ? t.explosionInfo.source : t._transform.position);
                }
                return;
            }
            // With no tile, the popup and gems come from the digger, in red instead of white.
            Panel_TextPopup.inst.DeployPopup(d._transform.position, string.Format("+{0}", amount), Color.red, 1f, 0.5f, 30);
            for (int j = 0; j < gemCount; j++)
            {
                float spread = UnityEngine.Random.Range(0.2f, 1f);
                Panel_TextPopup.inst.DeployGem(d._transform.position + UnityEngine.Random.onUnitSphere * spread, d._transform.position);
            }
            return;
        }

        cashEarned += amount;
        OnCashEarned();
    }

    public void OnBadGuyKilled(Digger_BadGuy badGuy)
    {
        enemiesKilled.Add((int)badGuy.badGuyType, 1);
    }

    /// <summary>
    /// Credits only the oldest queued amount, so each call moves one gem batch into the total.
    /// </summary>
    public void PopCashQueue()
    {
        if (cashQueue.Count > 0)
        {
            cashEarned += cashQueue[0];
            cashQueue.RemoveAt(0);
            OnCashEarned();
        }
    }

    private void OnCashEarned()
    {
        InGameHUD.inst.UpdateCash(cashEarned);
        
        // Marks the run once, the first time its cash passes the saved maximum.
        if (this.beatBestGems == false)
        {
            if (GM.inst.currentSaveData.cashStat.max < cashEarned)
            {
                this.beatBestGems = true;
                this.somethingCoolHappened = true;
            }
        }
    }

    protected override void UpdateAnimator()
    {
        bool running = moving;
        bool drilling = IsCollidingWithSomethingSolid;
        // Pushing against an InvincibleVisible tile counts as neither drilling nor running, so the
        // idle or ready pose is shown.
        if (drilling && currentTile != null && currentTile.tileType == TileType.InvincibleVisible)
        {
            drilling = false;
            running = false;
        }
        if (animator != null && animator.isActiveAndEnabled)
        {
            animatorTransform.position = _transform.position;
            animator.SetFloat(runAnimMultiplierKey, runAnimSpeedMulti);
            animator.SetFloat(digAnimMultiplierKey, digAnimSpeedMulti);
            animator.SetFloat(digAnimMultiplierKey, digAnimSpeedMulti);
            // Ready poses show while a touch is held or the move binding is pressed.
            var joystickReady = joystickActive || (input != null && input.Move.IsPressed);
            switch (currentMoveDirection)
            {
                case DiggerMoveDirection.Up:
                    if (drilling)
                    {
                        CrossfadeAnimation(anim_DigU, 0.1f);
                    }
                    else
                    {
                        // Running stays on for MoveToIdleDelay after a move ends, so repeated
                        // moves do not flicker to idle in between.
                        if (running || Time.time < lastMoveEnded + MoveToIdleDelay)
                        {
                            CrossfadeAnimation(anim_RunU, 0.1f);
                        }
                        else
                        {
                            if (joystickReady)
                            {
                                CrossfadeAnimation(anim_ReadyU, 0.05f);
                            }
                            else
                            {
                                CrossfadeAnimation(anim_IdleU, 0.1f);
                            }
                        }
                    }
                    break;
                case DiggerMoveDirection.Down:
                    if (drilling)
                    {
                        CrossfadeAnimation(anim_DigD, 0.1f);
                    }
                    else
                    {
                        if (running || Time.time < lastMoveEnded + MoveToIdleDelay)
                        {
                            CrossfadeAnimation(anim_RunD, 0.1f);
                        }
                        else
                        {
                            if (joystickReady)
                            {
                                CrossfadeAnimation(anim_ReadyD, 0.05f);
                            }
                            else
                            {
                                CrossfadeAnimation(anim_IdleD, 0.1f);
                            }
                        }
                    }
                    break;
                case DiggerMoveDirection.Left:
                    if (drilling)
                    {
                        CrossfadeAnimation(anim_DigL, 0.1f);
                    }
                    else
                    {
                        if (running || Time.time < lastMoveEnded + MoveToIdleDelay)
                        {
                            CrossfadeAnimation(anim_RunL, 0.1f);
                        }
                        else
                        {
                            if (joystickReady)
                            {
                                CrossfadeAnimation(anim_ReadyL, 0.05f);
                            }
                            else
                            {
                                CrossfadeAnimation(anim_IdleL, 0.1f);
                            }
                        }
                    }
                    break;
                case DiggerMoveDirection.Right:
                    if (drilling)
                    {
                        CrossfadeAnimation(anim_DigR, 0.1f);
                    }
                    else
                    {
                        if (running || Time.time < lastMoveEnded + MoveToIdleDelay)
                        {
                            CrossfadeAnimation(anim_RunR, 0.1f);
                        }
                        else
                        {
                            if (joystickReady)
                            {
                                CrossfadeAnimation(anim_ReadyR, 0.05f);
                            }
                            else
                            {
                                CrossfadeAnimation(anim_IdleR, 0.1f);
                            }
                        }
                    }
                    break;
            }
        }
        if (drillTransform != null)
        {
            // The drill spins twice as fast while drilling. Particles come out at most once per
            // 0.01 s, and the drill sound follows the drilling state but goes quiet once dead.
            drillTransform.Rotate(Vector3.forward, (drilling ? (drillRotateSpeed * 2f) : drillRotateSpeed) * Time.deltaTime, Space.Self);
            if (drilling && Time.time > nextParticle)
            {
                drillParticles.Emit(1);
                nextParticle = Time.time + 0.01f;

            }
            if (!isDead)
            {
                SM.inst.PlayDrill(drilling ? 1 : 0);
            }
            else
            {
                SM.inst.PlayDrill(0f);
            }
        }
    }

    protected override void CrossfadeAnimation(int target, float time = 0.1f)
    {
        // Crossfades when the target differs from the last request, or when no transition is
        // running and the animator's actual state is not the target, for example after it was
        // switched off and on.
        if (currentAnim != target || (!animator.IsInTransition(0) && target != animator.GetCurrentAnimatorStateInfo(0).nameHash))
        {
            animator.CrossFade(target, time);
            currentAnim = target;
        }
    }

    protected override void OnMoveEnded()
    {
        base.OnMoveEnded();
        this.unscaledLastMoveEnded = Time.unscaledTime;
        // Every living bad guy is told where the player stopped, after each completed move.
        for (int i = 0; i < Digger_BadGuy.badGuys.Count; i++)
        {
            if (Digger_BadGuy.badGuys[i] != null)
            {
                Digger_BadGuy.badGuys[i].OnPlayerMoveEnded(this._transform.position);
            }
        }
    }

    /// <summary>
    /// Builds the end-of-run stats. The kill reason is always recorded; the killer type is recorded
    /// only if the killer is a bad guy. The stat containers are assigned to the result directly.
    /// </summary>
    public StatScreen_StatContainer GenerateStats()
    {
        StatScreen_StatContainer stats = new StatScreen_StatContainer();
        stats.killReasons = new StatContainer();
        stats.killReasons.Add((int)cachedDeathReason, 1);
        stats.killedByDiggers = new StatContainer();
        if (cachedDeathBy != null && cachedDeathBy.BadGuy != null)
        {
            stats.killedByDiggers.Add((int)cachedDeathBy.BadGuy.badGuyType, 1);
        }
        stats.enemiesKilled = enemiesKilled;
        stats.miscellaneousEvents = miscellaneousEvents;
        stats.tilesDrilled = tilesDrilled;
        stats.tilesExploded = tilesExploded;
        stats.cashStat.total = cashEarned;
        stats.depthStat.total = (int)bestDepth;
        stats.timeStat.total = timePlayed;
        return stats;
    }

    public void OnPauseMenuClosed()
    {
        // Clears a pending stop-tap so the first tap after the menu closes is not absorbed as the
        // release of an earlier stop.
        stoppedThisTap = false;
    }
}
