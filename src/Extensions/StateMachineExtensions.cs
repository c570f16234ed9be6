/*
 * Controls the state machine device: it reinitializes it, sends the F1 enter, exit and acknowledge
 * signals, polls its RAM for the F1 marker, and copies conveyor and fixture settings into fixed
 * RAM addresses. Settings go from SettingsManager.Instance through GetConveyorSettings or
 * GetFixtureSettings into WriteMemory calls at addresses 1 to 9. UpdateRamSettings runs the
 * conveyor writes before the fixture writes. Signal codes go out through SendCustomSignal, always
 * with a zero second argument.
 */
using Idea.Conveyor.Core.Helpers;
using Idea.Conveyor.Core.Settings;
using IDEA.Hardware.Interfaces;
using IDEA.CommonModels.Interfaces;
using IDEA.Settings.Manager;
using Serilog;

namespace Idea.Conveyor.Core.Extensions
{
    public static class StateMachineExtensions
    {
        /// <summary>
        /// Addresses 1-3 and 7 are filled by UpdateRamConveyorSettings, and 4-6, 8 and 9 by
        /// UpdateRamFixtureSettings.
        /// </summary>
        private const int RAM_ADDR_CONVEYOR_ON_DELAY = 1;
        private const int RAM_ADDR_START_PULSE_MS = 2;
        private const int RAM_ADDR_EXIT_TIMEOUT_MS = 3;

        private const int RAM_ADDR_CHECK_FIXTURES_ENABLE = 4;
        private const int RAM_ADDR_CHECK_CLAMPS_ENABLE = 5;
        private const int RAM_ADDR_USE_BUZZER_WHEN_FAIL = 6;
        private const int RAM_ADDR_BARCODE_READ_DELAY = 7;
        private const int RAM_ADDR_CONNECTOR_INSERT_DELAY = 8;
        private const int RAM_ADDR_CONNECTOR_REMOVE_DELAY = 9;

        /// <summary>
        /// WaitF1Request polls this address for 0xF1 and gives up after 30000 ms by default.
        /// </summary>
        private const int RAM_ADDR_F1 = 241;
        private const int F1_WAIT_TIMEOUT_MS = 30000;

        public const uint SM_SIGNAL_ASK_FOR_F1_MODE = 19;
        public const uint SM_SIGNAL_F1_ACK = 20;
        public const uint SM_SIGNAL_F1_NACK = 21;
        public const uint SM_SIGNAL_F1_MODE_HAS_EXITED = 22;

        /// <summary>
        /// SendF1Request sends 136 when the model asks for bypass mode and 137 otherwise.
        /// </summary>
        private const uint SM_SIGNAL_F1_ENTER_REQ = 136;
        private const uint SM_SIGNAL_F1_EXIT_REQ = 137;

        // Reinitializes the SM device
        public static async Task ReinitializeSMAsync(this IStateMachine stateMachine)
        {
            Log.Verbose("Reinitializing the state machine...");
            // Initialize and Ready run on a thread-pool thread so their blocking calls do not hold
            // up the caller, and Ready is always issued after Initialize.
            await Task.Run(() =>
            {
                stateMachine.Initialize();
                stateMachine.Ready();
            });
            Log.Verbose("State machine was reinitialized.");
        }

        /// <summary>
        /// Reads the model's FlashBypassHelper.ColumnName parameter. A true value sends the enter
        /// request and false sends the exit request.
        /// </summary>
        public static void SendF1Request(this IStateMachine stateMachine, ITEModelDataProvider modelProvider)
        {
            // The model parameter under FlashBypassHelper.ColumnName picks the code: true gives
            // 136 and false gives 137. This is the inverse of
            // FlashBypassHelper.ShouldUpdateProgrammers.
            uint msg = modelProvider.ReadModelParameters<bool>(FlashBypassHelper.ColumnName) ? SM_SIGNAL_F1_ENTER_REQ : SM_SIGNAL_F1_EXIT_REQ;

            stateMachine.SendCustomSignal(msg, 0);
        }

