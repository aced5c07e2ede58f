/*
 * Checks three core utilities on their own, outside the booted game: event subscription,
 * frame-driven timers and step-by-step control flows. Timers and flows advance only when Harness
 * steps engine frames, so each test drives time through Harness.
 */
using System.Collections.Generic;
using EltaDex.Misc;
using EltaDex.Utils;
using Xunit;

public class CoreFlowTests
{
    /// <summary>
    /// The class adds nothing; the tests use it only as an IGameEvent that can listen and emit.
    /// </summary>
    class Observer : IGameEvent { }

    [Fact]
    public void GameEventsReachTheirObserversUntilUnsubscribed()
    {
        var listener = new Observer();
        var once = new Observer();
        var sender = new Observer();
        var heard = new List<string>();
        listener.On<UserEvent>("CORE_TEST_EVENT", e => heard.Add("on:" + e.type));
        once.Once<UserEvent>("CORE_TEST_EVENT", e => heard.Add("once"));

        sender.Emit(new UserEvent { type = "CORE_TEST_EVENT" });
        sender.Emit(new UserEvent { type = "CORE_TEST_EVENT" });
        listener.Unsubscribe("CORE_TEST_EVENT");
        sender.Emit(new UserEvent { type = "CORE_TEST_EVENT" });

        // First emit: listener and once. Second: listener only, since once has gone. Third:
        // nobody.
        Assert.Equal(new[] { "on:CORE_TEST_EVENT", "once", "on:CORE_TEST_EVENT" }, heard);
    }

    [Fact]
    public void TimerWaitsAndRepeatsOverFrames()
    {
        bool waited = false;
        Timer.Wait(0.5f, () => waited = true).Start();
        int steps = 0;
        bool completed = false;
        var repeating = Timer.Create(0.1f, 3).OnStep(() => steps++).OnComplete(() => completed = true).Start();

        Harness.Seconds(0.25f);
        Assert.False(waited);
        // With 0.1 s steps, 0.25 s of frames gives one or two steps depending on where the frames
        // fall.
        Assert.InRange(steps, 1, 2);

        // At 0.75 s in all, the 0.5 s wait has fired and all three steps are done.
        Harness.Seconds(0.5f);
        Assert.True(waited);
        Assert.Equal(3, steps);
        Assert.True(completed);
        Assert.DoesNotContain(repeating, Timer.Collection);
    }

    [Fact]
    public void ControlFlowRunsStepsInOrderAndStopsOnAFailedStep()
    {
        var order = new List<string>();
        bool done = false;
        ControlFlow.Create()
            .Add(step => { order.Add("first"); step.SuccessNext(); })
            .WaitAFrame()
            .Add(step => { order.Add("second"); step.SuccessNext(); })
            .Start(flow => done = true);
        // The first step runs during Start itself; WaitAFrame holds the second until a frame is
        // stepped.
        Assert.Equal(new[] { "first" }, order);
        Assert.True(Harness.Until(() => done, 5));
        Assert.Equal(new[] { "first", "second" }, order);

        ErrorCode failure = ErrorCode.NONE;
        object reason = null;
        ControlFlow.Create()
            .Add(step => { order.Add("failing"); step.error(ErrorCode.SERVER_ERROR); })
            .Add(step => order.Add("never"))
            .OnError(code => failure = code)
            .OnBreak(why => reason = why)
            .Start();
        Assert.Equal(ErrorCode.SERVER_ERROR, failure);
        // The break reason passed on is the error code itself.
        Assert.Equal(ErrorCode.SERVER_ERROR, reason);
        Assert.DoesNotContain("never", order);
    }
}
