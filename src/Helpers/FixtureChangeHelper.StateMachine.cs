namespace Idea.Conveyor.Core.Helpers
{
    public partial class FixtureChangeHelper
    {
        /// <summary>
        /// Disables the state machine on a worker thread, the twin of ReinitializeSM, so no test
        /// starts while the fixture is changed.
        /// </summary>
        public async Task DisableSM()
        {
            await Task.Run(() => stateMachine.Disable());
        }
    }
}
