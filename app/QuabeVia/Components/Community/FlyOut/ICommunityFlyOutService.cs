/*
 * Fly-out host contract: ShowFlyOut takes view and view model types and an object parameter, the
 * same type ICommunityFlyOutViewModel.Load accepts.
 */
namespace QuabeVia.Components.Community.FlyOut
{
    using System;
    using System.Windows.Input;

    public interface ICommunityFlyOutService
    {
        bool IsFlyOutShown { get; set; }

        void ShowFlyOut(Type view, Type viewModel, object parameter);

        object View { get; set; }

        object ViewModel { get; set; }

        ICommand CloseCommand { get; }
    }
}
