/*
 * Converts the gems into coins up front and stores the remainder in the save. After the delay it
 * counts the coins up and the gems down over about one second, then shows the final numbers and
 * completes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// Turns the run's gems (plus those left over from earlier runs and the ad bonus) into coins; what doesn't make a whole coin is kept.
public class UIGameOverState_Resource : UIGameOverState
{
	public Text gemsText;
	public Text coinsText;

	public override void Play(bool fast = false)
	{
		base.Play(fast);

		if (!fast)
		{
			SM.inst.PlaySFX(SFXType.GO_EARN_COINS_SLIDE_IN, Vector3.zero);
		}
	}

	public static int GemsToCoins(int gems, int level, out int leftOverGems)
	{
		// Example: level 1 gives a rate of 0.03 and level 11 gives 0.036. At level 1, 150 gems
		// make 4.5, so the result is 4 coins, and RoundToInt(0.5 / 0.03) = 17 gems are kept.
		float rate = 0.03f * (1 + (level - 1) * 0.02f);
		float total = gems * rate;
		int coins = (int)total;
		leftOverGems = Mathf.RoundToInt((total - coins) / rate);
		return coins;
	}

	protected override IEnumerator Process(float delay)
	{
		SaveData save = GM.inst.currentSaveData;
		int gems = save.leftOverGems + Digger_Player.PrimaryPlayer.cashEarned + Panel_GameOver.inst.adBonusGems;
		int coins = GemsToCoins(gems, Digger_Player.PrimaryPlayer.level, out save.leftOverGems);
		save.AddCoins(coins);

		gemsText.text = gems.ToString();
		coinsText.text = "0";
		yield return new WaitForSeconds(delay);

		if (delay > 0.3f)
		{
			SM.inst.PlaySFX(SFXType.GO_NUMBER_CYCLE, Vector3.zero);
		}
		float counter = 0;
		float t = 1;
		while (t > 0)
		{
			t -= Time.deltaTime;
			counter += coins * Time.deltaTime;
			coinsText.text = string.Format("{0:0}", counter);
			gemsText.text = string.Format("{0:0}", gems - counter / Mathf.Max(coins, 1) * (gems - save.leftOverGems));
			if (!fastForward)
			{
				yield return null;
			}
		}

		coinsText.text = coins.ToString();
		gemsText.text = save.leftOverGems.ToString();
		Complete();
	}
}
