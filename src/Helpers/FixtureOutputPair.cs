using IDEA.CommonModels.Enums;

namespace Idea.Conveyor.Core.Helpers
{
    /// <summary>
    /// Represents the open and close output bits of a fixture along with their address.
    /// </summary>
    /// <remarks>
    /// This record is used to encapsulate output bits and addresses for fixtures.
    /// </remarks>
    public record FixtureOutputPair(IODeviceType DeviceType, int Address, int EvOpenBit, int EvCloseBit, int DeviceIndex = 0);
}
