/*
 * Static helpers for grid snapping, picking a random list element, list min/average/max,
 * same-calendar-day checks and integer parsing, plus a yield instruction that waits in unscaled
 * real time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class Utilities
{
    /// <summary>
    /// Example: (2.4, -3.6, 0.3) with interval 1 becomes (2, -4, 0). Mathf.Round sends exact halves
    /// to the even neighbour, so 2.5 becomes 2.
    /// </summary>
    public static Vector3 SnapVector(Vector3 v, float intervals)
    {
        return new Vector3(Mathf.Round(v.x / intervals) * intervals, Mathf.Round(v.y / intervals) * intervals, Mathf.Round(v.z / intervals) * intervals);
    }

    public static float SnapFloat(float f, float intervals)
    {
        return Mathf.Round(f / (intervals)) * intervals;
    }

    public static T GetRandom<T>(this IList<T> list)
    {
        // The integer Random.Range excludes its upper bound, so every index can be picked. An
        // empty list gives index 0 and the indexer throws.
        return list[Random.Range(0, list.Count)];
    }

    public static void CalculateStats(List<float> l, out float min, out float avg, out float max)
    {
        min = 0;
        avg = 0;
        max = 0;

        float sum = 0;

        // A null or empty list leaves min, avg and max at 0.
        if (l == null || l.Count == 0)
            return;

        min = float.MaxValue;
        max = float.MinValue;

        for (int i = 0; i < l.Count; i++)
        {
            sum += l[i];
            if (max < l[i])
                max = l[i];

            if (min > l[i])
                min = l[i];
        }

        avg = sum / (l.Count);
    }
    public static void CalculateStats(List<int> l, out int min, out float avg, out int max)
    {
        min = 0;
        avg = 0;
        max = 0;

        // The sum is kept as a float, so large totals don't overflow int, though they can lose
        // precision.
        float sum = 0;

        if (l == null || l.Count == 0)
            return;

        min = int.MaxValue;
        max = int.MinValue;

        for (int i = 0; i < l.Count; i++)
        {
            sum += l[i];
            if (max < l[i])
                max = l[i];

            if (min > l[i])
                min = l[i];
        }

        avg = sum / (l.Count);
    }

    public static bool IsDateOnDifferentDay(System.DateTime date, System.DateTime compare)
    {
        // Compares only the day, month and year fields. Example: 23:59 and 00:01 on the next day
        // count as different days.
        return date.Day != compare.Day || date.Month != compare.Month || date.Year != compare.Year;
    }

    public static int ParseInt(string s)
    {
        // Returns -1 when parsing fails, which cannot be told apart from a successfully parsed
        // "-1".
        int value = -1;
        if (!int.TryParse(s, out value))
            value = -1;
        return value;
    }
}

public class WaitForSecondsRealtime : CustomYieldInstruction
{
    private float waitTime;

    public WaitForSecondsRealtime(float time)
    {
        // The deadline is fixed once from realtimeSinceStartup, so Time.timeScale does not affect
        // it, and keepWaiting is checked against it each time it is read.
        waitTime = Time.realtimeSinceStartup + time;
    }

    public override bool keepWaiting
    {
        get { return Time.realtimeSinceStartup < waitTime; }
    }
}
