/*
 * Simulates idle digging bots. Each bot earns one gem per dig interval into its bucket, and the
 * code catches up on elapsed time by moving lastDigTime forward in whole intervals. When the save
 * data allows auto-emptying, full buckets are moved into botGemStore, mission progress is
 * reported, and the digbots panel is refreshed if it is selected. Helper methods derive intervals,
 * bucket sizes, costs and countdowns from each bot's levels and lastDigTime, for both the loop and
 * UI queries. Update does nothing until currentSaveData exists.
 */
using UnityEngine;
using System;

public class DBM : MonoBehaviour {
	public static DBM inst = null;
	public int[] metreUnlockRequirements;
	private DigBotData db;
	public string[] botNames = new string[]{ "Nancy", "Steve", "Barb", "Fido", "Lucky" };
	public int digbotBaseCost=50;

	/// <summary>
	/// Starting at -1 means the first once-per-second check in CanRanUpdate passes at once, since
	/// Time.time is never negative.
	/// </summary>
	private float nextUpdate=-1;
	
	private void Awake(){
		inst = this;
	}
	
	void Update () {
		if(GM.inst.currentSaveData == null) return;
		if(!CanRanUpdate()) return;
		DateTime now = GM.inst.GetNowTime();
		for(int i=0;i<GM.inst.currentSaveData.bots.Count;i++){
			db = GM.inst.currentSaveData.bots[i];
			
			// Catches up on offline or skipped time: with a 60s interval and 150s elapsed, two
			// gems are added and lastDigTime moves 120s forward, keeping the 30s remainder toward
			// the next gem.
			while(!IsBucketFull(db) && now-db.lastDigTime >= TimeSpan.FromSeconds(GetTimeToDigTileInSeconds(db))){
				db.lastDigTime += TimeSpan.FromSeconds(GetTimeToDigTileInSeconds(db));
					if(db.bucketContents < GetBucketSize(db)){
						db.bucketContents = Mathf.Clamp(db.bucketContents+1,0,GetBucketSize(db));
						//add another gem to the teetering pile per bot
						if(db.bucketContents == GetBucketSize(db) && GM.inst.currentSaveData.CanAutoEmptyBucket(db.lastDigTime)){
							//empty it out
							GM.inst.currentSaveData.botGemStore += db.bucketContents;
							MM.inst.ProcessMissionProgressDigBots(db.bucketContents);
							db.bucketContents = 0;
							if(Panel_Digbots.inst != null && Panel_Digbots.inst.selected){
								Panel_Digbots.inst.SetSelected(Panel_Digbots.inst.selectedBot);
							}
						}
						if(Panel_Digbots.inst != null && Panel_Digbots.inst.selected){
							Panel_Digbots.inst.OnBotDugATile(GM.inst.currentSaveData.bots[i]);
						}
					}else if(GM.inst.currentSaveData.CanAutoEmptyBucket(db.lastDigTime)){
						GM.inst.currentSaveData.botGemStore += db.bucketContents;
						db.bucketContents=0;
					}else{
						db.lastDigTime = now;
					}
			}
			
			
			// After catching up, a full bucket that may auto-empty is emptied here, and
			// lastDigTime is set one interval ahead of now.
			if(GM.inst.currentSaveData.CanAutoEmptyBucket(db.lastDigTime) && IsBucketFull(db)){
				//empty it out
				db.lastDigTime = now + TimeSpan.FromSeconds(GetTimeToDigTileInSeconds(db));
				GM.inst.currentSaveData.botGemStore += db.bucketContents;
				MM.inst.ProcessMissionProgressDigBots(db.bucketContents);
				db.bucketContents = 0;
				if(Panel_Digbots.inst != null && Panel_Digbots.inst.selected){
					Panel_Digbots.inst.SetSelected(Panel_Digbots.inst.selectedBot);
				}	
			}
			
		}
	}
	
	/// <summary>
	/// Runs the simulation every 10th frame while either digbot panel is selected, otherwise at
	/// most once per second.
	/// </summary>
	private bool CanRanUpdate(){
		if(Panel_Digbots.inst.selected || Panel_Digbots_Upsell.inst.selected){
			return Time.frameCount%10 == 0 ;
		}else{
			if(Time.time > nextUpdate){
				nextUpdate = Time.time + 1f;//this value is basically how frequently the calc is done when not in panel
				return true;
			}
		}
		return false;
	}


	public TimeSpan TimeToNextDig(DigBotData db){
		// The dig interval minus the time since lastDigTime; it goes negative when a dig is
		// overdue.
		return TimeSpan.FromSeconds(GetTimeToDigTileInSeconds(db)) - (GM.inst.GetNowTime() - db.lastDigTime);
	}
	
