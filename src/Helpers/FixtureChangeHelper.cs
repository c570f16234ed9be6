/*
 * Carries out the hardware steps of a fixture change for the toolbar workflow: it reinitializes
 * the state machine, moves the conveyor to its fixture-change length, drives the clamp valve
 * outputs, and reads fixture and clamp sensors through the IO controller service. Pin locations
 * come from the FixtureChangeConfig passed in, while the conveyor length comes from
 * SettingsManager. Failures surface as exceptions whose messages the toolbar sequence shows to the
 * user.
 */
using AppliedMotionManager.Conveyor.Services;
using AppliedMotionManager.Models;
using Idea.Conveyor.Core.Extensions;
using Idea.Conveyor.Core.Settings;
using IDEA.CommonModels.Enums;
using IDEA.Hardware.Interfaces;
using IDEA.Settings.Manager;
using IDEA.TestExecutive.App.Services;
using Serilog;

namespace Idea.Conveyor.Core.Helpers
{
    public partial class FixtureChangeHelper
    {
        /// <summary>
        /// Supplies the device type, index, address and bits or masks for the clamp outputs, clamp
        /// inputs and fixture inputs.
        /// </summary>
        private readonly FixtureChangeConfig Config;
        private readonly ScriptLoaderService scriptLoaderService;
        private readonly ConveyorService conveyorService;

        public readonly IStateMachine stateMachine;
        public readonly IIOControllerService ControllerService;

        /// <summary>
        /// Stores each dependency as given, with no null checks. The IO methods test
        /// ControllerService themselves, and InvokeLoadScriptFromService tolerates a null script
        /// loader.
        /// </summary>
        public FixtureChangeHelper(FixtureChangeConfig config, ScriptLoaderService scriptLoaderService, ConveyorService conveyorService, IStateMachine stateMachine, IIOControllerService controllerService)
        {
            Config = config;
            this.scriptLoaderService = scriptLoaderService;
            this.conveyorService = conveyorService;
            this.stateMachine = stateMachine;
            ControllerService = controllerService;
        }

        public async Task ReinitializeSM()
        {
            await Task.Run(() =>
            {
                stateMachine.Initialize();
                stateMachine.Ready();
            });
        }

        public async Task OpenConveyorToSafeDistance()
        {
            // A missing settings node throws, so the conveyor never moves without a configured
            // fixture-change length.
            var conveyorSettings = SettingsManager.Instance.GetNode<AppConveyorSettings>(AppConveyorSettings.NodeName)
                ?? throw new Exception("No app conveyor settings found");
            ConveyorTargetLengthProvider provider = ConveyorTargetLengthProvider.Create(conveyorSettings.FixtureChangeConveyorLength);

            Log.Verbose("Setting conveyor to fixture change length: {Length}", conveyorSettings.FixtureChangeConveyorLength);
            // Both the adjust and the verify step must succeed, because a false from either one
            // throws; a normal return therefore means the length was confirmed.
            if (!await conveyorService.AdjustConveyorLengthAsync(provider))
            {
                throw new Exception("Failed to set conveyor to fixture change length");
            }

            if (!await conveyorService.VerifyConveyorLengthAsync(provider))
            {
                throw new Exception("Conveyor is not at fixture change length");
            }

            Log.Verbose("conveyor in fixture change position");
        }

        public async Task SetClampsOpenState(bool open)
        {
            if (ControllerService is null)
            {
                throw new Exception("Invalid Controller Service");
            }

            // The open and close valve bits are always driven to opposite values. For example,
            // open=true sets EvOpenBit high and EvCloseBit low, and the open bit is written first.
            bool evOpenState = open;
            bool evCloseState = !open;
            var outputCfg = Config.Clamp.Output;
            Log.Verbose("Setting clamp state to: {Open} with config: {Config}", open, outputCfg);

            await Task.Run(() =>
            {
                ControllerService.SetOutputBit(outputCfg.DeviceType, outputCfg.DeviceIndex, outputCfg.Address, outputCfg.EvOpenBit, evOpenState, IOType.Mapped);
                ControllerService.SetOutputBit(outputCfg.DeviceType, outputCfg.DeviceIndex, outputCfg.Address, outputCfg.EvCloseBit, evCloseState, IOType.Mapped);
            });
        }


        public async Task<FixtureInsertedState> GetFixturesInsertedState()
        {
            if (ControllerService is null)
            {
                throw new Exception("Invalid Controller Service");
            }

            var inputCfg = Config.Fixture;
            Log.Verbose("Check fixture insert state with config: {Config}", inputCfg);

            // One port read feeds both checks. A half counts as inserted only when every bit of
            // its mask is set: with mask 0x03, port 0x07 gives true but port 0x05 gives false.
            var port = ControllerService.GetInputPort(inputCfg.DeviceType, inputCfg.DeviceIndex, inputCfg.Address);
            bool lowerState = (byte)(port & inputCfg.LowerMask) == inputCfg.LowerMask;
            bool upperState = (byte)(port & inputCfg.UpperMask) == inputCfg.UpperMask;

            // Both state types take the lower value first.
            return new FixtureInsertedState(lowerState, upperState);
        }

        public async Task<FixtureClampState> GetClampsState()
        {
            if (ControllerService is null)
            {
                throw new Exception("Invalid Controller Service");
            }

            var input = Config.Clamp.Input;
            Log.Verbose("Check clamps state with config: {Config}", input);

            var port = ControllerService.GetInputPort(input.DeviceType, input.DeviceIndex, input.Address);
            bool upperState = (byte)(port & input.UpperMask) == input.UpperMask;
            bool lowerState = (byte)(port & input.LowerMask) == input.LowerMask;

            return new FixtureClampState(lowerState, upperState);
        }

        public void InvokeLoadScriptFromService()
        {
            // If the service or its command is null, nothing happens and no error is raised;
            // otherwise the command runs with true as its parameter.
            scriptLoaderService?.OpenLoadScriptCommand?.Execute(true);
        }
    }
}
