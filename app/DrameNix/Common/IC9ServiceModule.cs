/*
 * Module whose Load receives the dependency builder host to register with.
 */
namespace DrameNix.Common
{
    public interface IC9ServiceModule
    {
        void Load(C9DependencyBuilderHost containerRegistry);
    }
}
