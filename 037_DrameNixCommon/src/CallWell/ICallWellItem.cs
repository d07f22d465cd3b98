/*
 * Declares a call well slot bound to one AudioDeviceTarget through IDeviceTarget. It has a
 * readiness flag updated from a connection, an Initialise method that takes the previous item, and
 * a quick-release command with its tooltip.
 */
using System.ComponentModel;
using System.Windows.Input;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;

namespace DrameNix.Common.CallWell
{
    public interface ICallWellItem : IDeviceTarget, INotifyPropertyChanged
    {
        bool IsReady { get; }
        void UpdateIsReady(IConnectionUnderlying item);
        void Initialise(ICallWellItem previousItem);
        ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService);

        ICommand QuickReleaseCommand { get; }
        string QuickReleaseToolTip { get; }
    }
}
