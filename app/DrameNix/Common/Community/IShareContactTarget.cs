/*
 * Autocomplete target for sharing a contact, keyed by a long Id.
 */
using DrameNix.Contracts;

namespace DrameNix.Common.Community
{
    public interface IShareContactTarget : IAutoCompletable, IMultiAutoCompletable
    {
        long Id { get; set; }
    }
}
