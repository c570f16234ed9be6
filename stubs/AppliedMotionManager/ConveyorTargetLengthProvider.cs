// Stand-in for the Applied Motion manager's conveyor target: a fixed width or the loaded model's.
using IDEA.CommonModels.Interfaces;

namespace AppliedMotionManager.Models;

public class ConveyorTargetLengthProvider
{
    public bool UseTEProvider { get; private init; }
    public double DistanceInMillimeters { get; private init; }
    public ITEModelDataProvider TEDataProvider { get; private init; }

    public static ConveyorTargetLengthProvider Create(ITEModelDataProvider modelProvider) =>
        new() { UseTEProvider = true, TEDataProvider = modelProvider };

    public static ConveyorTargetLengthProvider Create(double millimeters) =>
        new() { DistanceInMillimeters = millimeters };
}
