/*
 * Wraps a pending extension-appearance request as a call-well item. The constructor reads the
 * label, extension and number from the request carried by the connection's underlying object and
 * marks the item ready at once. Initialise and UpdateIsReady are empty, so readiness never changes
 * after construction. Quick release hands the item back to the manager, and IsSameConnection
 * matches only when this item's connection is one argument and the other is null.
 */
using System.IO;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9CallTypes.CloudDialTone.Connection;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Contracts.Services;
using Prism.Ioc;

namespace C9CallTypes.CloudDialTone.CallWell
{
    public class CdtRequestCallWellItem : CloudDialToneCallWellItemBase
    {
        private readonly ITaskFactory _taskFactory;
        private readonly IContainerProvider _containerProvider;
        private IButtonStore _buttonStore;

        public CdtRequestCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device, ICdtManager cdtManager, ITaskFactory taskFactory, IContainerProvider containerProvider) : base(logService, device, cdtManager)
        {
            Item = connection;
            IsReady = true;
            _taskFactory = taskFactory;
            _containerProvider = containerProvider;
            
            // The `as` cast gives null for any other underlying type, which then fails the type
            // check below. So a constructed item never holds a null Request.
            Request = Item.Underlying as ICdtRequest;

            if (Request is CdtExtensionAppearanceRequest extensionAppearanceRequest)
            {
                // A request raised from a speed dial shows that button's label; otherwise the
                // dialled number is shown.
                CallWellLabel =  extensionAppearanceRequest.SpeedDialInvokedFrom != null
                    ? extensionAppearanceRequest.SpeedDialInvokedFrom.ButtonLabel
                    : extensionAppearanceRequest.Number;

                Extension = extensionAppearanceRequest.Extension.ExtensionNumber;
                Number = extensionAppearanceRequest.Number;
            }
            else
            {
                // Any request other than an extension appearance aborts construction. Only build
                // this item for that request kind.
                throw new InvalidDataException();
            }
        }

        public string Number { get; }
        public string Extension { get; }
        public IConnection Item { get; }
        public string CallWellLabel { get; }
        public ICdtRequest Request { get; }
        public override string ArIdentifier => Item.ArIdentifier;

        protected override void QuickRelease()
        {
            CdtManager.Release(this, InvokeSource.Unknown);
        }

        public override void Initialise(ICallWellItem previousItem)
        {
        }

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
        }

        public override bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo)
        {
            // Item cannot be null here, because the constructor already dereferenced it. Example:
            // (Item, null) or (null, Item) gives true; (Item, Item) gives false because neither
            // side is null; (null, null) gives false.
            return (ReferenceEquals(Item, connectionOne) && connectionTwo == null) ||  (ReferenceEquals(Item, connectionTwo) && connectionOne == null); 
        }
    }
}
