// Stands in for the WPF registrations of the Prism.Wpf package: RegisterForNavigation and RegisterDialog register a
// view under its type name for region navigation and for the dialog service.
using Prism.Services.Dialogs;

namespace Prism.Ioc
{
    public static class IContainerRegistryExtensions
    {
        public static void RegisterForNavigation<TView>(this IContainerRegistry containerRegistry)
        {
            containerRegistry.Register(typeof(object), typeof(TView), typeof(TView).Name);
        }

        public static void RegisterDialog<TView, TViewModel>(this IContainerRegistry containerRegistry) where TViewModel : IDialogAware
        {
            containerRegistry.Register(typeof(object), typeof(TView), typeof(TView).Name);
            DialogService.ViewModels[typeof(TView)] = typeof(TViewModel);
        }
    }
}
