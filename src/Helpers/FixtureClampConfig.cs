using IDEA.CommonModels.Interfaces;

namespace Idea.Conveyor.Core.Helpers
{
    /// <summary>
    /// Represents the configuration for a fixture clamp, including input and output.
    /// </summary>
    /// <param name="Input">Fixture input.</param>
    /// <param name="Output">Fixture output.</param>
    public record FixtureClampConfig(FixtureInputPair Input, FixtureOutputPair Output);
}
