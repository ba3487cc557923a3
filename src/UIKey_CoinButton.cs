using UnityEngine;
using UnityEngine.UI;

// A buy button priced in coins: disabled while the player has fewer coins than it costs.
public class UIKey_CoinButton : UIKey
{
	public Text costText;
	public int cost = 0;

	public void SetCost(int newCost)
	{
		cost = newCost;
		costText.text = cost.ToString();
		SetDisabled(GM.inst.currentSaveData.coins < cost);
	}

	void Update()
	{
		if (disabled != GM.inst.currentSaveData.coins < cost)
			SetDisabled(!disabled);
	}
}
