/*
 * Handles a pushed connection-approval change for one pending button. It records the new state by
 * button label, queues a pending-button update on the UI dispatcher and, for approved or
 * disapproved states, publishes an info notification. That notification's action shows one dialog
 * summarising every recorded change grouped by state, then empties the record. The pending
 * dictionary is shared between message handling and the notification callback, and it accumulates
 * across messages until a dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;

using Google.Protobuf.Collections;

using Newtonsoft.Json;

using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RemoteControl.Dialog;

using DrameNix.Common.Events;
using DrameNix.Contracts.Pagination;

using Prism.Events;
using Prism.Ioc;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    public class CtiConnectionApprovalMessageHandler : CtiRemoteMessageHandlerBase<ConnectionApprovalState>
    {
        /// <summary>
        /// Maps a button label to the last approval state received for it; a later message for the
        /// same label overwrites the earlier one.
        /// </summary>
        private readonly Dictionary<string, State> _messagesPending = new Dictionary<string, State>();

        private readonly IPaginationService _paginationService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly INotificationService _notificationService;
        private readonly IEventAggregator _eventAggregator;
        

        public CtiConnectionApprovalMessageHandler(
            IButtonStore buttonStore,
            IContainerProvider container,
            ILogService logService,
            IPaginationService paginationService,
            IDispatcherProvider dispatcherProvider,
            INotificationService notificationService,
            IEventAggregator eventAggregator)
            : base(buttonStore, container, logService)
        {
            _paginationService = paginationService;
            _dispatcherProvider = dispatcherProvider;
            _notificationService = notificationService;
            _eventAggregator = eventAggregator;
        }

        public override void Execute(ConnectionApprovalState remoteEventReceived, CancellationToken ct)
        {
            // Only the first map entry is handled; on an empty map FirstOrDefault yields a default
            // pair whose null Key the next check rejects.
            var state = remoteEventReceived.StatePerConnection.FirstOrDefault();
            string c9RefNum = state.Key;

            if (c9RefNum is null)
            {
                LogService.Warn($"The remote message does not contain a valid C9RefNumber.");
                return;
            }

            // The reference number must belong to a button currently pending in the pagination
            // service, or the message is dropped with a warning.
            var button = _paginationService.GetPendingButtons();
            var dialPadItem = button.FirstOrDefault(x => x.C9RefNum == c9RefNum);

            if (dialPadItem is null)
            {
                LogService.Warn($"A button could not be found for the C9RefNumber {c9RefNum}");
                return;
            }

            state = remoteEventReceived.StatePerConnection.FirstOrDefault();
            State approvalState = state.Value;

            // Recorded before the switch, so Unknown and Pending states also appear in a later
            // summary dialog.
            _messagesPending[dialPadItem.ButtonLabel] = approvalState;

            // BeginInvoke queues the update and returns, so the notification below can be
            // published before the buttons are refreshed.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                _paginationService.UpdatePendingButtons(
                    new Dictionary<string, DrameNix.Common.DialPadState.ConnectionState>
                    {
                        {
                            c9RefNum,
                            approvalState.ToConnectionState()
                        }
                    },
                    true);
            }));

            switch (approvalState)
            {
                case State.Unknown:
                case State.Pending:
                    LogService.Warn($"For C9RefNum {c9RefNum} the approval State {approvalState} is received, this is not expected");
                    break;

                case State.Approved:
                case State.Disapproved:
                    {
                        // Each approved or disapproved message publishes its own notification, but
                        // all of them read the same shared record.
                        _notificationService.Publish(
                            "Your Administrator made changes to your Dalmemex settings.",
                            "View Changes",
                      null,
                            () => ViewChangesAction(DialogType.InfoDialog),
                            NotificationLevel.Info,
                            true);
                    } break;

                default:
                    LogService.Warn($"The State type {approvalState} should be handled explicitly.");
                    break;
            }
        }

        private void ViewChangesAction(DialogType dialogType)
        {
            // Only info and warning dialogs are accepted; the one caller here passes InfoDialog.
            if (dialogType != DialogType.InfoDialog && dialogType != DialogType.WarnDialog)
            {
                LogService.Warn($"The DialogType type {dialogType} is not supported.");
                return;
            }

            // For example, Sales and Support approved and Ops disapproved give two lines:
            // "Approved Connections: Sales, Support" and "Disapproved Connections: Ops".
            var groupByFields = _messagesPending
                .GroupBy(x => x.Value);

            // The dialog message is this JSON list of titled multi-line entries, and the dialog
            // title is left empty.
            string json = JsonConvert.SerializeObject(
                new List<MessageMultiLine>
                {
                    new MessageMultiLine
                    {
                        Title = "Automatically Applied Changes",
                        Messages = groupByFields
                            .Select(x => new MessageBoldAndNormalFont
                                {
                                    BoldPart = $"{x.Key} Connections: ",
                                    NormalPart = string.Join(", ", x.Select(y => y.Key))
                                }
                            )
                            .ToList()
                    },
                });

            var dialogInfo = new DialogInfo
            {
                Title = string.Empty,
                Message = json,
                Type = dialogType
            };

            _eventAggregator.GetEvent<ShowDialog>().Publish(dialogInfo);
            // Cleared only after the dialog event is published, so clicking an older notification
            // afterwards shows a dialog with no lines.
            _messagesPending.Clear();
        }

        
    }
}
