/*
 * Describes a dial pad item that wraps a boxed-on extension appearance and is driven by hardware
 * presses, touch, volume and box-on invoke modes. Setup attaches it to an appearance using the
 * pagination and dispatcher services, and TearDown takes the same services to detach it. It
 * exposes commands for disconnecting, context menus, group selection and floating.
 */
namespace C9CallTypes.CloudDialTone.Contracts.CallWellDialPad
{
    using System.Windows.Input;

    using C9ButtonBoard.Contracts.Services;

    using C9CallTypes.CloudDialTone.Contracts.Connection;

    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Contracts.Pagination;

    public interface ICdtBoxOnDialPadItem : IHardwareButtonPressAware, IInvokable<CloudDialToneBoxedOnInvokeMode>, IActivityDialPadItem, IStateAware, IVolumeControl, ITouchAwareButton
    {
        IButtonBoardService ButtonBoardService { get; }

        /// <summary>
        /// The same appearance that Setup receives. Because the property is settable, it can also
        /// be replaced outside Setup.
        /// </summary>
        ICdtExtensionAppearanceModel Underlying { get; set; }

        void Setup(ICdtExtensionAppearanceModel underlying, IPaginationService paginationService, IDispatcherProvider dispatcherProvider);

        void TearDown(IPaginationService paginationService, IDispatcherProvider dispatcherProvider);

        void TryUpdateActivitiesList();

        void DisconnectBoxOn(InvokeSource invokeSource);

        ICommand DisconnectBoxOnCommand { get; }
        
        ICommand OpenContextMenuCommand { get; }

        ICommand CallwellDotsOpenContextMenuCommand { get; }

        void SetEnforcedLatching();

        ICommand SelectGroupCommand { get; }

        ICommand ToggleFloatCommand { get; }

        /// <summary>
        /// Callers that pass no argument leave the call well out of the update.
        /// </summary>
        void UpdateCloudHub(bool updateCallWell = false);
    }
}
