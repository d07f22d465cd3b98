/*
 * Lists the functions a CloudHub function key can be mapped to, starting with Empty. Declares a
 * handler that registers a mapping at an optional position and forwards press and release to an
 * ICloudHubService.
 */
using C9CloudHub.Contracts.Services;

namespace DrameNix.Common.CloudHub
{
    public enum MappedFunctionKey
    {
        Empty,
        DndIntercom,
        DndDialTone,
        DndIntercomDialTone,
        GlobalSearch,
        GroupButton1,
        GroupButton2,
        GroupButton3,
        GroupButton4,
        GroupButton5,
        GroupButton6,
        GroupButton7,
        GroupButton8
    }

    public interface ICloudHubFunctionKeyHandler
    {
        MappedFunctionKey MappedFunction { get; }
        bool Register(MappedFunctionKey mappedType, int? position);
        bool IsRegistered(int? position);
        void PressButton(ICloudHubService cloudHubService, bool pressed);
    }
}
