/*
 * Checks the action system, timers, freezing and composition sequences by building objects,
 * starting actions or animations on them and stepping the engine host for set spans of time. Every
 * test begins with EngineHost.Reset and its own random save folder. The checks sit at chosen times
 * between steps. The expected positions, opacities and call counts follow from each action's
 * duration by simple proportion. Animation builds the one-part composition that the composition
 * tests share, and each test changes only its duration, looping, nesting or play direction.
 */
using System.Collections.Generic;
using System.IO;
using Actions;
using UnityEngine;
using Xunit;

// Actions, timers, Freeze/UnFreeze and CompositionSequence. Frames of 1/8 s keep the sums of time exact.
public class ActionTests
{
    /// <summary>
    /// 0.125 is a power of two, so adding frames never rounds: 8 frames make exactly 1 s, and the
    /// asserts can compare exact values such as 37.5.
    /// </summary>
    private const float FRAME = 0.125f;

    /// <summary>
    /// xUnit makes a new instance for each test, so this reset runs before every test, with no data
    /// folder and a save folder under a random name in the temp folder.
    /// </summary>
    public ActionTests()
    {
        EngineHost.Reset(null, Path.Combine(Path.GetTempPath(), "rules-action-" + Path.GetRandomFileName()));
    }

    /// <summary>
    /// Counts its DoUpdate calls so the freeze test can tell which frames reached the behaviour.
    /// </summary>
    private class Counter : MonoBehaviourEx
    {
        public int updates;

        public override void DoUpdate(float timeDelta)
        {
            updates++;
        }
    }

    /// <summary>
    /// A 10 by 10 plane. The sequence test expects it to start at the origin, because its first
    /// CallFunc records Vector3.zero.
    /// </summary>
    private static ColorPlane Plane()
    {
        return ColorPlane.Create("plane", new Vector2(10, 10));
    }

    [Fact]
    public void ASequenceRunsItsActionsInOrderAndEachCallFuncOnce()
    {
        ColorPlane plane = Plane();
        List<Vector3> calls = new List<Vector3>();
        plane.RunAction(Sequence.Create(
            CallFunc.Create(() => calls.Add(plane.transform.position)),
            MoveTo.Create(1f, new Vector3(100, 0, 0)),
            CallFunc.Create(() => calls.Add(plane.transform.position)),
            MoveTo.Create(0.5f, new Vector3(100, 50, -3)),
            CallFunc.Create(() => calls.Add(plane.transform.position))));

        // After 0.5 s the first MoveTo is halfway to x 100, so x is 50. Only the first CallFunc,
        // which ran at time 0, has recorded.
        EngineHost.Run(0.5f, FRAME);
        Assert.Equal(new Vector3(50, 0, 0), plane.transform.position);
        Assert.Single(calls);
        // At 1.25 s the first move ended at 1 s and the second CallFunc recorded (100, 0, 0). The
        // second move is 0.25 of its 0.5 s in, so y = 50 × 0.5 = 25 and z = -3 × 0.5 = -1.5.
        EngineHost.Run(0.75f, FRAME);
        Assert.Equal(new Vector3(100, 25, -1.5f), plane.transform.position);
        Assert.Equal(new Vector3(100, 0, 0), calls[1]);
        // By 3.25 s all five steps have run, each CallFunc exactly once.
        EngineHost.Run(2f, FRAME);
        Assert.Equal(new[] { Vector3.zero, new Vector3(100, 0, 0), new Vector3(100, 50, -3) }, calls);
        Assert.Equal(new Vector3(100, 50, -3), plane.transform.position);
    }

    [Fact]
    public void AMoveToEndsWhereItWasSentWhateverTheFrames()
    {
        ColorPlane plane = Plane();
        plane.RunAction(MoveTo.Create(0.3f, new Vector3(7, 9, 0)));
        // Frames of 0.07 s never land on 0.3 s; the fifth frame ends at 0.35, past the duration,
        // and the move must still stop exactly on its target.
        EngineHost.Run(1f, 0.07f);
        Assert.Equal(new Vector3(7, 9, 0), plane.transform.position);
    }

