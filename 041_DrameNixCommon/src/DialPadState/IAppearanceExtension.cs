/*
 * Covariant extension contract: an extension number, a registration flag, the appearances under
 * it, and a parameterless Clear.
 */
using DrameNix.Contracts;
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
