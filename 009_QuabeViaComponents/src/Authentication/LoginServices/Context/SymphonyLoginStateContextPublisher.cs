/*
 * Publishes Symphony login state changes over a named pipe and caches the last state it sent. Each
 * Publish overload updates one part of StateContext and sends at once only when that setter
 * reports a change and no builder batch is open. WithBuilder opens a batch by saving a JSON
 * snapshot of the context. While the batch is open, updates only change the context. PublishAll
 * then compares a fresh snapshot with the saved one, sends once if they differ, and closes the
 * batch. Sending copies the context into the pipe protocol type through three enum mappings.
 */
namespace QuabeVia.Components.Authentication.LoginServices.Context
{
    using DrameNix.Common;

    using C9SymphonyIntegration;

    using Newtonsoft.Json;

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
        /// True from WithBuilder until PublishAll, and while it is true every Publish overload
        /// updates the context without sending.
        /// </summary>
        protected bool UsingBuilder { get; set; }

        /// <summary>
        /// JSON snapshot of the context taken when the batch opened, which PublishAll compares
        /// against; cleared when the batch closes.
        /// </summary>
        protected string SerializedData { get; set; }

        public override ILoginStateContextPublisher Publish(string displayMessage, bool isDisplayMessageError)
        {
            if (StateContext.SetDisplayMessage(displayMessage, isDisplayMessageError) && UsingBuilder == false)
            {
                Publish();
            }

            return this;
        }

        public override ILoginStateContextPublisher Publish(LoginProgressState loginProgressState)
        {
            if (StateContext.SetLoginProgressState(loginProgressState) && UsingBuilder == false)
            {
                Publish();
            }

            return this;
        }

        /// <summary>
        /// With append, the stored status becomes the bitwise XOR of the given and current status,
        /// so a value already set is cleared and an unset one is added. A combined value that
        /// matches none of the members listed in ConvertLoginStatus is sent as LoginStatusUnknown.
        /// </summary>
        public override ILoginStateContextPublisher Publish(
            LoginSteps.LoginStatus loginStatus,
            bool append = false)
        {
            if (append)
            {
            if (this.StateContext.SetLoginStatus(loginStatus ^ this.StateContext.LoginStatus) && UsingBuilder == false)
            {
                Publish();
            }
            }
            else
            {
                if (this.StateContext.SetLoginStatus(loginStatus) && UsingBuilder == false)
                {
                    Publish();
                }
            }

            return this;
        }

        public override ILoginStateContextPublisher WithBuilder()
        {
            // The snapshot is taken before any batched changes so that PublishAll can tell whether
            // the batch changed anything. Calling WithBuilder again replaces the snapshot with the
            // current state, and changes made earlier are then no longer counted.
            SerializedData = JsonConvert.SerializeObject(StateContext);
            UsingBuilder = true;
            return this;
        }

        /// <summary>
        /// When StateContext is not an ISymphonyLoginStateContext, the null-conditional call yields
        /// null, the comparison with true fails, and nothing is stored or sent.
        /// </summary>
        public ILoginStateContextPublisher Publish(SymphonyLoginStatusCode statusCode)
        {
            if ((this.StateContext as ISymphonyLoginStateContext)?.SetSymphonyStatusCode(statusCode) == true && UsingBuilder == false)
            {
                Publish();
            }

            return this;
        }

        /// <summary>
        /// Does nothing unless a batch is open. Only the serialized JSON text is compared, so a
        /// change counts only if the serializer writes it. Both batch fields are reset even when
        /// nothing was sent.
        /// </summary>
        public override void PublishAll()
        {
            if (UsingBuilder)
            {
                var currentSerializedData = JsonConvert.SerializeObject(StateContext);
                if (SerializedData != currentSerializedData)
                {
                    Publish();
                }

                SerializedData = string.Empty;
                UsingBuilder = false;
            }
        }

        /// <summary>
        /// The state is sent only when StateContext is an ISymphonyLoginStateContext. The cache is
        /// written before the send, so it already holds the new state if SendLoginProcess throws.
        /// </summary>
        private void Publish()
        {
            if (StateContext is ISymphonyLoginStateContext context)
            {
                var symphonyLoginStateContext = new C9LocalController.Protocol.LoginStateContext
                {
                    DisplayMessage = context.DisplayMessage,
                    IsDisplayMessageError = context.IsDisplayMessageError,
                    CanCancel = context.CanCancel,
                    CanLogin = context.CanLogin,
                    CanAutoLogin = context.CanAutoLogin,
                    ShowLoginOption = context.ShowLoginOption,
                    ShowCancelOption = context.ShowCancelOption,
                    LoginStatus = ConvertLoginStatus(context.LoginStatus),
                    LoginProgressState = ConvertLoginProgressState(context.LoginProgressState),
                    SymphonyLoginStatusCode = ConvertSymphonyLoginStatusCode(context.StatusCode),
                };
                _cache.LoginStateContext = symphonyLoginStateContext;
                _pipeSender.SendLoginProcess(symphonyLoginStateContext);
            }
        }

