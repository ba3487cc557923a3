/*
 * Holds integer shop, reward, timer and cost settings as public fields with default values. The
 * class has no methods and does no checking, so each number is used exactly as set.
 */
using UnityEngine;

public class ShopInventory {

    public int freFreq = 30; 
    public int freComCar = 3;
    public int medC = 75;
    public int medComCar = 4;
    public int medRarCar = 2;
    public int larC = 300;
    public int larComCar = 6;
    public int larRarCar = 4;
    public int larEpiCar = 2;
    public int gemD = 10;

    public int weekendCost = 250;
    public int weekendConstInc = 125;
    public int weekendSetDuration = 8;
    public int timerRecharge = 10;

    public int rCommonCar = 25;
    public int rRareCar = 50;
    public int rEpicCar = 75;

    public int timerEGB = 5;
    public int timerMCP = 3;
    public int timerDBLG = 8;

    /// <summary>
    /// The bot level cap below is a plain default, and nothing in this class enforces it.
    /// </summary>
    public int timerDigBotAd = (60 * 9); // 540 seconds = 9 minutes

    public int maxBotLevel = 20;

    public int startCostTime = 1;
    public int incrementCostTime = 1;
    public int startCostBucket = 1;
    public int incrementCostBucket = 1;

    // FORGE
    public int costCharacters = 100;
}
