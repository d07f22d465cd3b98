/*
 * Base for conference-style cloud dial tone items that are bound to one fixed connection and its
 * appearance, and are ready from construction. It adds a toggle for a leg-list panel whose open
 * state subclasses control through SetLegList. Quick release goes through the inherited release
 * command.
 */
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;
using QuabeVia.Components.Cdt;
using Prism.Commands;
using System.Windows.Input;
using DrameNix.Common.Concurrency;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public abstract class CloudDialToneCallWellItemConferenceBase : CloudDialToneCallWellItemBase
    {
        public abstract void SetLegList(bool open);

        public CloudDialToneCallWellItemConferenceBase(ILogService logService, IConnection connection, AudioDeviceTarget device, ICdtManager cdtManager, ITaskFactory taskFactory) : base(logService, device, cdtManager)
        {
            // The hard cast throws for a non-null connection of another type. The appearance below
            // uses a soft cast and is null when the connection is null or its underlying object is
            // not an appearance.
            Connection = (CloudDialToneConnection)connection;
            LineAppearance = connection?.Underlying as ICdtExtensionAppearanceModel;
            IsReady = true;
            ToggleLegsPanelCommand = new DelegateCommand(() => SetLegList(!LegListOpen));
        }

        public ICommand ToggleLegsPanelCommand { get; }

        public CloudDialToneConnection Connection { get; }

        public ICdtExtensionAppearanceModel LineAppearance { get; }

        protected override void QuickRelease()
        {
            // Passes the stored connection, so Release unwraps its appearance.
            ReleaseCommand.Execute(Connection);
        }

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
            //no-op
        }

        public override bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo)
        {
            // Matches when one argument is this item's connection and the other is null, e.g.
            // (Connection, null) or (null, Connection). Two non-null arguments never match.
            return (Connection == connectionOne && connectionTwo is null) || (Connection == connectionTwo && connectionOne is null);
        }

        private bool _legListOpen;
        public bool LegListOpen
        {
            get => _legListOpen;
            protected set => SetProperty(ref _legListOpen, value);
        }
    }
}
