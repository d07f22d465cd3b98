/*
 * Declares a view-model contract around one IExtension. It creates, reorders and selects
 * IPbxExtensionAppearanceViewModel items, and it exposes float state as a settable flag, a Task
 * method and an ICommand.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.Pbx
{
    public interface IPbxExtensionViewModel : IAppearanceExtension<IPbxExtensionAppearanceViewModel>
    {
        IExtension Extension { get; }

        IPbxExtensionAppearanceViewModel GenerateAppearance();

        string DisplayName { get; }
        bool AllowFloat { get; set; }

        /// <summary>
        /// Returns a Task, so callers see completion or exceptions only by awaiting it.
        /// </summary>
        Task ToggleFloat();

        ICommand ToggleFloatCommand { get; }

        void ReOrderLineAppearances(List<IPbxExtensionAppearanceViewModel> lineAppearances);

        IPbxExtensionAppearanceViewModel GetNextAppearance(IEnumerable<IPage> pages);
    }
}
