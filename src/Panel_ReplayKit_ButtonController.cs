/*
 * Refreshes the recording button blockers every 0.1 s of unscaled time and asks Panel_ReplayKit to
 * update its status label, so this keeps running while the game is paused.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class Panel_ReplayKit_ButtonController : MonoBehaviour
{
    public GameObject buttonShare_Blocker;
    public GameObject buttonShare_Black;

    public GameObject buttonShare;
    public GameObject buttonRecord;
    public GameObject buttonStop;

    public RectTransform[] playStopButtonRect;
    public RectTransform shareButtonRect;
    public RectTransform shareBlockerRect;

    /// <summary>
    /// Holds the next unscaled time for a refresh. It starts at 0, so the first Update refreshes at
    /// once.
    /// </summary>
    private float nextStep = 0f;

    void Update()
    {
        if (nextStep < Time.unscaledTime)
        {
            nextStep = Time.unscaledTime + 0.1f;
            SetButtonBlockerStates();
            Panel_ReplayKit.inst.UpdateStatus();
        }             
    }

    void SetButtonBlockerStates()
    {
    }
}
