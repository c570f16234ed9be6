/*
 * Offers a toolbar entry that opens the conveyor window, but only once the first device of the
 * AppliedMotion service is found and connected. The toolbar command runs
 * PrepareAndOpenConveyorWindow, which runs the motor check and then ShowAsync. Each failure ends
 * as an error dialog on the stored context.
 */
using AppliedMotionManager.Conveyor.Services;
using AppliedMotionManager.Descriptor;
using AppliedMotionManager.Devices;
using AppliedMotionManager.Services;
using Idea.Conveyor.Core.Properties;
using Idea.Conveyor.Core.Views;
using IDEA.CommonModels.Interfaces;
using IDEA.Hardware.Interfaces;
using IDEA.Hardware.Services;
using IDEA.UI.Wpf.Models;
using IDEA.UI.Wpf.WindowUtilities;
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using Microsoft.Win32;
using Prism.Commands;
using Serilog;
using System.Windows;

namespace Idea.Conveyor.Core.Helpers
{
    public class ConveyorWindowHelper
    {
        private readonly WindowManager<ConveyorWindow> manager;
        private readonly IStateMachine stateMachine;
        /// <summary>
        /// Owner context for every error dialog shown by this helper, so it must be a view model
        /// the dialog coordinator can resolve.
        /// </summary>
        private readonly object Context;
        public ConveyorWindowHelper(IStateMachine stateMachine, object context)
        {
            // The manager is created once per helper and owned by the application's main window,
            // so Application.Current must exist when the helper is constructed.
            manager = new WindowManager<ConveyorWindow>(System.Windows.Application.Current.MainWindow);
            this.stateMachine = stateMachine;
            this.Context = context;
        }
        public ToolbarItemModel GetToolbarItemModel()
        {
            return new ToolbarItemModel(new PackIconUnicons()
            {
                Kind = PackIconUniconsKind.ConveyorBelt
            }
            , Resource.Conveyor
            , new DelegateCommand(PrepareAndOpenConveyorWindow)
            , ""
            , "conveyorWindow"
            );

        }
        /// <summary>
        /// Being async void, any exception escaping here would not reach the command's caller, so
        /// the catch turns it into a dialog instead.
        /// </summary>
        public async void PrepareAndOpenConveyorWindow()
        {
            try
            {
                if (!await IsConveyorMotorAvailable(Context))
                    return;
                await ShowAsync(manager, Context);
            }
            catch (Exception ex)
            {
                await DialogCoordinator.Instance.ShowMessageAsync(Context, "Error", ex.Message);
            }
        }
        /// <summary>
        /// Reports each failure as an exception carrying a localized message rather than returning
        /// false: a missing service, an empty device collection or a disconnected first device.
        /// </summary>
        public static async Task<bool> IsConveyorMotorAvailable(object ownerContext)
        {
            ArgumentNullException.ThrowIfNull(ownerContext);
            var service = DeviceServiceManager.Instance.GetService<AppliedMotionService>();
            if (service is null)
            {
                Log.Error("AppliedMotion service was not found, check devices.json");
                throw new InvalidOperationException(Resource.AppliedMotionNotFound);
            }
            var motor = service.DevCollection.FirstOrDefault();
            if (motor is null)
            {
                throw new InvalidCastException(Resource.AppliedMotionNotFound);
            }
            if (!motor.IsConnected)
            {
                Log.Error("AppliedMotion servo is disabled, check devices.json");
                throw new InvalidOperationException(Resource.AppliedMotionIsNotConnected);
            }
            return true;
        }
        /// <summary>
        /// Show errors are logged and displayed here without rethrowing, so the caller's catch only
        /// sees failures of this method's own steps.
        /// </summary>
        public static async Task ShowAsync(WindowManager<ConveyorWindow> windowManager, object ownerContext)
        {
            ArgumentNullException.ThrowIfNull(windowManager);
            ArgumentNullException.ThrowIfNull(ownerContext);
            try
            {
                windowManager.Show();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to show conveyor window.");
                await DialogCoordinator.Instance.ShowMessageAsync(ownerContext, "Error", ex.Message);
            }
        }

    }
}
