/*
 * Call well item for a pending cloud dial tone request carried by a single connection. The
 * constructor accepts only a CdtExtensionAppearanceRequest and reads the label, extension and
 * number from it. Any other underlying object makes it throw InvalidDataException. Quick release
 * cancels the request by its RequestId through a button store resolved from the container.
 */
using System.IO;
using MineTra.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Common.DialPadState;
using QuabeVia.Components.ButtonBoard.CloudHub.CallWells;
using QuabeVia.Components.Cdt;
using Prism.Ioc;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class CdtRequestCallWellItem : CloudDialToneCallWellItemBase
    {
        private readonly ITaskFactory _taskFactory;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Resolved from the container on the first quick release and reused after that.
        /// </summary>
        private IButtonStore _buttonStore;

        public CdtRequestCallWellItem(ILogService logService, IConnection connection, AudioDeviceTarget device, ICdtManager cdtManager, ITaskFactory taskFactory,
            IContainerProvider containerProvider) : base(logService, device, cdtManager)
        {
            Item = connection;
            IsReady = true;
            _taskFactory = taskFactory;
            _containerProvider = containerProvider;
            Request = connection.Underlying as ICdtRequest;

            if (Request is CdtExtensionAppearanceRequest request)
            {
                // The label is the invoking speed dial's button label when the request came from a
                // speed dial, and the dialled number otherwise.
                if (request.SpeedDialInvokedFrom != null)
                {
                    CallWellLabel = request.SpeedDialInvokedFrom.ButtonLabel;
                }
                else
                {
                    CallWellLabel = request.Number;
                }

                Extension = request.Extension.ExtensionNumber;
                Number = request.Number;

                return;
            }

            // Reached when Request is null, that is, when the connection does not wrap a
            // CdtExtensionAppearanceRequest.
            throw new InvalidDataException();
        }

        public string Number { get; }
        public string Extension { get; }
        public IConnection Item { get; }
        public string CallWellLabel { get; }
        public ICdtRequest Request { get; }

        protected override void QuickRelease()
        {
            if (_buttonStore == null)
            {
                _buttonStore = _containerProvider.Resolve<IButtonStore>();
            }
            
            _buttonStore.CancelCloudDialToneAppearanceRequestCommand.Execute(Request.RequestId);
        }

        public override void Initialise(ICallWellItem previousItem)
        {
        }

        public override ICloudHubCallWell GenerateCloudHubCallWell(ICloudHubService cloudHubService)
        {
            // The new cloud hub call well is synced first, and then the service is given this
            // item.
            var cloudHubCallWell = new CdtRequestCloudHubCallWell(_logService, this, cloudHubService, _taskFactory);
            cloudHubCallWell.Sync(cloudHubService);

            cloudHubService.UpdateCallWell(this);

            return cloudHubCallWell;
        }

        public override void UpdateIsReady(IConnectionUnderlying item)
        {
        }

        public override bool IsSameConnection(CloudDialToneConnection connectionOne, CloudDialToneConnection connectionTwo)
        {
            // Matches only when one argument is this item's connection and the other is null, in
            // either position.
            return Item == connectionOne && connectionTwo == null || Item == connectionTwo && connectionOne == null;
        }
    }
}
