/// <summary>
/// Shows the lifetime and this-run counts of one miscellaneous event from Panel_Stats' two
/// containers, without a percentage.
/// </summary>
public class UIStatWidgetMiscEvents : UIStatWidget
{
    public MiscellaneousEvent eventType = MiscellaneousEvent.CausedExplosion;

    protected override string GetValueText()
    {
        var count = Panel_Stats.inst.saveDataContainer.miscellaneousEvents.GetCount((int)eventType);
        return count.ToString();
    }

    protected override string GetThisRunText()
    {
        int count = Panel_Stats.inst.playerContainer.miscellaneousEvents.GetCount((int)eventType);
        // A zero run count becomes empty, so no "+0" appears.
        if (count != 0)
        {
            return count.ToString();
        }
        return string.Empty;
    }
}
