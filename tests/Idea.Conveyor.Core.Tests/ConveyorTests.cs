/*
 * Checks the conveyor rules against the stub station: which motor states let
 * ConveyorWindowHelper.IsConveyorMotorAvailable pass or make it throw, and how
 * CustomConveyorUtilities.IsValidConveyorLength compares a length with MinConveyorLength from the
 * AppConveyorSettings node. Each length test first edits or removes that node through the
 * StationTest helpers and then calls the static checks. The motor test replaces the
 * AppliedMotionService in the shared DeviceServiceManager between asserts, so its steps depend on
 * their order.
 */
using AppliedMotionManager;
using AppliedMotionManager.Models;
using AppliedMotionManager.Services;
using Idea.Conveyor.Core.Helpers;
using Idea.Conveyor.Core.Properties;
using Idea.Conveyor.Core.Settings;
using Idea.Conveyor.Core.Utilities;
using IDEA.Hardware.Services;

namespace Idea.Conveyor.Core.Tests;

public class ConveyorTests : StationTest
{
    [Fact]
    public async Task ConveyorWindowNeedsAConnectedMotor()
    {
        // The registration the test starts with must make the motor available. Each later step
        // replaces it, since RegisterService keeps one service per type.
        Assert.True(await ConveyorWindowHelper.IsConveyorMotorAvailable(new object()));

        // A disconnected servo fails with InvalidOperationException and the not-connected message.
        DeviceServiceManager.Instance.RegisterService(new AppliedMotionService { DevCollection = { new SimulatedStepServo(connected: false) } });
        var error = await Assert.ThrowsAsync<InvalidOperationException>(() => ConveyorWindowHelper.IsConveyorMotorAvailable(new object()));
        Assert.Equal(Resource.AppliedMotionIsNotConnected, error.Message);

        // An empty DevCollection has no first servo, and this case throws InvalidCastException
        // rather than InvalidOperationException, yet it carries the same not-found message as the
        // null service below.
        DeviceServiceManager.Instance.RegisterService(new AppliedMotionService());
        var castError = await Assert.ThrowsAsync<InvalidCastException>(() => ConveyorWindowHelper.IsConveyorMotorAvailable(new object()));
        Assert.Equal(Resource.AppliedMotionNotFound, castError.Message);

        // Registering null removes the service, so GetService returns null.
        DeviceServiceManager.Instance.RegisterService<AppliedMotionService>(null);
        error = await Assert.ThrowsAsync<InvalidOperationException>(() => ConveyorWindowHelper.IsConveyorMotorAvailable(new object()));
        Assert.Equal(Resource.AppliedMotionNotFound, error.Message);
    }

    [Fact]
    public void ConveyorLengthMustReachTheMinimum()
    {
        EditNode<AppConveyorSettings>(AppConveyorSettings.NodeName, settings => settings with { MinConveyorLength = 100 });

        // With a minimum of 100, the value 99.9 fails and exactly 100 passes, so the minimum is
        // inclusive. A passing length leaves the message null.
        Assert.False(CustomConveyorUtilities.IsValidConveyorLength(99.9, out var message));
        Assert.Equal(Resource.ConveyorOutOfRangeLength, message);
        Assert.True(CustomConveyorUtilities.IsValidConveyorLength(100, out message));
        Assert.Null(message);
    }

    [Fact]
    public void ConveyorLengthProviderChecksTheModelLengthWhenItUsesTheModel()
    {
        EditNode<AppConveyorSettings>(AppConveyorSettings.NodeName, settings => settings with { MinConveyorLength = 100 });

        // A provider built from a model is judged by the model's length, so 50 fails. A provider
        // built from a fixed 150 is judged by that number and passes.
        Assert.False(CustomConveyorUtilities.IsValidConveyorLength(ConveyorTargetLengthProvider.Create(Model(false, conveyorLength: 50)), out _));
        Assert.True(CustomConveyorUtilities.IsValidConveyorLength(ConveyorTargetLengthProvider.Create(150), out _));
    }

    [Fact]
    public void ConveyorLengthIsInvalidWithoutConveyorSettings()
    {
        RemoveNode(AppConveyorSettings.NodeName);

        // Without the settings node, even 150 fails, and the message points to the output details
        // instead of the out-of-range text.
        Assert.False(CustomConveyorUtilities.IsValidConveyorLength(150, out var message));
        Assert.Equal(Resource.SeeOutputDetailsMessage, message);
    }
}
