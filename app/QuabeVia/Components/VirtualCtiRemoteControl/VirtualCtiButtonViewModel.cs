/*
 * Represents one dial button in the virtual remote-control window and also serves as its own
 * command parameter through IVirtualCtiButtonCommandParameter. The service creates each instance,
 * setting label, call type, audio target and data through an object initializer. The commands
 * forward clicks back to that service's InitiateCall and ReleaseCall.
 */
using System.Windows;
using MineTra.Contracts;
using Prism.Commands;
using Prism.Mvvm;

namespace QuabeVia.Components.VirtualCtiRemoteControl;

public interface IVirtualCtiButtonCommandParameter
{
	string C9RefNumber { get; }
	
	AudioDeviceTarget AudioDeviceTarget { get; set; }
	
	CallType CallType { get; set; }
	
	object Data { get; set; }
}

public class VirtualCtiButtonViewModel : BindableBase, IVirtualCtiButtonCommandParameter
{
    private object _data;
    private uint _index;
    private string _topLabel;
    private AudioDeviceTarget _audioDeviceTarget;
    private CallType _callType;
    
    public VirtualCtiButtonViewModel(
        IVirtualCtiRemoteControlService virtualCtiRemoteControlService, 
        uint index,
        string c9RefNumber,  
        bool privacyOn)
    {
        _index = index;
        C9RefNumber = c9RefNumber;
        PrivacyOn = privacyOn;
        
        // Expects an array whose element 0 is the reference number string and element 1 is the
        // privacy flag; any other shape fails at the casts.
        InitiateCallCommand = new DelegateCommand<object[]>(p =>
        {
	        virtualCtiRemoteControlService.InitiateCall((string)p[0], (bool)p[1]);
        });
        
        // Only the parameter's C9RefNumber is read, so any object implementing the interface can
        // be passed, not only this button.
        ReleaseCallCommand = new DelegateCommand<IVirtualCtiButtonCommandParameter>(p =>
		{
			virtualCtiRemoteControlService.ReleaseCall(p.C9RefNumber);
		});

        // Right-clicks go to OnMouseRight, which does nothing here; a derived type can override it
        // to react.
        OpenContextMenuCommand = new DelegateCommand(() =>
        {
	        this.OnMouseRight();
        }); 
    }

    public uint Index
    {
	    get => _index;
	    // Index has no public setter, so its value comes only from the constructor argument.
	    private set
	    {
		    if (SetProperty(ref _index, value))
		    {
			    _index = value; 
		    }
	    }
    }

    public object Data
	{
		get => _data;
		set
		{
			if (SetProperty(ref _data, value))
			{
				_data = value;
			}
		}
	}
	

	/// <summary>
	/// C9RefNumber and PrivacyOn are fixed at construction. C9RefNumber is what ReleaseCallCommand
	/// sends to identify the call.
	/// </summary>
	public string C9RefNumber { get; }
	
	public bool PrivacyOn { get; }


	public string TopLabel
	{
		get => _topLabel;
		set
		{
			if (SetProperty(ref _topLabel, value))
			{
				_topLabel = value;
			}
		}
	}

	public CallType CallType
	{
		get => _callType;
		set
		{
			if (SetProperty(ref _callType, value)) 
			{
				_callType = value;
			}
		}
	}

	public AudioDeviceTarget AudioDeviceTarget
	{
		get => _audioDeviceTarget;
		set
		{
			if (SetProperty(ref _audioDeviceTarget, value))
			{
				_audioDeviceTarget = value;
			}
		}
	}
	
	public System.Windows.Input.ICommand InitiateCallCommand {get;}
	
	public System.Windows.Input.ICommand ReleaseCallCommand {get;}

	public System.Windows.Input.ICommand OpenContextMenuCommand { get; }
	
	protected virtual void OnMouseRight()
	{
		
	}
}
