/*
 * Shows a grid of timed entries, each cloned from a hidden "Template" child with an icon, a timer
 * bar and a clickable button. Awake finds the template and grid and must run before any AddDisplay
 * call. Both public AddDisplay overloads funnel into one private builder, which stores a data
 * record in displayItems and on the button itself. RemoveDisplay drops the record and destroys its
 * button object. Ref holds the last instance to wake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SharedEventsActiveDisplay : MonoBehaviour
{
    public static SharedEventsActiveDisplay Ref;

    List<SharedEventsActiveDisplayData> displayItems;

    Transform template;
    UIGrid grid;

    void Awake()
    {
        Ref = this;

        displayItems = new List<SharedEventsActiveDisplayData>();

        template = transform.FindRecursive("Template");
        grid = transform.FindRecursive("Grid").GetComponent<UIGrid>();

        template.SetActive(false);
    }

    public SharedEventsActiveDisplayData AddDisplay(string iconPath, TimeSpan duration, Func<TimeSpan> GetTimeLeft, Action<ObmeliaBtn> OnClickedDisplay)
    {
        // Passes a default DateTime as the finish time; the builder uses the callback branch
        // whenever GetTimeLeft is non-null.
        return AddDisplay(iconPath, duration, GetTimeLeft, new DateTime(), OnClickedDisplay);
    }

    public SharedEventsActiveDisplayData AddDisplay(string iconPath, TimeSpan duration, DateTime finishTime, Action<ObmeliaBtn> OnClickedDisplay)
    {
        return AddDisplay(iconPath, duration, null, finishTime, OnClickedDisplay);
    }

    SharedEventsActiveDisplayData AddDisplay(string iconPath, TimeSpan duration, Func<TimeSpan> GetTimeLeft, DateTime finishTime, Action<ObmeliaBtn> OnClickedDisplay)
    {
        Transform entry = template.CopyNGUI();
        entry.SetActive(true);
        entry.FindRecursive("Icon").SetIconKeepSizePreserveRatio(iconPath);
        TimerBarScript scr = entry.FindRecursive("TimerBar").GetComponent<TimerBarScript>();

        // A null callback selects the fixed finish-time countdown; otherwise the bar polls
        // GetTimeLeft.
        if (GetTimeLeft == null)
        {
            scr.SetupTimer(finishTime, duration);
        }
        else
        {
            scr.SetupTimer(duration, GetTimeLeft);
        }
        ObmeliaBtn btn = entry.GetComponent<ObmeliaBtn>();

        SharedEventsActiveDisplayData d = new SharedEventsActiveDisplayData()
        {
            iconPath = iconPath,
            duration = duration,
            finishTime = finishTime,
            btn = btn,
        };
        displayItems.Add(d);
        // Storing the record on the button lets the click callback find which entry was pressed.
        btn.data = d;
        btn.OnClickCallback = OnClickedDisplay;
        // Flags the grid to lay out its children again so the new entry takes a slot.
        grid.repositionNow = true;
        return d;
    }

    public void RemoveDisplay(SharedEventsActiveDisplayData item)
    {
        if (item == null)
            return;

        displayItems.Remove(item);
        // Unity's overloaded bool check skips a button whose GameObject is already destroyed.
        if (item.btn)
            Destroy(item.btn.gameObject);
        grid.repositionNow = true;
    }
}


public class SharedEventsActiveDisplayData
{
    public string iconPath;
    public TimeSpan duration;
    public DateTime finishTime;
    public ObmeliaBtn btn;    
}
