/*
 * Drives the fixture change helper and the static fixture helpers against an in-memory IO
 * controller and the shared Jupiter controller. The tests cover stopping and restarting the state
 * machine, opening the conveyor, clamp valve outputs, reading fixture and clamp input masks,
 * fixture type and ID bits, the fixture-down check, and the need for a Jupiter controller.
 */
using Idea.Conveyor.Core.Helpers;
using Idea.Conveyor.Core.Settings;
using IDEA.CommonModels.Enums;
using IDEA.Hardware.Devices;
using IDEA.TestExecutive.App.Services;

namespace Idea.Conveyor.Core.Tests;

public class FixtureTests : StationTest
{
    /// <summary>
    /// Each group of signals gets its own address, so a test can tell which port a helper read or
    /// wrote.
    /// </summary>
    private const int FixtureAddress = 1, ClampAddress = 2, ValveAddress = 3;

    private readonly IOController io = new();
    private readonly FixtureChangeHelper helper;

    public FixtureTests()
    {
        // Clamp inputs use masks 0b01 and 0b10, valve outputs use bits 0 and 1, and fixture inputs
        // use the two-bit masks 0b0011 and 0b1100.
        var config = new FixtureChangeConfig(
            new FixtureClampConfig(new FixtureInputPair(IODeviceType.JupiterIO, ClampAddress, 0b01, 0b10),
                                   new FixtureOutputPair(IODeviceType.JupiterIO, ValveAddress, 0, 1)),
            new FixtureInputPair(IODeviceType.JupiterIO, FixtureAddress, 0b0011, 0b1100),
            IODeviceType.JupiterIO);
        helper = new FixtureChangeHelper(config, new ScriptLoaderService("Station script"), ConveyorService, StateMachine, io);
    }

    [Fact]
    public async Task FixtureChangeDisablesThenRestartsTheStateMachine()
    {
        await helper.DisableSM();
        Assert.Equal("Disabled", StateMachine.State);

        await helper.ReinitializeSM();
        Assert.Equal("Ready", StateMachine.State);
    }

    [Fact]
    public async Task ConveyorOpensToTheFixtureChangeLength()
    {
        EditNode<AppConveyorSettings>(AppConveyorSettings.NodeName, settings => settings with
        {
            ConveyorBaseLength = 300, FixtureChangeConveyorLength = 250
        });

        await helper.OpenConveyorToSafeDistance();

        // The servo must end at the base length minus the fixture-change length, 300 − 250 = 50
        // mm, compared to three decimal places.
        Assert.Equal(300 - 250, Servo.GetCurrentPosition().GetSignedMillimeters(), 3);

        RemoveNode(AppConveyorSettings.NodeName);
        // Once the conveyor settings node is removed, the same call must throw.
        await Assert.ThrowsAsync<Exception>(helper.OpenConveyorToSafeDistance);
    }

    [Fact]
    public async Task ClampValvesAreDrivenToOppositeLevels()
    {
        await helper.SetClampsOpenState(true);
        // Opening writes 0b01 to the valve port and closing writes 0b10, so each state sets
        // exactly one of the two valve bits.
        Assert.Equal(0b01, io.GetOutputPort(IODeviceType.JupiterIO, 0, ValveAddress));

        await helper.SetClampsOpenState(false);
        Assert.Equal(0b10, io.GetOutputPort(IODeviceType.JupiterIO, 0, ValveAddress));
    }

    [Fact]
    public async Task FixtureIsInsertedOnlyWhenEveryBitOfItsMaskIsSet()
    {
        // 0b0111 covers all of 0b0011 but only bit 2 of 0b1100, so one fixture counts as inserted
        // and the other does not; the fully set first mask shows up as UpperState.
        io.SetInputPort(IODeviceType.JupiterIO, 0, FixtureAddress, 0b0111);

        // A partly set mask is not enough: the second fixture reads false because bit 3 is clear.
        Assert.Equal(new FixtureInsertedState(LowerState: false, UpperState: true), await helper.GetFixturesInsertedState());
    }

    [Fact]
    public async Task ClampsAreReportedInTheirOwnPlaces()
    {
        io.SetInputPort(IODeviceType.JupiterIO, 0, ClampAddress, 0b10);

        // Only the 0b10 clamp input is set, and the expected state puts it in LowerState, with
        // UpperState false.
        Assert.Equal(new FixtureClampState(LowerState: true, UpperState: false), await helper.GetClampsState());
    }

    [Fact]
    public void FixtureTypesComeFromTheirOwnIdBits()
    {
        // Only bits 10 and 11 are set, and the expected types come back as the pair Fixture_Leds,
        // Fixture_734_725.
        Jupiter.SetInputPort(IODeviceType.JupiterIO, 0, 0b1100_0000_0000);

        Assert.Equal((FixtureType.Fixture_Leds, FixtureType.Fixture_734_725), FixtureHelper.GetFixtureTypes(StateMachine));
    }

    [Fact]
    public async Task FixtureIdsPassWhenTheyMatchOrTheCheckIsOff()
    {
        // The first case sets bits 0 and 10 with the ID check on. The second sets only bit 0, and
        // the check is turned off before the call.
        Jupiter.SetInputPort(IODeviceType.JupiterIO, 0, 0b0100_0000_0001);
        Assert.True(await FixtureHelper.CheckFixturesId(StateMachine, new object()));

        Jupiter.SetInputPort(IODeviceType.JupiterIO, 0, 0b0000_0000_0001);
        EditNode<AppFixtureSettings>(AppFixtureSettings.NodeName, settings => settings with { CheckFixtureId = false });
        Assert.True(await FixtureHelper.CheckFixturesId(StateMachine, new object()));
    }

    [Theory]
    [InlineData(0b100, true)]
    [InlineData(0b110, false)]
    public async Task FixtureIsDownOnlyOnFourInBitsOneAndTwo(int port, bool down)
    {
        Jupiter.SetInputPort(IODeviceType.JupiterIO, 0, port);

        // A passing check returns without throwing. 0b100 sets bit 2 alone and must pass, while
        // 0b110 adds bit 1 and must throw.
        var error = await Record.ExceptionAsync(() => FixtureHelper.CheckFixtureDown(StateMachine));

        Assert.Equal(down, error is null);
    }

    [Fact]
    public async Task FixtureChecksNeedAJupiterController()
    {
        // This state machine is built on a plain object rather than a Jupiter controller, so both
        // the synchronous type read and the async down check must throw InvalidOperationException.
        var stateMachine = new StateMachineDevice(new object());

        Assert.Throws<InvalidOperationException>(() => FixtureHelper.GetFixtureTypes(stateMachine));
        await Assert.ThrowsAsync<InvalidOperationException>(() => FixtureHelper.CheckFixtureDown(stateMachine));
    }
}
