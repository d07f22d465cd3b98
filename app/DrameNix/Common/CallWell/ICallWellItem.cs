// ReSharper disable InconsistentNaming

using System.ComponentModel;
using System.Windows.Input;
using DrameNix.Common.DialPadState;

namespace DrameNix.Common.CallWell
{
    /// <summary>
    /// Ties a call-well item to its device through IDeviceTarget and reports changes for binding.
    /// </summary>
    public interface ICallWellItem : IDeviceTarget, INotifyPropertyChanged
    {
        bool IsReady { get; }
        string ArIdentifier { get; }
        /// <summary>
        /// Takes the same IConnectionUnderlying type that ITraderDialPadService.NotifyCallWellReady
        /// receives.
        /// </summary>
        void UpdateIsReady(IConnectionUnderlying item);
        void Initialise(ICallWellItem previousItem);

        ICommand QuickReleaseCommand { get; }
        string QuickReleaseToolTip { get; }
    }
}
