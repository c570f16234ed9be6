/*
 * Checks how F1 answers and requests move between the station code and the state machine: accepted
 * or rejected answers become signals, a wait for an F1 request times out or ends once a request is
 * sent, automatic F1 mode signals from the model, and programmers update only outside bypass.
 */
using Idea.Conveyor.Core.Extensions;
using Idea.Conveyor.Core.Helpers;

namespace Idea.Conveyor.Core.Tests;

public class F1Tests : StationTest
{
    [Theory]
    [InlineData(true, 20u)]
    [InlineData(false, 21u)]
    public void F1AnswerIsSentToTheStateMachine(bool accepted, uint signal)
    {
        StateMachine.SetF1ModeState(accepted);

        Assert.Equal(signal, StateMachine.LastSignal);
    }

    [Fact]
    public async Task WaitingForF1EndsOnceTheStateMachineIsInF1ModeAndFailsWhenItNeverIs()
    {
        // The 100 ms timeout must end the wait inside the 5 s guard delay: WhenAny returning the
        // wait task shows it finished, and awaiting it must then raise TimeoutException.
        var timedOut = StateMachine.WaitF1Request(timeoutMs: 100);
        Assert.Same(timedOut, await Task.WhenAny(timedOut, Task.Delay(5000)));
        await Assert.ThrowsAsync<TimeoutException>(() => timedOut);

        var wait = StateMachine.WaitF1Request();
        await Task.Delay(100);
        // With no timeout given, the wait is still pending after 100 ms, so only the request sent
        // next can complete it.
        Assert.False(wait.IsCompleted);

        StateMachine.SendF1Request(Model(true));

        Assert.Same(wait, await Task.WhenAny(wait, Task.Delay(5000)));
    }

    [Fact]
    public async Task AutoF1ModeSendsTheExitRequestWhenTheModelTakesNoBypass()
    {
        await F1Helper.SetupAutoF1Mode(ConveyorService, Model(false), StateMachine);

        Assert.Equal(137u, StateMachine.LastSignal);
    }

    [Fact]
    public void ProgrammersAreUpdatedOnlyOutsideBypass()
    {
        Assert.False(FlashBypassHelper.ShouldUpdateProgrammers(Model(true)));
        Assert.True(FlashBypassHelper.ShouldUpdateProgrammers(Model(false)));
    }
}
