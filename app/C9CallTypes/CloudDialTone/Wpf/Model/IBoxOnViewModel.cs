/*
 * Describes a box-on child window with connection pages, a selected page, a button label and a
 * submit command. Init takes the label and a TaskCompletionSource<BoxOnInfo>, whose Task a caller
 * can await to get the BoxOnInfo.
 */
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Contracts.Pagination;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace C9CallTypes.CloudDialTone.Wpf.Model
{
    public interface IBoxOnViewModel : IChildWindowViewModel
    {
        ICommand SubmitCommand { get; }
        ObservableCollection<IConnectionPage> Pages { get; set; }
        IConnectionPage SelectedPage { get; set; }
        string ButtonLabel { get; set; }
        void Init(TaskCompletionSource<BoxOnInfo> completeSource, string buttonLabel);
    }
}
