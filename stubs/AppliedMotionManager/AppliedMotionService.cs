// Stand-in for the Applied Motion manager's device service: the servos the station has.
using AppliedMotionManager.Devices;

namespace AppliedMotionManager.Services;

public class AppliedMotionService
{
    public List<AppliedMotionControllerBase> DevCollection { get; } = new();
}
