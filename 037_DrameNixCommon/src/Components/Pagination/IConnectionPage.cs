using DrameNix.Common.Controls.AutoComplete;

namespace DrameNix.Common.Components.Pagination
{
    /// <summary>
    /// A page that can be offered in auto-complete lists.
    /// </summary>
    public interface IConnectionPage : IAutoCompletable, IMultiAutoCompletable
    {
        IPage Page { get; set; }
    }

}
