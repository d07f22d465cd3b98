/*
 * Declares the survey view state: page, selected rating, visibility, question text and an async
 * Initialize.
 */
using System.Threading.Tasks;

namespace DrameNix.Common.Components.NPS
{
    public interface INpsViewModel
    {
        int Page { get; set; }
        int SelectedRatingNumber { get; set; }
        bool Visible { get; set; }
        public string Question { get; set; }
        Task Initialize();
    }
}
