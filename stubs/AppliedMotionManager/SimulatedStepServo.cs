// Plain stand-in for an Applied Motion step-servo: it reaches each position at once.
using AppliedMotionManager.Descriptor;
using AppliedMotionManager.Devices;

namespace AppliedMotionManager;

public class SimulatedStepServo(bool connected = true) : AppliedMotionControllerBase
{
    private double position;
    private bool enabled;

    public override bool IsConnected => connected;
    public override bool IsEnabled => enabled;

    public override void SetMotorState(bool enabled) => this.enabled = enabled;
    public override bool IsMotorEnabled() => enabled;

    // Speed and acceleration do not matter to a move that ends at once.
    public override void SetMotorSpeed(double speed) { }
    public override void SetMotorAccel(double acceleration) { }

    public override void MoveToPosition(double millimeters) => position = millimeters;
    public override bool IsMoving() => false;
    public override void StopAll() { }
    public override MotorPosition GetCurrentPosition() => new(position);
}
