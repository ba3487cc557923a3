/*
 * Shows the save's coin string, refreshed on enable and on LM.onCoinsModified while enabled;
 * coinRect sits left of the label.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Purchasing;
 

public class UICurrentCoinDisplay : MonoBehaviour 
{
    public Text coinLabel;

    public RectTransform coinRect;

    // Use this for initialization
    void OnEnable ()
	{
        UpdateText();
        LM.onCoinsModified += UpdateText;
    }

    void OnDisable()
    {
        LM.onCoinsModified -= UpdateText;
    }
    void UpdateText()
    {
        if (GM.inst.currentSaveData == null || coinLabel.text == null)
            return;
        
        coinLabel.text = GM.inst.currentSaveData.GetCointString();
        if (coinRect != null)
        {
            float width = coinLabel.preferredWidth;
            // Offsets coinRect by the label's preferred width: a 90-wide label puts it at x -90.
            float pos = -(width * 1f);
            coinRect.anchoredPosition = new Vector2(pos, 0);
        }
    }

    void Reset()
    {
        if (coinLabel == null)
        {
            coinLabel = GetComponent<Text>();
        }
    }
}