    [Fact]
    public void RepeatRunsItsActionTheGivenTimesAndCyclicUntilRemoved()
    {
        ColorPlane plane = Plane();
        int repeats = 0, cycles = 0;
        plane.RunAction(Repeat.Create(Sequence.Create(MoveBy.Create(0.25f, new Vector3(10, 0, 0)), CallFunc.Create(() => repeats++)), 3));
        Cyclic cyclic = Cyclic.Create(Sequence.Create(Nop.Create(0.25f), CallFunc.Create(() => cycles++)));
        plane.RunAction(cyclic);

        // MoveBy adds 10 per 0.25 s, so 0.125 s in, x is 5. By 2 s the three repeats have added 30
        // and stopped, while the 0.25 s cyclic loop has counted 2 / 0.25 = 8 times.
        EngineHost.Run(0.125f, FRAME);
        Assert.Equal(5f, plane.x);
        EngineHost.Run(1.875f, FRAME);
        Assert.Equal(3, repeats);
        Assert.Equal(30f, plane.x);
        Assert.Equal(8, cycles);

        // Removing the cyclic action through the action manager stops it, and its count stays at 8
        // over the next second.
        plane.actionManager.RemoveAction(cyclic);
        EngineHost.Run(1f, FRAME);
        Assert.Equal(8, cycles);
    }

    [Fact]
    public void SpawnRunsItsActionsTogetherAndFadesEndAtFullAndNoOpacity()
    {
        ColorPlane plane = Plane();
        ColorPlane other = Plane();
        bool done = false;
        plane.RunAction(Sequence.Create(
            Spawn.Create(MoveTo.Create(1f, new Vector3(80, 0, 0)), FadeOut.Create(0.5f)),
            CallFunc.Create(() => done = true)));
        other.opacity = 0;
        other.RunAction(FadeIn.Create(0.3f));

        // At 0.25 s the 1 s move to x 80 is at 20, and the 0.5 s fade is at opacity 0.5.
        EngineHost.Run(0.25f, FRAME);
        Assert.Equal(20f, plane.x);
        Assert.Equal(0.5f, plane.opacity);
        // At 0.75 s the fade has ended at 0 and the other plane's 0.3 s fade-in has reached 1. But
        // x is 60 and done is still false, because the Spawn lasts as long as its longest action,
        // the 1 s move.
        EngineHost.Run(0.5f, FRAME);
        Assert.Equal(60f, plane.x);
        Assert.Equal(0f, plane.opacity);
        Assert.Equal(1f, other.opacity);
        Assert.False(done);
        EngineHost.Run(0.25f, FRAME);
        Assert.Equal(80f, plane.x);
        Assert.True(done);
    }

    [Fact]
    public void AClonedActionRunsTheSameOnAnotherObject()
    {
        ColorPlane left = Plane(), right = Plane();
        left.opacity = right.opacity = 0;
        // One blink cycle takes 0.5 s, so three take 1.5 s. The left plane runs this instance and
        // the right one a clone, and the move is cloned for both, so the two planes must stay in
        // step.
        Repeat blink = Repeat.Create(Sequence.Create(IlluminateTo.Create(0.25f, 1), IlluminateTo.Create(0.25f, 0)), 3);
        left.RunAction(blink);
        right.RunAction(blink.Clone());
        Action scroll = EaseOut.Create(MoveBy.Create(1f, new Vector3(40, 0, 0)), 2);
        left.RunAction(scroll.Clone());
        right.RunAction(scroll.Clone());

        // At 1.375 s the third cycle is 0.375 s in, which is 0.125 s into the fall from 1 to 0, so
        // opacity is 0.5. The 1 s eased move has already ended at 40.
        EngineHost.Run(1.375f, FRAME);
        Assert.Equal(0.5f, left.opacity);
        Assert.Equal(0.5f, right.opacity);
        Assert.Equal(40f, left.x);
        Assert.Equal(40f, right.x);
        // At 2.375 s the blink is over and rests on its last target, 0.
        EngineHost.Run(1f, FRAME);
        Assert.Equal(0f, left.opacity);
        Assert.Equal(0f, right.opacity);
    }

