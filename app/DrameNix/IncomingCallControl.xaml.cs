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

    using Hardcodet.Wpf.TaskbarNotification;

    using Storyboard = System.Windows.Media.Animation.Storyboard;

    #endregion



    /// <summary>An incoming call control.</summary>
    [ExcludeFromCodeCoverage]
    public partial class IncomingCallControl
    {
        #region Fields

        /// <summary>Identifies the balloon text dependency property.</summary>
        public static readonly DependencyProperty BalloonTextProperty = DependencyProperty.Register(
            "BalloonText",
            typeof(string),
            typeof(IncomingCallControl),
            new FrameworkPropertyMetadata(""));

        /// <summary>Identifies the balloon message detail dependency property.</summary>
        public static readonly DependencyProperty BalloonMessageDetailProperty = DependencyProperty.Register(
            "BalloonMessageDetail",
            typeof(string),
            typeof(IncomingCallControl),
            new FrameworkPropertyMetadata(""));

        /// <summary>The balloon message timeof day property.</summary>
        public static readonly DependencyProperty BalloonMessageTimeofDayProperty =
            DependencyProperty.Register(
                "BalloonTimeOfDay",
                typeof(string),
                typeof(IncomingCallControl),
                new FrameworkPropertyMetadata(""));

        /// <summary>Whether or not the balloon is closing.</summary>
        private bool isClosing;

        #endregion



        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="IncomingCallControl" /> class.</summary>
        public IncomingCallControl()
        {
            // InitializeComponent must run first so the named grid and the storyboards in the XAML
            // exist before any handler or binding relies on them.
            this.InitializeComponent();

            // The next two events need some explanation
            // Where some events bubble up and cause the tray icon to close the
            // balloon we handle these events, because we don't want the tray icon
            // to also close the balloon when the 'X' button is clicked.
            // Also see OnBalloonClosing.
            TaskbarIcon.AddBalloonClosingHandler(this, this.OnBalloonClosing);

            // Stamped once at construction, so the time shown is when the balloon was created, not
            // when it was shown. The "h:mm tt" format gives a 12-hour clock without a leading
            // zero, e.g. 14:05 shows as "2:05 PM".
            this.BalloonTimeOfDay = DateTime.Now.ToString("h:mm tt");
        }

        #endregion



        #region Public Events

        /// <summary>The balloon message mouse down.</summary>
        public event EventHandler BalloonMessageMouseDown;

        /// <summary>The balloon closed.</summary>
        public event EventHandler BalloonClosed;

        #endregion

        #region Public Properties

        /// <summary>Gets or sets the text of the balloon.</summary>
        public string BalloonText
        {
            get
            {
                return (string)this.GetValue(BalloonTextProperty);
            }

            set
            {
                this.SetValue(BalloonTextProperty, value);
            }
        }

        /// <summary>Gets or sets the balloon message detail.</summary>
        public string BalloonMessageDetail
        {
            get
            {
                return (string)this.GetValue(BalloonMessageDetailProperty);
            }

            set
            {
                this.SetValue(BalloonMessageDetailProperty, value);
            }
        }

        /// <summary>Gets or sets the balloon time of day.</summary>
        public string BalloonTimeOfDay
        {
            get
            {
                return (string)this.GetValue(BalloonMessageTimeofDayProperty);
            }

            set
            {
                this.SetValue(BalloonMessageTimeofDayProperty, value);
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
            // Marking the closing event handled stops the tray icon from closing the popup at
            // once, so the FadeOut storyboard can run; OnFadeOutCompleted then closes the popup
            // itself.
            e.Handled = true; // suppresses TaskbarIcon from processing event
            // Once set this is never cleared, so the close timer is not reset by hovering while
            // the fade-out plays.
            this.isClosing = true;
        }

        /// <summary>Handles the <see cref="E:MouseDown" /> event of the imgClose control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Throws if the control is not hosted under a TaskbarIcon, since the parent lookup is
            // not null-checked here.
            TaskbarIcon.GetParentTaskbarIcon(this).CloseBalloon();
        }

        /// <summary>Handles the <see cref="E:MouseEnter" /> event of the grid control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
        private void grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Resetting the close timer after closing has begun would keep the popup alive behind
            // a finished fade, so hovering is ignored from then on.
            if (this.isClosing)
            {
                return;
            }

            // Each mouse entry restarts the tray icon's auto-close countdown, keeping the balloon
            // up while the user is reading it.
            TaskbarIcon.GetParentTaskbarIcon(this).ResetBalloonCloseTimer();
        }

        /// <summary>Handles the <see cref="E:Completed" /> event of the fadeOutStoryboard control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void OnFadeOutCompleted(object sender, EventArgs e)
        {
            ((Popup)this.Parent).IsOpen = false;
            // Raised only after the popup has been closed, so listeners see the balloon fully
            // gone.
            this.BalloonClosed?.Invoke(this, e);
        }

        /// <summary>Handles the <see cref="E:MouseDown" /> event of the CallBalloon control.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="MouseButtonEventArgs" /> instance containing the event data.</param>
        [HandleProcessCorruptedStateExceptions]
        private void CallBalloon_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Not null-checked; the balloon is assumed to be hosted by a TaskbarIcon when clicked.
            var t = TaskbarIcon.GetParentTaskbarIcon(this);
            // Only acts while a custom balloon is set, so a click that arrives after it was
            // cleared neither closes again nor forwards the event.
            if (t.CustomBalloon != null)
            {
                // Closing comes before forwarding, so listeners react after the fade-out has
                // started.
                t.CloseBalloon();

                // Forward the event to the listeners
                this.BalloonMessageMouseDown?.Invoke(this, e);
            }
        }

        /// <summary>Closes the button click.</summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs" /> instance containing the event data.</param>
        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Closes through the tray icon rather than directly, so the BalloonClosing trigger
            // runs the fade-out and OnBalloonClosing marks the control as closing.
            TaskbarIcon.GetParentTaskbarIcon(this).CloseBalloon();
        }
        #endregion
    }
}
