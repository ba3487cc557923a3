/// <summary>
/// Shows how often one kill reason occurred, with its share of all kill reasons, from Panel_Stats'
/// lifetime container, and the this-run count from the player container. The total variant hides
/// its percent label and shows no run figure.
/// </summary>
public class UIStatWidgetKillReason : UIStatWidget
{
    public bool isTotal = false;
    public KillReason killReason = KillReason.Explosion;

    protected override string GetValueText()
    {
        if (isTotal)
        {
            if (this.statPercText != null)
            {
                this.statPercText.gameObject.SetActive(false);
            }
            return Panel_Stats.inst.saveDataContainer.killReasons.GetTotal().ToString();
        }
        else
        {
            // For example, 1 of 8 gives "12.50%". The both-zero branch avoids dividing zero by
            // zero.
            var count = Panel_Stats.inst.saveDataContainer.killReasons.GetCount((int)killReason);
            if (this.statPercText != null)
            {
                var total = Panel_Stats.inst.saveDataContainer.killReasons.GetTotal();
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
        // Total rows return empty, so no run figure appears for them.
        if (isTotal)
        {
            return string.Empty;
        }

        count = Panel_Stats.inst.playerContainer.killReasons.GetCount((int)killReason);
        

        // A zero run count returns empty, so nothing shows after the base class's "+" check.
        if (count != 0)
        {
            return count.ToString();
        }
        return string.Empty;
    }
}
