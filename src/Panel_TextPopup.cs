/*
 * Runs floating text popups and flying coin icons in screen space. Popups come from a local stack
 * pool and return through ReturnToPool; coins come from LM's pool and stay listed until
 * RemoveFromActiveCoins. Update drives them all, iterating backwards so the index stays valid if
 * an entry removes itself. It pops the player's cash queue whenever every flying coin is a big
 * one, including when none fly.
 */
using System.Collections.Generic;
using UnityEngine;

public class Panel_TextPopup : MonoBehaviour
{
	public static Panel_TextPopup inst = null;

	public TextPopup popupPrefab;

	public CoinIcon coinPrefab;

	public RectTransform worldPositionGemIcon;

	private Stack<TextPopup> pool = new Stack<TextPopup>();

	private List<TextPopup> activePopups = new List<TextPopup>();

	private List<CoinIcon> activeCoins = new List<CoinIcon>();

	private Dictionary<CoinIcon, bool> bigCoins = new Dictionary<CoinIcon, bool>();

	private void Awake()
	{
		inst = this;
	}

	private void Update()
	{
		for (int i = activePopups.Count - 1; i >= 0; i--)
			activePopups[i].DoUpdate();
		for (int i = activeCoins.Count - 1; i >= 0; i--)
			activeCoins[i].DoUpdate();
		Digger_Player p = Digger_Player.PrimaryPlayer;
		if (p != null && activeCoins.Count == bigCoins.Count)
			p.PopCashQueue();
	}

	public void DeployPopup(Vector3 worldPos, string text, Color color, float speed, float fadeTime, int scale)
	{
		TextPopup popup = pool.Count > 0 ? pool.Pop() : Instantiate(popupPrefab, transform);
		activePopups.Add(popup);
		popup.StartProcess(worldPos, text, color, speed, fadeTime, scale);
	}

	public void ReturnToPool(TextPopup popup)
	{
		popup._gameObject.SetActive(false);
		// Only a popup still listed as active is pushed, so returning it twice never pools it
		// twice.
		if (activePopups.Remove(popup))
			pool.Push(popup);
	}

	public void DeployGem(Vector3 spawnPos, Vector3 fromPos)
	{
		CoinIcon coin = SpawnCoin(CM.inst.theCamera.WorldToScreenPoint(spawnPos));
		coin.Deploy(CM.inst.theCamera.WorldToScreenPoint(fromPos), spawnPos);
	}

	public void SpamCoinsBig(int amount, Vector3 pos, bool giftPack = false)
	{
		// One coin per five of the amount, clamped to 1..15: 3 gives 1, 40 gives 8, 200 gives 15.
		for (int i = 0; i < Mathf.Clamp(amount / 5, 1, 15); i++)
		{
			CoinIcon coin = SpawnCoin(pos + (Vector3)(Random.insideUnitCircle * 50f));
			coin.Deploy(pos, pos);
			bigCoins[coin] = giftPack;
		}
	}

	private CoinIcon SpawnCoin(Vector3 screenPos)
	{
		CoinIcon coin = (CoinIcon)LM.inst.InstantiatePooledObject(coinPrefab, screenPos, Quaternion.identity);
		coin._transform.SetParent(transform, true);
		activeCoins.Add(coin);
		return coin;
	}

	public void RemoveFromActiveCoins(CoinIcon coin)
	{
		activeCoins.Remove(coin);
		bool giftPack;
		// Big coins flash the gift pack or missions coin icon on removal; any other coin pops the
		// player's cash queue.
		if (bigCoins.TryGetValue(coin, out giftPack))
		{
			bigCoins.Remove(coin);
			if (giftPack)
				Panel_GiftPackAward.inst.FlashCoinIcon();
			else
				Panel_Missions.inst.FlashCoinIcon();
		}
		else if (Digger_Player.PrimaryPlayer != null)
		{
			Digger_Player.PrimaryPlayer.PopCashQueue();
		}
	}
}
