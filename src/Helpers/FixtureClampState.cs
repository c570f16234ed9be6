/*
 * Holds a lower and an upper boolean state for a fixture clamp.
 */
namespace Idea.Conveyor.Core.Helpers
{
    public record FixtureClampState(bool LowerState, bool UpperState);
}
