/*
 * Window that follows the connection provider's ShowWindow flag, shown or hidden on its own
 * dispatcher, with the provider as data context. Each activation while visible moves it over the
 * main window, and closing only hides it so the same instance can be shown again.
 */
using DrameNix.Common.Components.Core;
using MahApps.Metro.Controls;
using System;
using System.ComponentModel;
using System.Windows;

namespace QuabeVia.Components.Authentication
{
    public partial class ProxyWindow : MetroWindow
    {
        private readonly IConnectionProvider _connectionProvider;

        /// <summary>
        /// Holds the first ProxyWindow built; later instances leave it unchanged.
        /// </summary>
        public static ProxyWindow Instance { get; private set; }

        public ProxyWindow()
        {
            if (Instance == null)
            {
                Instance = this;
            }

            InitializeComponent();
            Activated += WindowActivated;

        }

        private void WindowActivated(object sender, EventArgs e)
        {
            // Repositioning is skipped when activation happens while the window is not visible.
            if (Visibility == Visibility.Visible)
            {
                WindowSetup();
            }
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so Instance, the XAML and the Activated
        /// handler are set before the provider is attached.
        /// </summary>
        public ProxyWindow(IConnectionProvider connectionProvider)
            : this()
        {
            _connectionProvider = connectionProvider;
            // Window_Closing casts DataContext back to IConnectionProvider, so it depends on this
            // assignment.
            DataContext = _connectionProvider;
            ((INotifyPropertyChanged)_connectionProvider).PropertyChanged += ConnectionProviderPropertyChanged;
        }

        /// <summary>
        /// A 407 sets ShowWindow, on whichever thread the request ran; the window is shown or hidden
        /// on its own thread.
        /// </summary>
        private void ConnectionProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IConnectionProvider.ShowWindow))
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_connectionProvider.ShowWindow)
                        Show();
                    else
                        Hide();
                }));
            }
        }

        /// <summary>
        /// parent window positon setup
        /// </summary>
        private void WindowSetup()
        {
            // Position is computed from the application's main window each time.
            Window Parent = Application.Current.MainWindow;

            // Center window horizontally over the parent window.
            if (Parent.WindowState == WindowState.Maximized)
            {
                // Maximized parent: centers on its ActualWidth and pins to the top, e.g.
                // ActualWidth 1920 and Width 400 give Left 760, Top 0.
                Left = (Parent.ActualWidth / 2) - (Width / 2);
                Top = 0;
            }
            else
            {
                // Normal parent: aligns tops and centers on the parent's Width, e.g. parent Left
                // 100, Width 800 and own Width 400 give Left 300.
                Top = Parent.Top;
                Left = Parent.Left + ((Parent.Width / 2) - (Width / 2));
            }

        }

        public void Window_Closing(object sender, CancelEventArgs e)
        {
            ((IConnectionProvider)DataContext).WindowClosedCommand.Execute(null);
            Visibility = Visibility.Hidden;
            // Cancelling the close keeps the window alive so ShowWindow can show it again.
            e.Cancel = true;
        }
    }
}
