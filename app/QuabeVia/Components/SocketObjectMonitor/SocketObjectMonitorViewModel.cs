/*
 * View model for the monitor window that parses filter text into a reflection function, pushes it
 * to the monitor service and exposes parse errors for display. Init must supply the service before
 * filter text is set.
 */
using System.IO;
using DrameNix.Common;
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
			// Starts in the valid state with no error message.
			this.IsFilterInvalid = false;
			this.FilterErrorDescription = null;
		}

		public ISocketObjectMonitorService MonitorService { get { return _monitorService; } set { SetProperty(ref _monitorService, value); } }

		public void Init(ISocketObjectMonitorService monitorService)
		{
			this.MonitorService = monitorService;
		}
		public string FilterText
		{
			get { return _filterText; }
			set
			{
				// Only a changed value is parsed; when parsing throws InvalidDataException the
				// service keeps its previous filter and the message is exposed, while other
				// exceptions propagate.
				if (SetProperty(ref _filterText, value))
				{
					try
					{
						var filter = ReflectionFunctionParser.Parse(value);
						MonitorService.SetFilter(filter);
						this.IsFilterInvalid = false;
						this.FilterErrorDescription = null;
					}
					catch (InvalidDataException e)
					{
						this.IsFilterInvalid = true;
						this.FilterErrorDescription = e.Message;
					}
				}
			}
		}
		public bool IsFilterInvalid
		{
			get { return _isFilterInvalid; }
			set { SetProperty(ref _isFilterInvalid, value); }
		}
		public string FilterErrorDescription
		{
			get { return _filterErrorDescription; }
			set { SetProperty(ref _filterErrorDescription, value); }
		}
	}
}
