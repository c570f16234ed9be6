namespace Idea.Conveyor.Core.Helpers
{
    /// <summary>
    /// Represents the states of two fixture as flag. The flags are used to determine if a fixture is inserted or not.
    /// </summary>
    public record FixtureInsertedState(bool LowerState, bool UpperState);
}
