/*
 * Code-behind that binds the button pad view to its view model and intercepts left clicks in the
 * preview phase. When the view model's AutoConnectTest returns true, the click is marked handled
 * so it goes no further. A dialog naming the auto-connect button is then published through the
 * event aggregator.
 */
using System.Windows.Controls;
using System.Windows.Input;
using DrameNix.Common.Events;
using Prism.Events;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Interaction logic for ButtonPad.xaml
    /// </summary>
    public partial class ButtonPad
    {
        private readonly IButtonPadViewModel _viewModel;
        private readonly IEventAggregator _eventAggregator;

        public ButtonPad(IButtonPadViewModel buttonPadViewModel, IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            DataContext = _viewModel =  buttonPadViewModel;
            InitializeComponent();
        }

        private readonly DialogInfo _dialogInfo = new DialogInfo
        {
            Message =
                "Auto connect is enabled. Please turn it off to continue.",
            Title = "Auto connect warning.",
            Type = DialogType.Information
        };

        private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = _viewModel.AutoConnectTest();
            if (e.Handled)
            {
                // The single DialogInfo instance is reused, and its message is rewritten with the
                // current button label before every publish.
                _dialogInfo.Message = $"Auto connect is enabled on button '{_viewModel.AutoConnectButtonLabel}'. Please turn it off to continue.";
                _eventAggregator.GetEvent<ShowDialog>().Publish(_dialogInfo);
            }
        }
    }
}
