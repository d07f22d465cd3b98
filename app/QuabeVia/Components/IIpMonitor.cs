/*
 * Declares an IP monitor that can be started and told of a log-off.
 */
namespace QuabeVia.Components
{
    public interface IIpMonitor
    {
        void Start();
        void OnLogOff();
    }
}