    [Fact]
    public void ATimerFiresAfterItsTimeOnceOrRepeatedly()
    {
        Counter owner = new GameObject("scene").AddComponent<Counter>();
        int once = 0, repeated = 0;
        owner.AddTimer(0.5f, t => once++);
        Timer every = owner.AddTimer(0.25f, t => repeated++, true);

        // At 0.375 s the 0.5 s timer has not fired, and at 0.5 s it fires once. The repeating 0.25
        // s timer fires at 0.25, 0.5, 0.75 and 1.0, so 4 times by 1 s.
        EngineHost.Run(0.375f, FRAME);
        Assert.Equal(0, once);
        EngineHost.Run(0.125f, FRAME);
        Assert.Equal(1, once);
        EngineHost.Run(0.5f, FRAME);
        Assert.Equal(1, once);
        Assert.Equal(4, repeated);
        Assert.Single(owner.GetComponents<Timer>());    // the one-shot timer is gone

        // Timers are Timer components on their owner, so destroying the component stops it: there
        // are no more fires in the next second.
        Object.Destroy(every);
        EngineHost.Run(1f, FRAME);
        Assert.Equal(4, repeated);
    }

    [Fact]
    public void AFrozenBehaviourGetsNoDoUpdateAndItsTimersAndActionsWait()
    {
        Counter owner = new GameObject("scene").AddComponent<Counter>();
        int fired = 0;
        owner.AddTimer(0.5f, t => fired++);
        owner.RunAction(MoveTo.Create(1f, new Vector3(100, 0, 0)));
        // After 0.25 s the 1 s move is at x 25, and the 0.5 s timer has 0.25 s to go.
        EngineHost.Run(0.25f, FRAME);
        int updates = owner.updates;

        owner.Freeze();
        // While frozen, a whole second passes with no DoUpdate, no timer firing and no movement.
        EngineHost.Run(1f, FRAME);
        Assert.Equal(updates, owner.updates);
        Assert.Equal(0, fired);
        Assert.Equal(25f, owner.transform.position.x);

        owner.UnFreeze();
        // Frozen time does not count. One frame after UnFreeze the move is 0.375 s into its
        // second, so x is 37.5, and the timer at 0.375 s has not fired; the next frame takes it to
        // 0.5 s.
        EngineHost.Run(FRAME, FRAME);
        Assert.Equal(updates + 1, owner.updates);
        Assert.Equal(0, fired);
        Assert.Equal(37.5f, owner.transform.position.x);
        EngineHost.Run(FRAME, FRAME);
        Assert.Equal(1, fired);
    }

    // a sequence of one part that moves from x 0 to 100 in its life time of 1 s, played as a scene's animation
    private static CompositionSequence Animation(out CompositionElement part)
    {
        CompositionSequence sequence = CompositionSequence.Create();
        sequence.manualUpdate = false;
        part = CompositionElement.Create("part", new Vector2(10, 10));
        part.transform.parent = sequence.transform;
        // A life time of 0 to 1 and keys at 0 and 1 give a straight path: at time t the part's x
        // is 100 × t, for example 50 at 0.5.
        part.animator.SetLifeTime(0, 1);
        part.animator.SetKey(Animator.Trace.Position, 0, Vector2.zero);
        part.animator.SetKey(Animator.Trace.Position, 1, new Vector2(100, 0));
        return sequence;
    }

