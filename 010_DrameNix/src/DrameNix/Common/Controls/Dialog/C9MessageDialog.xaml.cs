/*
 * Shows a modal window that sits over its owner window and presents one of several message, input
 * or hosted-view layouts. Each public Show method subscribes to the owner's size, location, state
 * and visibility events, resets the cancel flag and sets DialogType. It then calls ManageShape to
 * cover the owner, toggles the named XAML parts and button texts, and blocks in ShowDialog. Button
 * handlers unhook the owner events and close the window, leaving DialogResult, the cancel flag or
 * the triple-option response for the Show method to read afterward. An optional countdown runs on
 * a background task, ticking CountDownSeconds once a second and then pressing the Yes handler
 * through the dispatcher. A cancellation token can also close the dialog, which makes the result
 * null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DrameNix.Common.Wpf.TouchSupport;
using QuabeVia.Components.Authentication.LoginServices;
using Newtonsoft.Json;
using Prism.Ioc;
using DrameNix.Common;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.RemoteControl.Dialog;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using CloseSource = MahApps.Metro.Controls.CloseSource;
using DialogType = DrameNix.Common.Events.DialogType;
using TripleOptionPromptResponse = DrameNix.Common.Events.TripleOptionPromptResponse;

namespace DrameNix.Common.Controls.Dialog
{
    /// <summary>
    ///     Interaction logic for DrameNix.Common.Controls.Dialog.C9MessageDialog.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class C9MessageDialog : Window, INotifyPropertyChanged
    {
        #region constructors

        /// <summary>
        /// Resolves every service from the Prism container before InitializeComponent, so they
        /// exist before any XAML-triggered handler runs.
        /// </summary>
        public C9MessageDialog(IContainerProvider container)
        {
            _loginManager = container.Resolve<ILoginHelper>(); 
            _provider = container.Resolve<IDispatcherProvider>();
            _shellVisibilityService = container.Resolve<IShellVisibilityService>();
            _backendConnectivityService = container.Resolve<IBackendConnectivityService>();
            _userInfoCacheService = container.Resolve<IUserInfoCacheService>();
            InitializeComponent();
            // The window is its own binding source, which is why the properties below raise
            // PropertyChanged.
            DataContext = this;
            PreviewKeyDown += C9MessageDialogPreviewKeyDown;
            PreviewMouseMove += TouchSupportShell.OnMouseMoveRestoreCursor;
        }

        /// <summary>
        /// Setting _closed lets YesButton_OnClick and YesClearPinAllPages_OnClick return early when
        /// the countdown's queued call arrives after the window has already closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ViewBase.PreviewMouseMove -= TouchSupportShell.OnMouseMoveRestoreCursor;
            _closed = true;
        }

        #endregion

        #region message dialog

        /// <summary>
        /// Created anew by StartCountDown and handed to the task as its state object; StopCountDown
        /// cancels it, disposes it and nulls it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// The running countdown task; StopCountDown waits on it before disposing it.
        /// </summary>
        private Task _task;
        /// <summary>
        /// Seconds left in the countdown; decremented by the background task.
        /// </summary>
        private int _countDownSeconds;
        private bool _countDown;
        private bool _closed;
        /// <summary>
        /// Set both by CancelButton_OnClick and by the cancellation-token callback registered in
        /// the Show methods.
        /// </summary>
        private bool _dialogCancelled; // when cancel button pressed, dialog window will be closed and the result is null
        /// <summary>
        /// NoButton_OnClick stores Cancel, YesButton_OnClick stores ClearOnThisPage and
        /// YesClearPinAllPages_OnClick stores ClearOnAllPages. ShowDialogWithInfoTripleOption
        /// returns this field after ShowDialog, so closing the window any other way returns
        /// whatever value the field already held.
        /// </summary>
        private TripleOptionPromptResponse _clearPinnedButtonReturnVal;

        //represent the "message" parts
        private string _message;
        private string _messageTitle;
        private string _messageBold;
        private string _messageAfterBold;
        private string _messageBeforeBold;
        /// <summary>
        /// Bound to the input box. Each change runs InputValidation through the Input setter.
        /// </summary>
        private string _input;
        private int _maxInputLength;
        private string _errorMessage;
        /// <summary>
        /// Error text shown when the lower-cased input matches an entry in _invalidValues.
        /// </summary>
        private string _errorMessageWhenInvalid;
        /// <summary>
        /// Compared against the lower-cased input, so only lower-case entries can ever match.
        /// </summary>
        private IList<string> _invalidValues;
        private bool _isInputOkay;
        /// <summary>
        /// True only while ShowDialogWithInput fills in its fields, so InputValidation skips the
        /// prepopulated value.
        /// </summary>
        private bool _isSetup;

        /// <summary>
        /// Written by each Show method to record which layout is on screen.
        /// </summary>
        public DialogType DialogType { get; private set; }

        /// <summary>
        /// The equality guard raises PropertyChanged only on a real change; Message, Input,
        /// MaxInputLength, ErrorMessage and IsInputOkay follow the same pattern.
        /// </summary>
        public string MessageTitle
        {
            get => _messageTitle;
            set
            {
                if (value == _messageTitle)
                {
                    return;
                }

                _messageTitle = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Unlike its neighbours, this plain auto-property raises no PropertyChanged when it is
        /// set.
        /// </summary>
        public string SubmitButtonText { get; set; }

        public string Message
        {
            get => _message;
            set
            {
                if (value == _message)
                {
                    return;
                }

                _message = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// The guard compares list references, so passing the same list again after editing its
        /// contents raises no notification.
        /// </summary>
        public List<MessageMultiLine> MessageMultiLineList
        {
            get => _messageMultiLineList;
            set
            {
                if (value == _messageMultiLineList)
                {
                    return;
                }

                _messageMultiLineList = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Validation runs after the notification, so ErrorMessage and IsInputOkay follow every
        /// edit. For example, with invalid values ["home"], typing "Home" lowers to "home",
        /// matches, sets the error text and leaves IsInputOkay false.
        /// </summary>
        public string Input
        {
            get => _input;
            set
            {
                if (value == _input)
                {
                    return;
                }

                _input = value;
                RaisePropertyChanged();
                InputValidation();
            }
        }

        public int MaxInputLength
        {
            get => _maxInputLength;
            set
            {
                if (value == _maxInputLength)
                {
                    return;
                }

                _maxInputLength = value;
                RaisePropertyChanged();
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (value == _errorMessage)
                {
                    return;
                }

                _errorMessage = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// No equality guard here, so every assignment notifies, even with an unchanged value.
        /// </summary>
        public bool CountDown
        {
            get => _countDown;
            set
            {
                _countDown = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Written from the countdown task's thread, so PropertyChanged for this property is raised
        /// off the UI thread.
        /// </summary>
        public int CountDownSeconds
        {
            get => _countDownSeconds;
            set
            {
                _countDownSeconds = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// True only when the input is non-empty and no error is showing; see InputValidation.
        /// </summary>
        public bool IsInputOkay
        {
            get => _isInputOkay;
            set
            {
                if (value == _isInputOkay)
                {
                    return;
                }

                _isInputOkay = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Before, bold and after pieces of the three-part message that ShowDialogForDeleteCdtLa
        /// sets.
        /// </summary>
        public string MessageBeforeBold
        {
            get => _messageBeforeBold;
            set
            {
                _messageBeforeBold = value;
                RaisePropertyChanged();
            }
        }

        public string MessageAfterBold
        {
            get => _messageAfterBold;
            set
            {
                _messageAfterBold = value;
                RaisePropertyChanged();
            }
        }

        public string MessageBold
        {
            get => _messageBold;
            set
            {
                _messageBold = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Serves as an interruptible one-second sleep for the countdown loop. StopCountDown sets
        /// it to wake the loop early, and the auto-reset returns it to unsignalled after one wait
        /// is released.
        /// </summary>
        private AutoResetEvent _waitHandle = new AutoResetEvent(false);
        private readonly ILoginHelper _loginManager;
        private bool _isApplicationReLoggingIn;

        /// <summary>
        /// Set true by the UserLoginFailed layout.
        /// </summary>
        public bool IsApplicationReLoggingIn
        {
            get => _isApplicationReLoggingIn;
            set
            {
                _isApplicationReLoggingIn = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts true; only the UserLoginFailed layout sets it false.
        /// </summary>
        private bool _isApplicationExiting = true;
        /// <summary>
        /// The hosted view model while ShowDialogView is active, so Escape goes through its
        /// CloseCommand instead of closing the window directly; cleared when that view model
        /// closes.
        /// </summary>
        private IClosable _closable;

        public bool IsApplicationExiting
        {
            get => _isApplicationExiting;
            set
            {
                _isApplicationExiting = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts as an empty list so bindings see no lines, rather than null, before a compliance
        /// dialog deserializes its message.
        /// </summary>
        private List<MessageMultiLine> _messageMultiLineList = new List<MessageMultiLine>();
        private readonly IShellVisibilityService _shellVisibilityService;
        private readonly IBackendConnectivityService _backendConnectivityService;
        private readonly IDispatcherProvider _provider;
        private CancellationTokenSource _linkedCancellationTokenSource;
        /// <summary>
        /// Set for the UserLoginFailed and MertsFailed layouts. When the countdown expires while
        /// this is still true, the task forces a backend logout. The two BeDisconnect button
        /// handlers clear it first to prevent that.
        /// </summary>
        private bool _beDisconnect;
        private readonly IUserInfoCacheService _userInfoCacheService;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this without
        /// arguments.
        /// </summary>
        protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this,
                                    new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Only Escape is handled; all other keys pass through untouched.
        /// </summary>
        private void C9MessageDialogPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
            {
                return;
            }

            // With a hosted view, Escape is routed to the view model's CloseCommand tagged
            // CloseSource.Escape, which lets the view model refuse or finish its own unload.
            if (_closable != null)
            {
                _closable.CloseCommand.Execute(CloseSource.Escape);
                return;
            }

            Close();
        }

        //show Cancel Ok dialog
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Owner handlers are removed before closing so that later moves of the owner no longer
            // reposition this closed window. The other button handlers repeat this step.
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
            }

            // Makes ShowDialogWithInfo, ShowDialogForDeleteCdtLa and
            // ShowDialogWithCustomSingleButton return null instead of the ShowDialog result.
            _dialogCancelled = true;
            Close();
        }

        private void ReloadButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
            }

            // The window closes first; Relogin is then queued on the dispatcher, so it runs after
            // this click handler has returned.
            Close();

            _provider.Dispatcher.BeginInvoke(async () =>
            {
                _loginManager.Relogin();
            });
        }

        private void ReLoginBeDisconnectButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Cleared before the countdown stops. If the task has already left its loop, it then
            // skips the forced backend logout, because the user chose to re-login.
            _beDisconnect = false;
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
            }

            // Stops the countdown so the background task does not press Yes on a window that is
            // closing.
            InvokeStopCountdown();

            Close();

            // When no cached user info exists, the null-coalescing treats the setting as false and
            // no audit entry is written.
            if (_userInfoCacheService.Value?.ReadOnlySettings.DisconnectOnComplianceLoss ?? false)
            {
                _backendConnectivityService.AddAuditTrail(complianceLost: true);
            }

            _provider.Dispatcher.BeginInvoke(async () =>
            {
                _loginManager.Relogin();
            });
        }

        /// <summary>
        /// Same sequence as the re-login handler, except that it ends by asking the shell to exit
        /// the application. That call's task is not awaited.
        /// </summary>
        private void ExitBeDisconnectButton_OnClick(object sender, RoutedEventArgs e)
        {
            _beDisconnect = false;
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
            }

            InvokeStopCountdown();

            Close();

            if (_userInfoCacheService.Value?.ReadOnlySettings.DisconnectOnComplianceLoss ?? false)
            {
                _backendConnectivityService.AddAuditTrail(complianceLost: true);
            }

            _shellVisibilityService.ExitApplicationAsync(ExitFrom.DialogUi);
        }

        /// <summary>
        /// Stops only when a countdown was requested. CountDown is never reset, so a countdown
        /// started by an earlier Show call still counts.
        /// </summary>
        private void InvokeStopCountdown()
        {
            if (CountDown)
            {
                StopCountDown();
            }
        }

        /// <summary>
        /// Closes without setting DialogResult or the cancel flag.
        /// </summary>
        private void DismissButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
            }

            Close();
        }

        //show Yes No dialog
        private void NoButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
            }

            // For a window shown with ShowDialog, assigning DialogResult already closes it, so the
            // Close call below runs on a closing window.
            DialogResult = false;
            _clearPinnedButtonReturnVal = TripleOptionPromptResponse.Cancel;
            // Clearing Input also runs InputValidation, which leaves IsInputOkay false.
            Input = null;
            Close();
        }

        /// <summary>
        /// The countdown task also reaches this handler through the dispatcher, with null sender
        /// and args, once it runs out.
        /// </summary>
        private void YesButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
                Owner.IsVisibleChanged -= OwnerOnIsVisibleChanged;
            }

            // When this handler was queued by the countdown, the task is past its loop. This wait
            // then blocks only until its optional forced-logout step finishes.
            StopCountDown();

            // Skips DialogResult when the window has already closed, for example when a user click
            // and the countdown's queued call both reach this handler.
            if (_closed)
            {
                return;
            }
            DialogResult = true;
            _closed = true;
            _clearPinnedButtonReturnVal = TripleOptionPromptResponse.ClearOnThisPage;
            Close();
        }

        /// <summary>
        /// Mirrors YesButton_OnClick, but records ClearOnAllPages as the triple-option response.
        /// </summary>
        private void YesClearPinAllPages_OnClick(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
                Owner.IsVisibleChanged -= OwnerOnIsVisibleChanged;
            }

            StopCountDown();

            if (_closed)
            {
                return;
            }

            DialogResult = true;
            _closed = true;
            _clearPinnedButtonReturnVal = TripleOptionPromptResponse.ClearOnAllPages;
            Close();
        }

        #endregion

        #region show dialog methods

        /// <summary>
        /// This is the general entry point. The dialogType picks the layout, countDown with
        /// countDownTime starts an auto-Yes timer, and an optional token can close the dialog
        /// early, which returns null.
        /// </summary>
        public bool? ShowDialogWithInfo(string title,
                                        string message,
                                        DialogType dialogType,
                                        bool countDown = false,
                                        int countDownTime = 0,
                                        CancellationToken? cancellationToken = null)
        {
            // ManageShape reads Owner without a null check, so Owner must be set before any Show
            // method is called, whatever this guard suggests.
            if (Owner != null)
            {
                Owner.SizeChanged += OwnerOnSizeChanged;
                Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
                Owner.LocationChanged += OwnerOnLocationChanged;
                Owner.StateChanged += OwnerOnStateChanged;
            }

            _dialogCancelled = false;

            DialogType = dialogType;
            // MessageBase holds the message layouts and ViewBase holds views hosted by
            // ShowDialogView; exactly one is shown.
            MessageBase.Visibility = Visibility.Visible;
            ViewBase.Visibility = Visibility.Collapsed;
            ManageShape();
            MessageTitle = title;
            Message = message;

            // ThreeOptionWithWarning shows the warning block in place of the plain message.
            if (dialogType == DialogType.ThreeOptionWithWarning)
            {
                WarningPart.Visibility = Visibility.Visible;
                MessagePart.Visibility = Visibility.Collapsed;
            }
            else
            {
                MessagePart.Visibility = Visibility.Visible;
                WarningPart.Visibility = Visibility.Collapsed;
            }

            DeleteCdtDialogPart.Visibility = Visibility.Collapsed; // delete Cdt or delete La same dialog
            InputDialogPart.Visibility = Visibility.Collapsed;

            // ConfirmExit swaps the OK/Cancel buttons for the Yes/No/Cancel part.
            if (dialogType == DialogType.ConfirmExit)
            {
                OkCancelPart.Visibility = Visibility.Collapsed;
                YesNoCancelPart.Visibility = Visibility.Visible;
                CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
            }
            else if (dialogType is DialogType.ComplianceStatementAcknowledgement or DialogType.ComplianceStatementAttestation)
            {
                MessageMultiLinePart.Visibility = Visibility.Visible;
                MessagePart.Visibility = Visibility.Collapsed;
                OkCancelPart.Visibility = Visibility.Collapsed;
                ShutDownPart.Visibility = Visibility.Collapsed;
                YesNoCancelPart.Visibility = Visibility.Collapsed;
                InputDialogPart.Visibility = Visibility.Collapsed;
                CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
                if (dialogType is DialogType.ComplianceStatementAcknowledgement)
                {
                    ReloadDismissPart.Visibility = Visibility.Visible;
                }
                else
                {
                    DismissPart.Visibility = Visibility.Visible;
                }

                MessageMultiLineList = JsonConvert.DeserializeObject<List<MessageMultiLine>>(message);
            }
            else if (dialogType is DialogType.UserLoginFailed)
            {
                _beDisconnect = true;
                IsApplicationExiting = false;
                IsApplicationReLoggingIn = true;
                MessageMultiLinePart.Visibility = Visibility.Collapsed;
                OkCancelPart.Visibility = Visibility.Collapsed;
                ShutDownPart.Visibility = Visibility.Collapsed;
                YesNoCancelPart.Visibility = Visibility.Collapsed;
                InputDialogPart.Visibility = Visibility.Collapsed;
                CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
                MessagePart.Visibility = Visibility.Visible;
                ReLoginBeDisconnectPart.Visibility = Visibility.Visible;
            }
            else if (dialogType is DialogType.MertsFailed)
            {
                _beDisconnect = true;
                MessageMultiLinePart.Visibility = Visibility.Collapsed;
                OkCancelPart.Visibility = Visibility.Collapsed;
                ShutDownPart.Visibility = Visibility.Collapsed;
                YesNoCancelPart.Visibility = Visibility.Collapsed;
                InputDialogPart.Visibility = Visibility.Collapsed;
                CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
                MessagePart.Visibility = Visibility.Visible;
                ExitBeDisconnectPart.Visibility = Visibility.Visible;
            }
            else // OkCancel dialog
            {
                // Every remaining type uses the OK/Cancel part. Cancel is visible only for the
                // types listed on the next line. For example, ShowMessageBoxAndExit shows a single
                // button labelled EXIT.
                OkCancelPart.Visibility = Visibility.Visible;
                YesNoCancelPart.Visibility = Visibility.Collapsed;
                ShutDownPart.Visibility = Visibility.Collapsed;
                CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
                CancelButton.Visibility = dialogType is DialogType.OkCancel or DialogType.ThreeOptionWithWarning or DialogType.ConfirmNow or DialogType.NotificationContactUser or DialogType.ShutDownShell or DialogType.DeleteCdtOrLa or DialogType.RemovePinnedButton or DialogType.ActiveCallDisconnect ? Visibility.Visible : Visibility.Collapsed;

                // Types without a case keep whatever button texts the buttons already carry.
                switch (dialogType)
                {
                    case DialogType.ConfirmNow:
                        OkButton.Content = "NOW";
                        CancelButton.Content = "LATER";
                        break;
                    case DialogType.OkCancel:
                        OkButton.Content = "OK";
                        CancelButton.Content = "CANCEL";
                        break;
                    case DialogType.ShowMessageBoxAndShutdown:
                        OkButton.Content = "CANCEL";
                        break;
                    case DialogType.ShowMessageBoxAndExit:
                        OkButton.Content = "EXIT";
                        break;
                    case DialogType.NotificationContactUser:
                        OkButton.Content = "Clear";
                        CancelButton.Content = "Cancel";
                        break;
                    case DialogType.ShutDownShell:
                        OkButton.Content = "Leave";
                        CancelButton.Content = "Cancel";
                        break;
                    case DialogType.ThreeOptionWithWarning:
                        OkButton.Content = "Yes";
                        CancelButton.Content = "No";
                        break;
                    case DialogType.DeleteCdtOrLa:
                        OkButton.Content = "DELETE";
                        CancelButton.Content = "CANCEL";
                        break;
                    case DialogType.RemovePinnedButton:
                        OkButton.Content = "Remove";
                        CancelButton.Content = "Cancel";
                        break;
                    case DialogType.ActiveCallDisconnect:
                        OkButton.Content = "Yes";
                        CancelButton.Content = "No";
                        break;
                    // ShutDownPart is shown in addition to the OK/Cancel part.
                    case DialogType.ShutDownCloudDialTone:
                        ShutDownPart.Visibility = Visibility.Visible;
                        break;
                }
            }

            // Example: countDownTime 10 makes the task tick CountDownSeconds from 10 to 0 over
            // about ten seconds, then press Yes, so ShowDialog returns true.
            if (countDown)
            {
                CountDown = true;
                CountDownSeconds = countDownTime;
                StartCountDown();
            }

            using IDisposable cancellationTokenRegistration = cancellationToken?.Register(() =>
            {
                // Token callbacks run on whichever thread cancels, so Dispatcher.Invoke moves the
                // close onto the window's thread. The registration is disposed when this method
                // returns, so a later cancellation has no effect.
                Dispatcher.Invoke(() =>
                {
                    _dialogCancelled = true;
                    Close();
                });
            });

            // ReSharper disable once MustUseReturnValue
            bool? result = ShowDialog();
            // A cancel, whether from the button or the token, turns any result into null.
            return _dialogCancelled ? null : result;
        }

        //PRE-LOCATE to show CANCEL CLEAR ON THIS PAGE CLEAR ON ALL PAGES
        public TripleOptionPromptResponse ShowDialogWithInfoTripleOption(string title,
                                                                              string message,
                                                                              DialogType dialogType,
                                                                              bool countDown = false,
                                                                              int countDownTime = 0)
        {
            // Shows the Cancel / Clear-on-this-page / Clear-on-all-pages buttons. The return value
            // is _clearPinnedButtonReturnVal, set by the handler that closed the window, and
            // DialogResult is ignored.
            if (Owner != null)
            {
                Owner.SizeChanged += OwnerOnSizeChanged;
                Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
                Owner.LocationChanged += OwnerOnLocationChanged;
                Owner.StateChanged += OwnerOnStateChanged;
            }

            _dialogCancelled = false;
            DialogType = dialogType;
            ManageShape();
            MessageTitle = title;
            Message = message;
            MessageBase.Visibility = Visibility.Visible;
            ViewBase.Visibility = Visibility.Collapsed;
            InputDialogPart.Visibility = Visibility.Collapsed;
            MessagePart.Visibility = Visibility.Visible;
            WarningPart.Visibility = Visibility.Collapsed;
            DeleteCdtDialogPart.Visibility = Visibility.Collapsed;
            OkCancelPart.Visibility = Visibility.Collapsed;
            YesNoCancelPart.Visibility = Visibility.Collapsed;
            CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Visible;

            // ReSharper disable once MustUseReturnValue
            ShowDialog();

            // Returns the value stored by NoButton_OnClick, YesButton_OnClick or
            // YesClearPinAllPages_OnClick during this ShowDialog.
            return _clearPinnedButtonReturnVal;
        }

        public string ShowDialogWithInput(string title, 
                                          string message, 
                                          int maxInputLength, 
                                          string errorMessageWhenInvalid, 
                                          IList<string> invalidValues, 
                                          string prePopulatedInput,
                                          string submitButtonText)
        {
            // Suppresses InputValidation while the prepopulated text is assigned, so IsInputOkay
            // stays false even for valid prefilled input until the user edits it.
            _isSetup = true;
            if (Owner != null)
            {
                Owner.SizeChanged += OwnerOnSizeChanged;
                Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
                Owner.LocationChanged += OwnerOnLocationChanged;
                Owner.StateChanged += OwnerOnStateChanged;
            }

            _dialogCancelled = false;
            DialogType = DialogType.Input;
            _errorMessageWhenInvalid = errorMessageWhenInvalid;
            _invalidValues = invalidValues;
            IsInputOkay = false;
            ManageShape();
            MessageBase.Visibility = Visibility.Visible;
            ViewBase.Visibility = Visibility.Collapsed;
            ErrorMessage = string.Empty;

            DeleteCdtDialogPart.Visibility = Visibility.Collapsed;
            WarningPart.Visibility = Visibility.Collapsed;
            MessagePart.Visibility = Visibility.Collapsed;
            InputDialogPart.Visibility = Visibility.Visible;
            MessageTitle = title;
            Message = message;
            MaxInputLength = maxInputLength;
            Input = prePopulatedInput;
            SubmitButtonText = submitButtonText;

            OkCancelPart.Visibility = Visibility.Collapsed;
            CancelButton.Visibility = Visibility.Collapsed;
            YesNoCancelPart.Visibility = Visibility.Collapsed;
            ShutDownPart.Visibility = Visibility.Collapsed;
            CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;

            _isSetup = false;

            // The typed text comes back only when the dialog result is true; false, null or a
            // closed window gives null.
            return ShowDialog() == true ? Input : null;
        }

        /// <summary>
        /// Lower-cases the input, flags it when it appears in _invalidValues, and enables submit
        /// only for non-empty input with no error. Example: an empty input shows no error but
        /// leaves IsInputOkay false.
        /// </summary>
        private void InputValidation()
        {
            if (_isSetup)
            {
                return;
            }

            // Null and empty input both become an empty string, so the checks below never see
            // null.
            string inputLowerCase = string.IsNullOrEmpty(Input) ? string.Empty : Input.ToLowerInvariant();

            if (_invalidValues != null && _invalidValues.Contains(inputLowerCase))
            {
                ErrorMessage = _errorMessageWhenInvalid;
            }
            else
            {
                ErrorMessage = string.Empty;
            }

            IsInputOkay = !string.IsNullOrEmpty(inputLowerCase) && string.IsNullOrEmpty(ErrorMessage);
        }

        //use by delegation
        public bool? ShowDialogView(FrameworkElement view, IMessageDialogViewModel dataContext)
        {
            // Hosts a caller-supplied view in ViewBase with the given view model. The view model
            // decides when closing may happen through CanUnload and its OnClosed event.
            if (Owner != null)
            {
                Owner.SizeChanged += OwnerOnSizeChanged;
                Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
                Owner.LocationChanged += OwnerOnLocationChanged;
                Owner.StateChanged += OwnerOnStateChanged;
            }

            _dialogCancelled = false;
            DialogType = DialogType.View;
            ManageShape();
            _closable = dataContext;

            MessageBase.Visibility = Visibility.Collapsed;
            ViewBase.Visibility = Visibility.Visible;

            // A WPF element can have only one logical parent, so the view is first detached from
            // any Decorator still holding it.
            if (view.Parent is Decorator decorator)
            {
                decorator.Child = null;
            }

            ViewBase.Child = view;
            view.DataContext = dataContext;

            // Declared as null first so the lambda can refer to itself and unsubscribe after
            // running.
            Action<object> messageDialogClosed = null;

            messageDialogClosed = cs =>
            {
               // When the view model refuses to unload, the close request is ignored and the
               // dialog stays open.
               if (!dataContext.CanUnload()) return;

               _closable = null;

                dataContext.OnUnload(cs);
                Close();
       
                // Releasing the child lets the same view be hosted again by a later call.
                ViewBase.Child = null;
                dataContext.OnClosed -= messageDialogClosed;
            };

            dataContext.OnClosed += messageDialogClosed;

            // OnLoad runs before ShowDialog blocks, so the view model is initialised while the
            // window is still hidden.
            dataContext.OnLoad();

            return ShowDialog();
        }

        //dedicated for Delete La or Cdt dialog box
        //try to use OkCancelDialog as much as possible
        public bool? ShowDialogForDeleteCdtLa(string title, string messageBeforeBold, string messageBold, string messageAfterBold)
        {
            // Shows the three-part message with a bold middle, plus Continue and Cancel buttons.
            // Cancel yields null through _dialogCancelled.
            if (Owner != null)
            {
                Owner.SizeChanged += OwnerOnSizeChanged;
                Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
                Owner.LocationChanged += OwnerOnLocationChanged;
                Owner.StateChanged += OwnerOnStateChanged;
            }

            _dialogCancelled = false;
            DialogType = DialogType.DeleteCdtOrLaFromCdtLa;
            ManageShape();
            MessageBase.Visibility = Visibility.Visible;
            ViewBase.Visibility = Visibility.Collapsed;
            DeleteCdtDialogPart.Visibility = Visibility.Visible;
            WarningPart.Visibility = Visibility.Collapsed;
            MessagePart.Visibility = Visibility.Collapsed;
            MessageTitle = title;
            MessageBeforeBold = messageBeforeBold;
            MessageAfterBold = messageAfterBold;
            MessageBold = messageBold;
            OkCancelPart.Visibility = Visibility.Visible;
            CancelButton.Visibility = Visibility.Visible;
            InputDialogPart.Visibility = Visibility.Collapsed;
            YesNoCancelPart.Visibility = Visibility.Collapsed;
            ShutDownPart.Visibility = Visibility.Collapsed;
            CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
            OkButton.Content = "Continue";
            CancelButton.Content = "Cancel";

            // ReSharper disable once MustUseReturnValue
            bool? result = ShowDialog();
            // Same null-on-cancel mapping as ShowDialogWithInfo.
            return _dialogCancelled ? null : result;
        }

        #endregion

        #region property changed handler

        /// <summary>
        /// Each owner event below just re-runs ManageShape, so this window keeps covering the owner
        /// as it moves, resizes, changes state or visibility.
        /// </summary>
        private void OwnerOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            ManageShape();
        }

        private void OwnerOnStateChanged(object sender, EventArgs eventArgs)
        {
            ManageShape();
        }

        private void OwnerOnLocationChanged(object sender, EventArgs eventArgs)
        {
            ManageShape();
        }

        private void OwnerOnSizeChanged(object sender, SizeChangedEventArgs sizeChangedEventArgs)
        {
            ManageShape();
        }

        #endregion

        #region property changed

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region private methods

        /// <summary>
        /// Minimizes the dialog whenever the owner is not Visible, then re-fits it to the owner.
        /// </summary>
        private void ManageShape()
        {
            WindowState = Owner.Visibility == Visibility.Visible ? WindowState.Normal : WindowState.Minimized;

            SetWindowLocation();
        }

        /// <summary>
        /// For a maximized owner, the dialog takes the working area of the owner's screen. That
        /// area is in device pixels, so it is divided by the DPI scale from TransformToDevice.
        /// Example: a 2560-pixel-wide working area at 150% scaling (M11 = 1.5) gives a Width of
        /// about 1706.7. Otherwise the owner's actual size and position are copied.
        /// </summary>
        public void SetWindowLocation()
        {
            System.Windows.Forms.Screen activeScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(Owner).Handle);
            PresentationSource source = PresentationSource.FromVisual(Owner);
            bool isMaximizedState = Owner.WindowState == WindowState.Maximized;

            if (source != null)
            {
                double leftValue = source.CompositionTarget.TransformToDevice.M11;
                double topValue = source.CompositionTarget.TransformToDevice.M22;

                Width = isMaximizedState ? activeScreen.WorkingArea.Width / leftValue : Owner.ActualWidth;
                Height = isMaximizedState ? activeScreen.WorkingArea.Height / topValue : Owner.ActualHeight;

                Left = isMaximizedState ? activeScreen.WorkingArea.Left / leftValue : Owner.Left;
                Top = isMaximizedState ? activeScreen.WorkingArea.Top / topValue : Owner.Top;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;

                Left = isMaximizedState ? activeScreen.WorkingArea.Left : Owner.Left;
                Top = isMaximizedState ? activeScreen.WorkingArea.Top : Owner.Top;
            }
        }

        /// <summary>
        /// Example: starting at 3 seconds, the loop ticks 3→2, 2→1 and 1→0, each followed by a wait
        /// of up to one second, then exits. Zero or negative values skip the loop and press Yes at
        /// once.
        /// </summary>
        private void StartCountDown()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _task = Task.Factory.StartNew(
                (a) =>
                {
                    // The token source arrives as the task's state object, so the loop checks the
                    // instance created for this countdown.
                    var cancellationTokenSource = (CancellationTokenSource)a;

                    while (CountDownSeconds > 0)
                    {
                        if (cancellationTokenSource.IsCancellationRequested)
                        {
                            return;
                        }
                        CountDownSeconds--;
                        // Returns early when StopCountDown sets the handle, so stopping does not
                        // wait out a full second.
                        _waitHandle.WaitOne(1000);
                    }

                    // A stop that arrives during the last wait still prevents the automatic Yes.
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    // BeginInvoke only queues the call, so the task does not wait on the UI
                    // thread, which may itself be blocked in StopCountDown waiting for this task.
                    Dispatcher.BeginInvoke(() =>
                    {
                        YesButton_OnClick(null, null);
                    });

                    // Skipped when a BeDisconnect button handler has already cleared the flag.
                    if (_beDisconnect)
                    {
                        _beDisconnect = false;
                        _backendConnectivityService.BackendDisconnectForceLogOut();
                    }
                }, _cancellationTokenSource);
        }

        /// <summary>
        /// Order matters: cancel first so the loop sees it, set the handle to wake the wait, then
        /// wait for the task to finish before disposing. Null-conditionals let this run when no
        /// countdown was started.
        /// </summary>
        private void StopCountDown()
        {
            _cancellationTokenSource?.Cancel();
            _waitHandle.Set();
            _task?.Wait();
            _task?.Dispose();
            _cancellationTokenSource?.Dispose();
            _cancellationTokenSource = null;
            _task = null;
        }

        /// <summary>
        /// Shows one OK-part button with caller-supplied text and hides Cancel. Countdown and token
        /// behave as in ShowDialogWithInfo: an expiring countdown presses Yes, and a cancelled
        /// token returns null.
        /// </summary>
        public bool? ShowDialogWithCustomSingleButton(string title, 
                                                      string message,
                                                      string buttonContent,
                                                      DialogType dialogType, 
                                                      bool countDown = false, 
                                                      int countDownTime = 0, 
                                                      CancellationToken? cancellationToken = null)
        {
            if (Owner != null)
            {
                Owner.SizeChanged += OwnerOnSizeChanged;
                Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
                Owner.LocationChanged += OwnerOnLocationChanged;
                Owner.StateChanged += OwnerOnStateChanged;
            }

            _dialogCancelled = false;

            DialogType = dialogType;
            ManageShape();
            MessageTitle = title;
            Message = message;
            MessagePart.Visibility = Visibility.Visible;
            WarningPart.Visibility = Visibility.Collapsed;
            DeleteCdtDialogPart.Visibility = Visibility.Collapsed;
            InputDialogPart.Visibility = Visibility.Collapsed;
            OkCancelPart.Visibility = Visibility.Visible;
            YesNoCancelPart.Visibility = Visibility.Collapsed;
            ShutDownPart.Visibility = Visibility.Collapsed;
            CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
            CancelButton.Visibility = Visibility.Collapsed;
            OkButton.Content = buttonContent;

            if (countDown)
            {
                CountDown = true;
                CountDownSeconds = countDownTime;
                StartCountDown();
            }

            using IDisposable cancellationTokenRegistration = cancellationToken?.Register(() =>
            {
                Dispatcher.Invoke(() =>
                {
                    _dialogCancelled = true;
                    Close();
                });
            });

            // ReSharper disable once MustUseReturnValue
            bool? result = ShowDialog();
            // Cancel, here only possible through the token, turns the result into null.
            return _dialogCancelled ? null : result;
        }

        #endregion
    }
}
