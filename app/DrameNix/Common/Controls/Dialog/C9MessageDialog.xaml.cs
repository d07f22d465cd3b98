/*
 * Shows a modal window laid over its owner that presents one of several prompts: a message with a
 * button set chosen by DialogType, a three-way clear prompt, a validated text input, a hosted view
 * with its own view model, or a delete confirmation with a bolded middle part. Each Show method
 * hooks the owner's size, location, state and visibility events so ManageShape keeps the window
 * matching the owner. It then sets which XAML parts are visible, blocks in ShowDialog, and turns
 * the outcome into its return value. Button handlers unhook the owner events, record the result in
 * DialogResult or in fields, and close the window. An optional countdown runs on a background task
 * and, unless stopped first, presses the yes button on the UI thread. The window is its own
 * DataContext, so its properties raise PropertyChanged for the XAML bindings.
 */
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.RemoteControl.Dialog;
using DrameNix.Common.Events;
using Newtonsoft.Json;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DrameNix.Common.Controls.Dialog
{
    [ExcludeFromCodeCoverage]
    public partial class C9MessageDialog : INotifyPropertyChanged
    {
        /// <summary>
        /// Resolved from the container in the constructor; only the reload button uses it, calling
        /// Relogin after the window has closed.
        /// </summary>
        private readonly ILoginHelper _loginManager;
        private string _message;
        /// <summary>
        /// The countdown loop waits on this for up to 1000 ms per tick; StopCountDown sets it so a
        /// waiting tick ends at once instead of running out its full second.
        /// </summary>
        private AutoResetEvent _waitHandle = new AutoResetEvent(false);
        private string _messageTitle;
        /// <summary>
        /// Token source and task of the running countdown; both are null when no countdown runs,
        /// and StopCountDown disposes and clears them.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        private Task _task;
        private int _countDownSeconds;
        private bool _countDown;
        /// <summary>
        /// Set by the yes-style handlers and when the window closes, so a countdown expiry and a
        /// button click or another close cannot both set DialogResult and close the window.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// Reset to false by each Show method; set by the cancel button and by the external
        /// cancellation token, and the Show methods that check it return null instead of the dialog
        /// result.
        /// </summary>
        private bool _dialogCancelled;
        /// <summary>
        /// Written by the No, Yes and clear-on-all-pages handlers and returned by
        /// ShowDialogWithInfoTripleOption; it is never reset, so if none of those handlers runs it
        /// keeps its last assigned value, or the enum's default if none was ever assigned.
        /// </summary>
        private TripleOptionPromptResponse _clearPinnedButtonReturnVal;
        private string _messageBold;
        private string _messageAfterBold;
        private string _messageBeforeBold;
        private string _input;
        private int _maxInputLength;
        private string _errorMessage;
        /// <summary>
        /// Error text and forbidden values for the input prompt; InputValidation compares the
        /// lowercased input against this list.
        /// </summary>
        private string _errorMessageWhenInvalid;
        private IList<string> _invalidValues;
        private bool _isInputOkay;
        private List<MessageMultiLine> _messageMultiLineList = new List<MessageMultiLine>();
        /// <summary>
        /// True only while ShowDialogWithInput assigns its fields, so that setting the pre-filled
        /// Input does not run InputValidation during setup.
        /// </summary>
        private bool _isSetup;
        /// <summary>
        /// Set only by ShowDialogView; while it is non-null, Escape is routed to the view model's
        /// CloseCommand instead of closing the window directly.
        /// </summary>
        private IClosable _closable;

        /// <summary>
        /// The login helper is resolved before InitializeComponent; DataContext is set to this so
        /// the XAML binds straight to the properties below.
        /// </summary>
        public C9MessageDialog(IContainerProvider container)
        {
            _loginManager = container.Resolve<ILoginHelper>();
            InitializeComponent();
            DataContext = this;
            PreviewKeyDown += C9MessageDialogPreviewKeyDown;
            // Stops any countdown and marks the window closed, so a yes click already queued by
            // the countdown finds _closed true and does nothing.
            Closed += (sender, args) =>
            {
                StopCountDown();
                _closed = true;
            };
        }

        private void C9MessageDialogPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape cancels the prompt. A hosted view decides how to close through its own
            // command, passing KeyboardShortcut as the source.
            if (e.Key == Key.Escape)
            {
                if (_closable != null)
                {
                    _closable.CloseCommand.Execute(CloseSource.KeyboardShortcut);
                }
                else
                {
                    // For the input prompt, Input is cleared so ShowDialogWithInput returns null.
                    // That setter also reruns validation, which turns IsInputOkay false.
                    if (DialogType == DialogType.InputSubmit)
                    {
                        Input = null;
                    }

                    Close();
                }
            }
        }

        /// <summary>
        /// Set by each Show method before ManageShape and the part layout; read by the Escape
        /// handler.
        /// </summary>
        public DialogType DialogType { get; private set; }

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
        /// Raises no PropertyChanged, so it has to be assigned before ShowDialog; a later change
        /// would not reach a binding.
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
        /// Compared by reference, so assigning the same list instance again raises nothing even if
        /// its items changed.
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
                // Validation runs after the change notification, on every user edit, so
                // ErrorMessage and IsInputOkay follow the text as it is typed.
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
        /// CountDown and CountDownSeconds always notify, with no equality check. CountDownSeconds
        /// is decremented on the countdown's background task, so its PropertyChanged is raised from
        /// that thread.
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

        public int CountDownSeconds
        {
            get => _countDownSeconds;

            set
            {
                _countDownSeconds = value;
                RaisePropertyChanged();
            }
        }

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
        /// CallerMemberName fills in the calling property's name, so the setters call this with no
        /// arguments.
        /// </summary>
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }


        /// <summary>
        /// Unhooks three owner events and closes with DialogResult unset, so ShowDialog returns
        /// false. The flag then makes the methods that check it return null.
        /// </summary>
        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
            }

            _dialogCancelled = true;
            Close();
        }

        /// <summary>
        /// Closes first and then asks the login helper to log in again; the dialog result is false
        /// and the cancelled flag stays unset.
        /// </summary>
        private void ReloadButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
            }

            Close();
            _loginManager.Relogin();
        }

        /// <summary>
        /// Closes without setting DialogResult or the cancelled flag, so ShowDialog returns false.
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

        /// <summary>
        /// Records Cancel for the three-way prompt and clears Input so the input prompt returns
        /// null; DialogResult false becomes ShowDialog's return value.
        /// </summary>
        private void NoButton_OnClick(object sender, RoutedEventArgs e)
        {
            if (Owner != null)
            {
                Owner.SizeChanged -= OwnerOnSizeChanged;
                Owner.LocationChanged -= OwnerOnLocationChanged;
                Owner.StateChanged -= OwnerOnStateChanged;
            }

            DialogResult = false;
            _clearPinnedButtonReturnVal = TripleOptionPromptResponse.Cancel;
            Input = null;
            Close();
        }

        /// <summary>
        /// Also called by the countdown through the dispatcher with null arguments. StopCountDown
        /// comes first, and the _closed check means only the first of a click, an expiry or a close
        /// sets the result.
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

            StopCountDown();
            if (!_closed)
            {
                DialogResult = true;
                _closed = true;
                _clearPinnedButtonReturnVal = TripleOptionPromptResponse.ClearOnThisPage;
                Close();
            }
        }

        /// <summary>
        /// Works like the yes handler but records ClearOnAllPages for
        /// ShowDialogWithInfoTripleOption.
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
            if (!_closed)
            {
                DialogResult = true;
                _closed = true;
                _clearPinnedButtonReturnVal = TripleOptionPromptResponse.ClearOnAllPages;
                Close();
            }
        }

        /// <summary>
        /// Shows a message prompt and returns true, false, or null when closed by the cancel button
        /// or by the cancellation token. With countDown, the yes handler fires on its own once
        /// countDownTime seconds have passed.
        /// </summary>
        public bool? ShowDialogWithInfo(string title, string message, DialogType dialogType, bool countDown = false, int countDownTime = 0, CancellationToken? cancellationToken = null)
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
            // MessageBase and ViewBase swap between the built-in message layouts and a hosted
            // view; every Show method sets both, because the same window may have shown either
            // before.
            MessageBase.Visibility = Visibility.Visible;
            ViewBase.Visibility = Visibility.Collapsed;
            // Sizes and positions the window over the owner before anything is shown.
            ManageShape();
            MessageTitle = title;
            Message = message;
            if (dialogType == DialogType.Warning)
            {
                WarningPart.Visibility = Visibility.Visible;
                MessagePart.Visibility = Visibility.Collapsed;
            }
            else
            {
                MessagePart.Visibility = Visibility.Visible;
                WarningPart.Visibility = Visibility.Collapsed;
            }

            DeleteCdtDialogPart.Visibility = Visibility.Collapsed;
            InputDialogPart.Visibility = Visibility.Collapsed;
            if (dialogType == DialogType.YesNoCancel)
            {
                OkCancelPart.Visibility = Visibility.Collapsed;
                YesNoCancelPart.Visibility = Visibility.Visible;
                CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
            }
            else if (dialogType == DialogType.ReloadDismiss || dialogType == DialogType.Dismiss)
            {
                // These types show the multi-line part, with either reload plus dismiss or dismiss
                // alone.
                MessageMultiLinePart.Visibility = Visibility.Visible;
                MessagePart.Visibility = Visibility.Collapsed;
                OkCancelPart.Visibility = Visibility.Collapsed;
                ShutDownPart.Visibility = Visibility.Collapsed;
                YesNoCancelPart.Visibility = Visibility.Collapsed;
                InputDialogPart.Visibility = Visibility.Collapsed;
                CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
                if (dialogType == DialogType.ReloadDismiss)
                {
                    ReloadDismissPart.Visibility = Visibility.Visible;
                }
                else
                {
                    DismissPart.Visibility = Visibility.Visible;
                }

                // For these two types the message string is parsed as a JSON array of
                // MessageMultiLine, so callers pass serialized JSON here; Message still holds the
                // raw string.
                MessageMultiLineList = JsonConvert.DeserializeObject<List<MessageMultiLine>>(message);
            }
            else
            {
                OkCancelPart.Visibility = Visibility.Visible;
                YesNoCancelPart.Visibility = Visibility.Collapsed;
                ShutDownPart.Visibility = Visibility.Collapsed;
                CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Collapsed;
                // Only the listed types get a second button; the rest, such as Cancel, Exit and
                // Shutdown, show OkButton alone.
                CancelButton.Visibility = dialogType == DialogType.NowLater
                                              || dialogType == DialogType.OkCancel
                                              || dialogType == DialogType.Warning
                                              || dialogType == DialogType.NowLater
                                              || dialogType == DialogType.CancelClear
                                              || dialogType == DialogType.CancelLeave
                                              || dialogType == DialogType.CancelDelete
                                              || dialogType == DialogType.CancelRemove
                                              || dialogType == DialogType.YesNo
                                              ? Visibility.Visible
                                              : Visibility.Collapsed;
                // Sets the button captions. A type not listed here keeps whatever captions the
                // buttons already had, and Shutdown also reveals ShutDownPart.
                switch (dialogType)
                {
                    case DialogType.NowLater:
                        OkButton.Content = "NOW";
                        CancelButton.Content = "LATER";
                        break;
                    case DialogType.OkCancel:
                        OkButton.Content = "OK";
                        CancelButton.Content = "CANCEL";
                        break;
                    case DialogType.Cancel:
                        OkButton.Content = "CANCEL";
                        break;
                    case DialogType.Exit:
                        OkButton.Content = "EXIT";
                        break;
                    case DialogType.CancelClear:
                        OkButton.Content = "Clear";
                        CancelButton.Content = "Cancel";
                        break;
                    case DialogType.CancelLeave:
                        OkButton.Content = "Leave";
                        CancelButton.Content = "Cancel";
                        break;

                    case DialogType.Warning:
                        OkButton.Content = "Yes";
                        CancelButton.Content = "No";
                        break;
                    case DialogType.CancelDelete:
                        OkButton.Content = "DELETE";
                        CancelButton.Content = "CANCEL";
                        break;

                    case DialogType.CancelRemove:
                        OkButton.Content = "Remove";
                        CancelButton.Content = "Cancel";
                        break;
                    case DialogType.YesNo:
                        OkButton.Content = "Yes";
                        CancelButton.Content = "No";
                        break;

                    case DialogType.Shutdown:
                        ShutDownPart.Visibility = Visibility.Visible;
                        break;

                }
            }
            // The countdown starts before ShowDialog. For example, with countDownTime 5 the value
            // drops 5→4 at once and reaches 0 after five loops of about a second each, and the yes
            // handler then runs.
            if (countDown)
            {
                CountDown = true;
                CountDownSeconds = countDownTime;
                StartCountDown();
            }
            // The token callback marshals onto the UI thread to set the cancelled flag and close.
            // Disposing the registration after ShowDialog returns keeps a later cancellation from
            // touching this window, and a null token leaves nothing to dispose.
            using (cancellationToken?.Register(
                       () => Dispatcher.Invoke(new Action(() =>
                       {
                           _dialogCancelled = true;
                           Close();
                       }))))
            {
                var ret = ShowDialog();
                return _dialogCancelled ? null : ret;
            }
        }
        /// <summary>
        /// Shows only the three-way part; the result comes from whichever handler set
        /// _clearPinnedButtonReturnVal, and ShowDialog's own result is ignored.
        /// </summary>
        public TripleOptionPromptResponse ShowDialogWithInfoTripleOption(string title, string message, DialogType dialogType, bool countDown = false, int countDownTime = 0)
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
            MessageBase.Visibility = Visibility.Visible;
            ViewBase.Visibility = Visibility.Collapsed;
            InputDialogPart.Visibility = Visibility.Collapsed;
            MessagePart.Visibility = Visibility.Visible;
            WarningPart.Visibility = Visibility.Collapsed;
            DeleteCdtDialogPart.Visibility = Visibility.Collapsed;
            OkCancelPart.Visibility = Visibility.Collapsed;
            YesNoCancelPart.Visibility = Visibility.Collapsed;
            CancelClearOnThisPageClearOnAllPagesPart.Visibility = Visibility.Visible;
            ShowDialog();
            return _clearPinnedButtonReturnVal;
        }

        /// <summary>
        /// Returns the entered text, or null when Escape or No cleared Input or when the cancelled
        /// flag was set; the submit button's enabled state is expected to follow IsInputOkay.
        /// </summary>
        public string ShowDialogWithInput(string title, string message, int maxInputLength
            , string errorMessageWhenInvalid, IList<string> invalidValues, string prePopulatedInput, string submitButtonText)
        {
            _isSetup = true;
            if (Owner != null)
            {
                Owner.SizeChanged += OwnerOnSizeChanged;
                Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
                Owner.LocationChanged += OwnerOnLocationChanged;
                Owner.StateChanged += OwnerOnStateChanged;
            }
            _dialogCancelled = false;
            DialogType = DialogType.InputSubmit;
            _errorMessageWhenInvalid = errorMessageWhenInvalid;
            _invalidValues = invalidValues;
            // Starts false, and since setup skips validation, a pre-filled value does not enable
            // submit until the user edits it.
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
            // Cleared before ShowDialog so that every edit the user makes is validated.
            _isSetup = false;
            ShowDialog();
            return _dialogCancelled ? null : Input;
        }

        /// <summary>
        /// The lowercased text is looked up in the invalid list. For example, with invalidValues
        /// {"default"}, typing "Default" gives "default", which matches, so ErrorMessage is set and
        /// IsInputOkay is false. Empty text gives no error but still leaves IsInputOkay false.
        /// </summary>
        private void InputValidation()
        {
            if (_isSetup)
            {
                return;
            }

            var inputLower = string.IsNullOrEmpty(Input) ? string.Empty : Input.ToLowerInvariant();
            // The lookup uses the lowercased text, so with an ordinal list, entries only match if
            // they are stored in lowercase.
            if (_invalidValues != null && _invalidValues.Contains(inputLower))
            {
                ErrorMessage = _errorMessageWhenInvalid;
            }
            else
            {
                ErrorMessage = string.Empty;
            }
            IsInputOkay = !string.IsNullOrEmpty(inputLower) && string.IsNullOrEmpty(ErrorMessage);
        }

        /// <summary>
        /// Hosts a caller's view bound to its view model and returns ShowDialog's result directly;
        /// the cancelled flag is not consulted here.
        /// </summary>
        public bool? ShowDialogView(FrameworkElement view, IMessageDialogViewModel dataContext)
        {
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
            ViewBase.Child = view;
            view.DataContext = dataContext;
            // ReSharper disable once IdentifierTypo
            void messageDialogClosed(object cs)
            {
                _closable = null;
                dataContext.OnUnload(cs);
                Close();
                ViewBase.Child = null;
                dataContext.OnClosed -= messageDialogClosed;
            }

            dataContext.OnClosed += messageDialogClosed;
            // OnLoad is called before the window blocks in ShowDialog, after the view and close
            // handler are wired.
            dataContext.OnLoad();
            return ShowDialog();
        }

        /// <summary>
        /// Delete confirmation whose message is split into before, bold and after parts; it offers
        /// Continue or Cancel and returns null when the cancel button is used.
        /// </summary>
        public bool? ShowDialogForDeleteCdtLa(string title, string messageBeforeBold, string messageBold, string messageAfterBold)
        {
            if (Owner != null)
            {
                Owner.SizeChanged += OwnerOnSizeChanged;
                Owner.IsVisibleChanged += OwnerOnIsVisibleChanged;
                Owner.LocationChanged += OwnerOnLocationChanged;
                Owner.StateChanged += OwnerOnStateChanged;
            }

            _dialogCancelled = false;
            DialogType = DialogType.DeleteCdt;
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
            var ret = ShowDialog();
            return _dialogCancelled ? null : ret;
        }

        /// <summary>
        /// Each owner event handler simply reapplies ManageShape, so the overlay follows the owner
        /// as it is resized, moved, maximized or hidden.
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

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Minimizes the window while the owner is not visible and restores it otherwise, then
        /// re-covers the owner's area.
        /// </summary>
        private void ManageShape()
        {
            WindowState = Owner.Visibility == Visibility.Visible ? WindowState.Normal : WindowState.Minimized;
            SetWindowLocation();
        }

        /// <summary>
        /// If the owner is maximized, the screen's working area, which is in device pixels, is
        /// divided by the DPI scale to get WPF units. For example, a 2560-pixel width at a scale of
        /// 1.5 gives 1706.67. Otherwise the owner's own size and position are copied.
        /// </summary>
        public void SetWindowLocation()
        {
            var screen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(Owner).Handle);
            var source = PresentationSource.FromVisual(Owner);
            var isMaximized = Owner.WindowState == WindowState.Maximized;
            if (source != null)
            {
                double dpiScalingFactorWidth = source.CompositionTarget.TransformToDevice.M11;
                double dpiScalingFactorHeight = source.CompositionTarget.TransformToDevice.M22;
                Width = isMaximized ? screen.WorkingArea.Width / dpiScalingFactorWidth : Owner.ActualWidth;
                Height = isMaximized ? screen.WorkingArea.Height / dpiScalingFactorHeight : Owner.ActualHeight;
                Left = isMaximized ? screen.WorkingArea.Left / dpiScalingFactorWidth : Owner.Left;
                Top = isMaximized ? screen.WorkingArea.Top / dpiScalingFactorHeight : Owner.Top;
            }
            else
            {
                Height = Owner.ActualHeight;
                Width = Owner.ActualWidth;
                Left = isMaximized ? screen.WorkingArea.Left : Owner.Left;
                Top = isMaximized ? screen.WorkingArea.Top : Owner.Top;
            }
        }

        /// <summary>
        /// The token source is passed as the task's state object, and the loop checks it before
        /// each one-second tick.
        /// </summary>
        private void StartCountDown()
        {
            _cancellationTokenSource = new CancellationTokenSource();
            _task = Task.Factory.StartNew(cancellationToken =>
            {
                var cancellationTokenSource = (CancellationTokenSource)cancellationToken;
                while (CountDownSeconds > 0)
                {
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }
                    // Decremented before waiting, so the displayed value drops as soon as the
                    // countdown starts.
                    CountDownSeconds--;
                    _waitHandle.WaitOne(1000);
                }
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }
                // BeginInvoke lets the task end without waiting for the UI thread. The yes handler
                // calls StopCountDown, which waits on this task, so a blocking Invoke here would
                // leave each side waiting on the other.
                Dispatcher.BeginInvoke(new Action(() => YesButton_OnClick(null, null)));
            }, _cancellationTokenSource);
        }

        /// <summary>
        /// Order matters: cancel, wake the sleeping tick, wait for the task to end, then dispose
        /// and clear. The null-conditional calls make it a no-op when no countdown is running.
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
        /// Shows a message with a single caller-captioned button. It uses the same countdown and
        /// external-token handling as ShowDialogWithInfo, returning null when cancelled.
        /// </summary>
        public bool? ShowDialogWithCustomSingleButton(string title, string message, string buttonContent, DialogType dialogType
            , bool countDown = false, int countDownTime = 0, CancellationToken? cancellationToken = null)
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
            using (cancellationToken?.Register(
                       () => Dispatcher.Invoke(new Action(() =>
                       {
                           _dialogCancelled = true;
                           Close();
                       }))))
            {
                var ret = ShowDialog();
                return _dialogCancelled ? null : ret;
            }
        }
    }
}
