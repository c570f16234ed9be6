namespace Idea.Conveyor.Core.Helpers
{
    /// <summary>
    /// Represents the configuration for each type of fixture. Each fixture type must be used on
    /// certain position (specified by mask).
    /// </summary>
    /// <param name="UpperMask">Upper rack mask. Rack mask is a 3 position bits like 001, 010, or 100</param>
    /// <param name="LowerMask">Lower rack mask. Rack mask is a 3 position bits like 001, 010, or 100</param>
    public record FixtureInsertionConfig(int UpperMask, int LowerMask);
}
