/// <summary>
/// Shows one lifetime record from the save data, chosen by eventType: best depth, best cash for
/// BestGems, or current level. Any other event shows empty, and no per-run figure is given.
/// </summary>
public class UIStatWidgetBest : UIStatWidget
{
    public MiscellaneousEvent eventType = MiscellaneousEvent.CausedExplosion;

    protected override string GetValueText()
    {
        if (eventType == MiscellaneousEvent.BestDepth)
        {
            return GM.inst.currentSaveData.BestDepth.ToString();
        }
        else if (eventType == MiscellaneousEvent.BestGems)
        {
            return GM.inst.currentSaveData.BestCash.ToString();
        }
        else if (eventType == MiscellaneousEvent.CurrentLevel)
        {
            return GM.inst.currentSaveData.level.ToString();
        }

        return string.Empty;
    }

    protected override string GetThisRunText()
    {
        return string.Empty;
    }
}
