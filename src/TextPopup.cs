/*
 * Shows a pooled floating text label above a world position. StartProcess activates it, sets the
 * text, colour, font size and speed, gives it a 1.6 second lifetime and starts its animation. A
 * caller must then call DoUpdate every frame. In the Pop stage, DoUpdate projects the world target
 * to screen space through the camera and counts down the lifetime. When the lifetime runs out, the
 * popup stops its animation and returns itself to Panel_TextPopup's pool.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Interactable/Text Popup")]
public class TextPopup : MonoBehaviour
{
    public enum PopupStages
    {
        Pooled = 0,
        Pop = 1,
        Wait = 2,
        Fade = 3
    }

    public Animation _anim;
    public Vector3 worldTarget;
    public GameObject _gameObject;
    public RectTransform _transform;
    
    float startTime;
    float endTime;

    // UI
    public CanvasGroup canvas;
    public Text uiText;
    bool startedFade;
    bool isSet = false;
    PopupStages stage;
    Vector3 pos;
    Vector3 offset;

    float speedMulti = 1f;
    float fadeT = 0.25f;
    float poolTimer = 1f;
    
    public void StartProcess(Vector3 target, string displayText, Color textColor, float speed, float fadeTime, int scale)
    {
        // Set Display Text
        _gameObject.SetActive(true);
        worldTarget = target;
        startTime = Time.unscaledTime;
        uiText.text = displayText;
        uiText.color = textColor;
        speedMulti = speed;      
        uiText.fontSize = scale;
        // The timer is reset here so a reused popup gets a full lifetime. DoUpdate subtracts
        // Time.deltaTime, so the countdown follows scaled time even though startTime is taken from
        // unscaled time.
        poolTimer = 1.6f;

        stage = PopupStages.Pop;
        _anim.Play();
    }

    /// <summary>
    /// Takes a GoTween argument so it can serve as a tween completion callback. It deactivates the
    /// object before handing it back to the pool.
    /// </summary>
    void RePool(AbstractGoTween tween)
    {
        _gameObject.SetActive(false);
        Panel_TextPopup.inst.ReturnToPool(this);
    }

    public void DoUpdate()
    {
        if (stage == PopupStages.Pop)
        {
            if (_transform != null && CM.inst != null && CM.inst.theCamera != null)
            {
                pos = CM.inst.theCamera.WorldToScreenPoint(worldTarget);
                // WorldToScreenPoint puts camera distance in z, so it is cleared before the value
                // is used as a UI position.
                pos.z = 0f;
                _transform.position = pos;
            }

            poolTimer -= Time.deltaTime;
            if (poolTimer < 0f)
            {
                // The stage changes first, so later DoUpdate calls do nothing until StartProcess
                // sets Pop again.
                stage = PopupStages.Pooled;
                _anim.Stop();
                Panel_TextPopup.inst.ReturnToPool(this);
            }
        }
    }
}
