/*
 * Pairs a page with autocomplete support, so pages can be picked by search.
 */
namespace DrameNix.Contracts.Pagination
{
    using DrameNix.Common.Controls.AutoComplete;

    public interface IConnectionPage : IAutoCompletable, IMultiAutoCompletable
    {
        IPage Page { get; set; }
    }

}
