/*
 * Conference item for an unsupervised cloud dial tone conference. At construction it loads the
 * appearances related to the meeting id, without the parent. It carries the leg-list open state
 * across rebuilds of the call well. Opening the list is an explicit transition that also closes
 * the dial pad. It also builds the matching CloudHub call well and pushes itself to the CloudHub
 * service.
 */
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;
using System.Collections.Generic;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class CloudDialToneUnsupervisedConferenceCallWellItem : CloudDialToneCallWellItemConferenceBase
    {
        public CloudDialToneUnsupervisedConferenceCallWellItem(ILogService logService,
                                                               IConnection connection,
                                                               AudioDeviceTarget device,
                                                               ICdtManager cdtManager,
                                                               ITaskFactory taskFactory,
                                                               string meetingId,
                                                               ICdtUnsupervisedConferenceManager cdtUnsupervisedConferenceManager) : base(logService, connection, device, cdtManager, taskFactory)
        {
            _taskFactory = taskFactory;
            _cdtUnsupervisedConferenceManager = cdtUnsupervisedConferenceManager;
            // The meeting id is the connection's ConferenceId, as passed by the strategy; the
            // lookup runs once, here.
            UnsupervisedRelated = _cdtUnsupervisedConferenceManager.Get(meetingId, includeParent: false);
        }

        public override void Initialise(ICallWellItem previousItem)
        {
            // A null previous item, or one outside the conference base, starts with the list
            // closed.
            LegListOpen = (previousItem as CloudDialToneCallWellItemConferenceBase)?.LegListOpen ?? false;  //Reload when CallWell updated if previous item also leg list
        }

        public override void SetLegList(bool open)
        {
            // Only a closed-to-open change logs the KPI and closes the dial pad. Asking to open
            // while already open takes the else branch and closes the list.
            if (open && !LegListOpen)
            {
                _logService.Kpi("Conference leg list viewed on UI");
                LegListOpen = true;
                CdtManager.ButtonStore.CloseDialPadCommand.Execute(null);  //Close dialing pad when opening leg list
            }
            else
            {
                LegListOpen = false;
            }
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            // The CloudHub call well receives this item and the task factory kept from
            // construction.
            var cloudHubCallWell = new CloudDialToneCloudHubUnsupervisedConferenceCallWell(_logService, this, cloudHubService, _taskFactory);
            // The new call well is synced before the service is given this item.
            cloudHubCallWell.Sync(cloudHubService);
            cloudHubService.UpdateCallWell(this);
            return cloudHubCallWell;
        }

        private readonly ITaskFactory _taskFactory;
        private readonly ICdtUnsupervisedConferenceManager _cdtUnsupervisedConferenceManager;

        public IList<ICdtExtensionAppearanceModel> UnsupervisedRelated { get; }
    }
}
