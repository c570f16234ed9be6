/*
 * After settings are saved, tells the state machine to update its RAM settings. Opening and
 * canceling the settings do nothing.
 */
using Idea.Conveyor.Core.Extensions;
using IDEA.Hardware.Interfaces;
using IDEA.Settings.Interfaces;

namespace Idea.Conveyor.Core.SettingsHooks;

public class FlashFuncFixtureSettingsHook : ISettingsHook
{
	private IStateMachine stateMachine;

	public FlashFuncFixtureSettingsHook(IStateMachine stateMachine)
	{
		this.stateMachine = stateMachine;
	}


	public Task OnSettingsCanceled()
	{
		return Task.CompletedTask;
	}

	public Task OnSettingsOpened()
	{
		return Task.CompletedTask;
	}

	public Task OnSettingsSaved()
	{
		stateMachine.UpdateRamSettings();
		return Task.CompletedTask;
	}
}
