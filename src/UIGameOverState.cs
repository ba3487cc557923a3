/*
 * Base panel for the game-over sequence. It starts one canvas height below its anchor and slides
 * to endPosition on Play. After the slide it waits defaultWaitTime seconds, stopping early on
 * fastForward, before Complete sets isDone. Subclasses override Play, Process or Complete to add
 * content or change timing.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIGameOverState : MonoBehaviour {
    public Panel_GameOver.GameOverState state;

    public GameObject _root;
    public RectTransform _rootRect;
    public Vector2 endPosition;

    //How much the root UI needs to "grow" when it first appears to reveal the animating UI parts
    public int heightRect;

    int oldHeightRect;

    public bool isDone;
    public bool fastForward;

    public float defaultWaitTime = 2;

    public GameObject help;

    public bool IsHelpVisible
    {
        get
        {
            return (help == null || help.activeSelf);
        }
    }

    void Awake()
    {
        SetStartPos();
    }

    public void SetStartPos()
    {
        _rootRect.anchoredPosition = new Vector2(0, -UICanvasController.GetHeight());
    }

    public virtual void Play(bool fast = false)
    {
        _root.SetActive(true);
        isDone = false;

        fastForward = fast;

        // Process receives the slide duration as its delay, so the wait starts once the panel
        // arrives.
        Go.to(_rootRect, fast ? 0.25f : 0.5f, new GoTweenConfig().anchoredPosition(endPosition).setEaseType(GoEaseType.BackOut));

        StartCoroutine(Process(fast ? 0.25f : 0.5f));
    }

    public virtual void Complete()
    {
        fastForward = false;
        isDone = true;
    }

    protected virtual IEnumerator Process(float delay)
    {
        yield return new WaitForSeconds(delay);

        float t = defaultWaitTime;
        // Waiting frame by frame means setting fastForward mid-wait ends it on the next frame.
        while (t > 0 && !fastForward)
        {
            t -= Time.deltaTime;
            yield return null;
        }

        Complete();
    }

    public void ShowHelp(bool show)
    {
        if (help != null)
        {
            help.SetActive(show);

            if (show)
            {
                // Each show saves the current height before adding 35, so hide restores only the
                // height from the last show. Hide changes nothing if that saved height is 0 or
                // less.
                oldHeightRect = heightRect;
                heightRect += 35;
            }
            else
            {
                if (oldHeightRect > 0)
                {
                    heightRect = oldHeightRect;
                }
            }
        }
    }
}
