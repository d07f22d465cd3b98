/*
 * An appearance that exposes its extension view model, covariant in the extension type.
 */
using DrameNix.Contracts;

namespace DrameNix.Common.DialPadState
{
    public interface IAppearance<out T> : IAppearance where T : IAppearanceExtension<IAppearance>
    {
        T ExtensionViewModel { get; }
    }
}
