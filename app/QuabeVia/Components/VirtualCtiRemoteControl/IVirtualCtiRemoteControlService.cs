// Stands in for IVirtualCtiRemoteControlService, IVirtualCtiRemoteControlView and
// IVirtualCtiRemoteControlViewModel, which no part holds: the members of the virtual CTI board's service,
// window and view model that their callers use.
namespace QuabeVia.Components.VirtualCtiRemoteControl;

using System.Windows.Input;

public interface IVirtualCtiRemoteControlService
{
	ICommand CloseCommand { get; }

	void OpenVirtualBoard();

	void InitiateCall(string c9RefNum, bool privacyOn);

	void ReleaseCall(string c9RefNum);
}

public interface IVirtualCtiRemoteControlView
{
	IVirtualCtiRemoteControlViewModel ViewModel { get; }
}

public interface IVirtualCtiRemoteControlViewModel
{
	IVirtualCtiRemoteControlService VirtualCtiRemoteControlService { get; }

	void Init(IVirtualCtiRemoteControlService virtualCtiRemoteControlService);

	void Close();
}
