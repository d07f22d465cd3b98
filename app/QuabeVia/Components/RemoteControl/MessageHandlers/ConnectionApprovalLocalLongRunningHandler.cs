/*
 * Asks the server for the current connection-approval state of every pending button and writes the
 * answers back into the pagination service, as a long-running local job. Execute queues
 * UpdatePendingButtons on the UI dispatcher and completes its task with that method's boolean, or
 * faults it if the call throws. The boolean is true when there was nothing to ask or the update
 * was applied, and false when the response was unusable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using C9Logging.Contracts;
using DrariRia.Dto;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Wpf;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    public class ConnectionApprovalLocalLongRunningHandler: LocalLongRunningHandlerBase
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IPaginationService _paginationService;
        private readonly IProtobufService _protobufService;

        public ConnectionApprovalLocalLongRunningHandler(
            IDispatcherProvider dispatcherProvider,
            ITaskFactory taskFactory,
            ILogService logService,
            IPaginationService paginationService,
            IProtobufService protobufService)
            : base(TimeSpan.FromMinutes(20), taskFactory, logService)
        {
            _dispatcherProvider = dispatcherProvider;
            _paginationService = paginationService;
            _protobufService = protobufService;
        }

        public override Task<bool> Execute(CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();

            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async() =>
            {
                try
                {
                    var status = await UpdatePendingButtons();
                    tcs.SetResult(status);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            }));

            return tcs.Task;
        }

        private async Task<bool> UpdatePendingButtons()
        {
            var allKeys =
                _paginationService.GetPendingButtons().Select(x => x.C9RefNum).ToList();

            // With no pending buttons no request is sent and the job counts as successful.
            if (allKeys.Count == 0)
            {
                return true;
            }
 
            // The command name travels as a post parameter while the reference numbers go in the
            // protobuf body.
            var postParameters = new Dictionary<string, string>
            {
                {"cmd", "GetConnectionApprovalStatusForC9RefNums"}
            };

            var payload = new c9RefNums { C9RefNum = { allKeys } };

            var response = await
                _protobufService.PostAsync<ConnectionApprovalState>(
                    postParameters,
                    payload,
                    "Error on Deserializing result from Divert Statuses Rest Call");

            // A non-success status, an empty or null Data list, or a first item without a state
            // map all yield false and leave the buttons unchanged.
            if (!response.IsSuccessStatusCode || response.Data?.FirstOrDefault()?.StatePerConnection is null)
            {
                return false;
            }

            // Only the first returned item is used; its map is keyed by reference number and each
            // server state is converted to the dial-pad ConnectionState before the pending buttons
            // are updated.
            var connectionStatus = response.Data.First().StatePerConnection
                .ToDictionary(
                    state => state.Key,
                    state => state.Value.ToConnectionState());

            await _paginationService.UpdatePendingButtons(connectionStatus);
            return true;
        }
    }
}
