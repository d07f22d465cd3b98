/*
 * Forms the base for call-well items tied to one connection whose legs can be shown in a
 * toggleable panel. It stores the connection and its appearance model and is ready from
 * construction. It leaves readiness untouched afterwards. Quick release sends the whole item to
 * the manager's Release, and subclasses decide how SetLegList opens or closes the panel.
 */
using C9Logging.Contracts;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using Prism.Commands;
using System.Windows.Input;

namespace C9CallTypes.CloudDialTone.CallWell
{
    public abstract class CloudDialToneCallWellItemConferenceBase : CloudDialToneCallWellItemBase
	{
		public CloudDialToneCallWellItemConferenceBase(ILogService logService, IConnection connection, AudioDeviceTarget device,
			ICdtManager cdtManager, ITaskFactory taskFactory) : base(logService, device, cdtManager) 
		{
			Connection = (CloudDialToneConnection?)connection;
			LineAppearance = connection?.Underlying as ICdtExtensionAppearanceModel;
			IsReady = true;

			// Toggling passes the inverse of the current state, so each subclass's SetLegList
			// rules decide whether the panel actually opens.
			ToggleLegsPanelCommand = new DelegateCommand(() =>
			{
				SetLegList(!LegListOpen);
			});
		}

		public abstract void SetLegList(bool open);

		public ICommand ToggleLegsPanelCommand { get; }

		public CloudDialToneConnection Connection { get; }

		public override string ArIdentifier => Connection.ArIdentifier;

		public ICdtExtensionAppearanceModel? LineAppearance { get; }

		private bool _legListOpen;

		protected override void QuickRelease()
		{
			CdtManager.Release(this, InvokeSource);
		}

		/// <summary>
		/// A no-op, so IsReady stays as the constructor set it.
		/// </summary>
		public override void UpdateIsReady(IConnectionUnderlying? item)
		{
		}

		public override bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo)
		{
			// Matches only when this item's connection is one argument and the other is null, so a
			// pair of two connections never matches.
			return Connection == connectionOne && connectionTwo == null || Connection == connectionTwo && connectionOne == null;
		}

		public bool LegListOpen
		{
			get => _legListOpen;
			protected set => SetProperty(ref _legListOpen, value);
		}
	}
}
