namespace DrameNix
{
    #region Namespaces

    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.ExceptionServices;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using DrameNix.Common.Components.Core;

    using Hardcodet.Wpf.TaskbarNotification;

    using NLog;

    using Storyboard = System.Windows.Media.Animation.Storyboard;

    #endregion



    /// <summary>A pbx incoming call control.</summary>
    [ExcludeFromCodeCoverage]
    public partial class PbxIncomingCallControl
    {
        #region Static Fields

        /// <summary>The logger.</summary>
        private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>Identifies the header text dependency property.</summary>
        public static readonly DependencyProperty HeaderTextProperty = DependencyProperty.Register(
            "HeaderText",
            typeof(string),
            typeof(PbxIncomingCallControl),
            new FrameworkPropertyMetadata(""));

        /// <summary>Identifies the caller text dependency property.</summary>
        public static readonly DependencyProperty CallerTextProperty = DependencyProperty.Register(
            "CallerText",
            typeof(string),
            typeof(PbxIncomingCallControl),
            new FrameworkPropertyMetadata(""));

        /// <summary>The number text property.</summary>
        public static readonly DependencyProperty NumberTextProperty = DependencyProperty.Register(
            "NumberText",
            typeof(string),
            typeof(PbxIncomingCallControl),
            new FrameworkPropertyMetadata(""));

        /// <summary>The balloon message timeof day property.</summary>
        public static readonly DependencyProperty BalloonTimeOfDayProperty =
            DependencyProperty.Register(
                "BalloonTimeOfDay",
                typeof(string),
                typeof(PbxIncomingCallControl),
                new FrameworkPropertyMetadata(""));

        #endregion

        #region Fields

        /// <summary>A value indicating whether or not the balloon is closing.</summary>
        private bool _isClosing;

        /// <summary>The start date.</summary>
        public DateTime StartDate;

        #endregion



        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="PbxIncomingCallControl" /> class.</summary>
        public PbxIncomingCallControl()
        {
            // InitializeComponent must run before the closing handler is attached and the time is
            // set, so the named elements and storyboards exist.
            this.InitializeComponent();

            // The next two events need some explanation
            // Where some events bubble up and cause the tray icon to close the
            // balloon we handle these events, because we don't want the tray icon
            // to also close the balloon when the 'X' button is clicked.
            // Also see OnBalloonClosing.
            TaskbarIcon.AddBalloonClosingHandler(this, this.OnBalloonClosing);
            // StartDate and the displayed time come from the same instant, so the text shown
            // always matches StartDate.
            this.StartDate = DateTime.Now;
            // The 12-hour format without a leading zero renders 09:30 as "9:30 AM".
            this.BalloonTimeOfDay = this.StartDate.ToString("h:mm tt");
        }

        #endregion



        #region Public Events

        /// <summary>The balloon closing.</summary>
        public event EventHandler<PbxBalloonCloseAction> BalloonClosing;


        /// <summary>The balloon closed.</summary>
        public event EventHandler BalloonClosed;

        #endregion

        #region Public Properties

        /// <summary>Gets or sets the text of the balloon.</summary>
        public string HeaderText
        {
            get
            {
                return (string)this.GetValue(HeaderTextProperty);
            }

            set
            {
                this.SetValue(HeaderTextProperty, value);
            }
        }

        /// <summary>Gets or sets the identifier of the call.</summary>
        public string CallId { get; set; }

        /// <summary>Gets or sets the caller text.</summary>
        public string CallerText
        {
            get
            {
                return (string)this.GetValue(CallerTextProperty);
            }

            set
            {
                this.SetValue(CallerTextProperty, value);
            }
        }

        /// <summary>Gets or sets the number text.</summary>
        public string NumberText
        {
            get
            {
                return (string)this.GetValue(NumberTextProperty);
            }

            set
            {
                this.SetValue(NumberTextProperty, value);
            }
        }

