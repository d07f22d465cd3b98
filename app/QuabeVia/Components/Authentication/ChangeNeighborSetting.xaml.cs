/*
 * Code-behind that sets the view model as DataContext and calls the view model's OnLoaded when the
 * view loads, which requires DataContext to be an IChangeNeighborSettingViewModel.
 */
using System.Windows;

namespace QuabeVia.Components.Authentication
{
    public partial class ChangeNeighborSetting
    {
        public ChangeNeighborSetting()
        {
            InitializeComponent();
            Loaded += OnLoaded;
        }

        public ChangeNeighborSetting(IChangeNeighborSettingViewModel changeNeighborSettingViewModel) : this()
        {
            DataContext = changeNeighborSettingViewModel;
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            ((IChangeNeighborSettingViewModel)DataContext).OnLoaded();
        }
    }
}
