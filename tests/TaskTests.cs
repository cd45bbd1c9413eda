using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules under a location's tasks: tasks made of others, tools found in pieces, used tools.
public class TaskTests : IDisposable
{
    // the in-game panel of a game played here listens to the journal as long as the process lives: not after the test
    public void Dispose()
    {
        NotificationCenter.RemoveAllObserversByNotifiName("JournalAddPage");
        NotificationCenter.RemoveAllObserversByNotifiName("JournalAddGoal");
    }

    [Fact]
    public void ACompositeTaskIsDoneOnceWithItsLastSubtaskAndOneMadeOfDoneSubtasksIsDoneAtOnce()
    {
        List<string> seen = new List<string>();
        Task bolt = new Task("bolt"), crystal = new Task("crystal"), box = new Task("box_ct");
        box.AddSubtask(bolt);
        box.AddSubtask(crystal);
        box.onComplete += task => seen.Add("done, complete=" + task.complete);
        bolt.complete = true;
        Assert.False(box.complete);
        crystal.complete = true;
        // Setting it done again must not call onComplete a second time.
        crystal.complete = true;
        Assert.True(box.complete);
        Assert.Equal(new[] { "done, complete=False" }, seen);     // once, and told it is being done now

        // made again after leaving: its subtasks restored as done before they are put together
        Task again = new Task("box_ct");
        // The subtasks are already done before AddSubtask puts them together.
        again.AddSubtask(new Task("bolt") { complete = true });
        again.AddSubtask(new Task("crystal") { complete = true });
        // The handler is added after the task is already done, and it is still called at once,
        // with complete already true.
        again.onComplete += task => seen.Add("restored, complete=" + task.complete);
        Assert.Equal("restored, complete=True", seen.Last());
    }

    private static ActiveZone Zone(Scene scene, string name)
    {
        GameObject zone = new GameObject(name);
        zone.transform.parent = scene.transform;
        zone.AddComponent<BoxCollider>();
        return zone.AddComponent<ActiveZone>();
    }

    [Fact]
    public void AToolOfPiecesIsReadyWithAllOfThemEachPieceIsFoundOnceAndAUsedToolLeavesTheInventory()
    {
        // Each run gets a new save folder.
        Player player = new Player(Path.Combine(Path.GetTempPath(), "location-tasks-" + Path.GetRandomFileName()));
        foreach (string command in BootTests.FirstStart)
        {
            player.Do(command);
        }
        App.StartPlaying("01_room");
        player.Wait(1f);
        Scene room = Scene.CurrentScene;
        Assert.Equal("01_room", room.name);
        ActiveZone first = Zone(room, "zone_take_fan_1"), second = Zone(room, "zone_take_fan_2");
        // The "#1" and "#2" suffixes are two pieces of one tool, 01_wing_fan.
        room.AddFindToolTask("01_wing_fan#1", first);
        room.AddFindToolTask("01_wing_fan#2", second);

        first.LeftMouseClick(Vector2.zero);
        Tool fan = Tools.Get("01_wing_fan");
        Assert.Equal(1, fan.piecesFound);
        Assert.True(Tools.HaveAlive("01_wing_fan"));
        Assert.False(Tools.ReadyToUse("01_wing_fan"));
        // the room made again: the found piece's task is done, the other one's is not
        Assert.True(new FindToolTask("01_wing_fan#1", null, Zone(room, "zone_take_fan_1")).complete);
        Assert.False(new FindToolTask("01_wing_fan#2", null, Zone(room, "zone_take_fan_2")).complete);

        second.LeftMouseClick(Vector2.zero);
        Assert.Equal(2, fan.piecesFound);
        Assert.True(Tools.ReadyToUse("01_wing_fan"));
        Assert.Contains(fan, Tools.GetAllAlive());

        // A state of 0 marks the tool as used.
        fan.state = 0;                                             // used up where it was applied
        Assert.True(Tools.AlreadyBeenUsed("01_wing_fan"));
        Assert.False(Tools.HaveAlive("01_wing_fan") || Tools.ReadyToUse("01_wing_fan"));
        Assert.DoesNotContain(fan, Tools.GetAllAlive());
        // Once the tool is used, a piece that was never found counts as done too.
        Assert.True(new FindToolTask("01_wing_fan#2", null, Zone(room, "zone_take_fan_2")).complete);   // not to be found again
        Assert.DoesNotContain(EngineHost.log, line => line.Contains("Exception"));
    }
}
