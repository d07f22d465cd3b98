/*
 * Returns a module of type T, which must be a class with a public parameterless constructor.
 */
namespace DrameNix.Common
{
    public interface IC9ServiceLocator
    {
        T GetService<T>() where T : class, IC9ServiceModule, new();
    }
}
