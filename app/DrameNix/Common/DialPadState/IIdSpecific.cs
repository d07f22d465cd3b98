/*
 * Gives an item its C9RefNum string identifier.
 */
namespace DrameNix.Common.DialPadState
{
    public interface IIdSpecific
    {
        string C9RefNum { get; }
    }
}
