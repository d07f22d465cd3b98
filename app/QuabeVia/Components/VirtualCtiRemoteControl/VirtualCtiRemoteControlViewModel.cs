/*
 * Holds the service the window binds to; OpenVirtualBoard calls Init on the first open. Close
 * forwards to the service's CloseCommand and does nothing before Init, while the service is still
 * null.
 */
using Prism.Mvvm;

namespace QuabeVia.Components.VirtualCtiRemoteControl;

public class VirtualCtiRemoteControlViewModel : BindableBase, IVirtualCtiRemoteControlViewModel
{
	private IVirtualCtiRemoteControlService _virtualCtiRemoteControlService;

	public IVirtualCtiRemoteControlService VirtualCtiRemoteControlService
	{
		get => _virtualCtiRemoteControlService;
		private set
		{
			if (SetProperty(ref _virtualCtiRemoteControlService, value))
			{
				_virtualCtiRemoteControlService = value;
			}
		}
	}

	public void Init(IVirtualCtiRemoteControlService virtualCtiRemoteControlService)
	{
		VirtualCtiRemoteControlService = virtualCtiRemoteControlService;
	}
	
	public void Close()
	{
		VirtualCtiRemoteControlService?.CloseCommand.Execute(null);
	}
}
