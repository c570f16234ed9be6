// Plain stand-ins for the station's devices: the state machine board, its Jupiter controller and
// the IO controller. They keep their memory and ports; no hardware is reached.
using IDEA.CommonModels.Enums;
using IDEA.Hardware.Interfaces;

namespace IDEA.Hardware.Devices
{
    public class StateMachineDevice(object device) : IStateMachine
    {
        private const int F1Address = 241;
        private const uint F1EnterRequest = 136;
        private const uint F1ExitRequest = 137;
        private const uint F1ModeDetected = 19;
        private const uint F1ModeExited = 22;

        private readonly Dictionary<int, uint> ram = new();

        public object Device { get; } = device;

        public string State { get; private set; } = "Ready";

        public uint LastSignal { get; private set; }

        public event CustomSignalEventHandler EventCustomSignal;

        public void Initialize() => State = "Initialized";

        public void Ready() => State = "Ready";

        public void Disable() => State = "Disabled";

        public uint ReadMemory(int address) => ram.GetValueOrDefault(address);

        public void WriteMemory(int address, uint value) => ram[address] = value;

        /// <summary>
        /// Answers the F1 enter request by marking F1 mode in RAM and raising the detected signal,
        /// and the exit request by clearing it and raising the exited signal.
        /// </summary>
        public void SendCustomSignal(uint signal, int nest)
        {
            LastSignal = signal;
            if (signal == F1EnterRequest)
            {
                WriteMemory(F1Address, 0xF1);
                EventCustomSignal?.Invoke(this, nest, F1ModeDetected);
            }
            else if (signal == F1ExitRequest)
            {
                WriteMemory(F1Address, 0);
                EventCustomSignal?.Invoke(this, nest, F1ModeExited);
            }
        }
    }

    public class IOController : IIOControllerService
    {
        private readonly Dictionary<(IODeviceType, int, int), int> outputs = new();
        private readonly Dictionary<(IODeviceType, int, int), int> inputs = new();

        public void SetOutputBit(IODeviceType deviceType, int deviceIndex, int address, int bit, bool state, IOType ioType)
        {
            var key = (deviceType, deviceIndex, address);
            int port = outputs.GetValueOrDefault(key);
            outputs[key] = state ? port | (1 << bit) : port & ~(1 << bit);
        }

        public int GetOutputPort(IODeviceType deviceType, int deviceIndex, int address) =>
            outputs.GetValueOrDefault((deviceType, deviceIndex, address));

        public int GetInputPort(IODeviceType deviceType, int deviceIndex, int address) =>
            inputs.GetValueOrDefault((deviceType, deviceIndex, address));

        public void SetInputPort(IODeviceType deviceType, int deviceIndex, int address, int value) =>
            inputs[(deviceType, deviceIndex, address)] = value;
    }
}

namespace IDEA.Hardware.Devices.Jupiter
{
    public class JupiterController
    {
        private readonly Dictionary<(IODeviceType, int), int> inputs = new();

        public int GetInputPort(IODeviceType deviceType, int index) => inputs.GetValueOrDefault((deviceType, index));

        public void SetInputPort(IODeviceType deviceType, int index, int value) => inputs[(deviceType, index)] = value;
    }
}
