using Idea.Conveyor.Core.Settings;
using Idea.Conveyor.Core.SettingsHooks;

namespace Idea.Conveyor.Core.Tests;

public class SettingsTests : StationTest
{
    [Fact]
    public async Task SavingSettingsWritesBothNodesIntoTheStateMachineRam()
    {
        EditNode<AppConveyorSettings>(AppConveyorSettings.NodeName, settings => settings with
        {
            ConveyorOnDelay = 11, ConveyorStartPulse = 12, ExitTimeout = 13, DelayBeforeBarcodeRead = 17
        });
        EditNode<AppFixtureSettings>(AppFixtureSettings.NodeName, settings => settings with
        {
            CheckFixtures = true, CheckClamps = false, BuzzerEnabled = true, ConnectorInsertDelay = 18, ConnectorRemoveDelay = 19
        });

        await new FlashFuncFixtureSettingsHook(StateMachine).OnSettingsSaved();

        uint[] expected = [11, 12, 13, 1, 0, 1, 17, 18, 19];
        Assert.Equal(expected, Enumerable.Range(1, 9).Select(StateMachine.ReadMemory));
    }
}
