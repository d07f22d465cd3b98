/*
 * Holds the editable settings of an intercom button, loaded from its IntercomViewModel: label,
 * float, receive-call mode, pop-up, priority and latching. Each editable setter reruns
 * UpdateCanSave, which compares the current values with the view model's. Save sends only the
 * changed fields for the button's Id and, on a successful response, hands this object to
 * ViewModel.ApplySettings.
 */
using DrariRia.Dto;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuabeVia.Components.DialBoard.Button.AdvancedSettings
{
	public class IntercomSettings : Settings
	{
		private IntercomViewModel _viewModel;
		private string _label;
		private bool _float;
		private ReceiveCallMode _receiveCallState;
		private bool _popUp;
		private bool _priority;
		private bool _isSetup;
		private bool _isP2P;
		private bool _isLatching;

		public IntercomSettings(IntercomViewModel viewModel, ICloudHubService cloudHubService)
		{
			ViewModel = viewModel;

			// The latching option is shown only if the cloud hub lists any device.
			ShowLatchingOption = cloudHubService.GetDevices().Any();

			Setup(viewModel.ButtonLabel, 
				viewModel.AllowFloat, 
				viewModel.ReceiveCallState, 
				viewModel.AllowPopupNotification, 
				viewModel.Priority, 
				viewModel.IsLatching,
				viewModel.InitiallyRecorded);

			// Set after Setup. Peer-to-peer is only displayed: it is never compared by
			// UpdateCanSave or sent by Save.
			IsPeerToPeer = viewModel.IsP2P;
		}

		public bool ShowLatchingOption { get; set; }

		public IntercomViewModel ViewModel
		{
			get 
			{ 
				return _viewModel; 
			}
			set
			{
				SetProperty(ref _viewModel, value);
			}
		}

		public bool Priority
		{
			get
			{
				return _priority;
			}
			set
			{
				if (SetProperty(ref _priority, value))
				{
					UpdateCanSave();
				}
			}
		}

		public bool PopUp
        {
            get
            {
				return _popUp;
            }
            set
            {
				if (SetProperty(ref _popUp, value))
				{
                    UpdateCanSave();
				}
            }
        }

        /// <summary>
        /// Set once from InitiallyRecorded in Setup, and Save never sends it.
        /// </summary>
        public bool IsRecorded { get; private set; }

		public bool IsPeerToPeer
		{
			get
			{
				return _isP2P;
			}
			set
			{
				SetProperty(ref _isP2P, value);
			}
		}

		public ReceiveCallMode ReceiveCallState
		{
			get
			{
				return _receiveCallState;
			}
			set
			{
				if (SetProperty(ref _receiveCallState,value))
				{
                    UpdateCanSave();
				}
			}
		}

		public bool Float 
		{
			get
			{
				return _float;
			}
			set
			{
				if (SetProperty(ref _float, value))
				{
                    UpdateCanSave();
				}
			}
		}

		public string Label
		{
			get
            {
				return _label;
            }
			set
            {
				if (SetProperty(ref _label, value))
				{
                    UpdateCanSave();
				}
            }
		}

		public bool IsLatching
		{
            get
            {
				return _isLatching;
            }
            set
            {
				if (SetProperty(ref _isLatching, value))
				{
                    UpdateCanSave();
				}
            }
        }

        public override async Task Save()
		{
			if (!CanSave)
			{
				return;
			}

			// Only fields that differ from the view model are assigned. Example: if only Float was
			// toggled, the request carries Id and AllowFloat.
			var newSettings = new userButtonArr
			{
				Id = ViewModel.Button.Id
			};

			if (Label != ViewModel.ButtonLabel)
			{
				newSettings.ButtonLabel = Label;
			}
			if (Float != ViewModel.AllowFloat)
			{
				newSettings.AllowFloat = Float;
			}
			if (_receiveCallState != ViewModel.ReceiveCallState)
			{
				// The ReceiveCallMode value is converted with ToReceiveCallState for the request.
				newSettings.ReceiveCallState = ReceiveCallState.ToReceiveCallState();
			}
			if (PopUp != ViewModel.AllowPopupNotification)
            {
				newSettings.AllowPopUp = PopUp;
            }
			if (Priority != ViewModel.Priority)
            {
				newSettings.Priority = Priority;
            }

			if (IsLatching != ViewModel.IsLatching)
            {
				newSettings.IsLatching = IsLatching;
            }

			var headers = new Dictionary<string, string>
			{
				{"action", "user"},
				{"cmd", "V3Button"}
			};

			// Every response is passed to LogSettingsResult. Only a success applies the values to
			// the view model, so after a failed request the edited values stay here and are not
			// applied.
			var response = await ViewModel.ProtobufService.PutAsync<userButtonArrList>(headers, newSettings);
			ViewModel.LogSettingsResult(response);

			if (response.IsSuccessStatusCode)
			{
				ViewModel.ApplySettings(this);
			}
		}

		public override void RevertLabel()
		{
			Label = ViewModel.ButtonLabel;
		}

		/// <summary>
		/// _isSetup suppresses UpdateCanSave while each setter fires, so it runs once at the end
		/// against the fully loaded values.
		/// </summary>
		private void Setup(string label, bool shouldFloat, ReceiveCallMode receiveCallState, bool popup, bool priority, bool isLatching, bool isRecorded)
		{
			_isSetup = true;
			Label = label;
			Float = shouldFloat;
			ReceiveCallState = receiveCallState;
			PopUp = popup;
			Priority = priority;
            IsLatching = isLatching;
			IsRecorded = isRecorded;
            _isSetup = false;
			UpdateCanSave();
		}

		/// <summary>
		/// A label change counts only if the label is not blank, and any other field that differs
		/// from the view model also enables saving. Example: label changed to spaces and nothing
		/// else changed gives false. When the result is true, the label must still pass
		/// IsAlphaNumericWhiteSpaceSpecialChars.
		/// </summary>
		private void UpdateCanSave()
		{
			if (_isSetup)
			{
				return;
			}

            var canSave = (!string.IsNullOrWhiteSpace(_label) && !_label.Equals(ViewModel.ButtonLabel)) ||
                          _float != ViewModel.AllowFloat ||
                          _popUp != ViewModel.AllowPopupNotification ||
                          _receiveCallState != ViewModel.ReceiveCallState ||
                          _priority != ViewModel.Priority ||
                          _isLatching != ViewModel.IsLatching;
            if (canSave != CanSave)
            {
                CanSave = canSave;
            }

			if (CanSave) CanSave = Label.IsAlphaNumericWhiteSpaceSpecialChars();
        }
    }
}
