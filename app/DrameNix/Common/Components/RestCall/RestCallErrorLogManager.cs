/*
 * Keeps one log entry per failing command/action/error-type combination. IsLogRequired returns
 * true the first time a combination is seen and false after that, until ClearErrorLog removes it.
 * Requests that carry neither a cmd nor an action parameter are never tracked, so they are always
 * logged. Commands and actions are matched case-insensitively.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace DrameNix.Common.Components.RestCall
{
    public class RestCallErrorLogManager : IRestCallErrorLogManager
    {
        /// <summary>
        /// Only the keys matter; every value is an empty string, so the dictionary acts as a
        /// concurrent set.
        /// </summary>
        private readonly IDictionary<RestError, string> _failedResponses;

        public RestCallErrorLogManager()
        {
            _failedResponses = new ConcurrentDictionary<RestError, string>();
        }

        public bool IsLogRequired(IDictionary<string, string> parameters, RestErrorType restErrorType)
        {
            var restError = GetRestError(parameters, restErrorType);
            if (restError == null)
            {
                return true;
            }

            // TryAdd on the concurrent dictionary is atomic; only one of several threads racing on
            // a new key succeeds.
            if (((ConcurrentDictionary<RestError, string>)_failedResponses).TryAdd(restError, string.Empty))
            {
                return true;
            }

            return false;
        }

        public void ClearErrorLog(IDictionary<string, string> parameters, RestErrorType restErrorType)
        {
            var restError = GetRestError(parameters, restErrorType);
            if ((restError != null) && _failedResponses.ContainsKey(restError))
            {
                _failedResponses.Remove(restError);
            }
        }

        private RestError GetRestError(IDictionary<string, string> parameters, RestErrorType errorType)
        {
            // Parameter names match in any case, the first match wins, and a missing key yields a
            // null value.
            var cmd = parameters.FirstOrDefault(p => string.Equals(p.Key, "cmd", StringComparison.InvariantCultureIgnoreCase)).Value;
            var action = parameters.FirstOrDefault(p => string.Equals(p.Key, "action", StringComparison.InvariantCultureIgnoreCase)).Value;

            // One of cmd or action is enough to build a key; only when both are null or empty is
            // the failure untracked.
            if (string.IsNullOrEmpty(cmd) && string.IsNullOrEmpty(action))
            {
                return null;
            }

            return new RestError(cmd, action, errorType);
        }
    }

    /// <summary>
    /// Identifies a tracked failure by its command, action and error type, and is used as the
    /// dictionary key.
    /// </summary>
    public class RestError
    {
        public RestError(string cmd, string action, RestErrorType errorType)
        {
            Command = cmd;
            Action = action;
            ErrorType = errorType;
        }

        private string Command { get; }
        private string Action { get; }
        private RestErrorType ErrorType { get; }

        public override int GetHashCode()
        {
            return string.Format("{0}{1}{2}", Command, Action, ErrorType).GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var e = obj as RestError;
            return (e != null) && (string.Equals(Command, e.Command, StringComparison.InvariantCultureIgnoreCase)
                   && string.Equals(Action, e.Action, StringComparison.InvariantCultureIgnoreCase)
                   && (ErrorType == e.ErrorType));
        }
    }
}
