/*
 * Serializable timeline data. Each TimelineRow names one event, keeps emit and subscribe counts,
 * and holds TimelineTick records. Each tick carries a frame number, time, stack text, tick type
 * and target. A row can be searched by frame for the first tick or for every tick on that frame.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class TimelineTick
{
    public int frameTime;
    public float time;
    public string stack;
    public TimelineTickType type;
    public string targetName;
    public string targetType;
}

[Serializable]
public class TimelineRow
{

    public TimelineRow(string eventName)
    {
        this.eventName = eventName;
        ticks = new List<TimelineTick>();
    }

    public void Clear()
    {
        ticks.Clear();
    }

    public string eventName;

    public int numEmit;
    public int numSubscribe;

    public List<TimelineTick> ticks;

    /// <summary>
    /// A linear scan that returns the earliest tick in list order for the frame, or null if there
    /// is none.
    /// </summary>
    public TimelineTick GetTickOnFrame(int num)
    {
        for (int i = 0; i < ticks.Count; i++)
        {
            if (num == ticks[i].frameTime)
            {
                return ticks[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Always returns a new list, empty when nothing matches, so changing it leaves ticks
    /// untouched.
    /// </summary>
    public List<TimelineTick> GetTicksOnFrame(int num)
    {
        List<TimelineTick> result = new List<TimelineTick>();
        for (int i = 0; i < ticks.Count; i++)
        {
            if (num == ticks[i].frameTime)
            {
                result.Add(ticks[i]);
            }
        }
        return result;
    }
}
