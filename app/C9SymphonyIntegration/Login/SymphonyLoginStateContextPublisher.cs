/*
 * Pushes login state changes to a cache and over a named pipe. Each Publish overload first updates
 * one part of the shared state context. If that setter reports a change and no batch is open, the
 * context is mapped to the protocol type, stored in the cache and sent. WithBuilder opens a batch
 * by taking a JSON snapshot of the context, and PublishAll closes it by publishing once, only if a
 * fresh snapshot differs. Between those two calls the state still changes, but nothing is sent.
 */
using System;
using QuabeVia.Components.Authentication.LoginServices.Context;
using QuabeVia.Components.Authentication.LoginServices.LoginSteps;
using Newtonsoft.Json;
using Protocol = C9LocalController.Protocol;

namespace C9SymphonyIntegration.Login
{
    public class SymphonyLoginStateContextPublisher : LoginStateContextPublisher, ISymphonyLoginStateContextPublisher
    {
        private readonly ISymphonyNamedPipeSender _pipeSender;
        private readonly ISymphonyCache _cache;

        public SymphonyLoginStateContextPublisher(ISymphonyNamedPipeSender pipeSender, ISymphonyCache cache)
        {
            _pipeSender = pipeSender;
            _cache = cache;
        }

        /// <summary>
        /// True from WithBuilder until PublishAll; while set, it suppresses the immediate publish
        /// in every overload.
        /// </summary>
        protected bool UsingBuilder { get; set; }
        /// <summary>
        /// JSON snapshot of the context taken when the batch opens; PublishAll compares against it.
        /// </summary>
        protected string SerializedData { get; set; }

        /// <summary>
        /// The setter runs even while a batch is open, so the state is updated either way; only the
        /// send is deferred. Returns this so that calls can be chained.
        /// </summary>
        public override ILoginStateContextPublisher Publish(string displayMessage, bool isDisplayMessageError)
        {
            if (StateContext.SetDisplayMessage(displayMessage, isDisplayMessageError) && !UsingBuilder)
            {
                Publish();
            }
            return this;
        }

        public override ILoginStateContextPublisher Publish(LoginProgressState loginProgressState)
        {
            if (StateContext.SetLoginProgressState(loginProgressState) && !UsingBuilder)
            {
                Publish();
            }
            return this;
        }

        /// <summary>
        /// With append, the new flag is ORed into the current status instead of replacing it. For
        /// example, appending LoggedInGateway to a current LoggedInRest stores both flags together.
        /// </summary>
        public override ILoginStateContextPublisher Publish(LoginStatus loginStatus, bool append = false)
        {
            if (append)
            {
                if (StateContext.SetLoginStatus(loginStatus | StateContext.LoginStatus) && !UsingBuilder)
                {
                    Publish();
                }
            }
            else if (StateContext.SetLoginStatus(loginStatus) && !UsingBuilder)
            {
                Publish();
            }
            return this;
        }

        /// <summary>
        /// Calling this again before PublishAll retakes the snapshot, so changes made earlier in
        /// the batch are no longer seen as differences.
        /// </summary>
        public override ILoginStateContextPublisher WithBuilder()
        {
            SerializedData = JsonConvert.SerializeObject(StateContext);
            UsingBuilder = true;
            return this;
        }

        /// <summary>
        /// The pattern match comes first, so if the context is not a Symphony context the code is
        /// neither set nor published.
        /// </summary>
        public ILoginStateContextPublisher Publish(SymphonyLoginStatusCode statusCode)
        {
            if (StateContext is ISymphonyLoginStateContext symphonyStateContext 
                && symphonyStateContext.SetSymphonyStatusCode(statusCode)
                && !UsingBuilder)
            {
                Publish();
            }
            return this;
        }

        /// <summary>
        /// Does nothing when no batch is open. Change detection compares the serialized JSON, so
        /// only members that JsonConvert serializes can trigger the single publish.
        /// </summary>
        public override void PublishAll()
        {
            if (UsingBuilder)
            {
                // check if the context has changed
                string newSerializedData = JsonConvert.SerializeObject(StateContext);
                if (!String.Equals(SerializedData, newSerializedData))
                {
                    Publish();
                }
                // Clearing the flag makes later Publish calls send immediately again.
                SerializedData = String.Empty;
                UsingBuilder = false;
            }
        }

