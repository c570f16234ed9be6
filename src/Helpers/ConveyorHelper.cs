/*
 * Moves the conveyor to the target for the current model. It first shows a warning dialog naming
 * the direction of travel. It then shows an indeterminate progress dialog while the service
 * adjusts the conveyor length and verifies it. The warning step catches and logs its own errors,
 * so a failure there does not stop the move. A failed verification throws only after the progress
 * dialog has been closed.
 */
using AppliedMotionManager.Conveyor.Services;
using AppliedMotionManager.Models;
using MahApps.Metro.Controls.Dialogs;
using IModels = IDEA.CommonModels.Interfaces;

namespace Idea.Conveyor.Core.Helpers;

public static class ConveyorHelper
{
	private static async Task WarnUserConveyorMovement(
		ConveyorService conveyorService,
		IModels.ITEModelDataProvider provider,
		object owner)
	{
		try
		{
			var currentPosition = conveyorService.GetConveyorPosition();

			// The exception thrown here is caught below, so a missing controller only logs an
			// error and skips the warning.
			if (!conveyorService.TryGetMotorController(out var controller))
				throw new Exception("Unable to get motor controller");

			ConveyorService.TryGetTargetPosition(controller, provider, out var target);

			// When the current position is already within tolerance of the target, no dialog is
			// shown.
			if (currentPosition.EqualsWithTolerance(target))
				return;

			double signedTargetPosMM = target.GetSignedMillimeters();
			double signedCurrentPosMM = currentPosition.GetSignedMillimeters();

			Serilog.Log.Warning("warn the user that the conveyor will move from: {Current} to: {New}", signedCurrentPosMM, signedTargetPosMM);

			// A current position below the target shows the ConveyorWillClose text; anything else
			// shows the ConveyorWillOpen text.
			if (currentPosition.LessThanWithTolerance(target))
			{
				await
					DialogCoordinator.Instance.ShowMessageAsync(
						owner,
						Properties.Resource.Warning,
						Properties.Resource.ConveyorWillClose);
			}
			else
			{
				await
					DialogCoordinator.Instance.ShowMessageAsync(
						owner,
						Properties.Resource.Warning,
						Properties.Resource.ConveyorWillOpen);
			}

		}
		catch (Exception ex)
		{
			Serilog.Log.Error(ex, "unable to validate position to warn user");
		}
	}

	public static async Task MoveConveyorAsync(
		ConveyorService conveyorService,
		IModels.ITEModelDataProvider modelProvider)
	{
		var owner = conveyorService.Context;
		var provider = ConveyorTargetLengthProvider.Create(modelProvider);

		// This is awaited so the adjustment starts only after any warning dialog has been
		// dismissed.
		await WarnUserConveyorMovement(conveyorService, modelProvider, owner);

		Serilog.Log.Verbose("Conveyor movement accepted by user");

		var controller =
			await DialogCoordinator.Instance.ShowProgressAsync(
				owner,
				Properties.Resource.ConveyorAdjusting,
				Properties.Resource.PleaseWait);

		controller.SetIndeterminate();

		// The progress dialog is closed whether the adjustment succeeds, fails or throws.
		try
		{
			await conveyorService.AdjustConveyorLengthAsync(provider);

			if (!await conveyorService.VerifyConveyorLengthAsync(provider))
			{
				throw new InvalidOperationException("Conveyor adjustment failed, cannot proceed");
			}
		}
		finally
		{
			await controller.CloseAsync();
		}
	}
}
