// Small replacement for the NGUI plug-in: EventDelegate, the callback lists that widgets and tweens run,
// written from the project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    Callback m_Callback;

    public EventDelegate(Callback call)
    {
        m_Callback = call;
    }

    public void Execute()
    {
        if (m_Callback != null)
        {
            m_Callback();
        }
    }

    // Runs every delegate of the list; a delegate may change the list while it runs, as NGUI allows.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                try
                {
                    del.Execute();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (i >= list.Count)
                {
                    break;
                }
                if (list[i] != del)
                {
                    continue;
                }
            }
            ++i;
        }
    }

    // A callback that is already in the list is not added twice.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            Debug.LogWarning("Attempting to add a callback to a list that's null");
            return null;
        }
        foreach (EventDelegate del in list)
        {
            if (del != null && del.m_Callback == callback)
            {
                return del;
            }
        }
        EventDelegate ed = new EventDelegate(callback);
        list.Add(ed);
        return ed;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        Add(list, ev.m_Callback);
    }
}
