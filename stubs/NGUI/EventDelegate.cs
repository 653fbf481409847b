// Stand-in for NGUI's EventDelegate: a callback kept in the event lists of widgets and tweens.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    private Callback m_Callback;

    public EventDelegate(Callback call)
    {
        m_Callback = call;
    }

    public bool Execute()
    {
        if (m_Callback == null)
        {
            return false;
        }
        m_Callback();
        return true;
    }

    // Runs every delegate of the list; a callback may change the list while it runs.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        EventDelegate[] snapshot = list.ToArray();
        for (int i = 0; i < snapshot.Length; ++i)
        {
            if (snapshot[i] != null && list.Contains(snapshot[i]))
            {
                snapshot[i].Execute();
            }
        }
    }

    // A callback already in the list is not added again; its delegate is given back.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        EventDelegate found = list.Find(d => d != null && d.m_Callback == callback);
        if (found != null)
        {
            return found;
        }
        EventDelegate del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list != null && ev != null && !list.Contains(ev))
        {
            list.Add(ev);
        }
    }

    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return;
        }
        list.Clear();
        list.Add(new EventDelegate(callback));
    }
}
