/*
 * Call well item for a single cloud dial tone connection that may have child legs. The constructor
 * treats the connection as a ParentConnectionBase and copies its children's appearance models into
 * LegList, and HasLegs records whether any exist. Whether the leg list is open carries over from a
 * previous item of the same type. Opening the list also closes the dial pad.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class CloudDialToneCallWellItem : CloudDialToneCallWellItemConferenceBase
    {
        private bool _hasLegs;
        private readonly ITaskFactory _taskFactory;

        public CloudDialToneCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device, ICdtManager cdtManager, ITaskFactory taskFactory) : base(logService, connection, device, cdtManager, taskFactory)
        {
            _taskFactory = taskFactory;
            HasLegs = ((ParentConnectionBase)Connection).Children.Any();
            // LegList is a copy taken at construction. A child that is not an
            // ICdtExtensionAppearanceModel appears as a null entry.
            LegList = new ObservableCollection<ICdtExtensionAppearanceModel>(((ParentConnectionBase)Connection).Children.Select(c => c.Underlying as ICdtExtensionAppearanceModel));
        }

        public bool HasLegs 
        { 
            get => _hasLegs;
            protected set
            {
                SetProperty(ref _hasLegs, value, nameof(HasLegs));
            }
        }

        public IList<ICdtExtensionAppearanceModel> LegList { get; protected set; }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            var cloudHubCallWell = new CloudDialToneCloudHubCallWell(_logService, this, cloudHubService, _taskFactory);
            cloudHubCallWell.Sync(cloudHubService);
            cloudHubService.UpdateCallWell(this);
            
            return cloudHubCallWell;
        }

        public override void Initialise(ICallWellItem previousItem)
        {
            // For example, replacing an item whose list was open keeps the list open only if this
            // item has legs; any other kind of previous item leaves it closed.
            LegListOpen = HasLegs ? (previousItem is CloudDialToneCallWellItem c && c.LegListOpen) : false;
        }

        
        public override void SetLegList(bool open)
        {
            // Any call that does not open a closed list closes it, including open set to true when
            // the list is already open, so repeated true calls toggle the list.
            if (HasLegs && open && !LegListOpen)
            {
                LegListOpen = true;
                CdtManager.ButtonStore.CloseDialPadCommand.Execute(null);
            }
            else
            {
                LegListOpen = false;
            }
        }
    }
}
