/*
 * Holds the tile themes and player characters and tracks the current theme. Setting currentIndex
 * also sets current, which the background getters read. Awake picks the save's theme, or a random
 * unlocked one when shuffle is on. Lookups by ThemeTypes index themeItems by the enum value, so
 * the list must follow the enum's order. Character lookups search by skin and fall back to the
 * first player.
 */
using System.Collections.Generic;
using UnityEngine;

public class TM : MonoBehaviour
{
	[System.Serializable]
	public class ThemeItem
	{
		public TileTheme theme;
		public Sprite themeSprite;
		public Sprite storeIcon;
		public string storeURL = string.Empty;
	}

	[System.Serializable]
	public class PlayerStoreItem
	{
		public PlayerSkin skin;
		public Sprite storeIcon;
		public string storeURL = string.Empty;
	}

	public static TM inst = null;

	public List<ThemeItem> themeItems = new List<ThemeItem>();
	public List<ThemeItem> themeItemsV1 = new List<ThemeItem>();
	public Mesh[] themeInvincibleJoins = new Mesh[256];
	public List<Digger_Player> players = new List<Digger_Player>();
	public List<PlayerStoreItem> playerStoreItems = new List<PlayerStoreItem>();

	public TileTheme current;

	private int index;

	public int currentIndex
	{
		get { return index; }
		set
		{
			index = value;
			current = themeItems[value].theme;
		}
	}

	private void Awake()
	{
		inst = this;
		SaveData save = GM.inst.currentSaveData;
		// The random theme's own themType becomes the index, so it must match that theme's place
		// in themeItems.
		currentIndex = save.shuffleTheme ? (int)GetRandomTheme().themType : (int)save.CurrentTheme;
	}

	public int SetTile(TileType tileType, Renderer ren, MeshFilter mf, int level, int themeIdx, float y)
	{
		// An index out of range falls back to the current theme, and the index used is returned;
		// for example, -1 with current 3 draws with theme 3 and returns 3.
		if (themeIdx < 0 || themeIdx >= themeItems.Count)
			themeIdx = currentIndex;
		themeItems[themeIdx].theme.SetTile(tileType, ren, mf, level, y);
		return themeIdx;
	}

	public void SetTheme(ThemeTypes t)
	{
		currentIndex = (int)t;
	}

	public TileTheme GetTheme(ThemeTypes t)
	{
		// Random has no theme of its own and gives null.
		return t == ThemeTypes.Random ? null : themeItems[(int)t].theme;
	}

	public TileTheme GetRandomTheme()
	{
		// Keeps themes whose levelUnlock is at most the save's level; if none qualifies,
		// Random.Range(0, 0) gives 0 and indexing the empty list throws.
		List<ThemeItem> unlocked = themeItems.FindAll(t => t.theme.levelUnlock <= GM.inst.currentSaveData.level);
		return unlocked[Random.Range(0, unlocked.Count)].theme;
	}

	public Material GetBackground(int i)
	{
		return current.tilesBackgroundMaterial[i];
	}

	public Color GetBackgroundColor()
	{
		return current.cameraBackgroundColor;
	}

	public Sprite GetCurrentThemeSprite()
	{
		return themeItems[currentIndex].themeSprite;
	}

	public Digger_Player GetPlayer(PlayerSkin s)
	{
		// An unowned skin gets the first player in the list.
		return GM.inst.currentSaveData.DoesOwnSkin(s) ? GetPlayer_Customise(s) : players[0];
	}

	public Digger_Player GetPlayer_Customise(PlayerSkin s)
	{
		return players.Find(p => p.skinType == s);
	}

	public Digger_Player GetRandomPlayer(PlayerSkin previous)
	{
		List<Digger_Player> owned = players.FindAll(p => GM.inst.currentSaveData.DoesOwnSkin(p.skinType) && p.skinType != previous);
		// Chooses among owned skins other than the previous one. With none, it falls back to
		// GetPlayer(previous), which gives that skin if owned, else players[0].
		return owned.Count > 0 ? owned[Random.Range(0, owned.Count)] : GetPlayer(previous);
	}

	public Sprite GetStoreIconByTheme(ThemeTypes t)
	{
		return themeItems[(int)t].storeIcon;
	}

	public string GetStoreURLByTheme(ThemeTypes t)
	{
		return themeItems[(int)t].storeURL;
	}

	public Sprite GetStoreIconByCharacter(PlayerSkin s)
	{
		PlayerStoreItem item = playerStoreItems.Find(p => p.skin == s);
		// A skin without a store entry gives a null icon here and an empty URL below.
		return item != null ? item.storeIcon : null;
	}

	public string GetStoreURLByCharacter(PlayerSkin s)
	{
		PlayerStoreItem item = playerStoreItems.Find(p => p.skin == s);
		return item != null ? item.storeURL : string.Empty;
	}
}
