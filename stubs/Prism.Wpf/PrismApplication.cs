// Stands in for the application base of the Prism.Wpf and Prism.Unity packages (Prism.PrismApplicationBase and
// Prism.Unity.PrismApplication): at start it builds the container, registers the framework services and the
// application's types, initializes the modules of the catalog, then creates and shows the shell.
using System.Windows;
using Prism.Events;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Regions;
using Prism.Services.Dialogs;

namespace Prism
{
    public abstract class PrismApplicationBase : Application
    {
        private IContainerExtension _containerExtension;

        public IContainerProvider Container => _containerExtension;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            _containerExtension = CreateContainerExtension();
            var moduleCatalog = new ModuleCatalog();
            RegisterRequiredTypes(_containerExtension, moduleCatalog);
            RegisterTypes(_containerExtension);
            _containerExtension.FinalizeExtension();
            ConfigureModuleCatalog(moduleCatalog);

            var shell = CreateShell();
            if (shell != null)
                InitializeShell(shell);

            InitializeModules(moduleCatalog);
            OnInitialized();
        }

        protected abstract IContainerExtension CreateContainerExtension();

        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry, IModuleCatalog moduleCatalog)
        {
            containerRegistry.RegisterInstance(moduleCatalog);
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.RegisterSingleton<IRegionManager, RegionManager>();
            containerRegistry.RegisterSingleton<IDialogService, DialogService>();
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected virtual void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
        {
        }

        protected abstract Window CreateShell();

        protected virtual void InitializeShell(Window shell)
        {
            MainWindow = shell;
        }

        protected virtual void InitializeModules(IModuleCatalog moduleCatalog)
        {
            // Here every module type is resolved and initialized in catalog order. Prism runs its
            // module manager instead, which orders modules by their dependencies and skips those
            // set to load on demand.
            foreach (var moduleType in moduleCatalog.Modules)
            {
                var module = (IModule)Container.Resolve(moduleType);
                module.RegisterTypes(_containerExtension);
                module.OnInitialized(Container);
            }
        }

        protected virtual void OnInitialized()
        {
            MainWindow?.Show();
        }
    }
}

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected override Ioc.IContainerExtension CreateContainerExtension()
        {
            return new UnityContainerExtension();
        }
    }
}
