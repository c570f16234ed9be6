using IDEA.CommonModels.Enums;

namespace Idea.Conveyor.Core.Helpers
{
    /// <summary>
    /// Represents the configuration for changing a fixture, including clamp, input and output device type.
    /// </summary>
    /// <param name="Clamp">Fixture clamp configuration.</param>
    /// <param name="Fixture">Fixture input configuration.</param>
    /// <param name="IODeviceType">Fixture IO device type.</param>
    public record FixtureChangeConfig(
                                                                FixtureClampConfig Clamp,
                                                                FixtureInputPair Fixture,
                                                                IODeviceType IODeviceType);
}
