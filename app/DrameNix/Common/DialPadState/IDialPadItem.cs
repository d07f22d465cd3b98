/*
 * Base contract for anything on the dial pad. It merges property change notification, disposal,
 * identity, search, call type, search toggling, UI press commands and the pending state, and adds
 * float, latching, label, audio device, content and last socket object members.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Contracts;
using Newtonsoft.Json.Linq;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace DrameNix.Common.DialPadState
{
    public interface IDialPadItem : INotifyPropertyChanged, INotifiable, IDisposable, IIdSpecific, ISearchResult, ICallType,
        IMultiActionSearchToggle, IUiButtonPressAware, IPendingAware
    {
        bool AllowFloat { get; set; }

        bool AllowRemoteActiveFloat { get; set; }

        string ButtonLabel { get; set; }

        bool IsLatching { get; set; }
        /// <summary>
        /// The latching command has a setter too, so it can be replaced at run time.
        /// </summary>
        ICommand ToggleIsLatchingCommand { get; set; }

        AudioDeviceTarget AudioDeviceType { get; set; }
        string GetWaveFileKeyPostFix();

        string ButtonContentString { get; set; }

        SocketObject LastReceivedSo { get; set; }
    }
}
