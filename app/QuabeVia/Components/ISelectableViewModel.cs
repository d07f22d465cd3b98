/*
 * Contract for view models that carry enabled, visible and selected state and expose load and
 * unload hooks.
 */
namespace QuabeVia.Components
{
    public interface ISelectableViewModel
    {
        bool Enabled { get; set; }

        bool Visible { get; set; }

        bool Selected { get; set; }

        void OnLoaded();

        /// <summary>
        /// Unlike OnLoaded, the unload hook returns a boolean result.
        /// </summary>
        bool OnUnloaded();
    }
}
