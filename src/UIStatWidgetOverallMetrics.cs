/*
 * Shows lifetime and this-run totals for distance (with an "m" suffix), gems or play time, read
 * from Panel_Stats' save and player containers. Time is formatted by size as hours, minutes and
 * seconds, minutes and seconds, or seconds alone.
 */
using System;

public class UIStatWidgetOverallMetrics : UIStatWidget
{
    public enum MetricType
    {
        Distance,
        Gems,
        Time
    }

    /// <summary>
    /// Selects which of the three totals both methods read.
    /// </summary>
    public UIStatWidgetOverallMetrics.MetricType metricType;

    protected override string GetValueText()
    {
        switch (metricType)
        {
            case MetricType.Distance:
                return string.Format("{0}m", Panel_Stats.inst.saveDataContainer.depthStat.total);
            case MetricType.Gems:
                return Panel_Stats.inst.saveDataContainer.cashStat.total.ToString();
            case MetricType.Time:
                TimeSpan timeSpan = TimeSpan.FromSeconds(Panel_Stats.inst.saveDataContainer.timeStat.total);
                // Above 60 minutes the hours come from whole TotalHours, so days fold into hours:
                // 90061 seconds gives "25h1m1s".
                if (timeSpan.TotalMinutes > 60)
                {
                    return string.Format("{0}h{1}m{2}s", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
                }
                // Between one minute and an hour, 125 seconds gives "2m5s".
                if (timeSpan.TotalSeconds > 60)
                {
                    return string.Format("{0}m{1}s", timeSpan.Minutes, timeSpan.Seconds);
                }
                // Shows only the seconds component; fractions of a second are dropped.
                return string.Format("{0}s", timeSpan.Seconds);
        }
        // An unknown metric shows "N/A" here but empty in the run text.
        return "N/A";
    }

    protected override string GetThisRunText()
    {
        switch (metricType)
        {
            case MetricType.Distance:
                return string.Format("{0}m", Panel_Stats.inst.playerContainer.depthStat.total);
            case MetricType.Gems:
                return Panel_Stats.inst.playerContainer.cashStat.total.ToString();
            case MetricType.Time:
                TimeSpan timeSpan = TimeSpan.FromSeconds(Panel_Stats.inst.playerContainer.timeStat.total);
                if (timeSpan.TotalMinutes > 60)
                {
                    return string.Format("{0}h{1}m{2}s", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
                }
                if (timeSpan.TotalSeconds > 60)
                {
                    return string.Format("{0}m{1}s", timeSpan.Minutes, timeSpan.Seconds);
                }
                return string.Format("{0}s", timeSpan.Seconds);
        }
        return string.Empty;
    }
}
