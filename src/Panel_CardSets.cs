/*
 * Lists every available card set as a scrollable vertical column, with unlocked sets placed first.
 * Gaining focus rebuilds the list and fades this panel in while the card slot manager fades out.
 * The first visit also sets the save data's opened flag and saves. Losing focus fades the panel
 * out and turns the root off after a short real-time delay. Entries are cloned from a prefab once
 * and reused by index. UpdateCanvases passes each entry's result on to the next one to decide what
 * it shows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Populates info about card sets
/// </summary>
public class Panel_CardSets : UIContainer
{
    public static Panel_CardSets inst = null;

    public RectTransform canvasRect;
    public GameObject _root;
    public CanvasGroup _mainCanvasGroup;
    public UICardSet cardSetPrefab;
    public RectTransform content;

    /// <summary>
    /// Unscaled time before which UpdateCanvases returns without doing anything.
    /// </summary>
    float nextCanvasRefresh;

    /// <summary>
    /// Reused by index on every Populate call; entries are added as needed and never removed.
    /// </summary>
    private List<UICardSet> spawnedSets = new List<UICardSet>();

    void Awake()
    {
        inst = this;
    }

    public void Show(bool state, bool instant = false)
    {
        _mainCanvasGroup.SetCanvas(state, 0.3f);
        UICardSlotManager.inst.canvas.SetCanvas(!state, 0.5f);

        if (!state)
        {
            // The 0.3 s delay matches the fade length, so the root turns off only after it has
            // faded.
            StartCoroutine(ToggleRoot(0.3f, false));
        }
        else
        {
            // Stops a pending ToggleRoot from an earlier hide, so it can't switch the root off
            // again after this reactivates it.
            StopAllCoroutines();
            _root.SetActive(true);
        }
    }

    IEnumerator ToggleRoot(float delay, bool state)
    {
        yield return new WaitForSecondsRealtime(delay);

        _root.SetActive(state);
    }

    protected override void OnGainedFocus(ContainerFocusReason reason)
    {
        base.OnGainedFocus(reason);

        Populate();
        Show(true);
        
        // One-time flag. After the first opening, the help marker stays hidden and later visits
        // skip the save.
        if (!GM.inst.currentSaveData.hasOpenedCardSets)
        {
            Panel_CardInventory.inst.cardSetsHelp.SetActive(false);
            GM.inst.currentSaveData.hasOpenedCardSets = true;
            GM.inst.SaveGame();
        }
    }

    protected override void OnLostFocus(ContainerFocusReason reason)
    {
        base.OnLostFocus(reason);

        Show(false);
    }

    /// <summary>
    /// Populates all the data
    /// </summary>
    public void Populate()
    {
        UICardSet instCS = null;
        // The first entry's top sits at y -140, and each later entry is placed below the previous
        // one with a 10 unit gap.
        Vector2 screenPos = new Vector2(0, -140);

        List<CardSet> sortedSets = new List<CardSet>();
        List<CardSet> sortedSetsLocked = new List<CardSet>();

        // sort into locked and non locked first
        for (int i = 0; i < CardM.inst.availableCardSets.Count; i++)
        {
            if (GM.inst.currentSaveData.GetSetData(CardM.inst.availableCardSets[i]) != null)
            {
                sortedSets.Add(CardM.inst.availableCardSets[i]);
            }
            else
            {
                sortedSetsLocked.Add(CardM.inst.availableCardSets[i]);
            }
        }

        // Unlocked sets fill the first indices and the rest get null. For example, with 5
        // available sets and 3 unlocked, indices 0 to 2 show their set and use heightOpen, while
        // indices 3 and 4 are populated with null and use heightLocked.
        for (int i = 0; i < CardM.inst.availableCardSets.Count; i++)
        {
            if (spawnedSets.Count <= i)
            {
                instCS = GameObject.Instantiate(cardSetPrefab, cardSetPrefab._transform.position, cardSetPrefab._transform.rotation, cardSetPrefab._transform.parent);
                instCS._transform.localScale = Vector3.one;
                instCS.gameObject.SetActive(true);

                spawnedSets.Add(instCS);
            }
            else
            {
                instCS = spawnedSets[i];
            }

            instCS._transform.anchoredPosition = screenPos;

            if (i < sortedSets.Count)
            {
                instCS.Populate(sortedSets[i], GM.inst.currentSaveData.GetSetData(sortedSets[i]));
                screenPos.y -= instCS.heightOpen + 10f;
            }
            else
            {
                instCS.Populate(null, null);
                screenPos.y -= instCS.heightLocked + 10f;
            }
        }

        // The final y is negative, so its absolute value is the total stacked height plus the top
        // offset, and the content can scroll over every entry.
        content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Abs(screenPos.y));  // sets the minimum size of the content
        UpdateCanvases();
    }

    /// <summary>
    /// Tells all card set elements to update what card displays are visible
    /// </summary>
    public void UpdateCanvases()
    {
        // Limits the refresh to at most once every 0.125 s of unscaled time, however often this is
        // called.
        if (nextCanvasRefresh < Time.unscaledTime)
        {
            bool nextObjNeedsEnabled = false;
            nextCanvasRefresh = Time.unscaledTime + 0.125f;

            for (int i = 0; i < spawnedSets.Count; i++)
            {
                // Each entry gets the previous entry's returned flag and returns the flag for the
                // one after it, so the order of spawnedSets matters.
                nextObjNeedsEnabled = spawnedSets[i].SetCanvasState(nextObjNeedsEnabled);
            }
        }
    }

    public void OpenShopAtFeatured()
    {
        // Sets the shop's stored view index and clears its first-view flag before focusing, so
        // these values are in place when it gains focus.
        Panel_Shop.inst.lastView = 1;
        Panel_Shop.inst.firstView = false;
        Panel_Shop.inst.FocusOnThis();
    }
}
