// Stand-in for the Applied Motion manager's position model: a servo position in millimetres.
namespace AppliedMotionManager.Descriptor;

public readonly record struct MotorPosition(double Millimeters)
{
    private const double Tolerance = 0.1;

    public double GetSignedMillimeters() => Millimeters;

    public bool EqualsWithTolerance(MotorPosition other) => Math.Abs(Millimeters - other.Millimeters) <= Tolerance;

    public bool LessThanWithTolerance(MotorPosition other) => Millimeters < other.Millimeters - Tolerance;
}
