// Stands in for IScalingProvider, which no part holds: what ScalingProvider offers.
namespace C9Theme;

public interface IScalingProvider
{
    IScalingService ScalingService { get; }

    void SetScalingService(IScalingService scalingService);
}
