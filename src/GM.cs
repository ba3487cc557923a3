/*
 * A singleton holding the game-wide save data and shop inventory. Awake loads the compressed JSON
 * save, flags a changed build, runs a weekly reset that has come due and sets the frame rate from
 * the battery option. Saving compresses the dumped data back to the same file, and quitting saves.
 * The remaining methods wrap the platform social API for leaderboards and achievements, signing in
 * first when the user is not authenticated.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using TinyJSON;

public class GM : MonoBehaviour
{
	public static GM inst = null;

	public enum LeaderboardType
	{
		Depth,
		Gems
	}

	public const string SAVE_FILE = "digby.sav";

	public SaveData currentSaveData;
	public ShopInventory currentShopInventory = new ShopInventory();

	public bool forcePracticeMode = false;
	public bool showUpdateMessage = false;
	public bool finishedProcessingAndroid = false;

	// The clock at launch, moved on by the frame loop's real time.
	private DateTime launchTime = DateTime.Now;

	public string rateUsURL = "market://details?id=com.sollerio.digby";

	public int costCharacters { get { return currentShopInventory.costCharacters; } }
	public int MEDIUM_PACK_COST { get { return currentShopInventory.medC; } }
	public int LARGE_PACK_COST { get { return currentShopInventory.larC; } }
	public int FREEGIFT_FREQUENCY_MINUTES { get { return currentShopInventory.freFreq; } }

	static string SavePath { get { return Path.Combine(Application.persistentDataPath, SAVE_FILE); } }

	void Awake()
	{
		inst = this;
		// Application.version must parse as an invariant-culture float. It is compared with the
		// saved build to set showUpdateMessage, which a fresh save never sets.
		float build = float.Parse(Application.version, CultureInfo.InvariantCulture);
		bool loaded = LoadGame();
		showUpdateMessage = loaded && currentSaveData.buildVersion != build;
		currentSaveData.buildVersion = build;
		// Runs after loading, so a save whose stored week boundary has already passed gets its
		// week change at launch.
		if (GetNowTime() >= currentSaveData.nextWeekReset)
		{
			currentSaveData.ProcessWeekChange();
		}
		Application.targetFrameRate = currentSaveData.opt_conserveBattery ? 30 : 60;
		finishedProcessingAndroid = true;
	}

	bool LoadGame()
	{
		if (File.Exists(SavePath))
		{
			try
			{
				// Any read, decompress or parse error, or a null result, falls through to a fresh
				// SaveData, and LoadGame then returns false.
				currentSaveData = JSON.Load(ZipHelper.UncompressString(File.ReadAllText(SavePath))).Make<SaveData>();
				if (currentSaveData != null)
					return true;
			}
			catch (Exception e)
			{
				Debug.LogWarning("Save file unreadable, starting a new game: " + e.Message);
			}
		}
		currentSaveData = new SaveData();
		return false;
	}

	// cloudBackup: there is no cloud save off the devices; the local file is always written.
	public void SaveGame(bool force = true, bool cloudBackup = false)
	{
		currentSaveData.PrepareForSave();
		File.WriteAllText(SavePath, ZipHelper.CompressString(JSON.Dump(currentSaveData)));
	}

	void OnApplicationQuit()
	{
		SaveGame(true, true);
	}

	public DateTime GetNowTime()
	{
		// Adds the real seconds since startup to the launch clock. For example, 90.5 s after a
		// 10:00:00 launch gives 10:01:30.5.
		return launchTime.AddSeconds(Time.realtimeSinceStartup);
	}

	public bool IsWeekend()
	{
		DayOfWeek day = GetNowTime().DayOfWeek;
		return day == DayOfWeek.Saturday || day == DayOfWeek.Sunday;
	}

	public void ReportLeaderboardScore(LeaderboardType type, int score)
	{
		Social.ReportScore(score, type.ToString(), success => Debug.Log(string.Format("Leaderboard {0} {1}: {2}", type, score, success)));
	}

	public void ToggleGooglePlayGames()
	{
		// A user who is already signed in is left alone. Otherwise sign-in runs, and the arrow
		// menu is rebuilt with its current open state to show the result.
		if (Social.localUser.authenticated)
			return;
		Social.localUser.Authenticate(success =>
		{
			Debug.Log("Google Play Games sign in: " + (success ? "signed in" : "failed"));
			if (UIArrowMenuController.inst != null)
				UIArrowMenuController.inst.Populate(UIArrowMenuController.inst.isOpen);
		});
	}

	public void TryOpenGoogleLeaderboards()
	{
		if (Social.localUser.authenticated)
			Social.ShowLeaderboardUI();
		else
			ToggleGooglePlayGames();
	}

	public void TryOpenGoogleAchievements()
	{
		if (Social.localUser.authenticated)
			Social.ShowAchievementsUI();
		else
			ToggleGooglePlayGames();
	}

	public void OnClickedRateUs()
	{
		currentSaveData.hasAskedRateUsFixed = true;
		Application.OpenURL(rateUsURL);
		SaveGame(true, false);
	}

	public bool CheckForReplayKit()
	{
		return Application.platform == RuntimePlatform.IPhonePlayer;
	}
}
