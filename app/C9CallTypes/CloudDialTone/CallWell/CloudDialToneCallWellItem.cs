/*
 * Shows a single active connection as a call-well entry that may have child legs, which the user
 * can list in an expandable panel. Legs are snapshotted from the connection's children at
 * construction. The panel's open state carries over when this item replaces an earlier one of the
 * same type.
 */
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Contracts;

namespace C9CallTypes.CloudDialTone.CallWell
{
	public class CloudDialToneCallWellItem : CloudDialToneCallWellItemConferenceBase
	{
		private bool _hasLegs;
		private readonly ITaskFactory _taskFactory;

		public CloudDialToneCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device,
			ICdtManager cdtManager, ITaskFactory taskFactory) : base(logService, connection, device, cdtManager, taskFactory)
		{
			_taskFactory = taskFactory;
			// HasLegs and LegList reflect only the children present at construction; a child whose
			// underlying object is not an appearance model appears as a null entry.
			HasLegs = Connection.Children.Any();

			LegList = new ObservableCollection<ICdtExtensionAppearanceModel>(Connection.Children.Select(c => c.Underlying as ICdtExtensionAppearanceModel));
		}

		public IList<ICdtExtensionAppearanceModel> LegList { get; protected set; }

		public override void Initialise(ICallWellItem? previousItem)
		{
			// Keeps the panel open across regeneration only if this item has legs and the replaced
			// item was of this type with its panel open.
			LegListOpen = HasLegs && previousItem is CloudDialToneCallWellItem s && s.LegListOpen;
		}

		public override void SetLegList(bool open)
		{
			// Opening also closes the dial pad. Every other call closes the panel, including open
			// set to true while the panel is already open.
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

		public bool HasLegs
		{
			get => _hasLegs;
			protected set => SetProperty(ref _hasLegs, value);
		}
	}
}
