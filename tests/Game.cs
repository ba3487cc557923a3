using System.IO;
using Xunit;

// What every test starts from: the scene built on a save folder (a fresh one if none), then typed commands read back with `screen`.
public static class Game
{
	/// <summary>
	/// This is read from the game manager each time, so after a reboot it is the newly loaded save.
	/// </summary>
	public static SaveData Save => GM.inst.currentSaveData;

	public static string NewFolder() => Directory.CreateTempSubdirectory("digby").FullName;

	public static string Start(string data = null)
	{
		// The folder is set in the environment before the scene builds, so the build loads that
		// save. Returning it lets a test boot again on the same save.
		data = data ?? NewFolder();
		System.Environment.SetEnvironmentVariable("DIGBY_DATA_PATH", data);
		Scene.Build();
		return data;
	}

	public static string Do(params string[] lines)
	{
		// Every command must return "". Any refusal or error text fails the test at that command.
		foreach (string line in lines) Assert.Equal("", Commands.Execute(line));
		return Commands.Execute("screen");
	}
}
