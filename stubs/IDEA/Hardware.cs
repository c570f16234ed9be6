// Stand-in for the host's hardware interfaces and device service registry.
using IDEA.CommonModels.Enums;
using IDEA.Hardware.Interfaces;

namespace IDEA.Hardware.Interfaces
{
    public delegate void CustomSignalEventHandler(IStateMachine sender, int nest, uint signal);

    public interface IStateMachine
    {
        object Device { get; }

        event CustomSignalEventHandler EventCustomSignal;

        void Initialize();
        void Ready();
        void Disable();
        void SendCustomSignal(uint signal, int nest);
        uint ReadMemory(int address);
        void WriteMemory(int address, uint value);
    }

    public interface IIOControllerService
    {
        void SetOutputBit(IODeviceType deviceType, int deviceIndex, int address, int bit, bool state, IOType ioType);
        int GetInputPort(IODeviceType deviceType, int deviceIndex, int address);
    }
}

namespace IDEA.Hardware.Services
{
    public class DeviceServiceManager
    {
        private readonly Dictionary<Type, object> services = new();

        public static DeviceServiceManager Instance { get; } = new();

        /// <summary>
        /// Null when no service of that type is registered.
        /// </summary>
        public T GetService<T>() where T : class
        {
            return services.GetValueOrDefault(typeof(T)) as T;
        }

        /// <summary>
        /// Registers the service under its type, replacing the one before; null unregisters it.
        /// </summary>
        public void RegisterService<T>(T service) where T : class
        {
            services[typeof(T)] = service;
        }
    }
}