        /// <summary>
        /// Polls every 500 ms until RAM address 241 holds 0xF1; throws a TimeoutException when it
        /// does not within the timeout.
        /// </summary>
        public static async Task WaitF1Request(this IStateMachine stateMachine, int timeoutMs = F1_WAIT_TIMEOUT_MS)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            // Memory is read before the first delay, so a value already at 0xF1 returns at once.
            // Otherwise each pass checks the deadline and then sleeps 500 ms, so the default 30000
            // ms allows about 60 reads before the TimeoutException.
            while (stateMachine.ReadMemory(RAM_ADDR_F1) != 0xF1)
            {
                if (DateTime.UtcNow >= deadline)
                    throw new TimeoutException("The state machine did not enter F1 mode.");
                await Task.Delay(500);
            }
        }

        public static void UpdateRamConveyorSettings(this IStateMachine stateMachine)
        {
            // The null test is needed because an extension method can be called on a null
            // reference without an immediate NullReferenceException.
            if (stateMachine is null)
                throw new InvalidOperationException("State machine is null.");

            AppConveyorSettings settings = SettingsManager.Instance.GetConveyorSettings();
            Log.Verbose("Writing conveyor settings: {Settings}", settings);

            // Each numeric setting is cast to uint and written to its own address, with no unit
            // conversion.
            stateMachine.WriteMemory(RAM_ADDR_CONVEYOR_ON_DELAY, (uint)settings.ConveyorOnDelay);
            stateMachine.WriteMemory(RAM_ADDR_START_PULSE_MS, (uint)settings.ConveyorStartPulse);
            stateMachine.WriteMemory(RAM_ADDR_EXIT_TIMEOUT_MS, (uint)settings.ExitTimeout);

            stateMachine.WriteMemory(RAM_ADDR_BARCODE_READ_DELAY, (uint)settings.DelayBeforeBarcodeRead);
        }

        public static void UpdateRamFixtureSettings(this IStateMachine stateMachine)
        {
            if (stateMachine is null)
                throw new InvalidOperationException("State machine is null.");

            AppFixtureSettings settings = SettingsManager.Instance.GetFixtureSettings();
            Log.Verbose("Writing fixture settings: {Settings}", settings);

            // Flags are stored as 1 for true and 0 for false.
            stateMachine.WriteMemory(RAM_ADDR_CHECK_FIXTURES_ENABLE, (uint)(settings.CheckFixtures ? 1 : 0));
            stateMachine.WriteMemory(RAM_ADDR_CHECK_CLAMPS_ENABLE, (uint)(settings.CheckClamps ? 1 : 0));
            stateMachine.WriteMemory(RAM_ADDR_USE_BUZZER_WHEN_FAIL, (uint)(settings.BuzzerEnabled ? 1 : 0));

            stateMachine.WriteMemory(RAM_ADDR_CONNECTOR_INSERT_DELAY, (uint)settings.ConnectorInsertDelay);
            stateMachine.WriteMemory(RAM_ADDR_CONNECTOR_REMOVE_DELAY, (uint)settings.ConnectorRemoveDelay);
        }

        public static void UpdateRamSettings(this IStateMachine stateMachine)
        {
            // Checked here even though both callees check again, so a null fails before any
            // settings lookup.
            if (stateMachine is null)
                throw new InvalidOperationException("State machine is null.");

            // Conveyor values are written before fixture values, so if a conveyor write throws,
            // the fixture addresses stay unchanged.
            stateMachine.UpdateRamConveyorSettings();
            stateMachine.UpdateRamFixtureSettings();
        }

        public static void SetF1ModeState(this IStateMachine stateMachine, bool state)
        {
            // true sends 20 (ACK) and false sends 21 (NACK).
            uint msg = state ? SM_SIGNAL_F1_ACK : SM_SIGNAL_F1_NACK;
            stateMachine.SendCustomSignal(msg, 0);
        }
    }
}
