/*
 * Registers observer methods under notification names, posts names and checks which observers
 * received which senders. The center is static, so the names used here are emptied in the
 * constructor before each test.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// NotificationCenter: what a Scene adds in Awake (a method of its own) and removes in OnDestroy.
public class NotificationTests
{
    private class Observer
    {
        public List<object> senders = new List<object>();

        public void ScreenStarted(Notification e)
        {
            // Collects the sender of each delivery, in order.
            senders.Add(e.sender);
        }
    }

    public NotificationTests()
    {
        EngineHost.Reset(null, Path.Combine(Path.GetTempPath(), "rules-note-" + Path.GetRandomFileName()));
        NotificationCenter.RemoveAllObserversByNotifiName("ScreenStarted");
        NotificationCenter.RemoveAllObserversByNotifiName("JournalAddPage");
    }

    [Fact]
    public void ObserversOfANameAreCalledUntilRemovedEachOnItsOwn()
    {
        Observer leaving = new Observer(), staying = new Observer();
        NotificationCenter.AddObserver("ScreenStarted", leaving.ScreenStarted);
        NotificationCenter.AddObserver("ScreenStarted", staying.ScreenStarted);
        // The same method is also registered under a second name, to show that removing it drops
        // it from both names.
        NotificationCenter.AddObserver("JournalAddPage", leaving.ScreenStarted);

        NotificationCenter.PostNotification("ScreenStarted", "main_menu");
        // Posting a name that has no observers adds to no list.
        NotificationCenter.PostNotification("NoOneListens", "x");
        Assert.Equal(new object[] { "main_menu" }, leaving.senders);
        Assert.Equal(new object[] { "main_menu" }, staying.senders);

        NotificationCenter.RemoveObserver(leaving.ScreenStarted);     // a new delegate of the same method, as OnDestroy makes
        NotificationCenter.PostNotification("ScreenStarted", "options");
        NotificationCenter.PostNotification("JournalAddPage", "journal");
        // Still holds only "main_menu": the JournalAddPage post no longer reaches leaving either.
        Assert.Equal(new object[] { "main_menu" }, leaving.senders);
        Assert.Equal(new object[] { "main_menu", "options" }, staying.senders);

        NotificationCenter.RemoveAllObserversByNotifiName("ScreenStarted");
        NotificationCenter.PostNotification("ScreenStarted", "pause");
        // Removing by name clears staying too, so "pause" is not added and the count stays at 2.
        Assert.Equal(2, staying.senders.Count);
    }
}
