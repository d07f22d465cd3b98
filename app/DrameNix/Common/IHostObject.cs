/*
 * Object identified by a read-only name.
 */
namespace DrameNix.Common
{
    public interface IHostObject
    {
        string Name { get; }
    }
}
