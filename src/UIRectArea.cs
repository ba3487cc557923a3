/*
 * Handles mouse or touch drags over a card inventory. Horizontal drags scroll the card list, with
 * inertia and snapping to 150-unit steps. A vertical drag, or a half-second hold, lifts the
 * current card so it can be dropped on one of three slots or dragged up to sell it. Card, scroll
 * and slot changes go through the Panel_CardInventory and UICardSlotManager singletons, while
 * currentMoveDir, isDown, forceUp and inertia carry the gesture between frames. It also spins a
 * star burst and shrinks the card list on wide screens.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIRectArea : MonoBehaviour
{
	public enum MoveDir
	{
		None,
		Horizontal,
		Vertical
	}

	/// <summary>
	/// Assigned in Awake, so the instance that woke last is the one referenced.
	/// </summary>
	public static UIRectArea inst;

	public Rect actualRect;

	public bool isDown;

	public bool forceUp;

	public Vector2 downPos;

	public Vector2 delta;

	public Vector2 inertia;

	public MoveDir currentMoveDir;

	/// <summary>
	/// The slot (0–2) under the dragged card, or -1 for none. cachedSlot holds the last value sent
	/// to HighlightSlot.
	/// </summary>
	private int slot = -1;

	private int cachedSlot = -1;

	public RectTransform myRect;

	public RectTransform starBurst;

	public RectTransform cardListRect;

	public float aspect;

	public int oldIndexer = -1;

	private int indexer;

	/// <summary>
	/// X position of the nearest 150-unit snap point of the scroll list.
	/// </summary>
	private float ideal;

	private float pressTimer;

	public bool blockInput;

	public Vector2 cPos;

	private void Awake()
	{
		inst = this;
	}

	private void Update()
	{
		starBurst.Rotate(Vector3.forward * Time.deltaTime * (isDown ? 10 : 5));
		aspect = (float)Screen.width / (float)Screen.height;
		// Screens wider than 3:2 (for example 16:9, about 1.78) scale the list to 0.9, and
		// narrower ones restore 1. An aspect of exactly 1.5 leaves the scale unchanged.
		if (aspect > 1.5f && cardListRect.localScale.x > 0.9f)
		{
			cardListRect.localScale = new Vector3(0.9f, 0.9f, 0.9f);
		}
		else if (aspect < 1.5f && cardListRect.localScale.x < 1f)
		{
			cardListRect.localScale = Vector3.one;
		}
		// While the sets help is open or input is blocked, no gesture, inertia or snapping runs.
		if (Panel_CardInventory.inst.cardSetsHelp.activeSelf || blockInput)
		{
			return;
		}
		if (currentMoveDir == MoveDir.None && Input.GetMouseButtonDown(0))
		{
			downPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			// A press counts only inside a band around the screen centre raised by 90 pixels,
			// extending 40% of that height either way. On a 1000-pixel-tall screen the centre is
			// 590 and the band runs from 354 to 826.
			float bandCentre = (float)Screen.height * 0.5f;
			bandCentre += 90f;
			float bandBottom = bandCentre - bandCentre * 0.4f;
			float bandTop = bandCentre + bandCentre * 0.4f;
			if (downPos.y > bandBottom && downPos.y < bandTop)
			{
				isDown = true;
				delta.x = 0f;
				delta.y = 0f;
				inertia.x = 0f;
				pressTimer = 0f;
				currentMoveDir = MoveDir.None;
			}
		}
		if (Input.GetMouseButtonUp(0) || forceUp)
		{
			// Releasing a lifted card above 45% of this rect's height tries to sell it. If
			// SellCard succeeds, the gesture resets and whatever card is now current eases to the
			// snap point.
			if (isDown && !forceUp && Panel_CardInventory.inst.currentCard != null && currentMoveDir == MoveDir.Vertical && cPos.y > myRect.rect.height * 0.45f && Panel_CardInventory.inst.SellCard())
			{
				isDown = false;
				forceUp = false;
				blockInput = false;
				currentMoveDir = MoveDir.None;
				cPos.y = 0f;
				delta = Vector2.zero;
				inertia = Vector2.zero;
				if (Panel_CardInventory.inst.currentCard != null)
				{
					Go.to(Panel_CardInventory.inst.currentCard._transform, 0.2f, new GoTweenConfig().anchoredPosition(new Vector2(Mathf.Abs(ideal), 0f)).setEaseType(GoEaseType.QuadOut));
				}
				return;
			}
			isDown = false;
			forceUp = false;
			// Otherwise a lifted card is put back. It is reparented to the slot root, set to 1.4
			// scale and eased to the snap point, and if it was released over a slot it replaces
			// that slot's card.
			if (Panel_CardInventory.inst.currentCard != null && currentMoveDir == MoveDir.Vertical)
			{
				Panel_CardInventory.inst.SwitchToSelCards(state: false);
				blockInput = true;
				Panel_CardInventory.inst.currentCard._transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
				Panel_CardInventory.inst.currentCard._transform.SetParent(Panel_CardInventory.inst.cardSlotRoot, worldPositionStays: true);
				delta = Vector2.zero;
				inertia = Vector2.zero;
				Go.to(Panel_CardInventory.inst.currentCard._transform, 0.2f, new GoTweenConfig().anchoredPosition(new Vector2(Mathf.Abs(ideal), 0f)).setEaseType(GoEaseType.QuadOut));
				Panel_CardInventory.inst.currentCard._transform.SetAsLastSibling();
				Panel_CardInventory.inst.currentCard.SetGlowAndTimer(false);
				UICardSlotManager.inst.HighlightSlot(-1);
				if (slot > -1)
				{
					Debug.LogWarning("Adding this card to slot " + slot);
					UICardSlotManager.inst.ReplaceCardInSlot(slot);
					Panel_CardInventory.inst.OnClickedSlot(slot);
					SM.inst.PlaySFX(SFXType.UI_SELECT_CARD);
				}
				blockInput = false;
			}
			// An inertia.x below 0.15 clears the direction; the inertia branch below sets
			// Horizontal again while the list is still moving.
			if (inertia.x < 0.15f)
			{
				currentMoveDir = MoveDir.None;
			}
		}
		if (isDown)
		{
			delta = new Vector2(Input.mousePosition.x - downPos.x, Input.mousePosition.y - downPos.y);
			inertia.x = delta.x;
			// The drag unit is 0.2 inch from dpi, or 5% of screen width when dpi reports 0. The
			// start threshold is 6.6% of that unit, about 2.1 pixels at 160 dpi.
			float dragUnit = (!(Screen.dpi == 0f)) ? (Screen.dpi * 0.2f) : ((float)Screen.width * 0.05f);
			if (currentMoveDir == MoveDir.None && delta.magnitude > dragUnit * 0.066f)
			{
				// Horizontal wins unless the vertical move is more than twice the horizontal one.
				// A vertical start also needs a current card that canSlot.
				if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y) * 0.5f)
				{
					currentMoveDir = MoveDir.Horizontal;
				}
				else if (Panel_CardInventory.inst.currentCard != null && Panel_CardInventory.inst.currentCard.canSlot)
				{
					currentMoveDir = MoveDir.Vertical;
					Panel_CardInventory.inst.SwitchToSelCards(state: true);
					SetCurrentCard();
				}
			}
			else if (currentMoveDir == MoveDir.None && Input.GetMouseButton(0) && Panel_CardInventory.inst.currentCard != null && Panel_CardInventory.inst.currentCard.canSlot)
			{
				// Holding still on the selected current card for more than 0.5 s of unscaled time
				// also lifts it.
				if (EventSystem.current.currentSelectedGameObject == Panel_CardInventory.inst.currentCard.gameObject)
				{
					pressTimer += Time.unscaledDeltaTime;
					if (pressTimer > 0.5f)
					{
						currentMoveDir = MoveDir.Vertical;
						Panel_CardInventory.inst.SwitchToSelCards(state: true);
						SetCurrentCard();
					}
				}
			}
			if (currentMoveDir != MoveDir.Vertical)
			{
				// Each frame the delta is applied, then consumed by moving downPos, so delta and
				// inertia hold per-frame movement. Moves under 2 pixels zero the inertia so small
				// jitters do not fling the list.
				if (Mathf.Abs(delta.x) > 0f)
				{
					if (Mathf.Abs(delta.x) < 2f)
					{
						inertia.x = 0f;
					}
					Panel_CardInventory.inst.SetScrollingDelta(delta.x);
					downPos.x += delta.x;
					delta.x = 0f;
					Panel_CardInventory.inst.SetCurrentCard();
				}
				return;
			}
			// Dragging past the top of the screen forces a release on the next frame.
			if (Input.mousePosition.y > (float)Screen.height)
			{
				forceUp = true;
				return;
			}
			// While a card is lifted, the list keeps easing to the nearest snap point. For
			// example, x = -370 rounds to index -2, giving ideal = -300.
			indexer = Mathf.RoundToInt(Panel_CardInventory.inst.scrollingRect.anchoredPosition.x / 150f);
			ideal = indexer * 150;
			Vector2 anchoredPosition = Panel_CardInventory.inst.scrollingRect.anchoredPosition;
			anchoredPosition.x = Mathf.Lerp(anchoredPosition.x, ideal, Time.deltaTime * 5f);
			Panel_CardInventory.inst.scrollingRect.anchoredPosition = anchoredPosition;
			if (Panel_CardInventory.inst.currentCard == null)
			{
				Panel_CardInventory.inst.SetCurrentCard();
			}
			if (Panel_CardInventory.inst.currentCard == null)
			{
				return;
			}
			// cPos is the pointer in canvas units, measured from the canvas centre and the card
			// parent's y offset. It is clamped between -30% of canvas height and 65% of this
			// rect's height, and to ±150 horizontally.
			cPos = (Vector2)Input.mousePosition / UICanvasController.GetScale();
			cPos.x -= UICanvasController.GetWidth() * 0.5f;
			cPos.y -= UICanvasController.GetHeight() * 0.5f + ((RectTransform)Panel_CardInventory.inst.currentCard._transform.parent).anchoredPosition.y;
			cPos.y = Mathf.Clamp(cPos.y, (0f - UICanvasController.GetHeight()) * 0.3f, myRect.rect.height * 0.65f);
			cPos.x = Mathf.Clamp(cPos.x, -150f, 150f);
			Panel_CardInventory.inst.currentCard._transform.anchoredPosition = cPos;
			if (cPos.y > myRect.rect.height * 0.45f)
			{
				Panel_CardInventory.inst.ShowSellGlow(state: true);
			}
			else
			{
				Panel_CardInventory.inst.ShowSellGlow(state: false);
			}
			if (Panel_CardInventory.inst.currentCard.canSlot)
			{
				if (cPos.y < -(UICanvasController.GetHeight() * 0.25f))
				{
					// Below a quarter of the canvas height under centre, x under -65 picks slot 0,
					// x over 65 picks slot 2, and anything else picks slot 1.
					slot = (cPos.x < -65f) ? 0 : ((cPos.x > 65f) ? 2 : 1);
				}
				else
				{
					slot = -1;
				}
				// The highlight is sent again only when the slot changes, except for -1, which is
				// sent every frame.
				if (slot != cachedSlot || slot == -1)
				{
					cachedSlot = slot;
					UICardSlotManager.inst.HighlightSlot(slot);
				}
			}
			else
			{
				slot = -1;
			}
		}
		else if (Mathf.Round(Mathf.Abs(inertia.x) * 100f) / 100f > 0f)
		{
			// A true result from SetScrollingDelta stops the fling and sets forceUp, which runs
			// the release path on the next frame.
			if (Panel_CardInventory.inst.SetScrollingDelta(inertia.x))
			{
				inertia.x = 0f;
				currentMoveDir = MoveDir.None;
				forceUp = true;
			}
			else
			{
				// Inertia decays each frame by a lerp factor of 8 times the unscaled delta.
				inertia.x = Mathf.Lerp(inertia.x, 0f, Time.unscaledDeltaTime * 8f);
			}
			indexer = Mathf.RoundToInt(Panel_CardInventory.inst.scrollingRect.anchoredPosition.x / 150f);
			ideal = indexer * 150;
			float offsetFromIdeal = Panel_CardInventory.inst.scrollingRect.anchoredPosition.x - ideal;
			float speed = Mathf.Abs(inertia.x);
			Panel_CardInventory.inst.SetCurrentCard();
			// The fling ends when its speed is under 3 and smaller than the distance to the snap
			// point, leaving the idle branch to ease the list in.
			if (speed < 3f && speed < Mathf.Abs(offsetFromIdeal))
			{
				inertia.x = 0f;
				currentMoveDir = MoveDir.None;
			}
			else
			{
				currentMoveDir = MoveDir.Horizontal;
			}
		}
		else
		{
			// When idle, the list eases to the nearest snap point, and the current card is updated
			// only when the snap index changes.
			indexer = Mathf.RoundToInt(Panel_CardInventory.inst.scrollingRect.anchoredPosition.x / 150f);
			ideal = indexer * 150;
			Vector2 anchoredPosition = Panel_CardInventory.inst.scrollingRect.anchoredPosition;
			anchoredPosition.x = Mathf.Lerp(anchoredPosition.x, ideal, Time.deltaTime * 5f);
			Panel_CardInventory.inst.scrollingRect.anchoredPosition = anchoredPosition;
			if (oldIndexer != indexer)
			{
				Panel_CardInventory.inst.SetCurrentCard();
				oldIndexer = indexer;
			}
		}
	}

	/// <summary>
	/// Makes the current card the dragged one: it is reparented to the drag root keeping its world
	/// position, its tweens are cancelled, and it bounces to 1.6 scale.
	/// </summary>
	private void SetCurrentCard()
	{
		Panel_CardInventory.inst.SetCurrentCard();
		if (Panel_CardInventory.inst.currentCard == null)
		{
			return;
		}
		Panel_CardInventory.inst.currentCard._transform.SetParent(Panel_CardInventory.inst.dragRoot, worldPositionStays: true);
		Go.killAllTweensWithTarget(Panel_CardInventory.inst.currentCard._transform);
		Go.to(Panel_CardInventory.inst.currentCard._transform, 0.25f, new GoTweenConfig().scale(new Vector3(1.6f, 1.6f, 1.6f)).setEaseType(GoEaseType.BounceInOut));
		SM.inst.PlaySFX(SFXType.UI_SELECT_CARD);
	}
}
