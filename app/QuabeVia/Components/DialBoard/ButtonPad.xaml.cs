/*
 * Code-behind for the button pad view. It makes the injected view model the DataContext and
 * watches left mouse presses. When the view model's AutoConnectTest returns true, it swallows the
 * press and publishes a ShowDialog event asking the user to turn auto-connect off.
 */
using System.Windows.Controls;
using DrameNix.Common.Events;
using Prism.Events;

namespace QuabeVia.Components.DialBoard
{
    public partial class ButtonPad : UserControl
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IButtonPadViewModel _viewModel;

        /// <summary>
        /// One instance is reused for every blocked click. Its Message is overwritten each time
        /// with the button label, so the initial text never appears.
        /// </summary>
        private readonly DialogInfo _dialogInfo = new DialogInfo
        {
            Message = "Auto connect is enabled. Please turn it off to continue.",
            Title   = "Auto connect warning.",
            Type    = DialogType.Ok
        };


        public ButtonPad(IButtonPadViewModel buttonPadViewModel, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            DataContext = _viewModel = buttonPadViewModel;

            InitializeComponent();
        }

        private void OnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This preview (tunneling) handler runs before child controls get the press. Setting
            // Handled to true stops the underlying button from acting on the click.
            e.Handled = _viewModel.AutoConnectTest();

            if (e.Handled)
            {
                _dialogInfo.Message =
                    $"Auto connect is enabled on button '{_viewModel.AutoConnectButtonLabel}'. Please turn it off to continue.";
                _eventAggregator.GetEvent<ShowDialog>().Publish(_dialogInfo);
            }
        }
    }
}
