using Idea.Conveyor.Core.Extensions;

namespace Idea.Conveyor.Core;

/// <summary>
/// Custom signals the state machine raises, joined to the values in StateMachineExtensions.
/// </summary>
public enum StateMachineSignals : uint
{
    F1ModeDetectedCustom = StateMachineExtensions.SM_SIGNAL_ASK_FOR_F1_MODE,
    F1ModeExitCustom = StateMachineExtensions.SM_SIGNAL_F1_MODE_HAS_EXITED
}
