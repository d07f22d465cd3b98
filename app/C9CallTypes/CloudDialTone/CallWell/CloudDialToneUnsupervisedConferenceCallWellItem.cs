/*
 * Shows an unsupervised conference as a call-well entry: a single connection that has a conference
 * id and no child connections. At construction it fetches, once, the appearance models related to
 * that meeting from the unsupervised conference manager, and exposes them for the leg panel.
 */
using System.Collections.Generic;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.CloudDialTone.CallWell
{
    public class CloudDialToneUnsupervisedConferenceCallWellItem : CloudDialToneCallWellItemConferenceBase
	{
		private readonly ITaskFactory _taskFactory;
        private readonly ICdtUnsupervisedConferenceManager _cdtUnsupervisedConferenceManager;

		public CloudDialToneUnsupervisedConferenceCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device,
			ICdtManager cdtManager, ITaskFactory taskFactory, string meetingId, ICdtUnsupervisedConferenceManager cdtUnsupervisedConferenceManager) : base(logService, connection, device, cdtManager, taskFactory)
		{
			_taskFactory = taskFactory;
            _cdtUnsupervisedConferenceManager = cdtUnsupervisedConferenceManager;

			UnsupervisedRelated = _cdtUnsupervisedConferenceManager.Get(meetingId, false, true);
		}

		public override void Initialise(ICallWellItem? previousItem)
		{
			// Carries the panel state over from any conference-base item, not only one of this
			// type, and does not check for legs; any other previous item gives a closed panel.
			LegListOpen = (previousItem as CloudDialToneCallWellItemConferenceBase)?.LegListOpen ?? false;
		}

		public override void SetLegList(bool open)
		{
			// Opening logs a KPI event and closes the dial pad. Any other call, including open
			// while the panel is already open, closes the panel.
			if (open && !LegListOpen)
			{
				_logService.Kpi("Conference leg list viewed on UI");
				LegListOpen = true;
				CdtManager.ButtonStore.CloseDialPadCommand.Execute(null);
			}
			else
			{
				LegListOpen = false;
			}
		}

		public IList<ICdtExtensionAppearanceModel> UnsupervisedRelated { get; }
	}
}
