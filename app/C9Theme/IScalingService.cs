// Stands in for IScalingService, which no part holds: the touch mode that the touch behaviours read
// through ScalingProvider.Instance and that IApplicationSizeService carries.
namespace C9Theme;

public interface IScalingService
{
    bool TouchModeEnabled { get; set; }
}
