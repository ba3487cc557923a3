/// <summary>
/// Shows kills of one enemy type, or of all types when isTotal is set, from Panel_Stats' lifetime
/// container, with that type's share of all kills. The run figure comes from the player container;
/// for totals it is the run's total kills.
/// </summary>
public class UIStatWidgetKillBadGuy : UIStatWidget
{
    public BadGuyType badGuyType;
    public bool isTotal = false;

    protected override string GetValueText()
    {
        if (isTotal)
        {
            // A total row has no share, so its percent label is hidden.
            if (this.statPercText != null)
            {
                this.statPercText.gameObject.SetActive(false);
            }
            return Panel_Stats.inst.saveDataContainer.enemiesKilled.GetTotal().ToString();
        }
        else
        {
            // The share is count over total times 100, to two decimals, so 3 of 12 kills gives
            // "25.00%". The both-zero branch keeps 0/0 from being formatted.
            var count = Panel_Stats.inst.saveDataContainer.enemiesKilled.GetCount((int)badGuyType);
            if (this.statPercText != null)
            {
                var total = Panel_Stats.inst.saveDataContainer.enemiesKilled.GetTotal();
                if (count == 0 && total == 0)
                {
                    this.statPercText.text = "0.00%";
                }
                else
                {
                    this.statPercText.text = string.Format("{0:0.00}%", ((float)count / total) * 100f);
                }
            }
            return count.ToString();
        }
    }

    protected override string GetThisRunText()
    {
        int count = 0;
        if (isTotal)
        {
            count = Panel_Stats.inst.playerContainer.enemiesKilled.GetTotal();
        }
        else
        {
            count = Panel_Stats.inst.playerContainer.enemiesKilled.GetCount((int)badGuyType);
        }

        // Zero returns empty so the base class shows no "+0".
        if (count != 0)
        {
            return count.ToString();
        }
        return string.Empty;
    }
}