        /// <summary>Gets or sets the balloon time of day.</summary>
        public string BalloonTimeOfDay
        {
            get
            {
                return (string)this.GetValue(BalloonTimeOfDayProperty);
            }

            set
            {
                this.SetValue(BalloonTimeOfDayProperty, value);
            }
        }

        #endregion

        #region Properties

        // Allows animation to know when balloon should be deleted
        /// <summary>Handles the balloon closing event.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void OnBalloonClosing(object sender, RoutedEventArgs e)
        {
            // Handling the event keeps TaskbarIcon from closing the popup immediately; the FadeOut
            // storyboard finishes and OnFadeOutCompleted closes the popup.
            e.Handled = true; // suppresses TaskbarIcon from processing event
            // Never reset, so after closing begins, mouse entries no longer restart the close
            // timer.
            this._isClosing = true;
        }

        // Click handler for the close button

        /// <summary>Closes the button click.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            // The null-conditional lets the action still be reported and logged when no parent
            // tray icon is found.
            TaskbarIcon.GetParentTaskbarIcon(this)?.CloseBalloon();
            // BalloonClosing carries which action the user took; it fires before BalloonClosed,
            // which waits for the fade-out to complete.
            this.BalloonClosing?.Invoke(this, PbxBalloonCloseAction.Close);
            // Each button writes its own KPI entry so usage statistics can tell close, accept and
            // silence apart.
            Logger.LogKpi("Call toast closed");
        }

        // Click handler for the accept button
        /// <summary>Accepts the button click.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void AcceptButtonClick(object sender, RoutedEventArgs e)
        {
            // The balloon is closed before listeners are told to accept, so the popup starts
            // fading while the call is handled.
            TaskbarIcon.GetParentTaskbarIcon(this)?.CloseBalloon();
            // Accept is reported separately from Click so listeners can answer the call only on
            // this button.
            this.BalloonClosing?.Invoke(this, PbxBalloonCloseAction.Accept);
            Logger.LogKpi("Call answered from toast");
        }

        // Click handler for the silence button
        /// <summary>Silences the button click.</summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void SilenceButtonClick(object sender, RoutedEventArgs e)
        {
            // Silence also closes the balloon, so a silenced call leaves no pop-up on screen.
            TaskbarIcon.GetParentTaskbarIcon(this)?.CloseBalloon();
            this.BalloonClosing?.Invoke(this, PbxBalloonCloseAction.Silence);
            Logger.LogKpi("Call silenced from toast");
        }

        /// <summary>Handles the <see cref="E:MouseEnter" /> event of the grid control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Skip timer resets once closing has begun, so the fade-out is not interrupted by
            // keeping the balloon alive.
            if (this._isClosing)
            {
                return;
            }

            // As in the button handlers, with no parent TaskbarIcon there is no timer to reset.
            TaskbarIcon.GetParentTaskbarIcon(this)?.ResetBalloonCloseTimer();
        }

        /// <summary>Handles the <see cref="E:Completed" /> event of the fadeOutStoryboard control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            ((Popup)this.Parent).IsOpen = false;
            // Fires after the popup is closed, once per completed fade-out.
            this.BalloonClosed?.Invoke(this, e);
        }

        /// <summary>Handles the <see cref="E:MouseDown" /> event of the CallBalloon control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        [HandleProcessCorruptedStateExceptions]
        private void CallBalloon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click anywhere on the grid closes the balloon and reports Click; button clicks
            // report their own action through their own handlers.
            TaskbarIcon.GetParentTaskbarIcon(this)?.CloseBalloon();
            this.BalloonClosing?.Invoke(this, PbxBalloonCloseAction.Click);
        }
        #endregion

        /// <summary>A balloon close action.</summary>
        public enum PbxBalloonCloseAction
        {
            /// <summary>The click.</summary>
            Click, 

            /// <summary>The accept.</summary>
            Accept, 

            /// <summary>The silence.</summary>
            Silence, 

            /// <summary>The close action.</summary>
            Close
        }
    }
}
