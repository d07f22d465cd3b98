/*
 * Describes a CDT box-on dial pad item that wraps an ICdtExtensionAppearanceModel. It reacts to
 * hardware button presses and to invocations. Setup receives the underlying model together with
 * pagination and dispatcher services, and TearDown takes the same two services. The item also
 * offers box-on disconnect, group selection, floating, enforced latching, activity list refresh
 * and cloud hub updates.
 */
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using System.Collections.ObjectModel;
using System.Windows.Input;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.Cdt
{
    public interface ICdtBoxOnDialPadItem : IHardwareButtonPressAware, IInvokable<CloudDialToneBoxedOnInvokeMode>, IActivityDialPadItem, IDialPadItem
    {
        ICdtExtensionAppearanceModel Underlying { get; set; }
        void Setup(ICdtExtensionAppearanceModel underlying, IPaginationService paginationService, IDispatcherProvider dispatcherProvider);
        void TearDown(IPaginationService paginationService, IDispatcherProvider dispatcherProvider);
        void TryUpdateActivitiesList();
        void DisconnectBoxOn(InvokeSource invokeSource);
        ICommand DisconnectBoxOnCommand { get; }
        ObservableCollection<GroupBroadCastTemp> Groups { get; set; }
        ICommand OpenContextMenuCommand { get; }
        void SetEnforcedLatching();
        ICommand SelectGroupCommand { get; }
        ICommand ToggleFloatCommand { get; }
        /// <summary>
        /// updateCallWell is false when callers leave it out.
        /// </summary>
        void UpdateCloudHub(bool updateCallWell = false);
    }
}
