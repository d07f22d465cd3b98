/*
 * Holds whether the directory is open, plus busy state and text.
 */
namespace DrameNix.Common.EnhancedDirectory
{
    public interface IEnhancedDirectoryViewModel
    {
        bool IsOpen { get; set; }
        bool IsBusy { get; set; }
        string BusyText { get; set; }
    }
}
