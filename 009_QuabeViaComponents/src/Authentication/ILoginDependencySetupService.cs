/*
 * Declares registering login dependencies on a builder host, and navigating.
 */
using DrameNix.Common;

namespace QuabeVia.Components.Authentication
{
    public interface ILoginDependencySetupService
    {
        void Setup(C9DependencyBuilderHost builder);
        void Navigate();
    }
}
