/*
 * One section of a chipped search control, holding editable text.
 */
namespace DrameNix.Common.Controls.ChippedSearchControl
{
    public interface IChippedSearchSection
    {
        string Text { get; set; }
    }
}
