/*
 * Extends the nest multi-scanner script changer with conveyor setup. On startup and on model
 * change, it runs the shared conveyor utility step first and then the base behaviour.
 */
using AppliedMotionManager.Conveyor.Services;
using Idea.Conveyor.Core.Utilities;
using IDEA.TestExecutive.App.ScriptChanger;
using IDEA.TestExecutive.Core.Interfaces;
using IHardware = IDEA.Hardware.Interfaces;
using IModels = IDEA.CommonModels.Interfaces;

namespace Idea.Conveyor.Core.ScriptChanger;

public class FlashScriptChanger : ScriptChangerSyncNestMultiScanner
{
	private readonly ConveyorService conveyorService;

	public FlashScriptChanger(
		ConveyorService conveyorService,
		IBarcodeService barcodeService) : base(barcodeService)
	{
		this.conveyorService = conveyorService;
	}

	/// <inheritdoc/>
	public override async Task ConfigureTesterOnStartup(
		IHardware.IStateMachine stateMachine,
		IModels.ITEModelDataProvider modelProvider)
	{
		await ScriptChangerUtililites.ConfigureTesterOnStartup(stateMachine, modelProvider);
		// If the utility step throws, the base configuration is skipped.
		await base.ConfigureTesterOnStartup(stateMachine, modelProvider);
	}
	/// <inheritdoc/>
	public override async Task ConfigureTesterOnModelChanged(
		IHardware.IStateMachine stateMachine,
		IModels.ITEModelDataProvider modelProvider)
	{
		// Only the model-change step receives the conveyor service; the startup step is given just
		// the state machine and model provider.
		await ScriptChangerUtililites.ConfigureTesterOnModelChanged(stateMachine, modelProvider, conveyorService);
		await base.ConfigureTesterOnModelChanged(stateMachine, modelProvider);
	}
}
