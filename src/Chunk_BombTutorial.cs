/*
 * Tutorial chunk for the bomb lesson that swaps the in-game prompts as the bomb goes off and as
 * the lesson ends. Finishing it turns tutorial mode off, hides both prompts and, when the card
 * bonus has a headstart depth, plays each used headstart card's sequence in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Chunk_BombTutorial : Chunk {

    public GameObject preExplodeRoot;
    public GameObject postExplodeRoot;

    /// <summary>
    /// Lets code holding a base Chunk reach this subtype; the base property returns null.
    /// </summary>
    public override Chunk_BombTutorial BombTutorialAccessor
    {
        get
        {
            return this;
        }
    }

    void Start()
    {
    }

    public void OnFinishedTutorial()
    {
        Debug.Log("Player finished second tutorial");

        LM.inst.tutorialActive = false;
        Panel_TutorialInGame.inst.ShowTutorial(false, string.Empty);
        Panel_TutorialInGame.inst.ShowTutorial2(false, string.Empty);

        if (CardM.inst.currentCardBonusInfo.headstartDepth > 0)
        {
            StartCoroutine(HeadstartProcess());
        }
    }

    IEnumerator HeadstartProcess()
    {
        // Each sequence is awaited before the next card is checked, and the revive flag is set
        // before every one.
        for (int i = 0; i < CardM.inst.currentCardBonusInfo.usedCards.Count; i++)
        {
            if (CardM.inst.currentCardBonusInfo.usedCards[i] != null && CardM.inst.currentCardBonusInfo.usedCards[i].HeadstartAccessor != null)
            {
                Panel_CardRevive.inst.reviveInProcess = true;
                yield return StartCoroutine(LM.inst.PlayHeadstartSequence(CardM.inst.currentCardBonusInfo.usedCards[i]));
            }
        }

        yield break;
    }

    public void OnBombExploded()
    {
        Panel_TutorialInGame.inst.ShowTutorial2(false, string.Empty);
        Panel_TutorialInGame.inst.ShowTutorial(true, "TUTORIAL_INGAME_10");
    }
}
