/*
 * Exposes busy, enabled, visible and selected state plus load hooks; OnUnloaded returns a bool.
 */
namespace QuabeVia.Components
{
    public interface ISelectableViewModel
    {
        bool IsBusy { get; set; }
        string BusyText { get; set; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        bool Selected { get; set; }
        void OnLoaded();
        bool OnUnloaded();
    }
}
