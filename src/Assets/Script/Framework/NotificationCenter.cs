/*
 * Keeps a list of observers for each name in one static map. Adding the same observer twice makes
 * it run twice per post, and RemoveObserver takes out every copy under every name. Posting runs
 * observers in the order they were added, over a copy of the list.
 */
using System;
using System.Collections.Generic;

// Named notifications: PostNotification calls every observer added for that name.
public static class NotificationCenter
{
    private static Dictionary<string, List<Action<Notification>>> s_observers = new Dictionary<string, List<Action<Notification>>>();

    public static void AddObserver(string name, Action<Notification> observer)
    {
        if (!s_observers.ContainsKey(name))
        {
            s_observers[name] = new List<Action<Notification>>();
        }
        s_observers[name].Add(observer);
    }

    // the observer leaves every notification it was added for
    public static void RemoveObserver(Action<Notification> observer)
    {
        foreach (List<Action<Notification>> list in s_observers.Values)
        {
            // Delegate equality compares target and method, so a new lambda never matches the one
            // that was added; emptied lists stay in the map.
            list.RemoveAll(item => item == observer);
        }
    }

    public static void RemoveAllObserversByNotifiName(string name)
    {
        s_observers.Remove(name);
    }

    public static void PostNotification(string name, object sender)
    {
        List<Action<Notification>> list;
        if (s_observers.TryGetValue(name, out list))
        {
            Notification notification = new Notification(name, sender);
            // The copy lets an observer add or remove observers while the post runs; those changes
            // count from the next post.
            foreach (Action<Notification> observer in list.ToArray())
            {
                observer(notification);
            }
        }
    }
}
