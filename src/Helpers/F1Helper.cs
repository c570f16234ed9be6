using AppliedMotionManager.Conveyor.Services;
using IDEA.CommonModels.Interfaces;
using Idea.Conveyor.Core.Extensions;
using Idea.Conveyor.Core.Properties;
using IDEA.Hardware.Interfaces;
using MahApps.Metro.Controls.Dialogs;

namespace Idea.Conveyor.Core.Helpers
{
    public static class F1Helper
    {
        public static async Task SetupAutoF1Mode(ConveyorService conveyorService,
                                                 ITEModelDataProvider modelProvider,
                                                 IStateMachine stateMachine)
        {

            // The request is sent before the bypass flag is read, so it goes out even when the
            // model does not accept bypass.
            stateMachine.SendF1Request(modelProvider);
            var acceptBypass = modelProvider.ReadModelParameters<bool>(FlashBypassHelper.ColumnName);
            if (!acceptBypass)
            {
                return;
            }
            // The progress dialog stays indeterminate until the state machine reports that the
            // request is complete, then stays open one more second before closing. It is closed
            // too when the wait times out.
            var controller = await DialogCoordinator.Instance.ShowProgressAsync(conveyorService.Context, "Entering Bypass Mode", Resource.PleaseWait);
            controller.SetIndeterminate();
            try
            {
                await stateMachine.WaitF1Request();
                await Task.Delay(1000);
            }
            finally
            {
                await controller.CloseAsync();
            }
        }
    }
}
