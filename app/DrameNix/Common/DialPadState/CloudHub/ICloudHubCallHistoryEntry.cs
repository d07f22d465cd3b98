/*
 * Call-history entry for the hub: a searchable, disposable, press-aware dial-pad item that raises
 * property changes. It also wraps an original history entry and adds a display label and an
 * outgoing flag.
 */
using System;
using System.ComponentModel;
using DrameNix.Common.Components.CallHistory;

namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICloudHubCallHistoryEntry : IDialPadItem,
        INotifyPropertyChanged,
        INotifiable,
        IDisposable,
        IIdSpecific,
        ISearchResult,
        ICallType,
        IMultiActionSearchToggle,
        IUiButtonPressAware,
        IPendingAware
    {
        ICallHistoryEntry originalEntry { get; set; }
        string CloudHubDisplayLabel { get; }
        bool IsOutgoing { get; set; }
    }
}
