/*
 * Abstract base for CDT dial pad items. The constructor keeps the log service in a protected field
 * and the other services as read-only properties, and every item reports its call type as CdtCall.
 * The self and peer box states and CanAddIntoActivity are written through SetProperty. Subclasses
 * must implement TryUpdateActivitiesList, which decides CanAddIntoActivity, and
 * GenerateStateCache, which builds a button state cache.
 */
using MineTra.Contracts;
using C9RemoteContracts;
using C9RemoteContracts.AddressBook;
using DrameNix.Common;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CallStateObjects;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.EagleMqMessages;
using DrameNix.Common.EagleMqMessages.Presence;
using DrameNix.Contracts;
using QuabeVia.Components.Chat;
using System.Windows;
using C9Logging.Contracts;

namespace QuabeVia.Components.Cdt
{
    public abstract class CdtDialPadModelBase : DialPadItem, ICdtDialPadItem
    {
        protected CdtDialPadModelBase(ILogService logService, ICdtManager cdtManager, IButtonStore buttonStore, IPaginationFloatManager paginationFloatManager, IRecordingOnDemandService recordingOnDemandService, IUIClickModeService uiClickModeService)
        {
            // The log service stays a protected field for subclasses and is not exposed publicly.
            _logService = logService;

            CdtManager = cdtManager;
            ButtonStore = buttonStore;
            PaginationFloatManager = paginationFloatManager;
            RecordingOnDemandService = recordingOnDemandService;
            // UIClickModeService is inherited, not declared here; ClickModeService below hands
            // that same instance out.
            UIClickModeService = uiClickModeService;
        }

        #region public property
        public override MineTra.Contracts.CallType CallType => MineTra.Contracts.CallType.CdtCall;

        public IRecordingOnDemandService RecordingOnDemandService { get; }

        /// <summary>
        /// Public read-only alias for the inherited UIClickModeService set in the constructor.
        /// </summary>
        public IUIClickModeService ClickModeService => UIClickModeService;

        public IButtonStore ButtonStore { get; }

        public ICdtManager CdtManager { get; }

        public CdtBoxState SelfBoxOnState
        {
            get { return _selfBoxOnState; }
            set { SetProperty(ref _selfBoxOnState, value); }
        }

        public CdtBoxState PeerBoxOnState
        {
            get { return _peerBoxOnState; }
            set { SetProperty(ref _peerBoxOnState, value); }
        }

        #endregion

        #region protected move
        protected IPaginationFloatManager PaginationFloatManager { get; }
        #endregion

        #region IMultiActionDialPadModel
        // Want to support delay execution of one action, so we need status flag to know if this item was pressed.
        public override bool CanSearchResultToggle
        {
            get
            {
                // The getter returns true unconditionally, so no CDT item is excluded from search
                // result toggling.
                return true;
            }
        }

        public bool CanAddIntoActivity
        {
            get
            {
                return _canAddIntoActivity;
            }
            // The setter is protected, so only subclasses can change this flag, as
            // TryUpdateActivitiesList is meant to.
            protected set
            {
                SetProperty(ref _canAddIntoActivity, value);
            }
        }

        // Updates CanAddIntoActivity.
        public abstract void TryUpdateActivitiesList();

        /// <summary>
        /// Each subclass builds its own cache, because this base holds no button state for it.
        /// </summary>
        public abstract C9ButtonBoard.Contracts.ITraderButtonStateCache GenerateStateCache();

        #endregion

        #region field private
        private bool _canAddIntoActivity;
        #endregion

        #region Fields
        protected readonly ILogService _logService;

        private CdtBoxState _peerBoxOnState;
        private CdtBoxState _selfBoxOnState;
        #endregion
    }
}
