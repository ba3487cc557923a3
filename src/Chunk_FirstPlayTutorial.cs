/*
 * Runs the first-play tutorial inside its own chunk: trigger methods, called as the player reaches
 * each stage, switch which prompt root is visible, set the finger hint and prompt text, and log
 * the stage to analytics. Start puts the level in practice mode, spawns two tunnelling enemies and
 * moves the player spawn point to the bottom of the chunk. Being returned by
 * FirstPlayTutorialAccessor makes the base chunk load and link without spreading the work over
 * frames. Disabling the chunk kills the enemies still above the kill volume.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class Chunk_FirstPlayTutorial : Chunk {

    public GameObject movementTuteRoot;
    public GameObject digTuteRoot;
    public GameObject enemiesRoot;
    public GameObject explodeRoot;
    public GameObject tapRoot;
    public GameObject swipeRoot;
    public GameObject tapDirRoot;

    public Transform[] tutorialtext;

    public override Chunk_FirstPlayTutorial FirstPlayTutorialAccessor
    {
        get
        {
            return this;
        }
    }

    void Start()
    {
        SetTutorialActive(movementTuteRoot);

        // Practice mode also makes the base Chunk keep bombs out of chunks 0 to 2 and fix the
        // addition set of chunk 1.
        LM.inst.practiceMode = true;

        // Both tunnellers are placed relative to the chunk root and flagged as tutorial enemies
        // heading right.
        var firstTunneller = LM.inst.SpawnBadGuy(BadGuyType.HorizontalTunneller, _root.TransformPoint(new Vector3(0, -23, 0)), Quaternion.identity) as Digger_BadGuy_Horizontal;
        if (firstTunneller != null)
        {
            firstTunneller.isTutorial = true;
            firstTunneller.ChangeDirection(DiggerMoveDirection.Right);
        }

        var secondTunneller = LM.inst.SpawnBadGuy(BadGuyType.HorizontalTunneller, _root.TransformPoint(new Vector3(-5, -22, 0)), Quaternion.identity) as Digger_BadGuy_Horizontal;
        if (secondTunneller != null)
        {
            secondTunneller.isTutorial = true;
            secondTunneller.ChangeDirection(DiggerMoveDirection.Right);
        }

        LM.inst.overrideSpawnPoint = true;
        // The override makes the player start at the bottom of this chunk.
        LM.inst.newSpawnPoint = GetBottomOfChunk();

        ActivateTapTrigger();

        LogTutorial(1);
    }

    void OnDisable()
    {
        // Enemies are gathered into a separate list before any Kill call, so the static badGuys
        // list is not being walked while kills run.
        List<Digger_BadGuy> badToRemove = new List<Digger_BadGuy>();
        for(int i = 0; i < Digger_BadGuy.badGuys.Count; i++)
        {
            if (Digger_BadGuy.badGuys[i] != null)
            {
                // Only enemies above the kill volume are removed.
                if (Digger_BadGuy.badGuys[i]._transform.position.y > LM.inst.killVolume._transform.position.y)
                {
                    badToRemove.Add(Digger_BadGuy.badGuys[i]);
                }
            }
        }

        for(int i = 0; i < badToRemove.Count; i++)
        {
            badToRemove[i].Kill(null, null, KillReason.Volume);
        }
    }

    /// <summary>
    /// Marks the swipe tutorial as seen in the save data, hides every root and prompt and brings
    /// the HUD back; logs step 6.
    /// </summary>
    public void OnTutorialComplete()
    {
        Debug.LogWarning("Tutorial complete");

        LM.inst.tutorialActive = false;
        GM.inst.currentSaveData.seenSwipeMovementTutorial = true;
        SetTutorialActive(null);
        LM.inst.SetupProgressDisplays();
        ActivateTapDirTrigger_Off();

        InGameHUD.inst.Toggle(true, true);

        LogTutorial(6);
    }

    public void ActivateTapTrigger()
    {
        Panel_TutorialInGame.inst.SetFinger(2);

        SetTutorialActive(null);
    }

    public void ActivateSwipeTrigger()
    {
        Panel_TutorialInGame.inst.SetFinger(1);

        SetTutorialActive(null);
    }

    public void ActivateSwipeTrigger_Off()
    {
        Panel_TutorialInGame.inst.SetFinger(2);
        SetTutorialActive(null);
    }

    
    public void ActivateFingersOff()
    {
        Panel_TutorialInGame.inst.SetFinger(-1);
    }

    public void ActivateFingersLeftSwipe()
    {
        Panel_TutorialInGame.inst.ShowTutorial(false, string.Empty);
        
        Panel_TutorialInGame.inst.SetFinger(3);

        SetTutorialActive(null);
    }



    public void ActivateTapDirTrigger_Off()
    {
        Panel_TutorialInGame.inst.ShowTutorial(false, string.Empty);
        Panel_TutorialInGame.inst.SetFinger(-1);

        SetTutorialActive(null);
    }

    public void ActivateDigTrigger()
    {
        Panel_TutorialInGame.inst.SetFinger(2);
        Panel_TutorialInGame.inst.ShowTutorial(true, "TUTORIAL_INGAME_04");

        SetTutorialActive(digTuteRoot);

        LogTutorial(2);
    }

    public void ActivateEnemyTrigger()
    {
        Panel_TutorialInGame.inst.ShowTutorial(true, "TUTORIAL_INGAME_05");
        Panel_TutorialInGame.inst.SetFinger(0);
        SetTutorialActive(enemiesRoot);

        // Takes the player off auto-move and points it down for the enemy stage.
        Digger_Player.PrimaryPlayer.autoMove = false;
        Digger_Player.PrimaryPlayer.stoppedThisTap = false;
        Digger_Player.PrimaryPlayer.ChangeDirection(DiggerMoveDirection.Down);

        LogTutorial(3);
    }

    public void ActivateExplodeTrigger()
    {
        Panel_TutorialInGame.inst.ShowTutorial(true, "TUTORIAL_INGAME_06");

        SetTutorialActive(explodeRoot);

        LogTutorial(4);
    }

    public void ActivateFinalTrigger()
    {
        Panel_TutorialInGame.inst.ShowTutorial(true, "TUTORIAL_INGAME_07");

        SetTutorialActive(null);

        LogTutorial(5);

        // Clears two shafts at x -2 and x 0 from y -33 to -36, plus one cell beside each at y -33;
        // these positions are passed as given, not through the chunk root like the enemy spawns.
        LM.inst.ClearTile(new Vector3(-3, -33, 0), this, true);
        LM.inst.ClearTile(new Vector3(-2, -33, 0), this, true);
        LM.inst.ClearTile(new Vector3(-2, -34, 0), this, true);
        LM.inst.ClearTile(new Vector3(-2, -35, 0), this, true);
        LM.inst.ClearTile(new Vector3(-2, -36, 0), this, true);

        LM.inst.ClearTile(new Vector3(1, -33, 0), this, true);
        LM.inst.ClearTile(new Vector3(0, -33, 0), this, true);
        LM.inst.ClearTile(new Vector3(0, -34, 0), this, true);
        LM.inst.ClearTile(new Vector3(0, -35, 0), this, true);
        LM.inst.ClearTile(new Vector3(0, -36, 0), this, true);
    }

    /// <summary>
    /// Shows only the root equal to go; null hides all seven.
    /// </summary>
    void SetTutorialActive(GameObject go)
    {
        movementTuteRoot.SetActive(movementTuteRoot == go);
        digTuteRoot.SetActive(digTuteRoot == go);
        enemiesRoot.SetActive(enemiesRoot == go);
        explodeRoot.SetActive(explodeRoot == go);
        swipeRoot.SetActive(swipeRoot == go);
        tapRoot.SetActive(tapRoot == go);
        tapDirRoot.SetActive(tapDirRoot == go);
    }

    /// <summary>
    /// Sends a Tutorial analytics event with the stage number: 1 at Start, 2 dig, 3 enemies, 4
    /// explode, 5 final, 6 complete.
    /// </summary>
    public void LogTutorial(int step)
    {
        string eventName = "Tutorial";
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("Step", step);
        Analytics.CustomEvent(eventName, parameters);
    }
}
