/*
 * Listener registry, contravariant in the reference-type listener it accepts.
 */
namespace DrameNix.Common.Notification
{
    public interface INotifiable<in T> where T : class
    {
        void RegisterListener(T listener);

        void UnregisterListener(T listener);
    }
}
