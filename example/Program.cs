// The host's part, done as the test executive does it: builds the station from the stand-ins in
// stubs/, creates the plug-in's classes and shows their toolbar buttons and settings pages.
using System.Windows;
using System.Windows.Controls;
using AppliedMotionManager;
using AppliedMotionManager.Conveyor.Services;
using AppliedMotionManager.Services;
using Idea.Conveyor.Core.Helpers;
using Idea.Conveyor.Core.ScriptChanger;
using Idea.Conveyor.Core.SequenceHandlers;
using Idea.Conveyor.Core.SettingsHooks;
using Idea.Conveyor.Core.ViewModels;
using Idea.Conveyor.Core.Views;
using IDEA.CommonModels;
using IDEA.CommonModels.Enums;
using IDEA.Hardware.Devices;
using IDEA.Hardware.Devices.Jupiter;
using IDEA.Hardware.Services;
using IDEA.TestExecutive.App.Services;
using IDEA.TestExecutive.Core.Services;
using MahApps.Metro.Controls;

namespace Example;

public static class Program
{
    /// <summary>
    /// WPF needs a single-threaded apartment on the thread that creates its windows; without this
    /// attribute, creating the Application or the window throws.
    /// </summary>
    [STAThread]
    public static void Main()
    {
        var app = new Application();
        var window = new MetroWindow { Title = "Conveyor station", Width = 420, SizeToContent = SizeToContent.Height };
        app.MainWindow = window;

        // Jupiter port 0: upper and lower fixture IDs 1 (bits 0 and 10), fixture down (bit 2).
        var jupiter = new JupiterController();
        // The port value is 1024 + 4 + 1 = 1029, stored under device type JupiterIO and index 0;
        // any other index reads back 0.
        jupiter.SetInputPort(IODeviceType.JupiterIO, 0, (1 << 10) | 0b100 | 0b1);
        var stateMachine = new StateMachineDevice(jupiter);

        // Fixtures at address 1, clamps at address 2: both inserted and closed; valves at address 3.
        var config = new FixtureChangeConfig(
            new FixtureClampConfig(new FixtureInputPair(IODeviceType.JupiterIO, 2, 0b01, 0b10),
                                   new FixtureOutputPair(IODeviceType.JupiterIO, 3, 0, 1)),
            new FixtureInputPair(IODeviceType.JupiterIO, 1, 0b01, 0b10),
            IODeviceType.JupiterIO);
        var io = new IOController();
        // Device index 0 and value 0b11, that is 0b01 | 0b10, set both bits named by the
        // FixtureInputPair masks in config: address 1 for the fixtures and address 2 for the
        // clamps. The valve outputs at address 3 are never written here, so they read 0.
        io.SetInputPort(IODeviceType.JupiterIO, 0, 1, 0b11);
        io.SetInputPort(IODeviceType.JupiterIO, 0, 2, 0b11);

        // ConveyorService looks the servo up in DeviceServiceManager on each call and takes only
        // the first entry of DevCollection, which must report IsConnected. So the service has to
        // be registered before the window loads and the conveyor is used.
        DeviceServiceManager.Instance.RegisterService(new AppliedMotionService { DevCollection = { new SimulatedStepServo() } });
        // ConveyorService reads the "Conveyor Length" column as a double through
        // Convert.ChangeType. The servo target is ConveyorBaseLength from settings.json minus this
        // width, so a base length of 400 gives 400 - 270 = 130 mm.
        var model = new TEModelDataProvider(new Dictionary<string, object>
        {
            [ConveyorService.ConveyorLengthColumn] = 270.0,
            ["Enter Bypass Mode?"] = true
        });

        var conveyorService = new ConveyorService(window);
        // Executing its OpenLoadScriptCommand raises OnScriptLoaded with a Script named "Station
        // script".
        var scriptLoaderService = new ScriptLoaderService("Station script");
        var barcodeService = new BarcodeService();
        var testManagerService = new TestManagerService();
        var settingsService = new SettingsService();

        var scriptChanger = new FlashScriptChanger(conveyorService, barcodeService);
        _ = new FlashFuncTestSequenceHandler(testManagerService, stateMachine, barcodeService, scriptLoaderService, scriptChanger, window);
        var settingsHook = new FlashFuncFixtureSettingsHook(stateMachine);
        var conveyorWindowHelper = new ConveyorWindowHelper(stateMachine, window);
        var fixtureChange = new FixtureChangeToolbarItem(
            new FixtureChangeHelper(config, scriptLoaderService, conveyorService, stateMachine, io), window);
        var conveyorSettings = new ConveyorSettingsViewModel(settingsService);
        var fixtureSettings = new FixtureSettingsViewModel(settingsService);
        conveyorSettings.LoadDataTask();
        fixtureSettings.LoadDataTask();

        var toolbar = new StackPanel { Orientation = Orientation.Horizontal };
        // Only each item's Title and Command go into its button; the Icon, ToolTip and Name of the
        // ToolbarItemModel are not used here.
        foreach (var item in new[] { conveyorWindowHelper.GetToolbarItemModel(), fixtureChange.GetToolbarItemModel() })
            toolbar.Children.Add(new Button { Content = item.Title, Command = item.Command });

        var save = new Button { Content = "Save" };
        // Both pages save in order and the hook runs last. An exception from any awaited step
        // skips the steps after it.
        save.Click += async (_, _) =>
        {
            await conveyorSettings.SaveDataTask();
            await fixtureSettings.SaveDataTask();
            await settingsHook.OnSettingsSaved();
        };

        // Each settings view gets its view model as DataContext, so its bindings resolve against
        // that page's properties.
        window.Content = new StackPanel
        {
            Children =
            {
                toolbar,
                new ConveyorSettings { DataContext = conveyorSettings },
                new FixtureSettings { DataContext = fixtureSettings },
                save
            }
        };

        // The host starts with a model loaded: start-up first, then the model change.
        window.Loaded += async (_, _) =>
        {
            // Because each call is awaited, the model change starts only after start-up has
            // completed.
            await scriptChanger.ConfigureTesterOnStartup(stateMachine, model);
            await scriptChanger.ConfigureTesterOnModelChanged(stateMachine, model);
        };

        // Run shows the window and blocks until the application shuts down, which by default
        // happens when the main window closes.
        app.Run(window);
    }
}
