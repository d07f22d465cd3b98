/*
 * Bindable login progress state for the UI. It holds four nullable step flags, for REST login,
 * user preferences, audio engine and web socket, where null means not yet reported. It also has an
 * error flag, a message and fixed status texts for the steps. Reset clears everything for a fresh
 * attempt, while ResetAfterLogOff clears only the failed steps.
 */
using Prism.Mvvm;

namespace QuabeVia.Components.Authentication
{
    public class LoginProgress : BindableBase
    {
        public const string SSO_AUTH_STRING = "Talking with Identity Provider...";
        public const string AUTH_STRING = "Authenticating User...";
        public const string AUDIO_ENGINE_STRING = "Starting Audio Engine...";
        public const string WEB_SOCKET_STRING = "Loading Buttons...";

        private bool? _isRestLoginCompleted;
        private bool? _userPreferenceCompleted;
        private bool? _audioEngineStarted;
        private bool? _webSocketConnected;     
        private bool? _loginNotCancelledByUser;
        private bool? _isLoginProgressError;
        private string _loginProgressMessage;

        public LoginProgress()
        {
            // Starts true, and neither reset method changes it afterwards.
            LoginNotCancelledByUser = true;
        }

        public bool? IsLoginProgressError
        {
            get => _isLoginProgressError;
            set => SetProperty(ref _isLoginProgressError, value);
        }

        public string LoginProgressMessage
        {
            get => _loginProgressMessage;
            set => SetProperty(ref _loginProgressMessage, value);
        }

        public bool? IsRestLoginCompleted
        {
            get => _isRestLoginCompleted;
            set => SetProperty(ref _isRestLoginCompleted, value);
        }

        public bool? LoginNotCancelledByUser
        {
            get => _loginNotCancelledByUser;
            set => SetProperty(ref _loginNotCancelledByUser, value);
        }

        public bool? UserPreferenceCompleted
        {
            get => _userPreferenceCompleted;
            set => SetProperty(ref _userPreferenceCompleted, value);
        }

        public bool? AudioEngineStarted
        {
            get => _audioEngineStarted;
            set => SetProperty(ref _audioEngineStarted, value);
        }

        public bool? WebSocketConnected
        {
            get => _webSocketConnected;
            set => SetProperty(ref _webSocketConnected, value);
        }

        public void Reset()
        {
            // Every step flag, the error flag and the message go back to null.
            IsRestLoginCompleted = UserPreferenceCompleted = AudioEngineStarted = WebSocketConnected = IsLoginProgressError = null;
            LoginProgressMessage = null;
        }

        public void ResetAfterLogOff(bool clearMessage = true)
        {
            // Only failed steps are cleared: true stays true, false becomes null and null stays
            // null. The error flag is left untouched.
            IsRestLoginCompleted = IsRestLoginCompleted == false ? null : IsRestLoginCompleted;
            UserPreferenceCompleted = UserPreferenceCompleted == false ? null : UserPreferenceCompleted;
            AudioEngineStarted = AudioEngineStarted == false ? null : AudioEngineStarted;
            WebSocketConnected = WebSocketConnected == false ? null : WebSocketConnected;
            // Passing false keeps the current message, for example to leave a logoff reason
            // visible.
            LoginProgressMessage = clearMessage ? null : LoginProgressMessage;
        }
    }
}
