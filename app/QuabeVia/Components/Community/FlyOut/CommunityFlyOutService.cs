/*
 * Holds the state of one community fly-out: whether it is shown, plus its view and view model
 * objects. ShowFlyOut resolves both types from the container, loads the view model, publishes the
 * view and view model, and marks the fly-out as shown. CloseCommand reverses this.
 */
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Windows.Input;

namespace QuabeVia.Components.Community.FlyOut
{
    public class CommunityFlyOutService : BindableBase, ICommunityFlyOutService
    {
        private readonly IContainerProvider _containerProvider;

        public CommunityFlyOutService(IContainerProvider containerProvider)
        {
            _containerProvider = containerProvider;

            // Does nothing when the fly-out is hidden. Otherwise it hides the fly-out first, then
            // clears View and ViewModel.
            CloseCommand = new DelegateCommand(() =>
            {
                if (IsFlyOutShown)
                {
                    IsFlyOutShown = false;
                    View = null;
                    ViewModel = null;
                }
            });
        }

        private bool _isFlyOutShown;
        public bool IsFlyOutShown
        {
            get => _isFlyOutShown;
            set
            {
                SetProperty(ref _isFlyOutShown, value);
            }
        }

        /// <summary>
        /// Both types come from the container. A view model that implements
        /// ICommunityFlyOutViewModel gets Load(parameter) before it is published. IsFlyOutShown is
        /// set last, after View and ViewModel are in place.
        /// </summary>
        public void ShowFlyOut(Type view, Type viewModel, object parameter)
        {
            var viewToShow = _containerProvider.Resolve(view);
            var viewModelToShow = _containerProvider.Resolve(viewModel);

            if (viewModelToShow is ICommunityFlyOutViewModel initializableViewModel)
            {
                initializableViewModel.Load(parameter);
            }

            View = viewToShow;
            ViewModel = viewModelToShow;

            IsFlyOutShown = true;
        }

        private object _view;
        public object View
        {
            get => _view;
            set
            {
                SetProperty(ref _view, value);
            }
        }
        private object _viewModel;
        public object ViewModel
        {
            get => _viewModel;
            set
            {
                SetProperty(ref _viewModel, value);
            }
        }

        public ICommand CloseCommand { get; }
    }

}
