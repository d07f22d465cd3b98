namespace DrameNix;

using DrameNix.Common;

/// <summary>
///     Hands the dependency builder a new instance of each module it loads.
/// </summary>
public class C9ServiceLocator : IC9ServiceLocator
{
    public T GetService<T>() where T : class, IC9ServiceModule, new()
    {
        return new T();
    }
}
