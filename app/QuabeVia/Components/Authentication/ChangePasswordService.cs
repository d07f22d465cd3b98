/*
 * Changes a user's password through a REST call. Change returns at once and reports the outcome
 * through the Completed and Failed events. Subscribers therefore need to attach before calling
 * Change. DoChange runs on a background task and posts the user name and both passwords as plain
 * strings. A continuation inspects the result; on success it publishes RestLoginCompleted for the
 * user and starts the user's two queue databases before raising Completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Events;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using Prism.Events;

namespace QuabeVia.Components.Authentication
{
    public class ChangePasswordService : IChangePasswordService
    {
        private readonly IConnectionProvider _connectionProvider;
        private readonly IRestCallService _restCallService;
        private readonly ILogService _logService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IDatabaseQueueManager _databaseQueueManager;
        private readonly IRecordingQueueDatabaseManager _recordingQueueDatabaseManager;
        private const string LoginToken = "<login-token>";

        public ChangePasswordService(
            ILogService logService,
            IRestCallService resetCallService,
            IConnectionProvider connectionProvider,
            IEventAggregator eventAggregator,
            IDatabaseQueueManager databaseQueueManager,
            IRecordingQueueDatabaseManager recordingQueueDatabaseManager)
        {
            _logService = logService;
            _restCallService = resetCallService;
            _connectionProvider = connectionProvider;
            _eventAggregator = eventAggregator;
            _databaseQueueManager = databaseQueueManager;
            _recordingQueueDatabaseManager = recordingQueueDatabaseManager;
        }

        public void Change(string userName, SecureString oldPassword, SecureString newPassword)
        {
            // The continuation runs however the task ends. No scheduler is given, so the events
            // and publishes may be raised off the UI thread.
            Task.Factory.StartNew(() => DoChange(userName, oldPassword, newPassword)).ContinueWith(task =>
            {
                // A cancelled task is only logged; neither Failed nor Completed is raised.
                if (task.IsCanceled)
                {
                    _logService.Info($"Login cancelled by the user {userName}.");
                    return;
                }

                if (task.IsFaulted)
                {
                    // All inner exception messages are joined with commas, for example
                    // "Timeout,Bad response". This string is both logged and passed to Failed.
                    var errorMessage = task.Exception != null
                        ? string.Join(",", task.Exception.InnerExceptions.Select(x => x.Message))
                        : string.Empty;
                    _logService.Error($"Error occured on change password for user {userName}. {errorMessage}");
                    Failed?.Invoke(errorMessage);
                    return;
                }

                // Any status other than 200 counts as failure, and the server's StatusMsg is
                // passed to Failed.
                if (task.Result.Status != 200)
                {
                    _logService.Error(
                            $"Error occured on change password for user {userName} with status {task.Result.StatusMsg}");
                    Failed?.Invoke(task.Result.StatusMsg);
                    return;
                }

                _logService.Info($"Change password successful for the user {userName}.");
                _eventAggregator.GetEvent<RestLoginCompleted>().Publish(userName);
                // A database that fails to start only produces a critical dialog. Completed is
                // still raised afterwards, even if both databases failed.
                if (!_databaseQueueManager.Start(userName))
                {
                    _eventAggregator.GetEvent<ShowDialog>().Publish(new DialogInfo()
                    {
                        Message = "Unable to create or access SQLite Database. Please contact support.",
                        Title = "Critical Error",
                        Type = DialogType.OkDialog
                    });
                }
                if (!_recordingQueueDatabaseManager.Start(userName))
                {
                    _eventAggregator.GetEvent<ShowDialog>().Publish(new DialogInfo()
                    {
                        Message = "Unable to create or access SQLite Recording Database. Please contact support.",
                        Title = "Critical Error",
                        Type = DialogType.OkDialog
                    });
                }
                Completed?.Invoke();
            });
        }

        public event Action Completed;
        public event Action<string> Failed;

        /// <summary>
        /// The SecureString contents are converted to ordinary strings to build the form fields
        /// sent by PostData.
        /// </summary>
        private StatusResponse DoChange(string username, SecureString oldPassword, SecureString newPassword)
        {
            Dictionary<string, string> postKeyValuePairs = new Dictionary<string, string>
            {
                {"cmd", "changeTraderPassword"},
                {"auth", LoginToken},
                {"username", username},
                {"oldPassword", oldPassword.ConvertToUnsecureString()},
                {"newPassword", newPassword.ConvertToUnsecureString()}
            };

            return _restCallService.PostData(
                postKeyValuePairs,
                "Error on Deserializing result from password change rest call",
                true);
        }

    }
}
