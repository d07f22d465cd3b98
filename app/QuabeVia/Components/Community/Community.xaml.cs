/*
 * Hosts the community screen and binds it to its view model. It also closes the community flyout
 * when Escape is pressed while the flyout is shown.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Input;

using DrameNix.Common.Controls.Dialog;
using DrameNix.Common.EnhancedDirectory;

using QuabeVia.Components.Community.FlyOut;

namespace QuabeVia.Components.Community
{
    [ExcludeFromCodeCoverage]
    public partial class Community : UserControl
    {
        private readonly ICommunityFlyOutService _communityFlyOutService;

        public Community(ICommunityViewModel vm)
        {
            DataContext = vm;

            // The flyout service is taken from the view model before InitializeComponent, so the
            // key handler has it from the start.
            _communityFlyOutService = vm.CommunityFlyOutService;

            InitializeComponent();

            // PreviewKeyDown tunnels from the root, so this control sees Escape before child
            // controls can handle it.
            PreviewKeyDown += CloseCommunityFlyout;
        }

        private void CloseCommunityFlyout(object sender, KeyEventArgs e)
        {
            // Escape does nothing here when the flyout is not shown.
            if (e.Key == Key.Escape && _communityFlyOutService.IsFlyOutShown)
            {
                _communityFlyOutService.CloseCommand.Execute(CloseSource.KeyboardShortcut);
            }
        }
    }
}
