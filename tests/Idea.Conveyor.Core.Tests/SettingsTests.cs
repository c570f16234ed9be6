/*
 * Checks that saving settings copies conveyor and fixture values into state machine RAM in a fixed
 * order. It also checks that each settings page view model loads its node and writes edits back
 * under the same node name.
 */
using Idea.Conveyor.Core.Settings;
using Idea.Conveyor.Core.SettingsHooks;
using Idea.Conveyor.Core.ViewModels;
using IDEA.Settings.Manager;
using IDEA.TestExecutive.App.Services;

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

        // Addresses 1 to 9 hold ConveyorOnDelay, ConveyorStartPulse and ExitTimeout, then
        // CheckFixtures, CheckClamps and BuzzerEnabled with true as 1 and false as 0, then
        // DelayBeforeBarcodeRead, ConnectorInsertDelay and ConnectorRemoveDelay.
        uint[] expected = [11, 12, 13, 1, 0, 1, 17, 18, 19];
        Assert.Equal(expected, Enumerable.Range(1, 9).Select(StateMachine.ReadMemory));
    }

    [Fact]
    public async Task SettingsPagesLoadTheirNodeAndSaveItBackUnderTheSameName()
    {
        var conveyorPage = new ConveyorSettingsViewModel(new SettingsService());
        var fixturePage = new FixtureSettingsViewModel(new SettingsService());
        await conveyorPage.LoadDataTask();
        await fixturePage.LoadDataTask();
        Assert.Equal(SettingsManager.Instance.GetNode<AppConveyorSettings>(AppConveyorSettings.NodeName), conveyorPage.AppConveyorSettings);
        Assert.Equal(SettingsManager.Instance.GetNode<AppFixtureSettings>(AppFixtureSettings.NodeName), fixturePage.AppFixtureSettings);

        // The edits go to the objects the pages hold. Reading fresh nodes from the settings
        // manager after saving shows each page saved under the name it loaded from.
        conveyorPage.AppConveyorSettings.MinConveyorLength = 42;
        fixturePage.AppFixtureSettings.ConnectorRemoveDelay = 43;
        await conveyorPage.SaveDataTask();
        await fixturePage.SaveDataTask();

        Assert.Equal(42, SettingsManager.Instance.GetNode<AppConveyorSettings>(AppConveyorSettings.NodeName).MinConveyorLength);
        Assert.Equal(43, SettingsManager.Instance.GetNode<AppFixtureSettings>(AppFixtureSettings.NodeName).ConnectorRemoveDelay);
    }
}