        /// <summary>
        /// Maps each known status code by name; any value not listed becomes
        /// SymphonyLoginStatusCodeUnknown.
        /// </summary>
        private C9LocalController.Protocol.SymphonyLoginStatusCode ConvertSymphonyLoginStatusCode(SymphonyLoginStatusCode statusCode)
        {
            switch (statusCode)
            {
                case SymphonyLoginStatusCode.None:
                    return C9LocalController.Protocol.SymphonyLoginStatusCode.SymphonyLoginStatusCodeNone;
                case SymphonyLoginStatusCode.TransientError:
                    return C9LocalController.Protocol.SymphonyLoginStatusCode.SymphonyLoginStatusCodeTransientError;
                case SymphonyLoginStatusCode.FatalError:
                    return C9LocalController.Protocol.SymphonyLoginStatusCode.SymphonyLoginStatusCodeFatalError;
                case SymphonyLoginStatusCode.AllRetryFailed:
                    return C9LocalController.Protocol.SymphonyLoginStatusCode.SymphonyLoginStatusCodeAllRetryFailed;
                case SymphonyLoginStatusCode.LoginProcessCancelled:
                    return C9LocalController.Protocol.SymphonyLoginStatusCode.SymphonyLoginStatusCodeLoginProcessCancelled;
                case SymphonyLoginStatusCode.Success:
                    return C9LocalController.Protocol.SymphonyLoginStatusCode.SymphonyLoginStatusCodeSuccess;
                default:
                    return C9LocalController.Protocol.SymphonyLoginStatusCode.SymphonyLoginStatusCodeUnknown;
            }
        }

        /// <summary>
        /// Maps each known progress state to its protocol counterpart; any value not listed becomes
        /// LoginProgressStateUnknown.
        /// </summary>
        private C9LocalController.Protocol.LoginProgressState ConvertLoginProgressState(
            LoginProgressState loginProgress)
        {
            switch (loginProgress)
            {
                case DrameNix.Common.LoginProgressState.None:
                    return C9LocalController.Protocol.LoginProgressState.LoginProgressStateNone;
                case DrameNix.Common.LoginProgressState.NotLoggedIn:
                    return C9LocalController.Protocol.LoginProgressState.LoginProgressStatusNotLoggedIn;
                case DrameNix.Common.LoginProgressState.LoggingIn:
                    return C9LocalController.Protocol.LoginProgressState.LoginProgressStatusLoggingIn;
                case DrameNix.Common.LoginProgressState.LoggedIn:
                    return C9LocalController.Protocol.LoginProgressState.LoginProgressStatusLoggedIn;
                case DrameNix.Common.LoginProgressState.LoggingOut:
                    return C9LocalController.Protocol.LoginProgressState.LoginProgressStatusLoggingOut;
                case DrameNix.Common.LoginProgressState.Cancelling:
                    return C9LocalController.Protocol.LoginProgressState.LoginProgressStatusCancelling;
                default:
                    return C9LocalController.Protocol.LoginProgressState.LoginProgressStateUnknown;
            }
        }

        /// <summary>
        /// Only the four exact values shown are mapped; anything else, including an XOR-combined
        /// value from append mode, becomes LoginStatusUnknown.
        /// </summary>
        private C9LocalController.Protocol.LoginStatus ConvertLoginStatus(
            QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus loginStatus)
        {
            switch (loginStatus)
            {
                case QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus.LoggedOff:
                    return C9LocalController.Protocol.LoginStatus.LoginStatusLoggedOff;
                case QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus.LoggedInRest:
                    return C9LocalController.Protocol.LoginStatus.LoginStatusLoggedInRest;
                case QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus.LoggedInGateway:
                    return C9LocalController.Protocol.LoginStatus.LoginStatusLoggedInGateway;
                case QuabeVia.Components.Authentication.LoginServices.LoginSteps.LoginStatus.LoggedIn:
                    return C9LocalController.Protocol.LoginStatus.LoginStatusLoggedIn;
                default:
                    return C9LocalController.Protocol.LoginStatus.LoginStatusUnknown;
            }
        }
    }
}
