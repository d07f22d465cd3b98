/*
 * Extension methods that get the underlying Unity container from Prism's container provider or
 * registry, so code can call Unity APIs directly.
 */
namespace DrameNix.Common.NetStandard
{
    using Prism.Ioc;

    using Unity;

    public static class PrismIocExtensions
    {
        #region

        public static IUnityContainer GetContainer(this IContainerProvider containerProvider)
        {
            // The cast throws InvalidCastException unless the provider is Prism's Unity-backed
            // container extension.
            var ext = (IContainerExtension<IUnityContainer>)containerProvider;
            return ext.Instance;
        }

        public static IUnityContainer GetContainer(this IContainerRegistry containerRegistry)
        {
            var ext = (IContainerExtension<IUnityContainer>)containerRegistry;
            return ext.Instance;
        }

        #endregion
    }
}
