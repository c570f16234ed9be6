/*
 * Puts a fixture-change button on the toolbar and runs the change as a sequence of dialogs driven
 * through FixtureChangeHelper. After the user confirms, it shows an indeterminate progress dialog,
 * calls DisableSM, opens the conveyor and clamps, and waits while the user swaps fixtures. It then
 * loops with dialogs until the fixtures, IDs and clamps pass, and finally loads a script and
 * reinitializes the state machine. Each check can be switched off in the fixture settings.
 */
using MahApps.Metro.Controls.Dialogs;
using MahApps.Metro.IconPacks;
using Prism.Commands;
using IDEA.UI.Wpf.Models;
using Idea.Conveyor.Core.Properties;
using Idea.Conveyor.Core.Extensions;
using IDEA.Settings.Manager;
using Serilog;

namespace Idea.Conveyor.Core.Helpers
{
    public class FixtureChangeToolbarItem
    {
        private readonly FixtureChangeHelper helper;
        private readonly object owner;

        public FixtureChangeToolbarItem(FixtureChangeHelper helper, object owner)
        {
            this.helper = helper;
            this.owner = owner;
        }

        /// <summary>
        /// The command is wired to PrepareAndOpenFixtureDialog, so each click starts the full
        /// sequence.
        /// </summary>
        public ToolbarItemModel GetToolbarItemModel() => new(
          new PackIconCodicons { Kind = PackIconCodiconsKind.FileSubmodule },
          Resource.FixtureChange,
          new DelegateCommand(PrepareAndOpenFixtureDialog),
          string.Empty,
          "changeFixture"
      );

        private async Task<MessageDialogResult> ShowChangeFixtureDialog()
        {
            return await DialogCoordinator.Instance.ShowMessageAsync(
                owner,
                Resource.ChangeFixture,
                Resource.ChangeFixtureMessage);
        }

        /// <summary>
        /// Asks for whichever half is missing: with the lower fixture present it prompts for the
        /// upper one, and otherwise, including when both are absent, for the lower one.
        /// </summary>
        private static string BuildFixtureMessage(FixtureInsertedState state) =>
            state.LowerState ? Resource.FixtureInsertUpper : Resource.FixtureInsertLower;

        private static string BuildClampMessage(FixtureClampState state) =>
            state.LowerState ? Resource.FixtureClampUpper : Resource.FixtureClampLower;

        private async Task CheckFixturesInserted()
        {
            if (!SettingsManager.Instance.GetFixtureSettings().CheckFixtures)
            {
                Log.Warning("Skipping fixture insert check");
                return;
            }

            FixtureInsertedState state = await helper.GetFixturesInsertedState();
            // There is no retry limit; the dialog repeats until both sensors report inserted.
            while (!state.LowerState || !state.UpperState)
            {
                await DialogCoordinator.Instance.ShowMessageAsync(
                    owner,
                    Resource.FixtureInsert,
                    BuildFixtureMessage(state));

                state = await helper.GetFixturesInsertedState();
            }
        }

        private async Task CheckClamps()
        {
            if (!SettingsManager.Instance.GetFixtureSettings().CheckClamps)
            {
                Log.Warning("Skipping fixture clamp check");
                return;
            }

            FixtureClampState clampState = await helper.GetClampsState();
            // Each pass re-checks fixture insertion and IDs before closing the clamps, so a
            // fixture pulled out after an error is caught again.
            do
            {
                await CheckFixturesInserted();

                if (await FixtureHelper.CheckFixturesId(helper.stateMachine, owner))
                {
                    await helper.SetClampsOpenState(false);
                    // Waits 500 ms after commanding the clamps closed before reading their sensors
                    // back.
                    await Task.Delay(500);

                    clampState = await helper.GetClampsState();
                    if (!clampState.LowerState || !clampState.UpperState)
                    {
                        await DialogCoordinator.Instance.ShowMessageAsync(
                            owner,
                            Resource.FixtureClampError,
                            BuildClampMessage(clampState));
                        // continue jumps to the while test, which sees the same failed state and
                        // starts another pass from the fixture check.
                        continue;
                    }
                }
            } while (!clampState.LowerState || !clampState.UpperState);
        }

        private async Task EnsureEverythingIsReady()
        {
            // This master switch bypasses every check. CheckFixturesInserted is called only from
            // CheckClamps, so turning off CheckClamps also skips the insert and ID checks.
            if (!SettingsManager.Instance.GetFixtureSettings().ChangeFixtureChecksEnabled)
            {
                Log.Warning("Fixture change checks are disabled in settings, skipping checks.");
                return;
            }

            await CheckClamps();
            await Task.Delay(250);
        }

        /// <summary>
        /// async void because it is the DelegateCommand handler; the try block turns any exception
        /// from the steps into an Error dialog.
        /// </summary>
        private async void PrepareAndOpenFixtureDialog()
        {
            var result = await DialogCoordinator.Instance.ShowMessageAsync(
                owner,
                Resource.ConveyorWarning,
                Resource.ConveyorWillOpen,
                MessageDialogStyle.AffirmativeAndNegative);


            if (result != MessageDialogResult.Affirmative)
            {
                Log.Verbose("User canceled fixture change");
                return;
            }

            // Otherwise open fixture
            var controller = await DialogCoordinator.Instance.ShowProgressAsync(
                owner,
                Resource.ConveyorAdjusting,
                Resource.PleaseWait
            );
            controller.SetIndeterminate();

            try
            {
                // Steps run strictly in order with short pauses. A failure at any step skips the
                // rest, including the script load and the state machine reinitialization.
                await helper.DisableSM();
                await Task.Delay(100);

                await helper.OpenConveyorToSafeDistance();
                await Task.Delay(100);

                await helper.SetClampsOpenState(true);
                // Execution waits here until the user dismisses the change-fixture message.
                await ShowChangeFixtureDialog();
                await Task.Delay(100);

                await EnsureEverythingIsReady();
                helper.InvokeLoadScriptFromService();
                await helper.ReinitializeSM();
                
            }
            catch (Exception ex)
            {
                await DialogCoordinator.Instance.ShowMessageAsync(owner, "Error", ex.Message);
            }
            finally
            {
                // Closes the progress dialog on both success and failure.
                await controller.CloseAsync();
            }
        }
    }
}
