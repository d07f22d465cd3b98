using System.Collections.Generic;

namespace QuabeVia.Components.ExtensionAppearances
{
    /// <summary>
    /// Groups appearances under one extension number and registration state. Covariant T lets a
    /// derived extension be used as a base one.
    /// </summary>
    public interface IAppearanceExtension<out T> where T : IAppearance
    {
        IEnumerable<T> Appearances { get; }
        string ExtensionNumber { get; }
        bool IsRegistered { get; }

        void Clear();
    }
}
