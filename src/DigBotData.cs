/*
 * Holds one dig bot's upgrade levels, bucket fill and name; its last dig time travels through
 * TinyJSON as a DateTime.ToBinary long, with -1 meaning never set.
 */
using System;
using TinyJSON;


public class DigBotData
{
	public int speedLevel = 0;
	public int bucketLevel = 0;
	public int bucketContents = 0;
	public string botName = string.Empty;

	[TinyJSON.Exclude] public DateTime lastDigTime;
	public long lastDigSerialized = -1;

	public DigBotData()
	{
		
	}

	[TinyJSON.AfterDecode] public void OnDeserialized()
	{
		if (lastDigSerialized != -1)
		{
			lastDigTime = DateTime.FromBinary(lastDigSerialized);
		}
	}
	
	public void BeforeSerialize()
	{
		lastDigSerialized = lastDigTime.ToBinary();
	}
}
