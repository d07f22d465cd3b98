/*
 * Fly-out view models receive their input through Load's single object parameter.
 */
namespace QuabeVia.Components.Community.FlyOut
{
    public interface ICommunityFlyOutViewModel
    {
        void Load(object parameter);
    }
}
