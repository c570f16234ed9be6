/*
 * Tests the flash script changer. At tester start it writes the conveyor-on delay to state machine
 * memory address 1 and sends the F1 request chosen by the model's bypass flag. When the conveyor
 * settings node is missing, it logs an error instead of throwing. A script loaded through the
 * fixture change helper reaches the barcode service by way of the sequence handler.
 */
using Idea.Conveyor.Core.Extensions;
using Idea.Conveyor.Core.Helpers;
using Idea.Conveyor.Core.ScriptChanger;
using Idea.Conveyor.Core.SequenceHandlers;
using Idea.Conveyor.Core.Settings;
using IDEA.Settings.Manager;
using IDEA.TestExecutive.App.Services;
using IDEA.TestExecutive.Core.Services;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Idea.Conveyor.Core.Tests;

public class ScriptChangerTests : StationTest
{
    [Theory]
    [InlineData(true, 136u)]
    [InlineData(false, 137u)]
    public async Task TesterStartWritesTheRamAndSendsTheF1RequestOfTheModel(bool bypass, uint request)
    {
        var scriptChanger = new FlashScriptChanger(ConveyorService, new BarcodeService());

        await scriptChanger.ConfigureTesterOnStartup(StateMachine, Model(bypass));

        Assert.Equal((uint)SettingsManager.Instance.GetConveyorSettings().ConveyorOnDelay, StateMachine.ReadMemory(1));
        Assert.Equal(request, StateMachine.LastSignal);
    }

    [Fact]
    public async Task TesterStartWithoutConveyorSettingsLogsAndDoesNotThrow()
    {
        var events = new LogEvents();
        // The global Serilog logger is pointed at a sink that keeps only Error-level events, so
        // the test can find the startup failure message.
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(events).CreateLogger();
        RemoveNode(AppConveyorSettings.NodeName);

        await new FlashScriptChanger(ConveyorService, new BarcodeService()).ConfigureTesterOnStartup(StateMachine, Model(true));

        Assert.Contains(events.Errors, e => e.MessageTemplate.Text == "Unable to setup the tester at startup");
        // No signal may reach the state machine, so LastSignal must still be 0.
        Assert.Equal(0u, StateMachine.LastSignal);
    }

    [Fact]
    public void LoadedScriptReachesTheSequenceHandlerWhichBindsTheBarcodeService()
    {
        var barcodeService = new BarcodeService();
        var scriptLoaderService = new ScriptLoaderService("Station script");
        var scriptChanger = new FlashScriptChanger(ConveyorService, barcodeService);
        // The handler is not kept. The final assertion relies only on the links made while it is
        // built, among the script loader, the script changer and the barcode service.
        _ = new FlashFuncTestSequenceHandler(new TestManagerService(), StateMachine, barcodeService, scriptLoaderService, scriptChanger, new object());
        // Null config and IO are passed here; this test uses the helper only to load a script.
        var helper = new FixtureChangeHelper(null, scriptLoaderService, ConveyorService, StateMachine, null);

        helper.InvokeLoadScriptFromService();

        Assert.Equal("Station script", barcodeService.LoadedScript?.Name);
    }

    private class LogEvents : ILogEventSink
    {
        public List<LogEvent> Errors { get; } = new();

        public void Emit(LogEvent logEvent)
        {
            if (logEvent.Level == LogEventLevel.Error)
                Errors.Add(logEvent);
        }
    }
}