	public TimeSpan TimeToFull(DigBotData db){
		// Adds full intervals for the remaining slots after the next gem: size 50, contents 48,
		// 60s interval and 20s to the next dig gives 20 + 60*1 = 80s.
		return TimeToNextDig(db) + TimeSpan.FromSeconds(GetTimeToDigTileInSeconds(db) * (GetBucketSize(db)-db.bucketContents-1) );
	}
	
	public DigBotData AddNewDigBot(){
		DigBotData db = new DigBotData();
		if(botNames.Length > GM.inst.currentSaveData.bots.Count){
			db.botName = botNames[ GM.inst.currentSaveData.bots.Count ];
		}else{
			db.botName = "Unnamed";
		}
		db.lastDigTime = GM.inst.GetNowTime();
		// A new bot starts with a full bucket.
		db.bucketContents = GetBucketSize(db);
		GM.inst.currentSaveData.bots.Add(db);
		return db;
	}
	
	public int GetCostOfNewBot(){
		// The price grows with the bots already owned: 3 bots at base 50 makes the next cost 150,
		// and the first bot costs 0.
		return digbotBaseCost * GM.inst.currentSaveData.bots.Count;
	}
	
	public int GetCostOfSpeedUpgrade(DigBotData data){
		return GM.inst.currentShopInventory.startCostTime + GM.inst.currentShopInventory.incrementCostTime * data.speedLevel;
	}
	
	public int GetTimeToDigTileInSeconds(DigBotData data){
		// With speedLevel 2 and an increment of 5, a tile takes 60 - 10 = 50 seconds.
		return 60 - GM.inst.currentShopInventory.incrementCostTime * data.speedLevel;
	}
	
	public int GetCostOfBucketUpgrade(DigBotData data){
		return GM.inst.currentShopInventory.startCostBucket + data.bucketLevel * GM.inst.currentShopInventory.incrementCostBucket;
	}
	
	public int GetBucketSize(DigBotData data){
		// Level 0 holds 50 gems, and each level adds 10, so level 3 holds 80.
		return 50 + 10 * data.bucketLevel;
	}

	public bool IsBucketFull(DigBotData db){
		return db.bucketContents >= GetBucketSize(db);
	}
		
	public void GetTotalGemsPerMin(out float total,out float onlyActive){
		total=0;
		onlyActive=0;
		for(int i=0;i<GM.inst.currentSaveData.bots.Count;i++){
			int digTimeSec = GetTimeToDigTileInSeconds(GM.inst.currentSaveData.bots[i]);
			total += 60f/digTimeSec;
			if(!IsBucketFull(GM.inst.currentSaveData.bots[i])){
				onlyActive +=((60f/digTimeSec));
			}
		}
	}

	public float GetNormalisedProgressToNextGem(DigBotData data){
	   float normalisedTime=0;
	   int totalSec=GetTimeToDigTileInSeconds(data);
	   // The cast truncates to whole seconds, so the progress moves in steps of 1/totalSec.
	   int remainingSec=(int)TimeToNextDig(data).TotalSeconds;
	   normalisedTime = (float)remainingSec/(float)totalSec;
	   return 1-normalisedTime;
	}
	
	public TimeSpan GetTimeToAllBotsFull(){
		// Stays zero when there are no bots or every bucket is already full.
		TimeSpan longest = new TimeSpan();
		for(int i=0;i<GM.inst.currentSaveData.bots.Count;i++){
			if(!IsBucketFull(GM.inst.currentSaveData.bots[i])){
				TimeSpan test = TimeToFull( GM.inst.currentSaveData.bots[i]);
				if( test > longest ){
					longest = test;
				}
			}
		}
		return longest;
	}
	
	public int GetCountOfAllBotsFull(){
		if(GM.inst.currentSaveData == null) return 0;
		int count=0;
		for(int i=0;i<GM.inst.currentSaveData.bots.Count;i++){
			if(IsBucketFull(GM.inst.currentSaveData.bots[i])){
				count++;
			}
		}	
		return count;
	}

	public void EmptyAllDigBots(){
		foreach(DigBotData data in GM.inst.currentSaveData.bots){
			if(data.bucketContents>0){
				GM.inst.currentSaveData.botGemStore += data.bucketContents;
				MM.inst.ProcessMissionProgressDigBots(data.bucketContents);
				data.bucketContents=0;
				// Resetting lastDigTime makes the emptied bot start its next dig from now.
				data.lastDigTime = GM.inst.GetNowTime();
			}
		}
	}
}
