/*
 * Extension holding appearances, its number and a registration flag, with Clear. Its type
 * parameter and IAppearance<T>'s constrain each other.
 */
using System.Collections.Generic;

namespace DrameNix.Common.DialPadState
{
    public interface IAppearanceExtension<out T> where T : IAppearance
    {
        IEnumerable<T> Appearances { get; }
        string ExtensionNumber { get; }
        bool IsRegistered { get; }

        void Clear();
    }
}
