/*
 * Drives the manual conveyor window. The constructor takes the first Applied Motion controller,
 * reads its position, and sets speed and acceleration. A 500 ms dispatcher timer, started on load,
 * refreshes CurrentPosition as base length minus the controller's signed millimetres. MoveDistance
 * turns the requested opening into a motor target the same way and polls until motion ends.
 * IsMoving blocks overlapping moves and gates both stop paths, and closing the window stops the
 * timer and, if moving, stops and disables the motor.
 */
using Idea.Conveyor.Core.Extensions;
using AppliedMotionManager.Conveyor.Services;
using Idea.Conveyor.Core.Settings;
using Idea.Conveyor.Core.Utilities;
using IDEA.Settings.Manager;
using Prism.Commands;
using Prism.Mvvm;
using Serilog;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppliedMotionManager;
using AppliedMotionManager.Services;
using AppliedMotionManager.Devices;
using IDEA.Hardware.Services;

namespace Idea.Conveyor.Core.ViewModels;

/// <summary>
/// This class controls the view and model logic of the Conveyor page.
/// </summary>
public class ConveyorWindowViewModel : BindableBase
{
    /// <summary>
    /// One-slot semaphore shared by both stop methods; each waits only 20 ms, goes on even without
    /// it, and releases only if it got it.
    /// </summary>
    private readonly SemaphoreSlim _mutex;
    /// <summary>
    /// First device in the service collection; First throws when the collection is empty, so the
    /// constructor fails without a device.
    /// </summary>
    private readonly AppliedMotionControllerBase _appliedMotionController;
    /// <summary>
    /// Ticks on the dispatcher thread between OnLoaded and OnClosed.
    /// </summary>
    private System.Windows.Threading.DispatcherTimer _timer;
    private double _currentPosition;
    private double _distanceToMove;
    private bool _isMoving;
    private bool _isMotorOn;
    /// <summary>
    /// Read once in the constructor, while MoveDistance rereads ConveyorBaseLength on every call.
    /// </summary>
    public double BaseLength { get; }

    private string _title = "Conveyor";
    /// <summary>
    /// Represents the title of the window.
    /// </summary>
    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public double CurrentPosition
    {
        get => _currentPosition;
        set => SetProperty(ref _currentPosition, value);
    }

