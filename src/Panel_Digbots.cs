/*
 * Runs the dig bot screen. On gaining focus it hides the game camera and light, then builds or
 * refreshes one 3D display per saved bot, plus a placeholder slot for the next bot while fewer
 * than ten exist. It then selects the bot at the stored index. Each frame Update refreshes stats
 * at most every quarter second and moves the display row from swipes; ProcessMove snaps the row to
 * 2-unit slots and turns the slot into a selection through SetSelected. Button handlers buy
 * upgrades, empty buckets into the shared gem store and convert gems to coins, saving after each.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TinyJSON;
using UnityEngine.Analytics;

public class Panel_Digbots : UIContainer
{
	/// <summary>
	/// Set in Awake; Panel_Digbots_Upsell reaches this panel through it to refresh the displays.
	/// </summary>
	public static Panel_Digbots inst = null;

	public GameObject _root;
	public CanvasGroup _mainCanvasGroup;

	public GameObject firstFinger;

	public GameObject gameLight;

	public DigBotData selectedBot;
	/// <summary>
	/// Index into the saved bots list. A value equal to the bot count means the placeholder slot
	/// for the next locked bot, which shows emptyRoot instead of selectedRoot.
	/// </summary>
	int selectedIndex;

	public LocalizationLabel_Format activeBotsText;

	public Text bankedGemsText;
	public Text convertedCoinsText;

	[Header("AutoBuckets")]
	public RectTransform buttonOffset;
	public GameObject autoBucketsActive;
	public GameObject buttonOpenBuyAutoBuckets;

	[Header("Timer Visual")]
	public CanvasGroup timerCanvas;
	public UnityEngine.UI.Image timerCountdown;
	public bool timerIconActive;

	Font font;

	public UIKey_CoinButton buyNewButton;

	public UIKey_CoinButton upgradeSpeedButton;
	public UIKey_CoinButton upgradeBucketButton;

	public RectTransform uiBackRect;

	public LocalizationLabel_Format indexText;
	public LocalizationLabel_Format currentEfficiencyText;
	public LocalizationLabel_Format totalEfficiencyText;

	public GameObject selectedRoot;
	public GameObject emptyRoot;

	public GameObject nextBotRoot;
	public Text nextBotHeading;
	public LocalizationLabel_Format nextBotDrillDepth;

	public LocalizationLabel_Format bucketContentsText;
	public Text nextGemTimeText;
	public LocalizationLabel_Format currentGemRateText;
	public Text nameText;

	public InputField nameField;
	public Slider gemProgress;

	public UIKey emptyBucketButton;
	public UIKey cashOutButton;

	//positioning
	public GameObject digBotDisplayRoot;
	public Transform digBotDisplayTransform;

	public CanvasGroup conversionCanvas;
	public CanvasGroup drillProgressCanvas;
	public RectTransform bucketContentsRect;

	public RectTransform speedBackgroundRect;
	public LocalizationLabel_Format speedBackgroundDescription;
	public RectTransform bucketBackgroundRect;
	public LocalizationLabel_Format bucketBackgroundDescription;

	/// <summary>
	/// Target height for uiBackRect, eased toward in Update; SetSelected uses 330 while any upgrade
	/// remains and 275 once both are maxed.
	/// </summary>
	float requiredHeight = 330f;

	/// <summary>
	/// Coins spent on upgrades during one visit; reset on focus and sent as analytics events when
	/// the panel closes down the stack.
	/// </summary>
	int coinsSpentBucket;
	int coinsSpentTime;

	void Awake()
	{
		inst = this;
	}

	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);

		coinsSpentBucket = 0;
		coinsSpentTime = 0;

		// The finger hint shows only until the first bucket is ever emptied; OnClicked_EmptyBucket
		// also hides it on the first tap.
		if (GM.inst.currentSaveData.bucketsEmptied == 0)
		{
			this.firstFinger.SetActive(true);
		}
		else
		{
			this.firstFinger.SetActive(false);
		}

        // Paired with Restore in OnLostFocus.
        Panel_TutorialInGame.inst.Cache();
        autoBucketsActive.SetActive(GM.inst.currentSaveData.CanAutoEmptyBucket(GM.inst.GetNowTime()));

        // The buy-auto-buckets button is offered only after a bucket has been emptied and while
        // the permanent autoBots purchase is not owned.
        if (!GM.inst.currentSaveData.autoBots && GM.inst.currentSaveData.bucketsEmptied > 0)
        {
            ToggleAutoBucketButton(true);
		}
		else
		{
            ToggleAutoBucketButton(false);
		}

        _root.SetActive(true);
		Show(true, false);

		CM.inst.gameObject.SetActive(false);
		gameLight.SetActive(false);

		digBotDisplayRoot.SetActive(true);

		Panel_PreGame.inst.Show(false, false, 0.5f);
		UICardSlotManager.inst.Move(true, true); ;

        // Displays are built before selecting so that SetSelected can position them and set up
        // spawnedDisplays[selectedIndex].
        UpdateDisplays();

		// Ten is also the count at which UpdateDisplays stops adding a placeholder slot.
		if (GM.inst.currentSaveData.bots.Count == 10)
		{
            AchievementManager.inst.UnlockAchievement("COLLECT_DIGBOTS");
		}

        // selectedIndex is kept between visits; past the last bot it falls back to the placeholder
        // and shows the next-bot info.
        if (GM.inst.currentSaveData.bots.Count > selectedIndex)
		{
            SetSelected(GM.inst.currentSaveData.bots[selectedIndex]);
		}
		else
		{
            SetSelected(null);
		}
    }

	/// <summary>
	/// Moves the button group 40 units left to make room for the buy button when it is shown, and
	/// back to 0 when it is hidden.
	/// </summary>
	void ToggleAutoBucketButton(bool state)
	{
        if(state)
		{
            buttonOffset.anchoredPosition = new Vector2(-40, buttonOffset.anchoredPosition.y);
            buttonOpenBuyAutoBuckets.SetActive(true);
        }
        else
		{
            buttonOffset.anchoredPosition = new Vector2(0, buttonOffset.anchoredPosition.y);
            buttonOpenBuyAutoBuckets.SetActive(false);
        }
    }

    protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);

        Panel_TutorialInGame.inst.Restore();
        UIArrowMenuController.inst.Populate(UIArrowMenuController.inst.isOpen);

        // Only a close down the stack restores the game view; losing focus to a panel opened on
        // top, such as the upsell, leaves this screen as it is.
        if (reason == ContainerFocusReason.FocusMovedDownStack)
		{
			if (coinsSpentBucket > 0)
			{
                Analytics.CustomEvent("Spend_Coins", new Dictionary<string, object> 
                {
                    { "Type", "Digbot Bucket" },
                    { "Amount", coinsSpentBucket },
                });
			}

            if (coinsSpentTime > 0)
            {
                Analytics.CustomEvent("Spend_Coins", new Dictionary<string, object>
                {
                    { "Type", "Digbot Time" },
                    { "Amount", coinsSpentTime },
                });
            }

            digBotDisplayRoot.SetActive(false);

			CM.inst.gameObject.SetActive(true);
			gameLight.SetActive(true);

            Panel_PreGame.inst.canvasTutorialDigBot.SetActive(false);

			Panel_PreGame.inst.buttonShop.gameObject.SetActive(true);
			Panel_PreGame.inst.buttonGift.gameObject.SetActive(true);
			Panel_PreGame.inst.buttonCustomise.gameObject.SetActive(true);

			Panel_PreGame.inst.Show(true, false, 0.5f);
			UICardSlotManager.inst.Show(true);

			// The canvas fades out first and _root is deactivated half a second later, which stops
			// the per-frame work in Update.
			StartCoroutine(FadeAndClose());
			GM.inst.SaveGame(true, false);
		}
	}

	IEnumerator FadeAndClose()
	{
		Show(false, false);
		Panel_PreGame.inst.Show(true, false, 0.3f);
		yield return new WaitForSeconds(0.5f);

		_root.SetActive(false);
	}

	public void Show(bool state, bool instant = false)
	{
		// Fades over 0.3 seconds, but raycasts and interaction switch at once, so a panel that is
		// fading out takes no input.
		_mainCanvasGroup.alphaTo(0.3f, state == true ? 1f : 0f);
		_mainCanvasGroup.blocksRaycasts = state;
		_mainCanvasGroup.interactable = state;
	}

	void SetCashoutCanvas (bool state)
	{
		conversionCanvas.alphaTo(0.3f, state == true ? 1 : 0);
		conversionCanvas.interactable = state;
		conversionCanvas.blocksRaycasts = state;
	}

    /// <summary>
    /// Brings the selected bot's display forward to z = -6 and sends every other display to z = 0
    /// over half a second, keeping each x. Running tweens are killed first so that quick changes of
    /// selection do not fight each other.
    /// </summary>
    void SetBotPositions() {
        for (int i = 0; i < spawnedDisplays.Count; i++) {
            Go.killAllTweensWithTarget(spawnedDisplays[i]._transform);
            if (spawnedDisplays[i].digBot == selectedBot) {
                Go.to(spawnedDisplays[i]._transform, 0.5f, new GoTweenConfig().localPosition(new Vector3(spawnedDisplays[i]._transform.localPosition.x, 0, -6), false).setEaseType(GoEaseType.QuadOut));
            }
            else {
                Go.to(spawnedDisplays[i]._transform, 0.5f, new GoTweenConfig().localPosition(new Vector3(spawnedDisplays[i]._transform.localPosition.x, 0, 0), false).setEaseType(GoEaseType.QuadOut));
            }
        }
    }

    public void SetSelected(DigBotData data)
	{
		selectedBot = data;

        selectedRoot.SetActive(data != null);
        emptyRoot.SetActive(data == null);

        SetBotPositions();


        if (selectedBot != null)
        {
            // Each upgrade button hides once its level reaches the shop's maxBotLevel; its
            // background then shrinks from 105 to 43 and its text switches to the max label.
            upgradeSpeedButton.gameObject.SetActive(selectedBot.speedLevel < GM.inst.currentShopInventory.maxBotLevel);
			upgradeBucketButton.gameObject.SetActive(selectedBot.bucketLevel < GM.inst.currentShopInventory.maxBotLevel);

			int levelUpgradesAvailable = 0;

            if (selectedBot.speedLevel < GM.inst.currentShopInventory.maxBotLevel)
			{
				speedBackgroundRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 105f);

				speedBackgroundDescription.PopulateText("DBOTS_SPEED");
                upgradeSpeedButton.SetCost(DBM.inst.GetCostOfSpeedUpgrade(selectedBot));
                levelUpgradesAvailable++;
			}
			else
			{
				speedBackgroundRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 43f);
				speedBackgroundDescription.PopulateText("DBOTS_MAX_SPEED");
			}

            if (selectedBot.bucketLevel < GM.inst.currentShopInventory.maxBotLevel)
			{
				bucketBackgroundRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 105f);
				bucketBackgroundDescription.PopulateText("DBOTS_SIZE");
                upgradeBucketButton.SetCost(DBM.inst.GetCostOfBucketUpgrade(selectedBot));
                levelUpgradesAvailable++;
            }
            else
			{
				bucketBackgroundRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 43f);
				bucketBackgroundDescription.PopulateText("DBOTS_MAX_SIZE");
			}

			// levelUpgradesAvailable is 0, 1 or 2; only 0 gives the shorter panel.
			if(levelUpgradesAvailable == 0)
			{
				this.requiredHeight = 275f;
			}
			else
			{
				this.requiredHeight = 330;
			}

			int index = GM.inst.currentSaveData.bots.IndexOf(selectedBot);
			// The position is shown 1-based, so the third of five bots reads 3 of 5.
			indexText.PopulateText("DBOTS_BOTS_INDEX", (index + 1).ToString(), GM.inst.currentSaveData.bots.Count.ToString());

			// force skips the quarter-second throttle so stats show at once for the new selection.
			UpdateCurrentBot(true);

			nameField.text = selectedBot.botName;
		}
		else
		{
			// In the placeholder slot, selectedIndex equals the bot count, so it also indexes the
			// name and unlock tables for the next bot. For example, with a requirement of 500 and
			// 120 metres travelled, the label reads 380.
			if(DBM.inst.botNames.Length > this.selectedIndex)
			{
                this.nextBotHeading.text = DBM.inst.botNames[selectedIndex];
                int metres = DBM.inst.metreUnlockRequirements[this.selectedIndex] - GM.inst.currentSaveData.metresTravelledOnCurrentBotLevel;
				this.nextBotDrillDepth.PopulateText("DBOTS_UNLOCK", metres.ToString());
				nextBotRoot.SetActive(true);
			}
			else
			{
				this.nextBotDrillDepth.PopulateText("DBOTS_NO_MORE");
				nextBotRoot.SetActive(false);
			}
		}
        
		bankedGemsText.text = string.Format("{0}", GM.inst.currentSaveData.botGemStore);
		activeBotsText.PopulateText("DBOTS_BOTS_ACTIVE", GM.inst.currentSaveData.bots.Count.ToString());

		var coins = GetCoinConversion();
		convertedCoinsText.text = coins.ToString();

		// The cash-out area shows whenever gems are banked, but the button stays disabled until
		// they are worth at least one coin, which takes 34 gems at 0.03 coins each.
		SetCashoutCanvas(GM.inst.currentSaveData.botGemStore > 0);
		cashOutButton.SetDisabled(coins < 1);

        if(selectedIndex < spawnedDisplays.Count)
		{
            spawnedDisplays[selectedIndex].Setup(selectedBot);
        }
	}

    /// <summary>
    /// A cancelled edit is ignored. An empty name only resets the field to the current name.
    /// </summary>
    public void OnEndEdit_BotName(string newName)
    {
        if (nameField.wasCanceled == false)
        {
            if (string.IsNullOrEmpty(newName) == false)
            {
                var tempName = selectedBot.botName;
                selectedBot.botName = newName;

                //Test to see if we have a bad string name
                try
                {
                    // Round-trips the bot through JSON and the zip helpers. Any exception restores
                    // the previous name and shows the BAD_NAME prompt.
                    var dumpString = JSON.Dump(selectedBot);

                    var compressedSendString = dumpString;
                    var syncSendString = ZipHelper.CompressString(compressedSendString);

                    var uncompressedResult = ZipHelper.UncompressString(syncSendString);

                    var syncSave = JSON.Load(uncompressedResult).Make<DigBotData>();
                }
                catch
                {
                    Panel_ConfirmPrompt.inst.DisplayPrompt("BAD_NAME", "OK", string.Empty, null);
                    selectedBot.botName = tempName;
                }

                // Refreshes the panel with the accepted or restored name.
                SetSelected(selectedBot);
            }
            else
            {
                this.nameField.text = selectedBot.botName;
            }
        }
    }

	/// <summary>
	/// Converts at 0.03 coins per gem: 100 gems give 3 coins and 40 gems give 1.2, rounded to 1.
	/// Below 34 gems the raw value is under 1 and the result is 0.
	/// </summary>
	int GetCoinConversion()
	{
		var _conversionRate = GM.inst.currentSaveData.botGemStore * 0.03f;

		if(_conversionRate < 1)
		{
			return 0;
		}
		else
		{
			return Mathf.RoundToInt(_conversionRate);
		}

	}

	/// <summary>
	/// Displays are reused between visits. Entry i shows bots[i], and one more entry past the last
	/// bot serves as the placeholder.
	/// </summary>
	List<DigBotDisplay> spawnedDisplays = new List<DigBotDisplay>();
	public DigBotDisplay displayPrefab;
	public Transform displayRoot;
	Vector3 displayOffset = Vector3.zero;

	public Transform cameraRoot;

	/// <summary>
	/// Bot i's display sits at x = 2i under displayRoot. For example, with 3 bots the displays sit
	/// at 0, 2 and 4, and the placeholder sits at 6.
	/// </summary>
	public void UpdateDisplays()
	{
		displayOffset = Vector3.zero;
		var length = 0;

		for (int i = 0; i < GM.inst.currentSaveData.bots.Count; i++)
		{
			if (spawnedDisplays.Count <= i)
			{
				var newDisplay = Instantiate(displayPrefab, displayOffset, displayPrefab.transform.rotation, displayRoot);
				// Set again as a local position, because the Instantiate argument is a world
				// position.
				newDisplay._transform.localPosition = displayOffset;
				spawnedDisplays.Add(newDisplay);
                newDisplay.Setup(GM.inst.currentSaveData.bots[i]);
                newDisplay.SetMaterials(i);
            }
			else
			{
				spawnedDisplays[i].Setup(GM.inst.currentSaveData.bots[i]);
                spawnedDisplays[i].SetMaterials(i);
            }

			displayOffset += new Vector3(2, 0, 0);
			length++;
		}

		// With ten bots there is no next bot, so no placeholder is created or refreshed.
		if (GM.inst.currentSaveData.bots.Count < 10)
		{
			if (spawnedDisplays.Count <= length)
			{
				var newDisplay = Instantiate(displayPrefab, displayOffset, displayPrefab.transform.rotation, displayRoot);
				newDisplay._transform.localPosition = displayOffset;
				spawnedDisplays.Add(newDisplay);
				newDisplay.Setup(null);
                newDisplay.SetMaterials(length);
            }
			else
			{
				spawnedDisplays[length].Setup(null);
                spawnedDisplays[length].SetMaterials(length);
            }
		}
	}

	float frameStep;
	/// <summary>
	/// Runs at most every 0.25 seconds unless forced; the overall rates refresh even when no bot is
	/// selected.
	/// </summary>
	void UpdateCurrentBot(bool force = false)
	{
		if (!force && frameStep > Time.time) return;

		frameStep = Time.time + 0.25f;

        //Overall stats
        float currentGemsPerMin;
        float amountGemsPerMin;
        DBM.inst.GetTotalGemsPerMin(out currentGemsPerMin, out amountGemsPerMin);
        // Rounds to two decimals before formatting, so 3.14159 shows as 3.14.
        currentEfficiencyText.PopulateText_Precision("DBOTS_GEMS_MIN", (Mathf.Round(amountGemsPerMin * 100) / 100).ToString());
        totalEfficiencyText.PopulateText_Precision("DBOTS_GEMS_MIN", (Mathf.Round(currentGemsPerMin * 100) / 100).ToString());

		if (selectedBot == null) return;

        //Selected bot stats
        gemProgress.value = DBM.inst.GetNormalisedProgressToNextGem(selectedBot);
        bucketContentsText.PopulateText("DBOTS_GEMS_BUCKET", selectedBot.bucketContents.ToString(), DBM.inst.GetBucketSize(selectedBot).ToString());

        if (!DBM.inst.IsBucketFull(selectedBot))
        {
            // The per-minute rate is 60 divided by the seconds per tile: 4 seconds per tile shows
            // 15.
            float mineSpeed = DBM.inst.GetTimeToDigTileInSeconds(selectedBot);
            nextGemTimeText.text = string.Format("{0}s", DBM.inst.TimeToNextDig(selectedBot).Seconds);

			var gemPS = 60/mineSpeed * 100 / 100;
			var gemPM = Mathf.Round(60 / mineSpeed * 100) / 100;
            currentGemRateText.PopulateText_Precision("DBOTS_GEMS_MIN", (Mathf.Round(60/mineSpeed * 100) / 100).ToString());

            // A fade starts only when the alpha must change or on a forced refresh, so the tween
            // is not restarted on every tick.
            if (drillProgressCanvas.alpha < 1 || force)
			{
				drillProgressCanvas.alphaTo(0.2f, 1);
			}
        }
        else
        {
            nextGemTimeText.text = "";

			if (drillProgressCanvas.alpha > 0 || force)
			{
				drillProgressCanvas.alphaTo(0.2f, 0);
			}
		}

        emptyBucketButton.SetDisabled(selectedBot.bucketContents == 0);
	}

	float nextShake;
	float nextCheckAutoTimer;
	float nextUpdateAutoTimer;


	/// <summary>
	/// All work here runs only while _root is active.
	/// </summary>
	void Update()
	{
		if (_root.activeInHierarchy)
		{
            UpdateCurrentBot(false);
            ProcessTouchCR();

            if (Mathf.Approximately(uiBackRect.rect.height, requiredHeight) == false)
			{
				// Eases toward requiredHeight and stops once Mathf.Approximately reports it
				// reached.
				var height = Mathf.Lerp(uiBackRect.rect.height, requiredHeight, Time.deltaTime * 10);
				uiBackRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
			}

			// With no finger down, the fling momentum decays and ProcessMove glides or snaps the
			// row to the selected slot.
			if(swipeActive == false)
			{
				moveMomentum = Mathf.Lerp(moveMomentum, 0, Time.deltaTime * 3f);
				ProcessMove(false);
			}

            //Active bot
            if (selectedIndex < spawnedDisplays.Count && spawnedDisplays[selectedIndex].digBot != null && nextShake < Time.time)
			{
				if (selectedIndex < spawnedDisplays.Count && DBM.inst.IsBucketFull(spawnedDisplays[selectedIndex].digBot) == false)
				{
					nextShake = Time.time + Random.Range(0.3f, 0.8f);

					spawnedDisplays[selectedIndex].ShakeTile();
				}
			}

			//AutoBuckets
			if (nextCheckAutoTimer < Time.unscaledTime)
			{
				nextCheckAutoTimer = Time.unscaledTime + 1;
				autoBucketsActive.SetActive(GM.inst.currentSaveData.CanAutoEmptyBucket(GM.inst.GetNowTime()));

                if (autoBucketsActive.activeSelf == true)
				{
					// When the timer first becomes active, the fill is set and the canvas fades
					// in; after that the fill refreshes at most every 5 seconds.
					if (timerIconActive == false)
					{
						timerIconActive = true;
                        timerCountdown.fillAmount = 1 - GM.inst.currentSaveData.GetAutoBuckerTimeLeft();
						timerCanvas.SetCanvas(true, 0.5f);
					}
					else
					{
						if (nextUpdateAutoTimer < Time.unscaledTime)
						{
							nextUpdateAutoTimer = Time.unscaledTime + 5;
                            timerCountdown.fillAmount = 1 - GM.inst.currentSaveData.GetAutoBuckerTimeLeft();
                        }
					}
				}
				else if (timerIconActive == true)
				{
					timerIconActive = false;

					timerCanvas.SetCanvas(false, 0.3f);
				}
			}
		}
	}

	Vector2 swipeStartPos = Vector2.zero;
	Vector2 currentSwipeDiff = Vector2.zero;

	Vector2 currentSwipePosition = Vector2.zero;
	float startX;

	public float moveAcceleration;

	bool swipeActive = false;
	float newPosX;
	float roundedPosX;
	MoveDirection swipeDirection;
	bool forceTouchRelease;
	float normalisedMoveProgress;


	/// <summary>
	/// Returns early while the pointer is over UI, so taps on buttons do not drag the row.
	/// </summary>
	void ProcessTouchCR()
	{
		if (SprocketInputModule.inst.IsMouseOrTouchOverUI())
		{
			return;
		}

		//SWIPING
		var dpi = Screen.dpi;

		float min;
		if (dpi == 0)
		{
			min = Screen.width * 0.05f;
		}
		else
		{
			min = dpi * 0.75f;
		}

		// Lets touches be read through GetMouseButton(0) and mousePosition.
		Input.simulateMouseWithTouches = true;

		var pointTouchHeld = Input.GetMouseButton(0);

		float minLimit = spawnedDisplays.Count * 2;

		if (swipeActive == false && pointTouchHeld == true)
		{
			moveMomentum = 0;
			swipeActive = true;
			swipeStartPos = Input.mousePosition;
			currentSwipePosition = swipeStartPos;
			startX = digBotDisplayTransform.localPosition.x;

			momentum = currentSwipePosition.x;

		}
		else if (swipeActive == true && pointTouchHeld == false)
		{
			swipeActive = false;
		}

		if (swipeActive == true)
		{
			currentSwipePosition = Input.mousePosition;
			// Keeps y at the start height so only horizontal movement counts.
			currentSwipePosition.y = swipeStartPos.y;

			currentSwipeDiff = currentSwipePosition - swipeStartPos;
			moveAcceleration = currentSwipeDiff.x;

			// Every third frame, momentum becomes twice the x pixels moved since the last sample;
			// this is the value a release flings with.
			if (Time.frameCount % 3 == 0)
			{
				float newMomemt = (currentSwipePosition.x - momentum) * 2;
				moveMomentum = newMomemt;
				momentum = currentSwipePosition.x;
			}

			ProcessMove(true);

		}
	}

	float moveMomentum;
	float momentum;
	
	/// <summary>
	/// The row scrolls left to show later bots, so slot i sits at x = -2i.
	/// </summary>
	void ProcessMove (bool touchDown = true)
	{
		float minLimit = spawnedDisplays.Count * -2;
		var currentPos = digBotDisplayTransform.localPosition;
		float snapMin = Screen.width * 0.25f;

		if (touchDown == true)
		{
			// While touching, pixels dragged times 0.007 are added to the start x, so a 300-pixel
			// drag moves 2.1 units, about one slot.
			newPosX = (moveAcceleration * 0.007f) + startX;
            roundedPosX = Mathf.Round(newPosX / 2) * 2;
		}
		else
		{
            // On release, a fling weaker than a quarter of the screen width goes back to the
            // selected slot; a stronger one carries on by the momentum.
            if (Mathf.Abs(moveMomentum) < snapMin)
            {
				newPosX = selectedIndex * -2;
            }
            else
            {
                newPosX = currentPos.x + moveMomentum * 0.007f;
            }

            roundedPosX = selectedIndex * 2;

			if(Mathf.Abs(newPosX - roundedPosX) < 0.85f && moveMomentum < snapMin)
			{
				newPosX = roundedPosX;
			}
        }

		// Limits the row to x from 0 down to -2 times the display count.
		newPosX = Mathf.Clamp(newPosX, minLimit, 0);

		// For example, x = -4.3 gives 2.15, which rounds to slot 2, so the selection changes as
		// the row passes the halfway point between slots.
		var posIndex = Mathf.Abs(Mathf.RoundToInt(newPosX / 2));
		if (posIndex != this.selectedIndex)
		{
            // The upper bound is the bot count, which allows the placeholder index.
            this.selectedIndex = Mathf.Clamp(posIndex, 0, GM.inst.currentSaveData.bots.Count);

			if(GM.inst.currentSaveData.bots.Count <= this.selectedIndex)
			{
				this.SetSelected(null);
			}
			else
			{
				this.SetSelected(GM.inst.currentSaveData.bots[this.selectedIndex]);
			}
        }


		// Eases the row toward the target at a factor of deltaTime × 5 instead of jumping.
		currentPos = Vector3.Lerp(currentPos, new Vector3(newPosX, digBotDisplayTransform.localPosition.y, digBotDisplayTransform.localPosition.z), Time.deltaTime * 5);
		currentPos.x = Mathf.Clamp(currentPos.x, minLimit, 0);

		digBotDisplayTransform.localPosition = currentPos;
	}

	/// <summary>
	/// Selection changes here are enough: once the touch is released, ProcessMove in Update moves
	/// the row to slot selectedIndex.
	/// </summary>
	public void CycleLeft()
	{
		selectedIndex = Mathf.Clamp(selectedIndex - 1, 0, GM.inst.currentSaveData.bots.Count);

		if (GM.inst.currentSaveData.bots.Count <= this.selectedIndex)
		{
			this.SetSelected(null);
		}
		else
		{
			this.SetSelected(GM.inst.currentSaveData.bots[this.selectedIndex]);
		}
	}

	public void CycleRight()
	{
        selectedIndex = Mathf.Clamp(selectedIndex + 1, 0, GM.inst.currentSaveData.bots.Count);

        if (GM.inst.currentSaveData.bots.Count <= this.selectedIndex)
        {
            this.SetSelected(null);
        }
        else
        {
            this.SetSelected(GM.inst.currentSaveData.bots[this.selectedIndex]);
        }
	}

	public void OnClicked_UpgradeSpeed()
	{
		// The cost is read before the level rises, through the same call that priced the button in
		// SetSelected.
		var costOfUpgrade = DBM.inst.GetCostOfSpeedUpgrade(selectedBot);

		coinsSpentTime += costOfUpgrade;
		GM.inst.currentSaveData.DeductCoins(costOfUpgrade);

		selectedBot.speedLevel++;

		SetSelected(selectedBot);
		// Runs Setup again on every display so the models show the new level.
		UpdateDisplays();

		GM.inst.SaveGame(true, false);

    }

	public void OnClicked_UpgradeBucket()
	{
		var costOfUpgrade = DBM.inst.GetCostOfBucketUpgrade(selectedBot);
		coinsSpentBucket += costOfUpgrade;

		GM.inst.currentSaveData.DeductCoins(costOfUpgrade);

		selectedBot.bucketLevel++;

		SetSelected(selectedBot);
		UpdateDisplays();

		GM.inst.SaveGame(true, false);

	}

	public void OnClicked_EmptyBucket()
	{
		if (firstFinger.activeSelf)
		{
			firstFinger.SetActive(false);
		}

		if (selectedBot.bucketContents > 0)
		{
			// Only for a full bucket, the dig time is set to now.
			if (DBM.inst.IsBucketFull(selectedBot) == true)
			{
				selectedBot.lastDigTime = GM.inst.GetNowTime();
			}

			GM.inst.currentSaveData.bucketsEmptied++;

            GM.inst.currentSaveData.botGemStore += selectedBot.bucketContents;
            MM.inst.ProcessMissionProgressDigBots(selectedBot.bucketContents);
            selectedBot.bucketContents = 0;


            // From the third emptied bucket onward, the notification prompt is requested on every
            // empty.
            if (GM.inst.currentSaveData.bucketsEmptied > 2)
			{
				Panel_NotificationRequest.inst.DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext.DigBots);
			}

			//Check for bot upgrades
			int botIndexAsGems = GM.inst.currentSaveData.bots.IndexOf(selectedBot);

			// Emptying the third bot or a later one opens the upsell once; the flag is set first.
			if (botIndexAsGems >= 2 && GM.inst.currentSaveData.shownBotUpsell == false)
			{
                GM.inst.currentSaveData.shownBotUpsell = true;
				Panel_Digbots_Upsell.inst.FocusOnThis();
			}

            UpdateDisplays();
            SetSelected(selectedBot);

            // Shows the buy-auto-buckets button right after an empty instead of waiting for the
            // next focus.
            if (buttonOpenBuyAutoBuckets.activeSelf == false)
            {
                ToggleAutoBucketButton(true);
            }

            GM.inst.SaveGame(true, false);
		}
	}

	[ContextMenu("AddBot")]
	public void AddNew()
	{
		DBM.inst.AddNewDigBot();
	}

    /// <summary>
    /// Tells every display that shows this bot that it finished digging.
    /// </summary>
    public void OnBotDugATile (DigBotData bd)
	{
		for (int i = 0; i < spawnedDisplays.Count; i++)
		{
			if (spawnedDisplays[i].digBot == bd)
			{
                spawnedDisplays[i].OnFinishedDigging();
            }
		}
	}

	public void OnClicked_ConvertGems()
	{
		var wholeCoins = GetCoinConversion();

		if (wholeCoins > 0)
		{
            // The whole store is cleared, including gems left over by rounding: 40 gems give 1
            // coin and all 40 are removed.
            GM.inst.currentSaveData.botGemStore = 0;
            GM.inst.currentSaveData.AddCoins(wholeCoins);

			SetSelected(selectedBot);

            GM.inst.SaveGame(true, true);
        }
    }
}
