/*
 * Stores one static scaling service shared by every instance; the last SetScalingService call
 * wins, and it is null before any call.
 */
namespace C9Theme;

public class ScalingProvider : IScalingProvider
{
    public static IScalingService Instance { get; private set; }
    public IScalingService ScalingService => Instance;

    public void SetScalingService(IScalingService scalingService)
    {
        Instance = scalingService;
    }
}
