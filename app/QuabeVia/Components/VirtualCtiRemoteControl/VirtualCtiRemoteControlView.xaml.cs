/*
 * Hosts the remote-control UI and binds it to the injected view model. Closing is cancelled and
 * the window is only hidden, so OpenVirtualBoard can reshow it; the view model's Close then drops
 * the virtual controller.
 */
using System.ComponentModel;
using MahApps.Metro.Controls;
using Prism.Commands;

namespace QuabeVia.Components.VirtualCtiRemoteControl;

public partial class VirtualCtiRemoteControlView : MetroWindow, IVirtualCtiRemoteControlView
{
    public VirtualCtiRemoteControlView(IVirtualCtiRemoteControlViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        this.ViewModel = viewModel;
        this.Closing += OnClosing;
    }

    private void OnClosing(object sender, CancelEventArgs e)
    {
        e.Cancel = true;
        this.Visibility = System.Windows.Visibility.Hidden;
        this.ViewModel.Close();
    }

    public IVirtualCtiRemoteControlViewModel ViewModel { get; }
}
