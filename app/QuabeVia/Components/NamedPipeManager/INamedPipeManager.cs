/*
 * Named pipe manager with a Start and Stop pair and no other members.
 */
namespace QuabeVia.Components.NamedPipeManager
{
    public interface INamedPipeManager
    {
        void Start();

        void Stop();
    }
}
