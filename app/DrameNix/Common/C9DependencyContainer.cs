/*
 * Provides fluent registration on top of Prism's IContainerRegistry and the Unity container
 * underneath it. C9DependencyBuilderHost creates a new C9DependencyBuilder for each registration
 * and hands every builder the same registry, container provider and autoActiveTypes list, so all
 * builders append to one shared list. A builder starts from either a Type or an object. As or
 * As<T> must run first for SingleInstance, SingleInstanceNamed, AutoActivate and RegisterInstance,
 * which throw InvalidOperationException while the service type is unset. When the builder starts
 * from an object, As performs the registration itself. RegisterModule resolves a module through
 * the service locator and passes this host to it, so the module can register its own types.
 */
using DrameNix.Common.NetStandard;
using Prism.Ioc;
using System;
using System.Collections.Generic;
using Unity;
using Unity.Lifetime;

namespace DrameNix.Common
{
    /// <summary>
    /// Builder for one registration: the constructor sets the concrete side, and the chained calls
    /// that follow decide the service type and lifetime.
    /// </summary>
    public class C9DependencyBuilder
    {
        /// <summary>
        /// The service type, set by As. Calling As a second time replaces it.
        /// </summary>
        private Type _interface;
        /// <summary>
        /// Set only by the Type constructor and null when the builder starts from an object. Every
        /// method that checks it throws on an object-based builder.
        /// </summary>
        private readonly Type _instanceType;
        /// <summary>
        /// Set only by the object constructor and null otherwise. As registers it only when it is
        /// non-null.
        /// </summary>
        private readonly object _instance;
        private readonly IContainerRegistry _registry;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// The same list object the host holds, so AutoActivate here adds to the caller's list.
        /// </summary>
        private List<Type> _autoActiveTypes;

        public C9DependencyBuilder(Type instanceType, IContainerRegistry registry, IContainerProvider containerProvider, List<Type> autoActiveTypes)
        {
            _instanceType = instanceType;
            _registry = registry;
            _containerProvider = containerProvider;
            _autoActiveTypes = autoActiveTypes;
        }
        public C9DependencyBuilder(object instance, IContainerRegistry registry, IContainerProvider containerProvider, List<Type> autoActiveTypes)
        {
            _instance = instance;
            _registry = registry;
            _containerProvider = containerProvider;
            _autoActiveTypes = autoActiveTypes;
        }

        /// <summary>
        /// Records the service type. For an object-based builder it also registers the instance
        /// under that type at once, so calling As twice registers the same instance under both
        /// types.
        /// </summary>
        public C9DependencyBuilder As<T>()
        {
            _interface = typeof(T);

            if(_instance != null)
            {
                _registry.RegisterInstance(_interface, _instance);
            }

            return this;
        }

        public C9DependencyBuilder As(Type type)
        {
            _interface = type;

            if (_instance != null)
            {
                _registry.RegisterInstance(_interface, _instance);
            }

            return this;
        }
        /// <summary>
        /// Maps the concrete type to itself under a name equal to its Type.Name. The name means a
        /// resolve without that name does not hit this registration. It uses the provider's
        /// container, not the registry, and a lifetime manager that leaves disposal to the caller.
        /// </summary>
        public C9DependencyBuilder ExternallyOwned()
        {
            _containerProvider.GetContainer().RegisterType(_instanceType, _instanceType, _instanceType.Name, new ExternallyControlledLifetimeManager());

            return this;
        }
        /// <summary>
        /// Maps the concrete type to itself with a singleton lifetime, so it needs no As call
        /// first.
        /// </summary>
        public C9DependencyBuilder RegisterSingleton()
        {
            _registry.GetContainer().RegisterType(_instanceType, new SingletonLifetimeManager());
            return this;
        }
        /// <summary>
        /// Maps the service type to the concrete type with a singleton lifetime, so every resolve
        /// of the service type gets one shared object.
        /// </summary>
        public C9DependencyBuilder SingleInstance()
        {
            if (_interface == null || _instanceType == null)
            {
                throw new InvalidOperationException("Cannot create single instance without interface type and instance type both set up");
            }

            _registry.GetContainer().RegisterType(_interface, _instanceType, new SingletonLifetimeManager());
            return this;
        }

        /// <summary>
        /// Same as SingleInstance but named. For example, SingleInstanceNamed("a") is used only
        /// when name "a" is requested.
        /// </summary>
        public C9DependencyBuilder SingleInstanceNamed(string name)
        {
            if (_interface == null || _instanceType == null)
            {
                throw new InvalidOperationException("Cannot create single instance without interface type and instance type both set up");
            }

            _registry.GetContainer().RegisterType(_interface, _instanceType, name, new SingletonLifetimeManager());
            return this;
        }

        /// <summary>
        /// Ends the chain by returning void. It only adds the service type to the shared list and
        /// resolves nothing here.
        /// </summary>
        public void AutoActivate()
        {
            if (_interface == null)
            {
                throw new InvalidOperationException("Cannot auto activate without interface type set up");
            }

            _autoActiveTypes.Add(_interface);
        }

        /// <summary>
        /// Guarded like SingleInstance, so it throws unless As ran and the builder started from a
        /// Type.
        /// </summary>
        public C9DependencyBuilder RegisterInstance()
        {
            if (_interface == null || _instanceType == null)
            {
                throw new InvalidOperationException("Cannot register instance without interface type and instance type both set up");
            }

            _registry.RegisterInstance(_interface, _instanceType);
            return this;
        }
    }
    /// <summary>
    /// Entry point that modules receive in Load. Nothing is registered until a method is called on
    /// a builder it returns.
    /// </summary>
    public class C9DependencyBuilderHost
    {
        public IContainerRegistry ContainerRegistry;
        private IC9ServiceLocator _serviceLocator;
        private IContainerProvider _containerProvider;
        private List<Type> _autoActiveTypes;

        /// <summary>
        /// The list arrives by ref, but only its reference is stored, so later additions from
        /// builders show in the caller's list.
        /// </summary>
        public C9DependencyBuilderHost(IContainerRegistry containerRegistry, IC9ServiceLocator serviceLocator, IContainerProvider containerProvider, ref List<Type> autoActiveTypes)
        {
            ContainerRegistry = containerRegistry;
            _serviceLocator = serviceLocator;
            _containerProvider = containerProvider;
            _autoActiveTypes = autoActiveTypes;
        }

        public C9DependencyBuilder RegisterType<T>()
        {
            return new C9DependencyBuilder(typeof(T), ContainerRegistry, _containerProvider, _autoActiveTypes);
        }

        public C9DependencyBuilder RegisterType(Type type)
        {
            return new C9DependencyBuilder(type, ContainerRegistry, _containerProvider, _autoActiveTypes);
        }

        /// <summary>
        /// Unlike RegisterType, the registration here happens once As is called on the returned
        /// builder.
        /// </summary>
        public C9DependencyBuilder RegisterInstance(object instance)
        {
            return new C9DependencyBuilder(instance, ContainerRegistry, _containerProvider, _autoActiveTypes);
        }

        /// <summary>
        /// Resolves the module through _serviceLocator rather than constructing it with new, then
        /// lets it register through this same host.
        /// </summary>
        public void RegisterModule<T>() where T : class, IC9ServiceModule, new()
        {
            _serviceLocator.GetService<T>().Load(this);
        }
    }
}
