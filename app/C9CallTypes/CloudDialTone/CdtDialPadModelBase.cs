/*
 * Abstract base for cloud dial-tone dial pad entries, holding the services handed to its
 * constructor for derived classes to use. It reports the cloud dial-tone call type, holds self and
 * peer box states and an add-into-activity flag whose setters go through SetProperty, and turns
 * down the inherited latching toggle. Derived classes must supply their own activity list refresh.
 */
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using C9RemoteContracts;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;
using Prism.Events;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace C9CallTypes.CloudDialTone
{
    public abstract class CdtDialPadModelBase : DialPadItem, ICdtDialPadItem, IActivityDialPadItem
    {
        protected readonly ILogService _logService;

        protected CdtDialPadModelBase(
            ILogService logService,
            ICdtManager cdtManager,
            IButtonStore buttonStore,
            IPaginationFloatManager paginationFloatManager,
            IRecordingOnDemandService recordingOnDemandService,
            IUIClickModeService uiClickModeService)
        {
            // Each dependency is stored without a null check, so a null argument is kept as is and
            // only fails where it is used.
            _logService = logService;
            CdtManager = cdtManager;
            ButtonStore = buttonStore;
            PaginationFloatManager = paginationFloatManager;
            RecordingOnDemandService = recordingOnDemandService;
            // UIClickModeService is declared outside this class; ClickModeService reads the same
            // value back.
            UIClickModeService = uiClickModeService;
        }

        public override CallType CallType => CallType.CloudDialTone;
        public IRecordingOnDemandService RecordingOnDemandService { get; }

        public IUIClickModeService ClickModeService
        {
            get => this.UIClickModeService;
        }

        public IButtonStore ButtonStore { get; }

        public ICdtManager CdtManager { get; }

        /// <summary>
        /// Abstract, so each derived entry decides how and when its activity list is refreshed.
        /// </summary>
        public abstract void TryUpdateActivitiesList();

        /// <summary>
        /// Cloud dial-tone entries are not latched through this command, as with the other line
        /// appearances and speed dials.
        /// </summary>
        protected override Task ToggleIsLatching()
        {
            // Any call that reaches the shared latching path throws, so callers must keep cloud
            // dial-tone entries out of it.
            throw new NotSupportedException();
        }

        private CdtBoxState _selfBoxOnState;

        /// <summary>
        /// Self and peer states are held in separate fields, so setting one leaves the other as it
        /// was.
        /// </summary>
        public CdtBoxState SelfBoxOnState
        {
            get { return _selfBoxOnState; }
            set { SetProperty(ref _selfBoxOnState, value); }
        }

        private CdtBoxState _peerBoxOnState;

        public CdtBoxState PeerBoxOnState
        {
            get { return _peerBoxOnState; }
            set { SetProperty(ref _peerBoxOnState, value); }
        }

        protected IPaginationFloatManager PaginationFloatManager { get; }

        /// <summary>
        /// Always true for every derived entry, with no per-instance condition.
        /// </summary>
        public override bool CanSearchResultToggle => true;

        private bool _canAddIntoActivity;

        public bool CanAddIntoActivity
        {
            get => _canAddIntoActivity;
            // The setter is protected, so outside code can only read the flag while this class and
            // its derived classes set it.
            protected set { SetProperty(ref _canAddIntoActivity, value); }
        }
    }
}