    public double DistanceToMove
    {
        get => _distanceToMove;
        set => SetProperty(ref _distanceToMove, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the conveyor is moving.
    /// </summary>
    public bool IsMoving
    {
        get => _isMoving;
        set => SetProperty(ref _isMoving, value);
    }
    /// <summary>
    /// Gets or sets a boolean value indicating whether the motor is on.
    /// </summary>
    public bool IsMotorOn
    {
        get => _isMotorOn;
        set => SetProperty(ref _isMotorOn, value);
    }

    /// <summary>
    /// Represents a property that defines a command that is executed when the page is loaded.
    /// </summary>
    public DelegateCommand OnLoadedCommand { get; set; }

    /// <summary>
    /// Gets or sets the delegate command for moving a specified distance.
    /// </summary>
    /// <value>
    /// The delegate command for moving a specified distance.
    /// </value>
    public DelegateCommand MoveDistanceCommand { get; set; }

    /// <summary>
    /// Represents a command that is executed to stop the movement operation.
    /// </summary>
    public DelegateCommand StopMovementCommand { get; set; }

    /// <summary>
    /// Represents a command that is executed when the page is closed.
    /// </summary>
    public DelegateCommand OnClosedCommand { get; set; }
    /// <summary>
    /// Represents a view model command to turn the motor on.
    /// </summary>
    public DelegateCommand TurnMotorOnCommand { get; set; }
    /// <summary>
    /// Represents a command to turn the motor off.
    /// </summary>
    public DelegateCommand TurnMotorOffCommand { get; set; }

    /// <summary>
    /// Prepares Conveyor ViewModel for use.
    /// </summary>
    public ConveyorWindowViewModel()
    {
        Title = Idea.Conveyor.Core.Properties.Resource.Conveyor;
        CurrentPosition = 0;
        DistanceToMove = 270.0;
        BaseLength = SettingsManager.Instance.GetNode<AppConveyorSettings>(AppConveyorSettings.NodeName).ConveyorBaseLength;
        _mutex = new SemaphoreSlim(1, 1);

        AppliedMotionService service = DeviceServiceManager
            .Instance
            .GetService<AppliedMotionService>();

        _appliedMotionController = service.DevCollection
            .First();

        IsMoving = false;
        // Starts from the IsEnabled property; later updates come from IsMotorEnabled() in
        // SetMotorState.
        IsMotorOn = _appliedMotionController.IsEnabled;
        OnLoadedCommand = new DelegateCommand(OnLoaded);
        OnClosedCommand = new DelegateCommand(OnClosed);
        MoveDistanceCommand = new DelegateCommand(MoveDistance);
        StopMovementCommand = new DelegateCommand(StopMovement);
        TurnMotorOffCommand = new DelegateCommand(TurnMotorOff);
        TurnMotorOnCommand = new DelegateCommand(TurnMotorOn);

        _timer = new System.Windows.Threading.DispatcherTimer()
        {
            Interval = TimeSpan.FromMilliseconds(500)
        };

        _timer.Tick += TimerTick;

        // The method is synchronous, so this first reading completes before PrepareMotor runs.
        _ = UpdateCurrentPositionRetried();
        PrepareMotor();
    }

    private void TimerTick(object sender, EventArgs e)
    {
        _ = UpdateCurrentPositionRetried();
    }

    /// <summary>
    /// Sends the requested state, waits 250 ms, then reads back the controller's actual state.
    /// IsMotorOn therefore shows the result, not the request. On an exception it stays unchanged.
    /// </summary>
    private async Task SetMotorState(bool state)
    {
        try
        {
            _appliedMotionController.SetMotorState(state);
            await Task.Delay(250);
            IsMotorOn = _appliedMotionController.IsMotorEnabled();
        }
        catch (Exception e)
        {
            Log.Error(e, "unable to set motor state");
        }
    }
    private async void TurnMotorOn()
    {
        await SetMotorState(true);
    }
    private async void TurnMotorOff()
    {
        await SetMotorState(false);
    }
    /// <summary>
    /// Blocks the calling thread for 200 ms when it has to enable the motor.
    /// </summary>
    private void PrepareMotor()
    {
        _appliedMotionController.SetMotorSpeed(4);
        _appliedMotionController.SetMotorAccel(50);
        _appliedMotionController.SetMotorAccel(50);

        if (!_appliedMotionController.IsMotorEnabled())
        {
            _appliedMotionController.SetMotorState(true);
            Thread.Sleep(200);
        }
    }
    /// <summary>
    /// The timer stops first so no position reads run during shutdown. The motor is stopped and
    /// disabled only if a move is in progress.
    /// </summary>
    private void OnClosed()
    {
        _timer.Stop();
        if (!IsMoving)
        {
            return;
        }

        TryStopJog();

        try
        {
            _appliedMotionController.SetMotorState(false);
        }
        catch (Exception e)
        {
            Log.Error(e, "Could not disable motor.");
        }
    }

    /// <summary>
    /// Does nothing while a move runs or the controller is missing or disconnected.
    /// </summary>
    private async void MoveDistance()
    {
        if (IsMoving)
        {
            return;
        }

        if (_appliedMotionController is null || !_appliedMotionController.IsConnected)
        {
            return;
        }

        AppConveyorSettings appConveyorSettings = SettingsManager.Instance.GetNode<AppConveyorSettings>(AppConveyorSettings.NodeName);

        if (DistanceToMove < 0)
        {
            Log.Error("Distance cannot be negative.");
            return;
        }

        // Applies the MinConveyorLength check; with the default 5, a distance of 3 is rejected
        // here.
        if (!CustomConveyorUtilities.IsValidConveyorLength(DistanceToMove, out string errMessage))
        {
            Log.Error("Cannot set conveyor length. Distance is invalid.");
            return;
        }

        // Converts the opening to a motor target: base 300 minus 270 gives 30, while 310 gives -10
        // and is rejected below.
        double adaptedDistance = appConveyorSettings.ConveyorBaseLength - DistanceToMove;

        if (adaptedDistance < 0)
        {
            Log.Error("Target distance cannot be negative.");
            return;
        }

        try
        {
            Log.Debug("Move stepSERVO to {Distance}mm", DistanceToMove);
            // Set before MoveToPosition runs, so a second click during that call is blocked by the
            // IsMoving check and a stop is not ignored.
            IsMoving = true;
            // Runs the blocking controller call on the thread pool so the UI thread stays
            // responsive.
            await Task.Run(() =>
            {
                _appliedMotionController.MoveToPosition(adaptedDistance);
            });
            // Polls every 50 ms until the controller reports no motion; errors while polling are
            // swallowed and the loop retries after the same pause.
            while (true)
            {
                try
                {
                    if (!_appliedMotionController.IsMoving())
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
                await Task.Delay(50);
            }
            Log.Debug("StepSERVO moved to {Distance}mm", DistanceToMove);
        }
        catch (Exception e)
        {
            Log.Error(e, "Unable to move specified distance");
        }
        // Cleared after success or failure; a stop may already have cleared it.
        IsMoving = false;
    }

    /// <summary>
    /// Tries up to 10 times back to back with no pause, returning true on the first successful
    /// read.
    /// </summary>
    private bool UpdateCurrentPositionRetried()
    {
        for (int i = 0; i < 10; i++)
        {
            if (TryUpdateCurrentPosition())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Reverses the move mapping: base 300 minus a signed position of 30 shows 270, rounded to 5
    /// decimals. On failure, returns false and keeps the old value.
    /// </summary>
    private bool TryUpdateCurrentPosition()
    {
        try
        {
            var signedMillimeters = _appliedMotionController.GetCurrentPosition().GetSignedMillimeters();
            double position = BaseLength - signedMillimeters;
            CurrentPosition = Math.Round(position, 5);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
    private async void StopMovement()
    {
        await TryStopJogAsync();
    }

    private void OnLoaded()
    {
        _timer.Start();
        Log.Debug("ConveyorWindow loaded");
    }

    /// <summary>
    /// Retries StopAll on the thread pool up to 15 times with no pause, and clears IsMoving only if
    /// a call succeeds.
    /// </summary>
    private async Task TryStopJogAsync()
    {
        if (!IsMoving)
        {
            return;
        }

        var taken = await _mutex.WaitAsync(20);

        var retries = 15;
        var success = false;
        for (var i = 0; i < retries; i++)
        {
            try
            {
                Log.Debug("try to stop all servo movement ({Index})", i + 1);
                await Task.Run(() =>
                {
                    _appliedMotionController.StopAll();
                });
                success = true;
                Log.Debug("all servo movement has been stopped.");
            }
            catch (Exception)
            {
                continue;
            }

            break;
        }

        if (success)
        {
            IsMoving = false;
        }
        else
        {
            Log.Error("Could not stop movement after {Retries} retries.", retries);
        }

        if (taken)
        {
            _mutex.Release();
        }
    }
    /// <summary>
    /// Synchronous twin used by OnClosed, blocking the UI thread while it retries.
    /// </summary>
    private void TryStopJog()
    {
        if (!IsMoving)
        {
            return;
        }

        var taken = _mutex.Wait(20);

        var retries = 15;
        var success = false;
        for (var i = 0; i < retries; i++)
        {
            try
            {
                Log.Debug("try to stop all servo movement ({Index})", i + 1);
                _appliedMotionController.StopAll();
                success = true;
                Log.Debug("all servo movement has been stopped.");
            }
            catch (Exception)
            {
                continue;
            }

            break;
        }

        if (success)
        {
            IsMoving = false;
        }
        else
        {
            Log.Error("Could not stop movement after {Retries} retries.", retries);
        }

        if (taken)
        {
            _mutex.Release();
        }
    }
}
