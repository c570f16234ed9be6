/*
 * Reads fixture identity and position bits from the Jupiter controller input port behind the state
 * machine, and checks that the upper and lower fixtures report the same type. CheckFixturesId
 * turns a mismatch into an error dialog and a false result. The fixture-change sequence uses that
 * result to decide whether to close the clamps.
 */
using Idea.Conveyor.Core.Extensions;
using Idea.Conveyor.Core.Properties;
using IDEA.CommonModels.Enums;
using IDEA.Hardware.Devices.Jupiter;
using IDEA.Hardware.Interfaces;
using IDEA.Settings.Manager;
using MahApps.Metro.Controls.Dialogs;
using Serilog;

namespace Idea.Conveyor.Core.Helpers
{
    public enum FixtureType
    {
        Fixture_Leds = 0,
        Fixture_734_725 = 3
    }

    public enum FixtureCheckType
    {
        Upper = 0,
        Lower = 1
    }

    public static class FixtureHelper
    {
        /// <summary>
        /// The upper ID sits in bits 0-1 and the lower ID in bits 10-11; GetFixtureTypeFromSM
        /// shifts the lower value down by 10.
        /// </summary>
        private const int UpperFixtureIDMask = 0b0_0000_0000_0000_0011;
        private const int LowerFixtureIDMask = 0b0_0000_1100_0000_0000;

        public static (FixtureType upperType, FixtureType lowerType) GetFixtureTypes(IStateMachine stateMachine)
        {
            FixtureType upperType = GetFixtureTypeFromSM(stateMachine, FixtureCheckType.Upper);
            FixtureType lowerType = GetFixtureTypeFromSM(stateMachine, FixtureCheckType.Lower);

            return (upperType, lowerType);
        }

        public static async Task CheckFixtureDown(IStateMachine stateMachine)
        {
            // Both port readers require the state machine's device to be a JupiterController and
            // throw otherwise.
            if (stateMachine.Device is not JupiterController jupiter)
                throw new InvalidOperationException("Device is not a jupiter");

            // Only bits 1 and 2 are kept, and 4 means bit 2 set with bit 1 clear. For example, a
            // port of 0x06 masks to 6 and throws.
            byte value = (byte)(jupiter.GetInputPort(IODeviceType.JupiterIO, 0) & 0b0_0000_0000_0110);

            if (value != 4)
                throw new InvalidOperationException($"Fixture is not down {value}");
        }

        public static FixtureType GetFixtureTypeFromSM(IStateMachine stateMachine, FixtureCheckType checkType)
        {
            if (stateMachine.Device is not JupiterController jupiter)
                throw new InvalidOperationException("Device is not a jupiter");

            int port = jupiter.GetInputPort(default(IODeviceType), 0);
            int mask = checkType == FixtureCheckType.Upper ? UpperFixtureIDMask : LowerFixtureIDMask;
            int shift = checkType == FixtureCheckType.Upper ? 0 : 10;

            // Any nonzero ID maps to Fixture_734_725 and zero maps to Fixture_Leds. For example,
            // port 0x0C01 gives upper 1 and lower 3, both Fixture_734_725.
            int idValue = (port & mask) >> shift;

            Log.Verbose("Check fixture port: {Port:x4}, mask:{Mask:x4}, shift:{Shift}", port, mask, shift);
            return idValue != 0 ? FixtureType.Fixture_734_725 : FixtureType.Fixture_Leds;
        }

        public static async Task<bool> CheckFixturesId(IStateMachine stateMachine, object owner)
        {
            if (!SettingsManager.Instance.GetFixtureSettings().CheckFixtureId)
            {
                Log.Warning("Skipping fixture ID check");
                return true;
            }

            (FixtureType upperType, FixtureType lowerType) = GetFixtureTypes(stateMachine);
            // Only equality is checked, so two matching fixtures of either type pass.
            bool valid = upperType == lowerType;
            if (!valid)
            {
                string message = $"{Resource.FixtureTypeMismatch} - ID0: {upperType}, ID1: {lowerType}";
                await DialogCoordinator.Instance.ShowMessageAsync(owner, "Error", message);
            }

            return valid;
        }
    }
}
