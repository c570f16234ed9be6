/*
 * Subscribes to custom state machine signals and script-loaded events on construction, and handles
 * both in async void handlers. On an F1-mode-detected signal it asks the operator yes or no and
 * passes the answer to the state machine, marking all nests when the mode is enabled. On a loaded
 * script it hands the script to the barcode service and then to an overridable hook. An error
 * dialog is shown if either of those throws.
 */
using Idea.Conveyor.Core.Extensions;
using Idea.Conveyor.Core.Properties;
using IDEA.Hardware.Interfaces;
using IDEA.TestExecutive.App.Services;
using IDEA.TestExecutive.Core.Services;
using IDEA.TestExecutive.DB;
using Idea.Conveyor.Core;
using MahApps.Metro.Controls.Dialogs;

namespace Idea.Conveyor.Core.SequenceHandlers;

public class FlashFuncTestSequenceHandler
{
	protected readonly object _owner;
	protected readonly TestManagerService TestManagerService;
	protected readonly IStateMachine StateMachine;
	protected readonly BarcodeService BarcodeService;
	protected readonly IScriptChangerService ScriptChangerService;

	public FlashFuncTestSequenceHandler(TestManagerService testManagerService,
										IStateMachine stateMachine,
										BarcodeService barcodeService,
										ScriptLoaderService scriptLoaderService,
										IScriptChangerService scriptChangerService,
										object owner)
	{
		ArgumentNullException.ThrowIfNull(owner);
		_owner = owner;
		TestManagerService = testManagerService;
		ScriptChangerService = scriptChangerService;
		BarcodeService = barcodeService;
		StateMachine = stateMachine;
		// Removing before adding keeps this instance from being subscribed twice to the same
		// event.
		StateMachine.EventCustomSignal -= SMEventCustomSignal;
		StateMachine.EventCustomSignal += SMEventCustomSignal;
		scriptLoaderService.OnScriptLoaded -= OnScriptLoaded;
		scriptLoaderService.OnScriptLoaded += OnScriptLoaded;
	}

	private async void SMEventCustomSignal(IStateMachine sender, int nest, uint signal)
	{
		MetroDialogSettings dialogSettings;
		bool mode;
		// Signals other than the two handled cases are ignored.
		switch ((StateMachineSignals)signal)
		{
			case StateMachineSignals.F1ModeDetectedCustom:
				dialogSettings = new MetroDialogSettings
				{
					AffirmativeButtonText = Resource.Yes,
					NegativeButtonText = Resource.No
				};
				// Only the affirmative (Yes) button yields true; any other result turns the mode
				// off.
				mode = await DialogCoordinator.Instance.ShowMessageAsync(_owner, Resource.F1Mode, Resource.F1ModeAsk, MessageDialogStyle.AffirmativeAndNegative, dialogSettings) == MessageDialogResult.Affirmative;
				sender.SetF1ModeState(mode);
				if (mode)
				{
					TestManagerService.SetAllNestStatus(Resource.F1ModeEnabled);
				}
				break;
			case StateMachineSignals.F1ModeExitCustom:
				Serilog.Log.Debug("F1 mode has exited");
				break;
		}
	}

	/// <summary>
	/// Hook for derived handlers. It runs after the barcode service has the script, and
	/// OnScriptLoaded catches its exceptions and shows them in a dialog.
	/// </summary>
	protected virtual Task OnScriptLoadedAsync(Script script)
	{
		return Task.CompletedTask;
	}

	public async void OnScriptLoaded(Script script)
	{
		try
		{
			BarcodeService.SetLoadedScript(script);
			Serilog.Log.Verbose("Set barcode service script to; {Name}", script.Name);
			await OnScriptLoadedAsync(script);
		}
		catch (Exception ex)
		{
			Serilog.Log.Error(ex, "Could not configure tester.");
			await DialogCoordinator.Instance.ShowMessageAsync(_owner, "Error", ex.Message, MessageDialogStyle.Affirmative);
		}
	}
}
