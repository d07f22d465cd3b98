/*
 * Registers the main and button pad view models, the pagination services, the Symphony window, the
 * named pipe manager, and the main, blank and button pad views. Both view models are marked
 * AutoActivate. Two further interfaces are mapped straight onto the main view model through the
 * underlying Unity container instead of through the builder.
 */
using System.Diagnostics.CodeAnalysis;
using DrameNix.Common;
using DrameNix.Common.Wpf.Components;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.ButtonBoard;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.Pagination;
using DrameNix.Common.Components.Pagination;
using QuabeVia.Components.NamedPipeManager;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Services;
using Prism.Ioc;
using Prism.Events;
using Prism.Unity;
using C9CloudHub.Wpf;
using C9SymphonyIntegration;
using Unity;

namespace QuabeVia.Wpf.Components.DialBoard
{
    public class DialPadModuleWpf : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<MainViewModel>().As<IMainViewModel>().SingleInstance().AutoActivate();
            // Unity runs this factory, and the one below for ICloseableMainView, on each resolve.
            // Both resolve IMainViewModel, so while that stays a single instance they hand out the
            // same MainViewModel object, which therefore has to implement both interfaces.
            builder.ContainerRegistry.GetContainer().RegisterFactory<IMasterVolumeController>(c => c.Resolve<IMainViewModel>());
            builder.ContainerRegistry.GetContainer().RegisterFactory<ICloseableMainView>(c => c.Resolve<IMainViewModel>());
            builder.RegisterType<ButtonPadViewModel>().As<IButtonPadViewModel>().SingleInstance().AutoActivate();
            builder.RegisterType<SymphonyWindow>().As<C9SymphonyIntegration.ISymphonyWindow>().SingleInstance();
            builder.RegisterType<PaginationService>().As<IPaginationService>().SingleInstance();
            builder.RegisterType<PaginationLayoutEditService>().As<IPaginationLayoutEditService>().SingleInstance();
            builder.RegisterType<PaginationFloatManager>().As<IPaginationFloatManager>().SingleInstance();

            builder.RegisterType<BlankView>();
            builder.RegisterType<MainView>();
            builder.RegisterType<ButtonPad>();
            builder.RegisterType<QuabeVia.Components.NamedPipeManager.NamedPipeManager>().As<INamedPipeManager>().SingleInstance();
        }
    }
}
