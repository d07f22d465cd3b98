/*
 * Base for connection requests. It stores the invoke source, reference and optional target device
 * given at construction. From these, plus the subclass's strategy type, invoke mode text and
 * optional details, it builds one log line.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.CallConnections
{
    public abstract class ConnectionRequestBase : IConnectionRequest
    {
        public abstract ConnectionStrategyType StrategyType { get; }

        protected ConnectionRequestBase(InvokeSource invokeSource, string c9Ref, AudioDeviceTarget? targetDevice)
        {
            TargetDevice = targetDevice;
            InvokeSource = invokeSource;
            C9Ref = c9Ref;
        }

        protected string C9Ref { get; }

        public InvokeSource InvokeSource { get; private set; }

        public AudioDeviceTarget? TargetDevice { get; }

        public virtual bool AwaitQueueTask => false;

        public string GenerateLog(string identifier)
        {

            var logOutput = $"ButtonStore Strategy Request. Log Identifier: {identifier}, C9Ref: {C9Ref}, StrategyType: {StrategyType}, TargetDevice: {TargetDevice}, " +
                $"InvokeMode: {LogInvokeMode()}, InvokeSource: {InvokeSource}.";
            // Details are appended after a space only when the subclass returns non-blank text. An
            // empty or whitespace result leaves the line unchanged.
            var requestLogString = GetRequestLogDetails();
            if (!string.IsNullOrWhiteSpace(requestLogString))
            {
                logOutput += @" " + requestLogString;
            }
            return logOutput;
        }

        protected abstract string GetRequestLogDetails();

        protected abstract string LogInvokeMode();
    }
}
