/*
 * Dial-tone dial pad on a call well, extending ICallWellDialPadItem with active calls, tab and
 * mode state, speed dial and a button pad. RefreshActiveCalls takes the full connection list with
 * a device target, and RefreshDialPadProgressCallWell takes the open position, the same type
 * ITraderDialPadService.OpenPosition has.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;

namespace DrameNix.Common.CallWell
{
    public interface ICallWellDialToneDialPadItem : INotifyPropertyChanged, ICallWellDialPadItem
    {
        ObservableCollection<IConnection> ActiveCalls { get; }

        bool CanShowActiveCalls { get; set; }
        /// <summary>
        /// Unlike the other CanShow flags, CanShowDialPad has no setter here, so callers only read
        /// it.
        /// </summary>
        bool CanShowDialPad { get; }
        bool CanShowRecent { get; set; }
        bool CanShowSpeedDial { get; set; }

        bool IsToneMode { get; set; }
        ICallWellDialPadSpeedDial SpeedDial { get; }
        DialPadTab OpenTab { get; set; }
        ICallWellDialPadButtonPad DialPadButtonPad { get; }
        DialPadMode DialPadState { get; }
        void RefreshActiveCalls(IList<IConnection> connections, AudioDeviceTarget device);
        void RefreshDialPadProgressCallWell(AudioDeviceTarget openPosition);
    }
}
