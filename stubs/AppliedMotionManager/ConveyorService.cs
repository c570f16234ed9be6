// Stand-in for the Applied Motion manager's conveyor service: sets the conveyor width with the
// first servo of the AppliedMotionService. Servo position = base length - conveyor width, the
// base length read from the "conveyorSettings" node.
using System.Text.Json.Nodes;
using AppliedMotionManager.Descriptor;
using AppliedMotionManager.Devices;
using AppliedMotionManager.Models;
using AppliedMotionManager.Services;
using IDEA.CommonModels.Interfaces;
using IDEA.Hardware.Services;
using IDEA.Settings.Manager;

namespace AppliedMotionManager.Conveyor.Services;

public class ConveyorService(object context)
{
    public const string ConveyorLengthColumn = "Conveyor Length";

    /// <summary>
    /// The owner of the dialogs shown about the conveyor.
    /// </summary>
    public object Context { get; } = context;

    public static double GetConveyorLengthForModel(ITEModelDataProvider modelProvider) =>
        modelProvider.ReadModelParameters<double>(ConveyorLengthColumn);

    public bool TryGetMotorController(out AppliedMotionControllerBase controller)
    {
        controller = DeviceServiceManager.Instance.GetService<AppliedMotionService>()?.DevCollection.FirstOrDefault();
        return controller is { IsConnected: true };
    }

    public MotorPosition GetConveyorPosition() =>
        TryGetMotorController(out var controller)
            ? controller.GetCurrentPosition()
            : throw new InvalidOperationException("Conveyor motor is not available");

    public static bool TryGetTargetPosition(AppliedMotionControllerBase controller, ITEModelDataProvider modelProvider, out MotorPosition target)
    {
        target = default;
        if (controller is null)
            return false;

        target = PositionForWidth(GetConveyorLengthForModel(modelProvider));
        return true;
    }

    public async Task<bool> AdjustConveyorLengthAsync(ConveyorTargetLengthProvider provider)
    {
        if (!TryGetMotorController(out var controller))
            return false;

        var target = PositionForWidth(WidthOf(provider));
        await Task.Run(() => controller.MoveToPosition(target.GetSignedMillimeters()));
        while (controller.IsMoving())
            await Task.Delay(50);
        return true;
    }

    public Task<bool> VerifyConveyorLengthAsync(ConveyorTargetLengthProvider provider) =>
        Task.FromResult(TryGetMotorController(out var controller)
            && controller.GetCurrentPosition().EqualsWithTolerance(PositionForWidth(WidthOf(provider))));

    private static double WidthOf(ConveyorTargetLengthProvider provider) =>
        provider.UseTEProvider ? GetConveyorLengthForModel(provider.TEDataProvider) : provider.DistanceInMillimeters;

    private static MotorPosition PositionForWidth(double width)
    {
        double baseLength = (double)SettingsManager.Instance.GetNode<JsonNode>("conveyorSettings")["ConveyorBaseLength"];
        return new MotorPosition(baseLength - width);
    }
}
