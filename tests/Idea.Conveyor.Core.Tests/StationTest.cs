/*
 * Base class for the station tests. xUnit builds a new instance for each test, so each test gets
 * its own Jupiter controller, a state machine on it, a simulated servo and a conveyor service,
 * with the servo registered in the device service manager. Dispose puts back the conveyor and
 * fixture nodes read at construction and clears the registered service.
 */
using AppliedMotionManager;
using AppliedMotionManager.Conveyor.Services;
using AppliedMotionManager.Services;
using Idea.Conveyor.Core.Extensions;
using Idea.Conveyor.Core.Settings;
using IDEA.CommonModels;
using IDEA.Hardware.Devices;
using IDEA.Hardware.Devices.Jupiter;
using IDEA.Hardware.Services;
using IDEA.Settings.Manager;

// The settings file and the device registry are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Idea.Conveyor.Core.Tests;

/// <summary>
/// The station as the host joins it, from the stand-ins; the settings nodes are put back after each test.
/// </summary>
public abstract class StationTest : IDisposable
{
    protected readonly JupiterController Jupiter = new();
    protected readonly StateMachineDevice StateMachine;
    protected readonly SimulatedStepServo Servo = new();
    protected readonly ConveyorService ConveyorService = new(new object());

    /// <summary>
    /// These snapshots are taken before the test body runs, so any edit or removal a test makes is
    /// undone in Dispose.
    /// </summary>
    private readonly AppConveyorSettings conveyorSettings = SettingsManager.Instance.GetConveyorSettings();
    private readonly AppFixtureSettings fixtureSettings = SettingsManager.Instance.GetFixtureSettings();

    protected StationTest()
    {
        StateMachine = new StateMachineDevice(Jupiter);
        DeviceServiceManager.Instance.RegisterService(new AppliedMotionService { DevCollection = { Servo } });
    }

    /// <summary>
    /// Builds model data holding the bypass flag and a conveyor length, 270 by default, keyed by
    /// ConveyorService.ConveyorLengthColumn.
    /// </summary>
    protected static TEModelDataProvider Model(bool bypass, double conveyorLength = 270) => new(new Dictionary<string, object>
    {
        ["Enter Bypass Mode?"] = bypass,
        [ConveyorService.ConveyorLengthColumn] = conveyorLength
    });

    /// <summary>
    /// Reads the named node, applies the edit and stores the result under the same name.
    /// </summary>
    protected static void EditNode<T>(string name, Func<T, T> edit) =>
        SettingsManager.Instance.SetNode(name, edit(SettingsManager.Instance.GetNode<T>(name)));

    /// <summary>
    /// Stores null under the name, so code that reads the node finds no settings.
    /// </summary>
    protected static void RemoveNode(string name) => SettingsManager.Instance.SetNode<object>(name, null);

    public void Dispose()
    {
        SettingsManager.Instance.SetNode(AppConveyorSettings.NodeName, conveyorSettings);
        SettingsManager.Instance.SetNode(AppFixtureSettings.NodeName, fixtureSettings);
        DeviceServiceManager.Instance.RegisterService<AppliedMotionService>(null);
    }
}
