// Stand-in for the Applied Motion manager's step-servo controller.
using AppliedMotionManager.Descriptor;

namespace AppliedMotionManager.Devices;

public abstract class AppliedMotionControllerBase
{
    public abstract bool IsConnected { get; }
    public abstract bool IsEnabled { get; }

    public abstract void SetMotorState(bool enabled);
    public abstract bool IsMotorEnabled();
    public abstract void SetMotorSpeed(double speed);
    public abstract void SetMotorAccel(double acceleration);
    public abstract void MoveToPosition(double millimeters);
    public abstract bool IsMoving();
    public abstract void StopAll();
    public abstract MotorPosition GetCurrentPosition();
}
