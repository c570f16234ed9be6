/*
 * Runs tester setup at startup and after a model change. Startup refreshes RAM settings and then
 * sends an F1 request for the model, logging any failure. A model change runs four awaited steps
 * in order: fixture ID check, fixture-down check, conveyor move to the model's length, and auto F1
 * setup. The first failing step skips the rest; its error is logged and shown in a dialog owned by
 * the conveyor service context.
 */
using Idea.Conveyor.Core.Extensions;
using Idea.Conveyor.Core.Helpers;
using Idea.Conveyor.Core.Properties;
using AppliedMotionManager.Conveyor.Services;
using IDEA.CommonModels.Interfaces;
using IDEA.Hardware.Interfaces;
using MahApps.Metro.Controls.Dialogs;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Idea.Conveyor.Core.Utilities;
public static class ScriptChangerUtililites
{
    /// <summary>
    /// Configures the tester on startup.
    /// </summary>
    /// <param name="modelProvider">The model data provider.</param>
    public static async Task ConfigureTesterOnStartup(IStateMachine stateMachine, ITEModelDataProvider modelProvider)
    {
        try
        {
            stateMachine.UpdateRamSettings();
            stateMachine.SendF1Request(modelProvider);
        }
        catch (Exception e)
        {
            Log.Error(e, "Unable to setup the tester at startup");
        }
    }
    /// <summary>
    /// Configures the tester based on the provided model data.
    /// </summary>
    /// <param name="modelProvider">The model data provider.</param>
    public static async Task ConfigureTesterOnModelChanged(IStateMachine stateMachine, ITEModelDataProvider modelProvider, ConveyorService conveyorService)
    {
        // Captured before the try block so the catch can use it as the dialog owner.
        var owner = conveyorService.Context;

        try
        {
            var validFixtures = await FixtureHelper.CheckFixturesId(stateMachine, conveyorService.Context);
            if (!validFixtures)
            {
                // Throwing sends a fixture ID mismatch to the same log-and-dialog path, with the
                // resource text as the message.
                throw new InvalidOperationException(Resource.FixtureIDError);
            }
            await FixtureHelper.CheckFixtureDown(stateMachine);
            await ConveyorHelper.MoveConveyorAsync(conveyorService, modelProvider);
            await F1Helper.SetupAutoF1Mode(conveyorService, modelProvider, stateMachine);
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to configure the tester on model change");
            await DialogCoordinator.Instance.ShowMessageAsync(owner, "Error", e.Message);
        }
    }
}