        /// <summary>
        /// Builds a fresh protocol object from the current context on each call, and silently does
        /// nothing when the context is not an ISymphonyLoginStateContext.
        /// </summary>
        private void Publish()
        {
            if (StateContext is ISymphonyLoginStateContext symphonyStateContext)
            {
                Protocol.LoginStateContext loginStateContext = 
                    new Protocol.LoginStateContext
                    {
                        DisplayMessage = symphonyStateContext.DisplayMessage,
                        IsDisplayMessageError = symphonyStateContext.IsDisplayMessageError,
                        CanCancel = symphonyStateContext.CanCancel,
                        CanLogin = symphonyStateContext.CanLogin,
                        CanAutoLogin = symphonyStateContext.CanAutoLogin,
                        ShowLoginOption = symphonyStateContext.ShowLoginOption,
                        ShowCancelOption = symphonyStateContext.ShowCancelOption,
                        LoginStatus = ConvertLoginStatus(symphonyStateContext.LoginStatus),
                        LoginProgressState = ConvertLoginProgressState(symphonyStateContext.LoginProgressState),
                        SymphonyLoginStatusCode = ConvertSymphonyLoginStatusCode(symphonyStateContext.StatusCode)
                    };
                // The cache is written before the pipe send, so it holds the latest state even if
                // sending fails.
                _cache.LoginStateContext = loginStateContext;
                // send it through the named pipe
                _pipeSender.SendLoginProcess(loginStateContext);
            }
        }

        /// <summary>
        /// Maps by name one to one, except that AllRetryFailed becomes AllRetriesFailed; any value
        /// outside the listed cases becomes Unspecified.
        /// </summary>
        private Protocol.SymphonyLoginStatusCode ConvertSymphonyLoginStatusCode(SymphonyLoginStatusCode statusCode)
        {
            switch(statusCode)
            {
                case SymphonyLoginStatusCode.None: return Protocol.SymphonyLoginStatusCode.None;
                case SymphonyLoginStatusCode.TransientError: return Protocol.SymphonyLoginStatusCode.TransientError;
                case SymphonyLoginStatusCode.FatalError: return Protocol.SymphonyLoginStatusCode.FatalError;
                case SymphonyLoginStatusCode.AllRetryFailed: return Protocol.SymphonyLoginStatusCode.AllRetriesFailed;
                case SymphonyLoginStatusCode.LoginProcessCancelled: return Protocol.SymphonyLoginStatusCode.LoginProcessCancelled;
                case SymphonyLoginStatusCode.Success: return Protocol.SymphonyLoginStatusCode.Success;
                default: return Protocol.SymphonyLoginStatusCode.Unspecified;
            }
        }

        /// <summary>
        /// The switch is fully qualified to select the context-namespace enum rather than the
        /// protocol one; unlisted values map to Unspecified.
        /// </summary>
        private Protocol.LoginProgressState ConvertLoginProgressState(QuabeVia.Components.Authentication.LoginServices.Context.LoginProgressState loginProgress)
        {
            switch(loginProgress)
            {
                case QuabeVia.Components.Authentication.LoginServices.Context.LoginProgressState.None: return Protocol.LoginProgressState.None;
                case QuabeVia.Components.Authentication.LoginServices.Context.LoginProgressState.NotLoggedIn: return Protocol.LoginProgressState.NotLoggedIn;
                case QuabeVia.Components.Authentication.LoginServices.Context.LoginProgressState.LoggingIn: return Protocol.LoginProgressState.LoggingIn;
                case QuabeVia.Components.Authentication.LoginServices.Context.LoginProgressState.LoggedIn: return Protocol.LoginProgressState.LoggedIn;
                case QuabeVia.Components.Authentication.LoginServices.Context.LoginProgressState.LoggingOut: return Protocol.LoginProgressState.LoggingOut;
                case QuabeVia.Components.Authentication.LoginServices.Context.LoginProgressState.Cancelling: return Protocol.LoginProgressState.Cancelling;
                default: return Protocol.LoginProgressState.Unspecified;
            }
        }

        private Protocol.LoginStatus ConvertLoginStatus(QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus loginStatus)
        {
            // Matching is on exact values, so a combined status built by append that equals no
            // single case maps to Unspecified.
            switch(loginStatus)
            {
                case QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus.LoggedOff: return Protocol.LoginStatus.LoggedOff;
                case QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus.LoggedInRest: return Protocol.LoginStatus.LoggedInRest;
                case QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus.LoggedInGateway: return Protocol.LoginStatus.LoggedInGateway;
                case QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus.LoggedIn: return Protocol.LoginStatus.LoggedIn;
                default: return Protocol.LoginStatus.Unspecified;
            }
        }
    }
}
