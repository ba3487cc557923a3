/*
 * Base class for stat rows on the stats panel. On each enable it fills in the localized name and
 * the lifetime value text from the subclass. If a this-run label exists and Panel_Stats has a
 * player container, it also shows the run value with a "+" prefix. Subclasses override
 * GetValueText and GetThisRunText, which return empty strings by default.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/UIStatWidget")]
public class UIStatWidget : MonoBehaviour
{
    public RectTransform _rect;
    public LocalizationLabel_Format statNameText;
    public Text statValueText;
    public Text statPercText;
    public Text statThisRunText;

    public string nameTextKey = string.Empty;

    private void OnEnable()
    {
        SetNameText();
        statValueText.text = GetValueText();

        if (statThisRunText != null)
        {
            if (Panel_Stats.inst.playerContainer != null)
            {
                string runTextValue = GetThisRunText();

                // Subclasses return zero counts as empty strings, so those stay blank instead of
                // becoming "+0".
                if (!string.IsNullOrEmpty(runTextValue))
                {
                    runTextValue = string.Format("+{0}", runTextValue);
                }

                statThisRunText.text = runTextValue;
            }
            else
            {
                // With no player container the run text is cleared and GetThisRunText is never
                // called, so overrides can read playerContainer without a null check.
                statThisRunText.text = string.Empty;
            }            
        }
    }

    protected virtual void SetNameText()
    {
        statNameText.PopulateText(nameTextKey);
    }

    protected virtual string GetValueText()
    {
        return string.Empty;
    }

    protected virtual string GetThisRunText()
    {
        return string.Empty;
    }
}