    [Fact]
    public void ACompositionMovesItsPartsAndCallsOnFinishOnceAfterItsDuration()
    {
        CompositionElement part;
        CompositionSequence anim = Animation(out part);
        int finished = 0;
        anim.onFinish += s => finished++;
        anim.Play();

        // At 0.5 s x is 50. Running on to 1.125 s passes the 1 s duration, and the test expects
        // the clock held at 1, x at 100, and onFinish called once, with no second call in the next
        // second.
        EngineHost.Run(0.5f, FRAME);
        Assert.Equal(50f, part.x);
        Assert.Equal(0, finished);
        EngineHost.Run(0.625f, FRAME);
        Assert.Equal(100f, part.x);
        Assert.Equal(1f, anim.currentTime);
        Assert.Equal(1, finished);
        EngineHost.Run(1f, FRAME);
        Assert.Equal(1, finished);

        // With destroysOnEnd set, reaching the start while playing backwards calls onFinish a
        // second time and destroys the sequence, which Unity-style == null then reports.
        anim.destroysOnEnd = true;
        anim.PlayBackwards();       // from the end back to the start
        // Playing backwards from 1, the time is 0.75 after 0.25 s, so x is 75.
        EngineHost.Run(0.25f, FRAME);
        Assert.Equal(75f, part.x);
        EngineHost.Run(1f, FRAME);
        Assert.Equal(2, finished);
        Assert.True(anim == null);
    }

    [Fact]
    public void AnInnerCyclicCompositionLoopsOnItsOwnClockInsideTheOuterOne()
    {
        CompositionElement part;
        CompositionSequence inner = Animation(out part);
        inner.manualUpdate = true;      // as ZoomBorderAnimation nests its ring mechanism
        inner.duration = 0.5f;          // shorter than its part's life: it loops between x 0 and 50
        inner.cyclic = true;
        CompositionSequence outer = CompositionSequence.Create();
        outer.manualUpdate = false;
        outer.duration = 3;
        inner.transform.parent = outer.transform;
        // The inner sequence gets a life of 0 to 3 inside the 3 s outer one, so it runs for the
        // whole of it.
        inner.animator.SetLifeTime(0, 3);
        outer.Play();

        // At 0.25 s the inner clock is 0.25, so x is 25. At 0.625 s it has looped once at 0.5, so
        // its clock is 0.125 and x is 12.5.
        EngineHost.Run(0.25f, FRAME);
        Assert.Equal(25f, part.x);
        EngineHost.Run(0.375f, FRAME);
        Assert.Equal(12.5f, part.x);
    }

    [Fact]
    public void ACyclicCompositionRestartsWithoutFinishing()
    {
        CompositionElement part;
        CompositionSequence anim = Animation(out part);
        int finished = 0, restarts = 0;
        anim.onFinish += s => finished++;
        anim.onRestart += s => restarts++;
        anim.cyclic = true;
        anim.Play();

        // In 2.25 s a 1 s cyclic sequence restarts at 1 s and 2 s and never calls onFinish. It
        // ends up 0.25 s into its third run, so x is 25.
        EngineHost.Run(2.25f, FRAME);
        Assert.Equal(2, restarts);
        Assert.Equal(0, finished);
        Assert.Equal(25f, part.x);
        Assert.True(anim.isPlaying);
    }

    [Fact]
    public void StopHoldsACompositionAndRewindPutsItAtAnEndWithoutFinishing()
    {
        CompositionElement part;
        CompositionSequence anim = Animation(out part);
        int finished = 0;
        anim.onFinish += s => finished++;
        anim.Play();
        EngineHost.Run(0.25f, FRAME);
        // Stop at 0.25 s holds x at 25 through the next second.
        anim.Stop();
        EngineHost.Run(1f, FRAME);
        Assert.Equal(25f, part.x);

        // Rewind(true) jumps to the end, Rewind(false) to the start, and a number to that time.
        // None of them calls onFinish, and the sequence stays stopped, so x keeps 50 while the
        // host runs.
        anim.Rewind(true);
        Assert.Equal(100f, part.x);
        anim.Rewind(false);
        Assert.Equal(0f, part.x);
        anim.Rewind(0.5f);
        Assert.Equal(50f, part.x);
        EngineHost.Run(1f, FRAME);
        Assert.Equal(50f, part.x);
        Assert.Equal(0, finished);
    }
}
