// Stands in for the payload of the ButtonCreated event: the button that was created and where it
// goes.
using DrameNix.Common.Components.Gateway;
using DrameNix.Contracts.Pagination;

namespace DrameNix.Common.Components.Pagination
{
    public class CreatedButton
    {
        public ButtonArr Button { get; set; }

        public IPage Page { get; set; }

        /// <summary>
        /// False when the button is created without being placed on the layout.
        /// </summary>
        public bool AddToLayout { get; set; }
    }
}
