/*
 * Holds the monitor service and the filter text. Each new filter text is parsed into a filter and
 * passed to the service, and a parse failure is shown through IsFilterInvalid and
 * FilterErrorDescription instead.
 */
using System.IO;
using Prism.Mvvm;
using DrameNix.Common.SocketObjectMonitor;

namespace QuabeVia.Components.SocketObjectMonitor
{
    public class SocketObjectMonitorViewModel : BindableBase, ISocketObjectMonitorViewModel
    {
        private ISocketObjectMonitorService _monitorService;
        private string _filterText;
        private bool _isFilterInvalid;
        private string _filterErrorDescription;

        public SocketObjectMonitorViewModel()
        {
            IsFilterInvalid = false;
            FilterErrorDescription = null;
        }

        public ISocketObjectMonitorService MonitorService
        {
            get => _monitorService;
            set => SetProperty(ref _monitorService, value);
        }

        /// <summary>
        /// Called by SocketObjectMonitorService.TryOpen before the window is shown. FilterText
        /// needs this done first because it calls MonitorService directly.
        /// </summary>
        public void Init(ISocketObjectMonitorService monitorService)
        {
            MonitorService = monitorService;
        }

        public string FilterText
        {
            get => _filterText;
            set
            {
                // Runs only when the text changed. On an InvalidDataException the service keeps
                // its previous filter and the message is exposed; other exception types are not
                // caught here.
                if(SetProperty(ref _filterText, value))
                {
                    try
                    {
                        IReflectionFunction filter = ReflectionFunctionParser.Parse(value);
                        MonitorService.SetFilter(filter);
                        IsFilterInvalid = false;
                        FilterErrorDescription = null;
                    }
                    catch (InvalidDataException ex)
                    {
                        IsFilterInvalid = true;
                        FilterErrorDescription = ex.Message;
                    }
                }
            }
        }

        public bool IsFilterInvalid
        {
            get => _isFilterInvalid;
            set => SetProperty(ref _isFilterInvalid, value);
        }

        public string FilterErrorDescription
        {
            get => _filterErrorDescription;
            set => SetProperty(ref _filterErrorDescription, value);
        }
    }
}
