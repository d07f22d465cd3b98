/*
 * Handles real-time updates to an extension's divert target list and tells the user what changed.
 * Execute finds the extension in the manager, diffs the incoming targets against a baseline,
 * passes the update on, and publishes a notification when the net difference is not empty.
 * _activeNotifications holds one pending notification per extension together with the baseline it
 * was diffed against. ViewChanges shows the change dialog. ClearDivertEntry removes the
 * notification and forgets the baseline.
 */
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Components.RemoteControl.Dialog;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System;
using Prism.Events;
using DrameNix.Common.Events;
using C9Logging.Contracts;
using DrameNix.Common.Components.Notifications;
using Newtonsoft.Json;

namespace C9CallTypes.CloudDialTone.RemoteMessageHandler
{
    public class CdtExtensionDivertListsRemoteMessageHandler :
        RemoteMessageHandlerBase<CdtExtensionDivertLists>
    {
        private readonly ILogService _logService;
        private readonly ICdtManager _cdtManager;
        private readonly INotificationService _notificationService;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Keyed by extension id. The stored baseline is the target list as it stood before the
        /// first update that is still unacknowledged, so later updates are compared with that list
        /// and not with the previous update.
        /// </summary>
        private readonly Dictionary<long, DivertNotificationItem> _activeNotifications = new Dictionary<long, DivertNotificationItem>();

        public CdtExtensionDivertListsRemoteMessageHandler(ICdtManager cdtManager,
            INotificationService notificationService,
            IEventAggregator eventAggregator,
            ILogService logService)
        {
            _cdtManager = cdtManager;
            _notificationService = notificationService;
            _eventAggregator = eventAggregator;
            _logService = logService;
        }

        public override void Execute(CdtExtensionDivertLists remoteEventReceived, CancellationToken ct)
        {
            // An unknown extension id is logged and the update is dropped. It returns before
            // OnReceiveRealTimeUpdate, so the manager never sees that update.
            var extension = _cdtManager.Extensions.FirstOrDefault(x => x.ExtensionId == remoteEventReceived.ExtensionId);

            if (extension == null)
            {
                _logService.Warn($"Extension id {remoteEventReceived.ExtensionId} does not exist");
                return;
            }

            // With no pending entry the baseline is copied from the extension, and this happens
            // before the update is handed to the manager. Example: baseline [A,B] and an update to
            // [A,C] give Added [C] and Removed [B]. A second update back to [A,B] is still
            // compared with [A,B], so nothing is left to report.
            var baselineTargets = !_activeNotifications.TryGetValue(extension.ExtensionId, out var existing)
                ? extension.DivertTargetList.ToList()
                : existing.BaselineTargets;

            _cdtManager.OnReceiveRealTimeUpdate(remoteEventReceived);
            var newTargets = remoteEventReceived.DivertTargets.Select(x => x.Target).ToArray();
            // Except works as a set difference with default string equality, so duplicate targets
            // collapse and the comparison is case-sensitive.
            var targetsAdded = newTargets.Except(baselineTargets).ToList();     
            var targetsRemoved = baselineTargets.Except(newTargets).ToList();

            // The earlier notification is removed whatever the outcome, so an extension never
            // shows two. When the net change is empty, as in the [A,B] example, the user is left
            // with no notification.
            ClearDivertEntry(extension.ExtensionId);

            if (targetsAdded.Count == 0 && targetsRemoved.Count == 0) return;            

            // Each lambda captures the lists for this update only. ClearDivertEntry is passed as
            // the last callback, so that path also drops the entry.
            var item = _notificationService.Publish(
                "Changes were made to your DORBEDEX Trader call forward settings.",
                "View Changes",
                string.Empty,
                () => ViewChanges(extension.ExtensionId, extension.ExtensionNumber, targetsAdded, targetsRemoved),
                NotificationLevel.Attention,
                false, true, null, false, () => ClearDivertEntry(extension.ExtensionId));

            // The original baseline is stored again, not newTargets, so the comparison point holds
            // until the entry is cleared.
            _activeNotifications[extension.ExtensionId] = new DivertNotificationItem(item, baselineTargets);
        }

        /// <summary>
        /// Builds one titled line holding up to two bold/normal entries, serialises the layout to
        /// JSON as the dialog message, publishes ShowDialog, then clears the entry. Execute only
        /// publishes when at least one list is non-empty, so the line always holds at least one
        /// entry here.
        /// </summary>
        private void ViewChanges(long extensionId, string extensionNumber, IList<string> targetsAdded, IList<string> targetsRemoved)
        {
            var layout = new List<MessageMultiLine>();

            var line = new MessageMultiLine
            {
                Title = $"Automatically Applied Changes - CDT Extension {extensionNumber}"
            };
            if (targetsAdded.Count > 0)
            {
                // The label becomes plural only for more than one target. For example, [X,Y] gives
                // "Call Forward Targets Added: " followed by "X, Y".
                line.Messages.Add(new MessageBoldAndNormalFont
                {
                    BoldPart = $"Call Forward Target{(targetsAdded.Count > 1 ? "s" : string.Empty)} Added: ",
                    NormalPart = string.Join(", ", targetsAdded)
                });
            }
            if (targetsRemoved.Count > 0)
            {
                line.Messages.Add(new MessageBoldAndNormalFont
                {
                    BoldPart = $"Call Forward Target{(targetsRemoved.Count > 1 ? "s" : string.Empty)} Removed: ",
                    NormalPart = string.Join(", ", targetsRemoved)
                });
            }
            layout.Add(line);

            // The dialog's Message carries this JSON text and not plain prose.
            var desserializeObject = JsonConvert.SerializeObject(layout);

            var dialogInfo = new DialogInfo
            {
                Title = string.Empty,
                Message = desserializeObject,
                Type = DialogType.Dismiss
            };

            _eventAggregator.GetEvent<ShowDialog>().Publish(dialogInfo);
            ClearDivertEntry(extensionId);
        }

        /// <summary>
        /// A second call for the same id finds no entry and does nothing. That covers ViewChanges
        /// and the clear callback both running.
        /// </summary>
        private void ClearDivertEntry(long extensionId)
        {
            if (!_activeNotifications.TryGetValue(extensionId, out var extension)) return;
            extension.Item.RemoveItem();
            _activeNotifications.Remove(extensionId);
        }

        /// <summary>
        /// Pairs the published notification with the baseline list it was diffed against.
        /// </summary>
        private class DivertNotificationItem
        {
            public DivertNotificationItem(INotificationItem item, IList<string> baselineTargets)
            {
                Item = item;
                BaselineTargets = baselineTargets;
            }
            public INotificationItem Item { get; }
            public IList<string> BaselineTargets { get; }
        }
    }
}
