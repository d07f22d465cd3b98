/*
 * Listener registration; the in keyword lets INotifiable<Base> stand in for INotifiable<Derived>.
 */
namespace DrameNix.Common.Notification
{
    public interface INotifiable<in T> where T : class
    {
        void RegisterListener(T listener);
        void UnregisterListener(T listener);
    }
}
