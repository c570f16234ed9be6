using IDEA.CommonModels.Enums;

namespace Idea.Conveyor.Core.Helpers
{
    /// <summary>
    /// Represents a pair of upper and lower masks along with their addresses.
    /// </summary>
    /// <remarks>
    /// This record is used to encapsulate pairs of masks and addresses for fixtures.
    /// </remarks>
    /// <param name="DeviceType">Device type; IDEA.IO, Virtual IO etc.</param>
    /// <param name="Address">Address of the device responsible to collect input bits.</param>
    /// <param name="UpperMask">Mask to be applied to the upper input fixture device.</param>
    /// <param name="LowerMask">Mask to be applied to the lower input fixture device.</param>
    /// <param name="DeviceIndex">Index of the device responsible to collect input bits.So if there are two device of same type VirtualIO, then the index would be 0 and 1,
    /// but they will have different addresses</param>
    public record FixtureInputPair(IODeviceType DeviceType, int Address, int UpperMask, int LowerMask, int DeviceIndex = 0);
}
